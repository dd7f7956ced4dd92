/*
 * An entry in the new-component context menu. Clicking it hands its building type to the menu and
 * then closes the menu. Hovering highlights the entry and reports through IsMouseOnButton whether
 * the pointer is over a button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiBuildingContextMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Button Button;
    public Text ButtonText;
    public Color SelectedColor;
    public Color NotSelectedColor;
    public Image HighlightImage;

    private BuildingType _buildingType;
    private UiNewComponentContextMenu _controller;

    public void Init(BuildingType buildingType, UiNewComponentContextMenu controller)
    {
        ButtonText.text = buildingType.ToString();
        _buildingType = buildingType;
        _controller = controller;
    }

    public void SelectComponent()
    {
        // The selection is handed over before the menu is closed.
        _controller.SelectNewComponent(_buildingType);
        _controller.CloseContextMenu();
    }

    public void SetInteractable(bool state)
    {
        Button.interactable = state;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetHighlightActive(true);
        _controller.IsMouseOnButton = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetHighlightActive(false);
        _controller.IsMouseOnButton = false;
    }

    private void SetHighlightActive(bool state)
    {
        // The selected colour shows only while the pointer is over the entry and the button is
        // interactable. A disabled entry keeps the normal colour even under the pointer.
        HighlightImage.color = state && Button.interactable ? SelectedColor : NotSelectedColor;
    }
}
