/*
 * Label row for one trader reaction in the trade panel, showing its outcome, relationship, ratio
 * and text. Its buttons reorder the reaction within the trader's list, open it for editing, or
 * delete it after confirmation; each change ends with the edit tab rebuilding the panel, which
 * recreates every label with fresh indices.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiTraderReactionLabel : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public Button UiMoveUpButton;
    public Button UiMoveDownButton;

    private UiTradersEditTab _controller;

    private TraderData _trader;
    private TraderReactionData _traderReaction;

    private int _index;

    public void Init(UiTradersEditTab controller, TraderData selectedTrader, TraderReactionData traderReaction, int index)
    {
        _controller = controller;
        _index = index;

        _trader = selectedTrader;
        _traderReaction = traderReaction;

        SetMoveButtonsInteractableState();

        // Builds text such as "Accept" followed by the relationship string, the ratio and the
        // reaction text.
        Text.text = $"{(_traderReaction.AcceptOffer ? "Accept" : "Refuse")} {_traderReaction.RelationshipOfOrder.ToStringValue()} {_traderReaction.Ratio}   {_traderReaction.ReactionText}";
    }

    public void MoveUpClick()
    {
        if (_index > 0)
        {
            // Removing and then inserting one position earlier swaps the reaction with its upper
            // neighbour; index 2 becomes index 1.
            _trader.TraderReactions.RemoveAt(_index);
            _trader.TraderReactions.Insert(_index - 1, _traderReaction);

            _controller.InitSelectedPanelData();
        }
    }

    public void MoveDownClick()
    {
        // Moving down relies on the down button being disabled for the last entry, since inserting
        // past the end would be out of range.
        _trader.TraderReactions.RemoveAt(_index);
        _trader.TraderReactions.Insert(_index + 1, _traderReaction);

        _controller.InitSelectedPanelData();
    }

    public void EditClick()
    {
        _controller.EditTraderReaction(_traderReaction);
    }

    public void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            // Removes by the index captured at Init, which stays valid because every change
            // rebuilds all labels.
            _trader.TraderReactions.RemoveAt(_index);
            _controller.InitSelectedPanelData();

        }, $"Are you sure you want to delete this reaction? (It cannot be undone)");
    }

    private void SetMoveButtonsInteractableState()
    {
        UiMoveUpButton.interactable = _index != 0;
        // With three reactions, index 0 gets only down, index 2 gets only up, and index 1 gets
        // both.
        UiMoveDownButton.interactable = _index < _trader.TraderReactions.Count - 1;
    }
}
