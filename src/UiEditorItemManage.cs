/*
 * A popup for choosing the amount when an item is added to a container or replaced in it. In
 * standard mode a slider picks a single amount from 1 to MaxStack; in random mode two text fields
 * hold a min–max range. Init picks the mode from whether the item is a RandomItem, moves the
 * window to the front and places it on screen, and sets the slider to its maximum. Accept removes
 * the original item unless a new one is being spawned, adds the item by id with the chosen range,
 * hides the popup and refreshes the properties panel when an existing item was edited.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEditorItemManage : MonoBehaviour
{
    public TextMeshProUGUI MaxText;
    public TextMeshProUGUI MinText;
    public TextMeshProUGUI AmountText;
    public Slider Slider;

    public TextMeshProUGUI ChangeModeButtonText;
    public GameObject RandomItemPanel;
    public TMP_InputField MinAmountTextField;
    public TMP_InputField MaxAmountTextField;

    private int _amount;
    private IEditorItemContaier _container;
    private Item _item;

    private int _minAmount;
    private int _maxAmount;

    private const int MAX_QUANTITY = 999;

    private bool _isRandomItem;
    private bool _spawnNewItem;

    private string _itemTag;

    private string _randomItemText = "Random";
    private string _standardItemText = "Standard";

    private Vector3 _offset = new Vector3(-100f, 20f);

    public void ChangeMode()
    {
        bool setRandom = !_isRandomItem;
        SetModeState(setRandom);
    }

    private void SetModeState(bool isRandom)
    {
        if (isRandom)
        {
            // The button label names the mode a click switches to.
            ChangeModeButtonText.text = _standardItemText;

            // Entering random mode resets the range to 0..MaxStack; for a RandomItem, Init then
            // replaces these values with the item's stored range.
            _minAmount = 0;
            _maxAmount = _item.MaxStack;

            MinAmountTextField.text = _minAmount.ToString();
            MaxAmountTextField.text = _maxAmount.ToString();

            SetSliderPanelVisibility(false);
        }
        else
        {
            ChangeModeButtonText.text = _randomItemText;

            SetSliderPanelVisibility(true);
        }

        _isRandomItem = isRandom;
    }

    private void SetSliderPanelVisibility(bool state)
    {
        Slider.gameObject.SetActive(state);
        RandomItemPanel.SetActive(!state);
    }

    public void Init(Item item, IEditorItemContaier container, bool spawnNewItem, string tag = "")
    {
        // Drawn last among its siblings, so the popup sits on top.
        transform.SetAsLastSibling();

        _itemTag = tag;
        _spawnNewItem = spawnNewItem;
        _item = item;

        // Must run before the RandomItem block below, otherwise that block's values would be
        // overwritten with the 0..MaxStack defaults.
        SetModeState(item is RandomItem);

        transform.position = Elvivia.Utilities.CameraUtility.CalculateOffsetOnScreen(EditorSTF.UiEditorManager.Canvas, _offset, (gameObject.transform as RectTransform).sizeDelta);
        _container = container;

        Slider.minValue = 1f;
        Slider.maxValue = item.MaxStack;
        Slider.value = Slider.maxValue;
        MaxText.text = item.MaxStack.ToString();
        MinText.text = "1";
        AmountText.text = item.MaxStack.ToString();

        if (item is RandomItem)
        {
            RandomItem randomItem = (RandomItem)item;

            MinAmountTextField.text = randomItem.MinAmount.ToString();
            MaxAmountTextField.text = randomItem.MaxAmount.ToString();

            _minAmount = randomItem.MinAmount;
            _maxAmount = randomItem.MaxAmount;
        }

        gameObject.SetActive(true);
    }

    public void Accept()
    {
        if (!_isRandomItem)
        {
            // The cast drops any fraction of the slider value.
            int amount = (int)Slider.value;

            if (!_spawnNewItem)
            {
                _container.RemoveItem(_item);
            }

            // In standard mode, min and max are both the slider amount.
            _container.AddItem(_item.Id, amount, amount, -1);
        }
        else
        {
            if (!_spawnNewItem)
            {
                _container.RemoveItem(_item);
            }

            _container.AddItem(_item.Id, _minAmount, _maxAmount, -1);
        }

        Hide();

        if (!_spawnNewItem)
        {
            EditorSTF.UiEditorManager.UiPropertiesPanel.Refresh(true);
        }
    }

    public void Decline()
    {
        Debug.Log("decline");
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SliderSetAmount(float value)
    {
        _amount = (int)value;
        AmountText.text = _amount.ToString();
    }

    public void UpdateInputRandomFieldMinValue(string input)
    {
        int minValueFromInput, maxValueFromInput;
        // A min value is accepted only if it is strictly less than the current max field, e.g.
        // with max "10", "4" is accepted and "10" is rejected; the field then shows the stored
        // _minAmount.
        if (ExtensionMethods.TryPositiveIntParse(input, out minValueFromInput) &&
            ExtensionMethods.TryPositiveIntParse(MaxAmountTextField.text, out maxValueFromInput) &&
            minValueFromInput < maxValueFromInput)
        {
            _minAmount = minValueFromInput;
        }

        MinAmountTextField.text = _minAmount.ToString();
    }

    public void UpdateInputRandomFieldMaxValue(string input)
    {
        int minAmountFromInput, maxValueFromInput;
        if (ExtensionMethods.TryPositiveIntParse(input, out maxValueFromInput) &&
            ExtensionMethods.TryPositiveIntParse(MinAmountTextField.text, out minAmountFromInput) &&
            minAmountFromInput < maxValueFromInput)
        {
            // A max value must exceed the min field and is capped at 999, e.g. with min 5, "2000"
            // stores 999 and "3" is rejected.
            _maxAmount = maxValueFromInput > MAX_QUANTITY ? MAX_QUANTITY : maxValueFromInput;
        }

        MaxAmountTextField.text = _maxAmount.ToString();
    }

    public void SelectInputField()
    {
        // Tells the hotkey controller that typing is in progress.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
