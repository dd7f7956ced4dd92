/*
 * A drop target for a building dragged in the editor. Which Init overload ran decides its role. In
 * the upgrade tab it sets the dragged building as the selected building's next upgrade. In the
 * workshop tab it adds the dragged building's id to the workshop. In both cases the owning tab is
 * re-initialised to show the change.
 */
using static EditorSTF;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiBuildingDropField : MonoBehaviour, IDropHandler
{
    private UiUpgradeEditTab _upgradecontroller;
    private UiWorkshopEditTab _workshopController;

    private BuildingBaseData _selectedBuilding;

    public void Init(BuildingBaseData selectedBuilding, UiUpgradeEditTab controller)
    {
        _selectedBuilding = selectedBuilding;
        _upgradecontroller = controller;
    }

    public void Init(BuildingBaseData selectedBuilding, UiWorkshopEditTab controller)
    {
        _selectedBuilding = selectedBuilding;
        _workshopController = controller;
    }

    public void OnDrop(PointerEventData eventData)
    {
        var draggedBuilding = EditorSTF.UiEditorManager.UiDraggedBuilding.DraggedBuilding;

        // The upgrade role is checked first, so it wins if both Inits were called. A drop does
        // nothing when no building is being dragged or, for the upgrade role, when the selected
        // building has no Upgrade component.
        if (_upgradecontroller != null)
        {
            if (_selectedBuilding.HasComponent(BuildingType.Upgrade, out var componentData) && draggedBuilding != null)
            {
                // The cast assumes the Upgrade component is stored as UpgradeComponentData.
                var upgradeComponent = (UpgradeComponentData)componentData;
                upgradeComponent.NextBuildingId = EditorSTF.UiEditorManager.UiDraggedBuilding.DraggedBuilding.Id;
                _upgradecontroller.Init(_selectedBuilding);
            }
        }
        else if (_workshopController != null && draggedBuilding != null)
        {
            _workshopController.AddBuilding(draggedBuilding.Id);
            _workshopController.Init(_selectedBuilding);
        }
    }
}
