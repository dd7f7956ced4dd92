/*
 * Builds and shows the item tooltip. ShowItemTooltip stores the item and the equipment and debug
 * flags, then calls the inherited OnPointerEnter(null). The overridden ShowTooltip fills in either
 * the name and description or the equipment line. In debug or editor mode it adds debug details,
 * and it always positions the panel. ChangeActivity shows either the default item holder or the
 * equipment holder according to the stored flag, and HideItemTooltip clears the description and
 * hides both holders.
 */
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PrineRel;

public class UiItemToolTip : UiTextTooltip
{
    private const string DefaultTag = "Untagged";
    /// <summary>
    /// When set, item ids can be appended to names outside the Unity editor too; see EditorID.
    /// </summary>
    public static bool ShowDebugId = false;
    public Item Item { get; set; }
    public Canvas CanvasToDisplay;
    public RectTransform TooltipRectTransform;
    public GameObject UiDefaultItemHolder;
    public GameObject UiEquipmentHolder;
    public GameObject MouseHints;

    public TextMeshProUGUI Name;
    public TextMeshProUGUI AdditionalInfoText;
    public TextMeshProUGUI Description;

    public RectTransform EquipmentRectTransform;
    public TextMeshProUGUI EquipmentDescriptionText;
    public GameObject LeftClickEquipmentHint;

    private bool _debugMode;

    private bool _isEquipmentTooltip;

    /// <summary>
    /// Returns the id with a leading space only when running in the Unity editor or when
    /// ShowDebugId is set. Even then, the siege editor must be active or the UI manager must
    /// request debug output. Otherwise, and for a null Item, it returns an empty string.
    /// </summary>
    private string EditorID
    {
        get
        {
            if (Application.isEditor || ShowDebugId)
            {
                if (SiegeEditorMainController.IsEditor || (UiManager.Instance != null && (UiManager.Instance.ShowDebugInEditor || ShowDebugId)))
                {
                    return Item != null ? $" {Item.Id.ToString()}" : string.Empty;
                }
            }
            return string.Empty;
        }
    }

    public void ShowItemTooltip( Item item, bool showMouseHints = false, bool debug = false, bool isEquipmentTooltip = false, bool slotBlocked = false )
    {
        // A null item leaves the current tooltip state untouched.
        if( item == null )
        {
            return;
        }

        // This flag is stored before the context-menu check, so it affects which holder
        // ChangeActivity shows even when the rest of the call is skipped.
        _isEquipmentTooltip = isEquipmentTooltip;

        // Outside the siege editor, nothing is shown while the item context menu is open.
        if(SiegeEditorMainController.IsEditor || !UiManager.Instance.UiItemContextMenu.gameObject.activeInHierarchy)
        {
            Item = item;
            OnPointerEnter(null);

            _debugMode = debug;
            MouseHints.SetActive( showMouseHints );

            if (AdditionalInfoText != null)
            {
                // The extra line is visible only for blocked slots. Its text depends on where the
                // item is: on a trader stack, in the backpack during an active trade, or anywhere
                // else.
                AdditionalInfoText.gameObject.SetActive(slotBlocked);
                if (slotBlocked)
                {
                    if (item.InInventory.ItemPlace == ItemContainer.TraderStack)
                    {
                        AdditionalInfoText.text = LanguageManager.Translate("TooltipTraderDontWantToSell");
                    }
                    else if(item.InInventory.ItemPlace == ItemContainer.Backpack && StaticTagFinder.InventoryManager.IsTradeActive)
                    {
                        AdditionalInfoText.text = LanguageManager.Translate("TooltipTraderNotInterested");
                    }
                    else
                    {
                        AdditionalInfoText.text = LanguageManager.Translate("TooltipItemDisabled");
                    }
                }
            }
        }
    }

    private string GetTextStringForChangeableItem(Item item)
    {
        // Items with a RotTime at or above the fresh minimum are labelled fresh, and all others
        // smelly; each label is wrapped in a rich-text colour tag.
        if (item.RotTime >= InteractiveConstants.FreshItemRotTimeInGameMinutesMinimum)
        {
            return ($"<color=#{"1ece75"}>{LanguageManager.Translate("GuiFresh")}</color>");
        }
        else
        {
            return ($"<color=#{"ffa500ff"}>{LanguageManager.Translate("GuiSmelly")}</color>");
        }
    }

    private void TryWriteDebugInfo(Item item)
    {
        // A key counts as custom when translating it changes it. The tag shown is then the raw
        // key, and otherwise DefaultTag.
        bool itemHasCustomDescription = item.Description != LanguageManager.Translate(item.Description);
        if (item is LootpackItem)
        {
            Description.text = GetLootpackItemDescription((LootpackItem) item);
        }
        else
        {
            string tagDesc = DefaultTag;
            if (itemHasCustomDescription)
            {
                tagDesc = item.Description;
            }
            
            Description.text = $"(Tag: {tagDesc}) \n {LanguageManager.Translate(item.Description)}";
        }

        if (item is LootpackItem)
        {
            // The lootpack is matched in the mod data by LootpackId, and the name reads "Lootpack
            // #<id>" followed by the lootpack's name on a new line.
            LootpackData lootpackData = EditorSTF.ModData.Lootpacks.Find(x => x.Id == ((LootpackItem)item).LootpackId);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Lootpack #{0}", ((LootpackItem) item).LootpackId);
            sb.Append(Environment.NewLine);
            sb.Append(lootpackData.Name);
            Name.text = sb.ToString();
        }
        else
        {
            // The same custom-key test is reused for the name, and the result shows the translated
            // name, the id and the tag on separate lines.
            itemHasCustomDescription = item.Name != LanguageManager.Translate(item.Name);
            string tagName = DefaultTag;
            if (itemHasCustomDescription)
            {
                tagName = item.Name;
            }
            Name.text = $"{LanguageManager.Translate( item.Name )} \n ID: {item.Id} \n Tag: {tagName}";
        }
    }

    private void SetEquipmentDescriptionAndMouseHint()
    {
        string itemName = LanguageManager.Translate("TooltipEquippedItem");
        // The "#" in the translated template is replaced by the item's name. When there is no Item
        // or its Id is int.MaxValue, the "none" text is used instead.
        itemName = itemName.Replace("#", Item == null || Item.Id == int.MaxValue ? LanguageManager.Translate("TooltipEquippedItemNone") : LanguageManager.Translate( Item.Name ));

        EquipmentDescriptionText.text = itemName;
        
        // The left-click hint is shown only when the character inventory's equipment slot allows
        // changing items.
        bool canChangeItem = UiManager.Instance.UiCharacterInventory.EquipmentSlot.CanChangeItems();
        LeftClickEquipmentHint.SetActive( canChangeItem );
    }

    private string GetLootpackItemDescription( LootpackItem item )
    {
        LootpackData lootpackInfo = EditorSTF.ModData.Lootpacks.Find( x => x.Id == item.LootpackId );
        StringBuilder sb = new StringBuilder();
        // Writes one line per lootpack list, numbered from 1, with each entry given as amount, "x"
        // and the translated item name, for example "#1:  2x <name> ".
        for( int i = 0; i < lootpackInfo.LootpackLists.Count; i++ )
        {
            sb.AppendFormat( "#{0}:  ", i + 1 );
            LootpackList lootpackList = lootpackInfo.LootpackLists[i];
            for( int j = 0; j < lootpackList.Items.Count; j++ )
            {
                RandomValue lootpackItem = lootpackList.Items[j];
                sb.AppendFormat( "{0}x {1} ", lootpackItem.GetAmount(), LanguageManager.Translate( StaticTagFinder.ItemDatabase.GetItemRefByItemID( lootpackItem.Id ).Name ) );
            }
            sb.Append( Environment.NewLine );
        }

        return sb.ToString();
    }

    public void HideItemTooltip()
    {
        // Clears the description so the next show starts empty, then hides both holders through
        // ChangeActivity.
        OnPointerExit(null);
        Description.text = string.Empty;
        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void ChangeActivity()
    {
        // Only the Tooltip type toggles the holders, and at most one of the two is active, chosen
        // by _isEquipmentTooltip.
        switch(Type)
        {
            case UiType.Tooltip:

                UiDefaultItemHolder.SetActive(WantToBeActive && !_isEquipmentTooltip);
                UiEquipmentHolder .SetActive(WantToBeActive && _isEquipmentTooltip);

                break;
        }
    }

    protected override void ShowTooltip()
    {
        // Hides any tooltip shown by the tooltip manager before this one is built.
        StaticTagFinder.TooltipManager.HideTooltip();

        // An equipment tooltip may have no Item and then shows the "none" text; a plain tooltip
        // needs one.
        if( Item == null && !_isEquipmentTooltip )
        {
            return;
        }

        if( _isEquipmentTooltip )
        {
            SetEquipmentDescriptionAndMouseHint();
        }
        else
        {
            if(!Item.IsChangeable)
            {
                // A non-changeable item gets its name plus EditorID in one colour. A changeable
                // item gets a freshness word in parentheses instead, without EditorID.
                Name.text = $"<color=#{"BEAD90FF"}>{LanguageManager.Translate(Item.Name)}{EditorID}</color>";
            }
            else
            {
                Name.text = $"<color=#{"BEAD90FF"}>{LanguageManager.Translate(Item.Name)} (</color>{GetTextStringForChangeableItem(Item)}<color=#{"BEAD90FF"}>)</color>";
            }
            // An empty or whitespace description key falls back to a generic translated text.
            if (Item.Description.IsNullOrWhiteSpace())
            {
                Description.text = LanguageManager.Translate("GuiNullItemDescription");
            }
            else
            {
                Description.text = LanguageManager.Translate(Item.Description);
            }
        }

        // In debug or editor mode the panel is moved last among its siblings, and the name and
        // description are overwritten with ids and tags.
        if( _debugMode || SiegeEditorMainController.IsEditor )
        {
            transform.SetAsLastSibling();
            TryWriteDebugInfo( Item );
        }

        WantToBeActive = true;
        ChangeActivity();

        // Positions the rect that matches the active holder, then rebuilds the layout and updates
        // the canvases at once so the size fits the new text right away.
        StaticTagFinder.TooltipManager.PositionTooltip(_isEquipmentTooltip ? EquipmentRectTransform : TooltipRectTransform, null);

        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) transform);
        Canvas.ForceUpdateCanvases();
    }
}
