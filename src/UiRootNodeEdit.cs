/*
 * The side panel for a text event's root node. It shows the event's Id and search tags, and lets
 * the user change the name and Id. It lists links to the event's first nodes and edits the two
 * bastion-attack auto-activate settings. Init binds it to a UiRootNodeItem and rebuilds every
 * section from that node's TextEventBaseData. Edits are written straight into that data, and the
 * node title and the editor's label list are then refreshed. The generated option editors are
 * created on the first Init and only updated with new data after that.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRootNodeEdit : MonoBehaviour
{
    public TextMeshProUGUI IdTMP;
    public InputField UiSearchTagsInputField;
    public Transform LinksContentHolder;
    public UiTextEventEdit UiTextEventEdit;
    public UiNodeLink UiNodeLinkPrefab;

    public Transform ValueEditsHolder;
    /// <summary>
    /// These are created once, on the first Init, and reused for every later root node.
    /// </summary>
    private UiValueEditorEdit[] _uiEdits;
    public Transform AutoActivateAfterBattleHolder;
    public TMP_Dropdown AutoActivateBattleDropdown;
    public Transform AutoActivateDayAfterBattleHolder;
    public TMP_Dropdown AutoActivateDayAfterBattleDropdown;

    private UiRootNodeItem _uiRootNode;
    private List<UiNodeLink> _uiNodeLinks = new List<UiNodeLink>();
    /// <summary>
    /// These are the sibling positions given to the two auto-activate rows: this value and the next
    /// one.
    /// </summary>
    private int _autoActivateBattleIndex = 3;

    public void Init(UiRootNodeItem uiRootNodeItem)
    {
        _uiRootNode = uiRootNodeItem;
        gameObject.SetActive(true);
        UiSearchTagsInputField.text = GetCombinedSearchTagsString();
        IdTMP.text = $"ID: {_uiRootNode.TextEventData.Id}";
        
        InitLinks(); 
        InitAutoactivateFieldAndEndGameCheckboxes();
        SetBastionBattleDropdown();
    }
    
    private void SetBastionBattleDropdown()
    {
        // The rows are moved into fixed places among their siblings, which keeps them in order
        // relative to the generated option editors.
        AutoActivateAfterBattleHolder.SetSiblingIndex(_autoActivateBattleIndex);
        AutoActivateDayAfterBattleHolder.SetSiblingIndex(_autoActivateBattleIndex + 1);
        BastionInitData bastionInitData = EditorSTF.ModData.BastionData;
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        // Option 0 is "None", and attack k in Attacks is option k + 1. A label reads, for example,
        // "Attack #4 (day 2)", or "Attack #4 " when the attack has no exact day.
        TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData() { text = "None" };
        options.Add(option);
        for (int i = 0; i < bastionInitData.Attacks.Count; i++)
        {
            BastionAttack attack = bastionInitData.Attacks[i];
            option = new TMP_Dropdown.OptionData() { text = $"Attack #{attack.Id} {(attack.SetExactDay ? $"(day {attack.Day})" : string.Empty)}" };
            options.Add(option);
        }
        AutoActivateBattleDropdown.ClearOptions();
        AutoActivateBattleDropdown.AddOptions(options);
        // A setting of -1 means no battle. A stored Id that matches no attack also shows "None",
        // but the stored value stays as it is until the user picks an option.
        if (_uiRootNode.TextEventData.AutoactivateAfterBattle == -1)
        {
            AutoActivateBattleDropdown.value = 0;
        }
        else
        {
            BastionAttack selectedAttack = bastionInitData.Attacks.Find(x => x.Id == _uiRootNode.TextEventData.AutoactivateAfterBattle);
            if (selectedAttack == null)
            {
                AutoActivateBattleDropdown.value = 0;
            }
            else
            {
                AutoActivateBattleDropdown.value = bastionInitData.Attacks.IndexOf(selectedAttack) + 1;
            }
            
        }

        // Listeners are replaced on every Init so that each selection writes only to the current
        // root node.
        AutoActivateBattleDropdown.onValueChanged.RemoveAllListeners();
        AutoActivateBattleDropdown.onValueChanged.AddListener((x) => SetBastionBattleId(x));
        
        // The day-after-battle dropdown reuses the same option list and the same Id and index
        // mapping.
        AutoActivateDayAfterBattleDropdown.ClearOptions();
        AutoActivateDayAfterBattleDropdown.AddOptions(options);
        if (_uiRootNode.TextEventData.AutoactivateDayAfterBattle == -1)
        {
            AutoActivateDayAfterBattleDropdown.value = 0;
        }
        else
        {
            BastionAttack selectedAttack = bastionInitData.Attacks.Find(x => x.Id == _uiRootNode.TextEventData.AutoactivateDayAfterBattle);
            if (selectedAttack == null)
            {
                AutoActivateDayAfterBattleDropdown.value = 0;
            }
            else
            {
                AutoActivateDayAfterBattleDropdown.value = bastionInitData.Attacks.IndexOf(selectedAttack) + 1;
            }
        }

        AutoActivateDayAfterBattleDropdown.onValueChanged.RemoveAllListeners();
        AutoActivateDayAfterBattleDropdown.onValueChanged.AddListener((x) => SetBastionDayAfterBattleId(x));
    }

    private void SetBastionBattleId(int value)
    {
        // Option 0 stores -1. Any other option is mapped back to Attacks[value - 1].
        if (value == 0)
        {
            _uiRootNode.TextEventData.AutoactivateAfterBattle = -1;
        }
        else
        {
            // An option past the end of the attack list stores -1 instead of indexing out of
            // range.
            if (EditorSTF.ModData.BastionData.Attacks.Count > value - 1)
            {
                BastionAttack selectedAttack = EditorSTF.ModData.BastionData.Attacks[value - 1];
                // The attack's Id is stored, matching how loading looks it up.
                _uiRootNode.TextEventData.AutoactivateAfterBattle = selectedAttack.Id;
            }
            else
            {
                _uiRootNode.TextEventData.AutoactivateAfterBattle = -1;
            }
        }
    }
    
    /// <summary>
    /// This follows the same mapping as SetBastionBattleId, but for the day-after-battle setting.
    /// </summary>
    private void SetBastionDayAfterBattleId(int value)
    {
        if (value == 0)
        {
            _uiRootNode.TextEventData.AutoactivateDayAfterBattle = -1;
        }
        else
        {
            if (EditorSTF.ModData.BastionData.Attacks.Count > value - 1)
            {
                BastionAttack selectedAttack = EditorSTF.ModData.BastionData.Attacks[value - 1];
                _uiRootNode.TextEventData.AutoactivateDayAfterBattle = selectedAttack.Id;
            }
            else
            {
                _uiRootNode.TextEventData.AutoactivateDayAfterBattle = -1;
            }
        }
    }

    private void InitAutoactivateFieldAndEndGameCheckboxes()
    {
        if (_uiEdits == null)
        {
            // Editors are generated for the text event under the "TextEventRootNodeOptions" key,
            // and every value change calls RefreshOnValueEdit.
            _uiEdits = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_uiRootNode.TextEventData, ValueEditsHolder, RefreshOnValueEdit, null, ValueEditorEditType.Default, "TextEventRootNodeOptions");
            
            for (int i = 0; i < _uiEdits.Length; i++)
            {
                UiCheckboxEditorEdit uiEdit = _uiEdits[i] as UiCheckboxEditorEdit;
                if (uiEdit != null)
                {
                    // Checkbox editors get a fixed height of 25, and those labelled "End demo" or
                    // "End preview" are hidden. This runs only on creation, so those checkboxes
                    // stay hidden when later Inits reuse the editors.
                    uiEdit.SetHeight(25f);
                    string fieldName = uiEdit.FieldText.text;
                    if (fieldName == "End demo" || fieldName == "End preview")
                    {
                        uiEdit.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // When the editors already exist, they are pointed at the new text event's data
            // instead of being regenerated.
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_uiRootNode.TextEventData, _uiEdits, "TextEventRootNodeOptions");
        }
    }

    private void RefreshOnValueEdit()
    {
        _uiRootNode.RefreshText();
        EditorSTF.UiEditorManager.UiEditorTextEvents.RefreshLabelNames();
    }

    private string GetCombinedSearchTagsString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        // The tags are joined with ", ". For example, ["forest", "night"] becomes "forest, night",
        // and an empty list gives an empty string.
        for (int i = 0; i < _uiRootNode.TextEventData.SearchTags.Count; i++)
        {
            string tag = _uiRootNode.TextEventData.SearchTags[i];
            stringBuilder.Append(tag);
            if (i != _uiRootNode.TextEventData.SearchTags.Count - 1)
            {
                stringBuilder.Append(", ");
            }
        }

        return stringBuilder.ToString();
    }

    public void UpdateSearchTags(string input)
    {
    }

    public void RefreshLinks()
    {
        InitLinks();
    }

    public void UpdateName(string input)
    {
        _uiRootNode.TextEventData.Name = input;
        _uiRootNode.RefreshText();
        EditorSTF.UiEditorManager.UiEditorTextEvents.RefreshLabelNames();
    }

    public void UpdateId(string input)
    {
        // The new Id is applied only if it parses and no text event already uses it. Entering the
        // node's current Id finds the node itself, so nothing changes. The title and labels are
        // refreshed either way, so the display always shows the stored Id.
        if (input.TryPositiveIntParse(out int newId) && newId >= 0)
        {
            if (EditorSTF.ModData.TextEventsData.Find(x => x.Id == newId) == null)
            {
                _uiRootNode.TextEventData.Id = newId;
            }
        }
        _uiRootNode.RefreshText();
        EditorSTF.UiEditorManager.UiEditorTextEvents.RefreshLabelNames();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void InitLinks()
    {
        // Old link rows are destroyed before new ones are built, so RefreshLinks can be called
        // repeatedly without piling up rows.
        for (int i = 0; i < _uiNodeLinks.Count; i++)
        {
            Destroy(_uiNodeLinks[i].gameObject);
        }

        _uiNodeLinks.Clear();

        for (int i = 0; i < _uiRootNode.TextEventData.FirstNodeIds.Count; i++)
        {
            int id = _uiRootNode.TextEventData.FirstNodeIds[i];
            UiNodeItem connectedNode = UiTextEventEdit.GetUiNodeWithId(id);

            UiNodeLink uiLink = Instantiate(UiNodeLinkPrefab, LinksContentHolder);
            // Each link gets its position i in FirstNodeIds along with the node that matches the
            // Id at that position.
            uiLink.Init(this, _uiRootNode, connectedNode, i);
            _uiNodeLinks.Add(uiLink);
        }
    }
}
