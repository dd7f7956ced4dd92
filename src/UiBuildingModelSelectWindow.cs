/*
 * A palette window for choosing a building model, shared by the main edit tab and the repair edit
 * tab. Init records the calling tab and rebuilds one palette item per model in the IO database. A
 * chosen model path is sent back to that tab, and closing tells it to close the window and then
 * clears both caller references.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;

public class UiBuildingModelSelectWindow : MonoBehaviour
{
    private UiMainEditTab _controller;
    private UiRepairEditTab _repairController;

    private bool _isMainModel;
    private List<UiEditorObjectPaletteItem> _uiItems = new List<UiEditorObjectPaletteItem>();

    public UiEditorObjectPaletteItem UiPaletteItemPrefab;
    public Transform ModelsHolder;

    private List<BuildingBaseData> _buildingsData => EditorSTF.ModData.BuildingsData;

    /// <summary>
    /// Each Init replaces the earlier palette items with one for every model.
    /// </summary>
    public void Init(RepairComponentData repairComponent, UiRepairEditTab repairController)
    {
        _repairController = repairController;
        InitItems();
    }

    public void Init(BuildingBaseData selectedBuilding, UiMainEditTab controller, bool isMainModel)
    {
        _isMainModel = isMainModel;
        _controller = controller;
        InitItems();
    }

    private void InitItems()
    {
        // The null check skips items whose Unity objects have already been destroyed, since those
        // compare equal to null.
        foreach (var oldItem in _uiItems)
        {
            if (oldItem != null)
            {
                Destroy(oldItem.gameObject);
            }
        }
        _uiItems.Clear();

        var buildingModels = StaticTagFinder.IODatabase.BuildingModels;
        for (int i = 0; i < buildingModels.Count; i++)
        {
            var item = Instantiate(UiPaletteItemPrefab, ModelsHolder);
            _uiItems.Add(item);
            // Each item gets the model's path and this window, so clicking it comes back through
            // SelectBuildingModel.
            item.Init(buildingModels[i].Path, this);
        }
    }

    public void SelectBuildingModel(string modelPath)
    {
        // The main-tab caller takes precedence. _isMainModel tells it which model slot the path is
        // for.
        if (_controller != null)
        {
            _controller.SelectModel(modelPath, _isMainModel);
        }
        else if (_repairController != null)
        {
            _repairController.SelectModel(modelPath);
        }

        CloseWindow();
    }

    public void CloseWindow()
    {
        if (_controller != null)
        {
            _controller.CloseModelSelectWindow();
        }
        else if (_repairController != null)
        {
            _repairController.CloseModelSelectWindow();
        }

        // Clearing both references means the next Init starts with only its own caller set, and a
        // second close call does nothing.
        _controller = null;
        _repairController = null;
    }
}
