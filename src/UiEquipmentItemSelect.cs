/*
 * Drives one selectable entry in an equipment slot's picker. It shows either an item icon or a
 * fist, greys the entry out when the scavenger cannot equip the item, and reports the choice back
 * to the EquipmentSlot on click. Init or InitFist must run before OnClick, because they set the
 * slot and the mode. Saturation is applied to material copies that each instance creates once, on
 * first use. Pointer enter and exit only update the hover flag that other code reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiEquipmentItemSelect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Sprite FistSprite;
    public Image ItemIconImage;
    public Image BackgroundImage;
    public Material ItemMaterial;

    private EquipmentSlot _eqSlot;
    private Item _item;
    private bool _isFist;
    private UiTextTooltip _uiTextTooltip;
    private bool _instantiatedMaterial;
    private Material _itemMaterial;
    private Material _slotBackgroundMaterial;
    private string _saturationMatValueName = "_Saturation";

    public bool IsPointerOver { get; private set; }

    public void Init(Item item, EquipmentSlot eqSlot)
    {
        _eqSlot = eqSlot;
        _item = item;
        _isFist = false;
        ShowItem();
    }

    void ShowItem()
    {
        ItemIconImage.sprite = _isFist == false ? _item.Icon : FistSprite;

        // Saturation is 0 when the item cannot be equipped and this is not the fist entry, and 1
        // otherwise. A fist entry is never greyed out.
        bool needSaturationMat = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.CanEquipItem(_item) == false && _isFist == false;
        SetSaturationMaterial(needSaturationMat ? 0 : 1);

        if (needSaturationMat)
        {
            // The ammo tooltip is added only for a ranged weapon when the selected character has
            // no ammo. An ammo entry with id int.MaxValue counts as no ammo.
            if (_item.HasComponent(ItemComponentType.RangedWeapon) && (StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.CurrentEquippedAmmo == null ||
                StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.CurrentEquippedAmmo.Id == int.MaxValue))
            {
                InitTooltip("TooltipItemNeedsAmmo");
            }
        } else
        {
            // An equippable item disables any tooltip left on this reused component by an earlier
            // ShowItem call.
            if (_uiTextTooltip != null)
            {
                _uiTextTooltip.enabled = false;
            }
        }
    }

    private void InitTooltip(string tag)
    {
        // The tooltip component is added on first need and reused on later calls.
        if (_uiTextTooltip == null)
        {
            _uiTextTooltip = gameObject.AddComponent<UiTextTooltip>();
        }
        _uiTextTooltip.TooltipTranslationTag = tag;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsPointerOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsPointerOver = false;
    }

    public void OnClick()
    {
        if (_isFist)
        {
            _eqSlot.OnFistSelected();
        }
        else
        {
            _eqSlot.OnItemSelected(_item);
        }
    }

    public void InitFist(EquipmentSlot equipmentSlot)
    {
        _eqSlot = equipmentSlot;
        _isFist = true;
        ShowItem();
    }

    public void SetSaturationMaterial(float value)
    {
        TryInitMaterial();

        if (_itemMaterial != null)
        {
            _itemMaterial.SetFloat(_saturationMatValueName, value);
        }

        if (_slotBackgroundMaterial != null)
        {
            _slotBackgroundMaterial.SetFloat(_saturationMatValueName, value);
        }
    }

    /// <summary>
    /// Copies ItemMaterial once, so setting saturation here does not change the shared material
    /// used by other entries. The background copy is created only when BackgroundImage is assigned.
    /// </summary>
    void TryInitMaterial()
    {
        if (!_instantiatedMaterial)
        {
            _itemMaterial = new Material(ItemMaterial);
            if (BackgroundImage != null)
            {
                _slotBackgroundMaterial = new Material(ItemMaterial);
                BackgroundImage.material = _slotBackgroundMaterial;
            }

            ItemIconImage.material = _itemMaterial;
            _instantiatedMaterial = true;
        }
    }
}
