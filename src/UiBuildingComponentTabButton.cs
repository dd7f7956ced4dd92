/*
 * A tab button in the component editor. It keeps a building type and the editor window, forwards
 * select and delete for that type to the window, and shows whether it is selected by its colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBuildingComponentTabButton : MonoBehaviour
{
    public TextMeshProUGUI ButtonName;
    public Button Button;
    public Button DeleteButton;
    public Color SelectedColor;
    public Color NotSelectedColor;
    private BuildingType _buildingType;

    private UiBuildingComponentEditWindow _controller;

    public void Init(BuildingType type, UiBuildingComponentEditWindow controller)
    {
        _controller = controller;
        _buildingType = type;
        // BuildingType.None is the Main tab, labelled "Main", and its delete button is hidden.
        if (type == BuildingType.None)
        {
            ButtonName.text = "Main";
            DeleteButton.gameObject.SetActive(false);
        }
        else
        {
            ButtonName.text = _buildingType.ToString();
        }
    }

    public void SetSelectedColor(bool state)
    {
        Button.image.color = state ? SelectedColor : NotSelectedColor;
    }

    public void SelectComponentClick()
    {
        _controller.SelectComponent(_buildingType);
    }

    public void DeleteThisComponentClick()
    {
        // Deletion happens only after confirmation, and the prompt quotes this button's label.
        StaticTagFinder.UiWindowDecision.Init
        (
            () => _controller.DeleteComponent(_buildingType),
            $"Are you sure you want to delete \"{ButtonName.text}\" component? (It cannot be undone)"
        );
    }
}
