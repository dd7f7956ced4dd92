/*
 * Shows one recipe item with its icon, amount and tooltip, plus a pair of buttons that toggle the
 * display of replacement items through the owning recipe view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryCraftingSingleItem : MonoBehaviour
{
    public Image ItemIcon;
    public GameObject ShowReplacementsButton;
    public GameObject HideReplacementsButton;
    public TextMeshProUGUI Amount;
    public UiItemTooltipForwarder ItemTooltip;

    private Item _item;
    private UiEconomySummaryCraftingSingleRecipe _holder;
    private bool _replacementsState;

    public void Init(ItemInfo item, bool hasReplacements, UiEconomySummaryCraftingSingleRecipe holderRef)
    {
        gameObject.SetActive(true);
        _item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(item.Id);
        ItemTooltip.Setup(_item);
        _holder = holderRef;
        // The show button appears only when replacements exist; the hide button is left for
        // ChangeReplacementsState to set.
        ShowReplacementsButton.SetActive(hasReplacements);
        ItemIcon.sprite = _item.Icon;
        Amount.text = item.Amount.ToString();
    }

    public void ChangeReplacementsState()
    {
        const bool showOrHide = true;
        // Each call flips the state, shows whichever button reverses it, and passes the item id
        // and the new state to the recipe view.
        _replacementsState = !_replacementsState;
        ShowReplacementsButton.SetActive(!_replacementsState);
        HideReplacementsButton.SetActive(_replacementsState == showOrHide);
        _holder.SetReplacementsState(_item.Id, _replacementsState);
    }
}
