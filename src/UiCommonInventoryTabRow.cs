/*
 * One row of an inventory tab. It holds a container for slots and an optional category icon with a
 * tooltip. The owning tab turns the icon on only for its first row and calls SetIcon there.
 * SetIcon picks the sprite from the category and the tooltip tag from MapDistrictsController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCommonInventoryTabRow : MonoBehaviour
{
    public Image CategoryImage;
    public Transform SlotsHolder;
    public UiTextTooltip UiCategoryTooltip;

    /// <summary>
    /// Makes SetIcon take effect once: later calls, even with another category, change nothing.
    /// </summary>
    private bool _initialized;

    public Sprite BuildingMaterialsIcon;
    public Sprite FoodIcon;
    public Sprite MedicineIcon;
    public Sprite WoodResourcesIcon;
    public Sprite TextilesIcon;
    public Sprite WaterIcon;
    public Sprite ArmamentIcon;
    public Sprite OtherIcon;

    public void CategoryIconSetActive(bool state)
    {
        // Toggles the icon's parent object, so the icon's whole container appears or disappears.
        CategoryImage.transform.parent.gameObject.SetActive(state);
    }

    public void SetIcon(ItemCategory itemCategory)
    {
        if (!_initialized)
        {
            CategoryImage.sprite = GetIconForCategory(itemCategory);
            UiCategoryTooltip.TooltipTranslationTag = MapDistrictsController.GetTooltipTagForCategory(itemCategory);

            _initialized = true;
        }
    }

    /// <summary>
    /// Any category without its own case gets OtherIcon.
    /// </summary>
    private Sprite GetIconForCategory(ItemCategory category)
    {
        switch (category)
        {
            case ItemCategory.WoodResources:
                return WoodResourcesIcon;
            case ItemCategory.BuildingMaterials:
                return BuildingMaterialsIcon;
            case ItemCategory.TextilesAndGreens:
                return TextilesIcon;
            case ItemCategory.Water:
                return WaterIcon;
            case ItemCategory.Food:
                return FoodIcon;
            case ItemCategory.Armament:
                return ArmamentIcon;
            case ItemCategory.Medicine:
                return MedicineIcon;
            default:
                return OtherIcon;
        }
    }
}
