/*
 * A list entry for a building in the crafting workshops tab. It shows the model icon and the
 * tiered translated name, forwards select and delete to the tab, and acts as the drag source for
 * buildings. Starting a drag hands BuildingData to the shared dragged-building object, each drag
 * event moves that object to the mouse position, and ending the drag stops it; drop fields read
 * the dragged building from there.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiBuildingSelectItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Sprite DefaultFrame;
    public Sprite HighlightedFrame;

    public Image TargetGraphic;
    public Image ModelImage;
    public TextMeshProUGUI Text;

    private UiCraftingWorkshopsTab _controller;
    public BuildingBaseData BuildingData { get; private set; }

    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        // Setting IsSelected also swaps the frame sprite, so the selection and the highlight stay
        // in step. Calling SetHighlight alone changes only the frame.
        set
        {
            _isSelected = value;
            SetHighlight(value);
        }
    }

    public void Init(BuildingBaseData buildingData, UiCraftingWorkshopsTab controller)
    {
        _controller = controller;
        BuildingData = buildingData;

        var tex = StaticTagFinder.IODatabase.GetModelIconForPath(BuildingData.ModelPath);

        // When no icon is found for the model path, the prefab's sprite is kept.
        if (tex != null)
        {
            ModelImage.sprite = tex;
        }

        UpdateName();
    }

    public void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init
        (
            () => _controller.DeleteBuilding(BuildingData),
            $"Are you sure you want to delete \"{Text.text.TrimEnd(' ')}\"? (It cannot be undone)"
        );
    }

    public void UpdateName()
    {
        Text.text = BuildingData.GetTranslatedNameWithTier();
    }

    public void SetHighlight(bool state)
    {
        TargetGraphic.sprite = state ? HighlightedFrame : DefaultFrame;
    }

    public void SelectBuilding()
    {
        _controller.SelectBuilding(BuildingData);
    }

    public void StartDrag()
    {
        Debug.Log("start drag event trigger");
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("OnBeginDrag");
        EditorSTF.UiEditorManager.UiDraggedBuilding.StartDragging(BuildingData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The shared dragged object follows Input.mousePosition, which is in screen pixels.
        EditorSTF.UiEditorManager.UiDraggedBuilding.transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        EditorSTF.UiEditorManager.UiDraggedBuilding.StopDragging();
    }
}
