/*
 * Builds one row of a node-consequence list in the editor. Init stores the edit controller, node
 * and consequence, and shows the edit button only when the controller lists the consequence type
 * as editable. It then fills the label with the type name plus details chosen by type. Item
 * consequences also spawn item miniatures, while the trader, destination and NG+ cases look up
 * names in the mod data. The delete and edit clicks hand the stored consequence back to the
 * controller, so Init must run before either button is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIConsequenceLabelItem : MonoBehaviour
{
    public TextMeshProUGUI LabelText;
    public Button EditButton;
    private UiNodeEdit _controller;
    private UiNodeItem _uiNode;
    private NodeConsequence _nodeConsequence;

    public Transform MiniaturesHolder;
    public UiMiniaturePileItem UiMiniaturePrefab;
    private List<UiMiniaturePileItem> _uiMiniatures = new List<UiMiniaturePileItem>();

    public void Init(UiNodeEdit controller, UiNodeItem uiNode, NodeConsequence nodeConsequence)
    {
        _nodeConsequence = nodeConsequence;
        _controller = controller;
        _uiNode = uiNode;

        EditButton.gameObject.SetActive(_controller.EditableConsequences.Contains(_nodeConsequence.NodeConsequenceType));

        // The proper-cased type name is the default label. Cases below either replace it or append
        // to it, and types without a case keep it as is.
        LabelText.text = _nodeConsequence.NodeConsequenceType.ToString().ToProperCase();
        switch (_nodeConsequence.NodeConsequenceType)
        {
            case NodeConsequenceType.AddItems:
            case NodeConsequenceType.RemoveItems:
                LabelText.text = $"{_nodeConsequence.NodeConsequenceType.ToString().ToProperCase()}{(_nodeConsequence.IsBastionBox?"\n (bastion box)": string.Empty)}";
                InitResourceMiniatures();
                break;
            case NodeConsequenceType.AddTraderStack:
                LabelText.text = GetAddTraderStackText();
                break;
            case NodeConsequenceType.BastionSoldiersCount:
                LabelText.text = GetBastionSoldiersCounteText();
                break;
            case NodeConsequenceType.MoveToDestination:
                SetMoveToDestinationTextLabel();
                break;
            case NodeConsequenceType.ChangeReconnaissanceLevel:
            case NodeConsequenceType.ChangeAlertLevel:
                // A flat value prints as is after "set ". A relative value gets a "+" only when
                // positive. For example, relative 3 gives "+3", flat 3 gives "set 3", and relative
                // 0 gives "0".
                var formattedValue= _nodeConsequence.IsFlatValue ? _nodeConsequence.Value.ToString() : _nodeConsequence.Value > 0 ? "+" + _nodeConsequence.Value.ToString() : _nodeConsequence.Value.ToString();
                LabelText.text = $"{LabelText.text} {(_nodeConsequence.IsFlatValue?"set ":string.Empty)}{formattedValue}";
                break;
            case NodeConsequenceType.UnlockNGPlusCharacter:
                LabelText.text = GetNGPlusCharactersText();
                break;
            case NodeConsequenceType.ChangeBastionMorale:

                // Morale has no flat mode and uses the same sign rule, so 5 becomes "+5" and -5
                // stays "-5".
                var formattedMoraleChange = _nodeConsequence.Value > 0 ? "+" + _nodeConsequence.Value.ToString() : _nodeConsequence.Value.ToString();
                LabelText.text = $"{LabelText.text} {formattedMoraleChange}";
                break;
        }
    }

    /// <summary>
    /// Each reward character id is looked up in CharactersData, and its translated name is appended
    /// with a trailing space. Ids with no match are skipped, so with no matches the text is just
    /// the prefix.
    /// </summary>
    private string GetNGPlusCharactersText()
    {
        var sb = new StringBuilder();
        sb.Append("Unlock NG+ Characters: ");
        for (int i = 0; i < _nodeConsequence.RewardCharacters.Count; i++)
        {
            var chars = EditorSTF.ModData.CharactersData;
           var item=chars.Find(x => x.Id == _nodeConsequence.RewardCharacters[i]);
            if (item != null)
            {
                sb.Append(LanguageManager.Translate(item.Name) + " ");
            }
        }
        return sb.ToString();
    }

    private void SetMoveToDestinationTextLabel()
    {
        // A placed small interactive counts only if it is a DestinationObjectData with the stored
        // ObjectID. Otherwise the label is flagged with " NO OBJECT!".
        var destination = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.Find(x => x.ObjectID == _nodeConsequence.MoveToDestinationObjectID && x is DestinationObjectData) as DestinationObjectData;
        LabelText.text = $"{LabelText.text} {(destination == null ? " NO OBJECT!" : destination.ObjectID + "_" + destination.ObjectName)}";
    }

    private string GetAddTraderStackText()
    {
        var sb = new StringBuilder();
        var trader = EditorSTF.ModData.Traders.Find(x => x.Id == _nodeConsequence.TraderId);
        // A missing trader still produces a label, with "TRADER NOT FOUND" in place of the name.
        sb.AppendFormat("{0} {1} ", _nodeConsequence.NodeConsequenceType.ToString().ToProperCase(), trader == null ? "TRADER NOT FOUND" : LanguageManager.Translate(trader.Name));
        for (int i = 0; i < _nodeConsequence.TraderStacksToAdd.Count; i++)
        {
            // Stack indices are stored zero-based and shown one-based, so indices 0 and 2 print
            // "#1 #3 ".
            sb.AppendFormat("#{0} ", _nodeConsequence.TraderStacksToAdd[i] + 1);
        }
        return sb.ToString();
    }

    private string GetBastionSoldiersCounteText()
    {
        // The plus sign appears only for positive values. Zero and negative values print as the
        // plain number.
        return $"Bastion soldiers {_nodeConsequence.BastionDefenderState.ToString()} {(_nodeConsequence.Value>0 ? "+" : string.Empty)}{_nodeConsequence.Value}";
    }

    public void DeleteClick()
    {
        _controller.RemoveConsequence(_nodeConsequence);
    }

    public void EditClick()
    {
        _controller.EditConsequence(_nodeConsequence);
    }

    /// <summary>
    /// Previously tracked miniatures are destroyed and the list is cleared before new ones are
    /// spawned.
    /// </summary>
    private void InitResourceMiniatures()
    {
        for (int i = 0; i < _uiMiniatures.Count; i++)
        {
            Destroy(_uiMiniatures[i].gameObject);
        }
        _uiMiniatures.Clear();

        // At most four items get a miniature. With 6 items, 4 miniatures are spawned; with 2
        // items, only 2.
        for (int i = 0; i < 4; i++)
        {
            if (i < _nodeConsequence.Items.Count)
            {
                var c = Instantiate(UiMiniaturePrefab, MiniaturesHolder);
                c.Init(_nodeConsequence.Items[i]);
            }
        }
    }
}
