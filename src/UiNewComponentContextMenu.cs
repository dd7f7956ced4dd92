/*
 * A context menu of building component types that can be added. Init shows the menu on top, binds
 * the building and the edit window, and builds the buttons. Choosing a type passes it to the
 * window's AddNewComponent. A right click, or a left click away from a button, hides the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiNewComponentContextMenu : MonoBehaviour
{
    public UiBuildingContextMenuButton UiButtonPrefab;
    public Transform ButtonsHolder;

    /// <summary>
    /// While this is true, a left click does not close the menu.
    /// </summary>
    public bool IsMouseOnButton;

    private BuildingBaseData _buildingData;
    private UiBuildingComponentEditWindow _controller;

    private List<UiBuildingContextMenuButton> _uiButtons = new List<UiBuildingContextMenuButton>();
    /// <summary>
    /// The list order is the button order. Index i in _uiButtons matches index i here, so the two
    /// lists must stay aligned.
    /// </summary>
    private List<BuildingType> _availableComponents = new List<BuildingType>()
    {
        BuildingType.ActiveCrafting,
        BuildingType.Workshop,
        BuildingType.Trebuchet,
        BuildingType.PassiveCrafting,
        BuildingType.Upgrade,
        BuildingType.Repair,
        BuildingType.EatingPlace,
        BuildingType.Dormitory,
        BuildingType.AnimalRoom,
        BuildingType.RatTrap,
        BuildingType.Water,
        BuildingType.Rummage,
        BuildingType.Dismantle,
        BuildingType.Pantry
    };

    private void Update()
    {
        // Mouse button 1 is the right button, so a right click closes the menu even over a button.
        if (Input.GetMouseButtonDown(1) || (Input.GetMouseButtonDown(0) && !IsMouseOnButton))
        {
            CloseContextMenu();
        }
    }

    public void SelectNewComponent(BuildingType buildingType)
    {
        _controller.AddNewComponent(buildingType);
    }

    public void CloseContextMenu()
    {
        gameObject.SetActive(false);
    }

    public void Init(BuildingBaseData buildingData, UiBuildingComponentEditWindow controller)
    {
        gameObject.SetActive(true);
        // Moving the menu to the last sibling draws it above the other children of its parent.
        transform.SetAsLastSibling();

        _controller = controller;
        _buildingData = buildingData;

        GenerateButtons();
    }

    private void GenerateButtons()
    {
        // Buttons are created only on the first opening and reused after that.
        if (_uiButtons.Count == 0)
        {
            for (int i = 0; i < _availableComponents.Count; i++)
            {
                UiBuildingContextMenuButton button = Instantiate(UiButtonPrefab, ButtonsHolder);
                button.Init(_availableComponents[i], this);

                _uiButtons.Add(button);
            }
        }

        for (int i = 0; i < _uiButtons.Count; i++)
        {
            // A type the building already has is disabled. For example, if the building has a
            // Workshop, the Workshop button is not interactable.
            _uiButtons[i].SetInteractable(!_buildingData.HasComponent(_availableComponents[i]));
            // The pointer-exit handler runs on every button at each opening, with null event data.
            _uiButtons[i].OnPointerExit(null);
        }
    }
}
