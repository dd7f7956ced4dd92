/*
 * Builds the editing row for one item component inside the item properties window. Init reads the
 * component's type, shows it as the title, and creates inputs only for the fields of that type.
 * Each input gets a setter that writes straight into the component object, so edits need no
 * separate save step. Resource components get a category dropdown instead of inputs. The "set
 * main" button and category changes are passed to the properties window given to Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class UiSingleComponent : MonoBehaviour
{
    public TextMeshProUGUI ComponentName;
    public UiComponentValueInput UiInputPrefab;
    public UiCharacterPropToggle UiTogglePrefab;
    public Transform ComponentInputHolder;
    public Button UiButtonSetMain;
    public TMP_Dropdown ResourceDropdownPrefab;
    /// <summary>
    /// The properties window that receives main-component and resource-category changes from this
    /// row.
    /// </summary>
    private UiEditorItemPropertiesWindow _controller;
    /// <summary>
    /// Every value input created by InitInput, in creation order.
    /// </summary>
    private List<UiComponentValueInput> _uiInputs = new List<UiComponentValueInput>();
    private ItemComponentType _type;
    /// <summary>
    /// These three are created the first time Init meets a matching component and kept, so a later
    /// Init refreshes them in place.
    /// </summary>
    private UiValueEditorEdit[] _uiHealSicknessQualityInfo;
    private UiValueEditorEdit[] _uiHealWoundsQualityInfo;
    private UiValueEditorEdit _uiNeedAmmoCheckBox;
    /// <summary>
    /// The resource component the dropdown edits. It is set by InitResourceDropdown and read back
    /// in SetResourceCategory.
    /// </summary>
    private ItemComponentResource _compResource;
    /// <summary>
    /// Dropdown option i stands for element i of this list. For example, option 2 is
    /// TextilesAndGreens. Reordering the list changes which category each option writes.
    /// </summary>
    private readonly List<ItemCategory> _resourceCategories = new List<ItemCategory>()
    {
        ItemCategory.WoodResources,
        ItemCategory.BuildingMaterials,
        ItemCategory.TextilesAndGreens,
        ItemCategory.Armament,
    };

    /// <summary>
    /// Each case casts to its concrete component class, so a component whose class doesn't match
    /// its ComponentType throws InvalidCastException. Types without a case get only the title and
    /// the main-button state.
    /// </summary>
    public void Init(UiEditorItemPropertiesWindow controller, ItemComponentBase itemComponent, bool isMainComponent)
    {
        _controller = controller;
        _type = itemComponent.ComponentType;
        ComponentName.text = _type.ToString();

        switch (_type)
        {
            case ItemComponentType.Demolish:
                Debug.Log(itemComponent.GetType());
                var compDemolish = (ItemComponentDemolish)itemComponent;
                // The lambda captures the typed component, so typing in the input writes that
                // field directly. The (float) and (int) casts unbox, so they succeed only when the
                // boxed value is exactly that type, which is why the last argument must match the
                // field.
                InitInput("Demolish time:",
                    value => compDemolish.DemolishTime = (float)value,
                    compDemolish.DemolishTime,
                    ComponentValueInputType.Float);
                InitInput("Next item ID:",
                    value => compDemolish.NextItemId = (int)value,
                    compDemolish.NextItemId,
                    ComponentValueInputType.Int);
                InitInput("Next item amount:",
                    value => compDemolish.NextItemAmount = (int)value,
                    compDemolish.NextItemAmount,
                    ComponentValueInputType.Int);
                break;
            case ItemComponentType.Drink:
                var compDrink = (ItemComponentDrink)itemComponent;
                InitInput("Drink time:",
                    value => compDrink.DrinkTime = (float)value,
                    compDrink.DrinkTime,
                    ComponentValueInputType.Float);
                InitInput("Thirst regen:",
                    value => compDrink.ThirstRegen = (float)value,
                    compDrink.ThirstRegen,
                    ComponentValueInputType.Float);
                break;
            case ItemComponentType.Food:
                var compFood = (ItemComponentFood)itemComponent;
                InitInput("Feed time:",
                    value => compFood.FeedTime = (float)value,
                    compFood.FeedTime,
                    ComponentValueInputType.Float);
                InitInput("Feed value:",
                    value => compFood.FeedValue = (float)value,
                    compFood.FeedValue,
                    ComponentValueInputType.Float);
                break;
            case ItemComponentType.HealSickness:
                var compHealSickness = (ItemComponentHealSickness)itemComponent;
                InitInput("Use time:",
                    value => compHealSickness.UseTime = (float)value,
                    compHealSickness.UseTime,
                    ComponentValueInputType.Float);
                // On the first Init the generator adds the edits under ComponentInputHolder and
                // they are cached. On a later Init the cached edits get the new component's
                // values, using the same key string.
                if (_uiHealSicknessQualityInfo == null)
                {
                    _uiHealSicknessQualityInfo = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(
                        compHealSickness, ComponentInputHolder, null, null, ValueEditorEditType.Default, "ItemComponentHealSicknessQualityData");
                }
                else
                {
                    EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(
                        compHealSickness, _uiHealSicknessQualityInfo, "ItemComponentHealSicknessQualityData");
                }
                break;
            case ItemComponentType.HealWounds:
                var compHealWounds = (ItemComponentHealWounds)itemComponent;
                InitInput("Use time:",
                    value => compHealWounds.UseTime = (float)value,
                    compHealWounds.UseTime,
                    ComponentValueInputType.Float);
                // The same generate-once-then-update pattern as HealSickness, with its own cache
                // and key.
                if (_uiHealWoundsQualityInfo == null)
                {
                    _uiHealWoundsQualityInfo = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(
                        compHealWounds, ComponentInputHolder, null, null, ValueEditorEditType.Default, "ItemComponentHealWoundsQualityData");
                }
                else
                {
                    EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(
                        compHealWounds, _uiHealWoundsQualityInfo, "ItemComponentHealWoundsQualityData");
                }
                break;
            case ItemComponentType.MeleeWeapon:
                var compMeleeWeapon = (ItemComponentMeleeWeapon)itemComponent;
                InitInput("Damage:",
                    value => compMeleeWeapon.Damage = (float)value,
                    compMeleeWeapon.Damage,
                    ComponentValueInputType.Float);
                InitInput("Assasinate damage:",
                    value => compMeleeWeapon.AssasinateHealthTake = (float)value,
                    compMeleeWeapon.AssasinateHealthTake,
                    ComponentValueInputType.Float);
                break;
            case ItemComponentType.RangedWeapon:
                var compRangedWeapon = (ItemComponentRangedWeapon)itemComponent;
                InitInput("Damage:",
                    value => compRangedWeapon.Damage = (float)value,
                    compRangedWeapon.Damage,
                    ComponentValueInputType.Float);
                break;
            case ItemComponentType.Rotting:
                var compRotting = (ItemComponentRotting)itemComponent;
                InitInput("Rot time:",
                    value => compRotting.RotTime = (float)value,
                    compRotting.RotTime,
                    ComponentValueInputType.Float);
                InitInput("Next item ID:",
                    value => compRotting.ItemIdAfterChange = (int)value,
                    compRotting.ItemIdAfterChange,
                    ComponentValueInputType.Int);
                break;
            case ItemComponentType.Light:
                var compLight = (ItemComponentLight)itemComponent;
                InitInput("Intensity:",
                    value => compLight.LightIntensity = (float)value,
                    compLight.LightIntensity,
                    ComponentValueInputType.Float);
                InitInput("Guard close front:",
                    value => compLight.GuardCloseFront = (float)value,
                    compLight.GuardCloseFront,
                    ComponentValueInputType.Float);
                InitInput("Guard close side:",
                    value => compLight.GuardCloseSide = (float)value,
                    compLight.GuardCloseSide,
                    ComponentValueInputType.Float);
                InitInput("Guard close back:",
                    value => compLight.GuardCloseBack = (float)value,
                    compLight.GuardCloseBack,
                    ComponentValueInputType.Float);
                InitInput("Guard far front:",
                    value => compLight.GuardFarFront = (float)value,
                    compLight.GuardFarFront,
                    ComponentValueInputType.Float);
                InitInput("Guard far side:",
                    value => compLight.GuardFarSide = (float)value,
                    compLight.GuardFarSide,
                    ComponentValueInputType.Float);
                InitInput("Guard far back:",
                    value => compLight.GuardFarBack = (float)value,
                    compLight.GuardFarBack,
                    ComponentValueInputType.Float);
                break;
            case ItemComponentType.Resource:
                InitResourceDropdown(itemComponent as ItemComponentResource);
                break;
            case ItemComponentType.AddSicnkess:
                var compAddSickness = (ItemComponentAddSickness)itemComponent;
                InitInput("Sick chance: ",
                    value => compAddSickness.SickChance = (float)value,
                    compAddSickness.SickChance,
                    ComponentValueInputType.Float);
                break;
            case ItemComponentType.InHand:
                var compInHand = (ItemComponentInHand)itemComponent;
                InitInput("Priority: ",
                    value => compInHand.Priority = (int)value,
                    compInHand.Priority,
                    ComponentValueInputType.Int);
                // The NeedsAmmo field is made once by field name and only updated on later calls.
                // On the first Init it lands between the Priority and Prefab name inputs, because
                // children are appended in creation order.
                if (_uiNeedAmmoCheckBox == null)
                {
                    _uiNeedAmmoCheckBox = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                        compInHand, "NeedsAmmo", ComponentInputHolder);
                }
                else
                {
                    EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(
                        compInHand, "NeedsAmmo", _uiNeedAmmoCheckBox);
                }
                InitInput("Prefab name: ",
                    value => compInHand.PrefabName = (string)value,
                    compInHand.PrefabName,
                    ComponentValueInputType.String);
                break;
        }
        // The button is disabled on the component that is already main. SetMainClick can therefore
        // only be clicked on the other components.
        UiButtonSetMain.interactable = !isMainComponent;
    }

    bool CheckPositiveFloatValue(string input)
    {
        return float.TryParse(input, out var value) && value > 0;
    }

    bool CheckNonNegativeIntValue(string input)
    {
        return int.TryParse(input, out var value) && value >= 0;
    }

    bool CheckPositiveIntValue(string input)
    {
        return int.TryParse(input, out var value) && value > 0;
    }

    /// <summary>
    /// Builds one option per category in list order, then instantiates a new dropdown under
    /// ComponentInputHolder.
    /// </summary>
    private void InitResourceDropdown(ItemComponentResource itemComponentResource)
    {
        _compResource = itemComponentResource;
        var dropdownOptionDatas = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < _resourceCategories.Count; i++)
        {
            var optionData = new TMP_Dropdown.OptionData
            {
                text = _resourceCategories[i].ToString().ToProperCase()
            };
            dropdownOptionDatas.Add(optionData);
        }

        var dropdown = Instantiate(ResourceDropdownPrefab, ComponentInputHolder);
        dropdown.ClearOptions();
        dropdown.AddOptions(dropdownOptionDatas);
        // The value is set before the listener is attached, so showing the current category
        // doesn't call SetResourceCategory or the controller.
        dropdown.value = _resourceCategories.IndexOf(_compResource.Category);
        dropdown.onValueChanged.RemoveAllListeners();
        // Listeners added in code are cleared first so only this handler runs. It receives the
        // chosen option index.
        dropdown.onValueChanged.AddListener(new UnityAction<int>((int x) => SetResourceCategory(x)));
    }

    private void SetResourceCategory(int value)
    {
        // Maps the option index back through the same list used to build the options, then
        // notifies the controller so the selected item picks up the new category.
        _compResource.Category = _resourceCategories[value];
        _controller.SetCategoryForSelectedItem();
    }

    public void SetMainClick()
    {
        // Sends only this row's component type. Which component becomes main is left to the
        // controller.
        _controller.SetComponentAsMain(_type);
    }
    
    private void InitCheckbox(string name, System.Action<bool> onInputChanged, bool value)
    {
        UiCharacterPropToggle uiPropCheckbox = Instantiate(UiTogglePrefab, ComponentInputHolder);
        uiPropCheckbox.PropNameText.text = name;
        if (uiPropCheckbox.ToolTipHolder != null)
        {
            Destroy(uiPropCheckbox.ToolTipHolder);
            uiPropCheckbox.ToolTipHolder = null;
        }
        uiPropCheckbox.SetAction(onInputChanged, value);
        _uiInputs.Add(uiPropCheckbox);
    }

    /// <summary>
    /// Instantiating under ComponentInputHolder appends the input as the last child, so inputs
    /// appear in the order InitInput is called.
    /// </summary>
    private void InitInput(string name, System.Action<object> onInputChanged, object value, ComponentValueInputType valueType)
    {
        UiComponentValueInput uiInput = Instantiate(UiInputPrefab, ComponentInputHolder);
        _uiInputs.Add(uiInput);
        uiInput.Init(name, onInputChanged, value, valueType);
    }

    private void UpdateDemolishTime(string name, int value)
    {
        Debug.Log($"Update {name}: {value}");
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
