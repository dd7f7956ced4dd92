/*
 * Central controller for the editor's UI panels. ChangeTab hides every panel through CloseAll,
 * passes the chosen EditorMode to the main controller, and locks the camera on every tab except
 * the scene editor; the Open methods then show each mode's panel. It also holds the current drag:
 * SetDraggedItem records the item and its source container, which drop targets read through
 * DraggedItem. The mod data passed to OpenSceneEditor is kept for the text events editor.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiEditorManager : MonoBehaviour
{
    public Color SelectedButtonColor;
    public Color DefaultButtonColor;
    public UiObjectsPaletteNavigation UiObjectsPaletteNavigation;
    public UiEditorObjectPalette UiEditorObjectsPalette;
    public UiItemDragged UiDraggedItem;
    public IEditorItemContaier DraggedItemContainer;
    public UiItemToolTip UiItemTooltip;
    public _UiEconomyEditor _UiEconomyEditor;
    public _UiBastionEditor _UiBastionEditor;
    public UiEditorGeneralSettings UiEditorGeneralSettings;
    public UiObjectEditorButton UiObjectButtonPrefab;
    public UiTagInputField UiTagInputFieldPrefab;
    public UiTagInputFieldDisplay UiTagInputFieldDisplayPrefab;
    public UiTagInputFieldBuildingDisplay UiTagInputFieldBuildingDisplayPrefab;
    public UiInteractionIconSelectWindow UiInteractionIconSelectWindow;
    public UiRecipeDescriptionEditWindow UiRecipeDescriptionEditWindow;
    public UiTextEventSketchSelectWindow UiTextEventSketchSelectWindow;
    public UiBastionIconSelectWindow UiBastionIconSelectWindow;
    public UiModEditorCharacter UiModEditorCharacter;
    public UiEditorTextEvents UiEditorTextEvents;
    public UiTaskListEditor UiTodoEditor;
    public UiItemIconSelectWindow UiItemIconSelectWindow;
    public UiEditorSceneOptions UiEditorSceneOptions;
    public UiBaseEditorObjectsOptions UiEditorBaseOptionsPanelPrefab;
    public UiEditorHeaderOptions UiEditorCameraOptions;
    public UiNodeTriggerEditorWindow UiNodeTriggerEditorWindow;
    public UiMapMarkEditorWindow UiMapMarkEditorWindow;
    public UiMap UiMap;
    public UiEditorItemManage UiItemManage;
    public UiPropertiesPanel UiPropertiesPanel;
    [HideInInspector]
    public Vector3 OutOfViewPosition = new Vector3(5000f, 5000f, 0f);
    public Dropdown TabDropdown;
    public Transform GameViewButtonsHolder;
    public Transform WaypointLinesHolder;
    public Transform WaypointPathsHolder;
    public GameObject ScreenBlock;
    public GameObject MainUi;
    public GameObject UiHeader;
    public GameObject UiTerrainEditHolder;
    public UiInteractionButton UiMapButton;
    public Canvas Canvas;
    public InputField ModName;
    /// <summary>
    /// Set only by OpenSceneEditor and read by OpenTextEventsEditor, which loads whatever data was
    /// last passed there.
    /// </summary>
    private ModData _modData;
    public Text SceneEditModeButtonText;
    public GameObject UiClickMask;
    public UiEditorMenuOptions UiEditorMenuOptions;
    public UiDraggedBuilding UiDraggedBuilding;
    public UiTodoRequirementEditWindow UiRequirementEditWindowPrefab;
    private UiTodoRequirementEditWindow _uiRequirementEditWindow;
    public UiWindowBastion UiWindowBastion;
    public UiBastionBattle UiBastionBattle;

    /// <summary>
    /// Item being dragged. When it is null, DropItemToContainer and TryToDeleteItem return early.
    /// </summary>
    public Item DraggedItem { get; set; }
    public ItemInfo DraggedItemInfoForCrafting { get; set; }
    public UiEditorItemPropertiesWindow UiEditorPropertiesWindow { get; set; }

    public void OpenMenuOptions()
    {
        this.UiEditorMenuOptions.OpenWindow();
    }

    public void SceneEditModeButtonClick()
    {
        EditorSTF.MainController.SceneEditModeSetState(!EditorSTF.MainController.IsSceneEditModeOn);
    }

    public void SetWaypointLinesAndPathsHoldersActive(bool state)
    {
        this.WaypointLinesHolder.gameObject.SetActive(state);
        this.WaypointPathsHolder.gameObject.SetActive(state);
    }

    public void HideOrShowButtons(bool state)
    {
        this.GameViewButtonsHolder.gameObject.SetActive(state);
    }

    /// <summary>
    /// Instantiates the options prefab under the given holder and initializes it with the speakers.
    /// The new instance is returned to the caller.
    /// </summary>
    public UiBaseEditorObjectsOptions InitUiEditorBaseOptionsPanel(
        List<ObjectSpeaker> speakers,
        Transform holder)
    {
        UiBaseEditorObjectsOptions editorObjectsOptions = Instantiate<UiBaseEditorObjectsOptions>(this.UiEditorBaseOptionsPanelPrefab, holder);
        editorObjectsOptions.Init(speakers);
        return editorObjectsOptions;
    }

    /// <summary>
    /// Sets the item and its source container together, so TryToDeleteItem removes the item from
    /// the container it was dragged from.
    /// </summary>
    public void SetDraggedItem(Item item, IEditorItemContaier itemContainer)
    {
        this.DraggedItem = item;
        this.DraggedItemContainer = itemContainer;
        this.UiDraggedItem.SetItem(item, true);
    }

    /// <summary>
    /// Hides the dragged visual and asks the source container to remove the item. DraggedItem and
    /// DraggedItemContainer keep their values afterward.
    /// </summary>
    public void TryToDeleteItem()
    {
        Debug.Log("try to delete");
        if (this.DraggedItem == null)
            return;
        this.UiDraggedItem.transform.position = this.OutOfViewPosition;
        this.DraggedItemContainer.RemoveItem(this.DraggedItem);
    }

    /// <summary>
    /// Stores the mod data, shows the scene editing panels and hides MainUi. Map button listeners
    /// are cleared before one is added, so opening the scene editor again does not stack
    /// OpenMapPreview handlers.
    /// </summary>
    public void OpenSceneEditor(ModData data)
    {
        this._modData = data;
        this.UiEditorSceneOptions.SetActive(true);
        this.HideOrShowButtons(true);
        this.UiHeader.SetActive(true);
        this.UiMapButton.gameObject.SetActive(true);
        this.MainUi.SetActive(false);
        this.UiObjectsPaletteNavigation.SetActive(true);
        EditorSTF.PropertiesPanelController.SetActive(true);
        this.UiEditorCameraOptions.gameObject.SetActive(true);
        EditorSTF.UiEditorManager.UiObjectsPaletteNavigation.Refresh();
        this.UiMapButton.SetButtonSprites(StaticTagFinder.IODatabase.MapButtonIcon);
        this.UiMapButton.InitTooltip("Open game map");
        this.UiMapButton.Button.onClick.RemoveAllListeners();
        this.UiMapButton.Button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OpenMapPreview));
    }

    /// <summary>
    /// Opens or closes the map depending on whether its holder is active right now.
    /// </summary>
    public void OpenMapPreview()
    {
        if (this.UiMap.MapHolder.activeSelf)
            this.UiMap.CloseDebugMap();
        else
            this.UiMap.OpenDebugMap();
    }

    public void ChangeTab(int tabNumber)
    {
        this.CloseAll();
        if (tabNumber == 0)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.SceneEditor);
        else if (tabNumber == 1)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.CharacterEditor);
        else if (tabNumber == 2)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.ItemsAndCraftingEditor);
        else if (tabNumber == 3)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.TextEventsEditor);
        else if (tabNumber == 4)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.TodoEditor);
        else if (tabNumber == 5)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.BastionEditor);
        else if (tabNumber == 6)
            EditorSTF.MainController.ChangeEditorMode(EditorMode.GeneralSettings);
        else
            EditorSTF.MainController.ChangeEditorMode(EditorMode.None);
        if (tabNumber == 0)
            EditorSTF.EditorCameraGizmoController.UnlockCamera();
        else
            EditorSTF.EditorCameraGizmoController.BlockCamera();
    }

    /// <summary>
    /// Panels are shown before TryInitHeader runs. If it returns false, the editor stays visible
    /// but no tab is opened.
    /// </summary>
    public void OpenCharactersEditor(int characterIndex = 0)
    {
        EditorSTF.PropertiesPanelController.SetActive(false);
        this.MainUi.SetActive(true);
        this.UiModEditorCharacter.gameObject.SetActive(true);
        this.UiModEditorCharacter.UiCharactersHeader.gameObject.SetActive(true);
        if (!this.UiModEditorCharacter.TryInitHeader())
            return;
        this.UiModEditorCharacter.OpenCurrentTab();
    }

    /// <summary>
    /// Unlike OpenCharactersEditor, this hides MainUi and leaves the header untouched.
    /// </summary>
    public void OpenCharacters3DEditor()
    {
        this.MainUi.SetActive(false);
        this.UiModEditorCharacter.gameObject.SetActive(true);
    }

    /// <summary>
    /// This Open method and the bastion, general settings, text events and items ones follow one
    /// pattern: hide the properties panel, show MainUi, then open or initialize their editor.
    /// </summary>
    public void OpenTodoEditor()
    {
        EditorSTF.PropertiesPanelController.SetActive(false);
        this.MainUi.SetActive(true);
        this.UiTodoEditor.gameObject.SetActive(true);
        this.UiTodoEditor.Init();
        this.UiTodoEditor.ClearBrowser();
    }

    public void OpenBastionEditor()
    {
        EditorSTF.PropertiesPanelController.SetActive(false);
        this.MainUi.SetActive(true);
        EditorSTF._UiBastionEditor.OpenBastionEditor();
    }

    public void OpenGeneralSettings()
    {
        EditorSTF.PropertiesPanelController.SetActive(false);
        this.MainUi.SetActive(true);
        this.UiEditorGeneralSettings.OpenGeneralSettingsEditor();
    }

    public void OpenTextEventsEditor()
    {
        EditorSTF.PropertiesPanelController.SetActive(false);
        this.MainUi.SetActive(true);
        this.UiEditorTextEvents.gameObject.SetActive(true);
        this.UiEditorTextEvents.LoadMod(this._modData);
    }

    public void OpenItemsAndCraftingEditor()
    {
        EditorSTF.PropertiesPanelController.SetActive(false);
        this.MainUi.SetActive(true);
        this._UiEconomyEditor.Init();
    }

    /// <summary>
    /// Creates the window on first use as a child of this object and reuses that instance
    /// afterward. Each call reinitializes it with the new element, requirement and close callback.
    /// </summary>
    public void InitEditRequirement(
        TodoRequirement todoRequirement,
        TodoElement todoElement,
        Action actionOnClose)
    {
        if (_uiRequirementEditWindow == null)
            this._uiRequirementEditWindow = Instantiate<UiTodoRequirementEditWindow>(this.UiRequirementEditWindowPrefab, this.transform);
        this._uiRequirementEditWindow.Init(todoElement, todoRequirement, actionOnClose);
    }

    /// <summary>
    /// Hides or closes every editor panel and the map button, and closes the characters look
    /// controller, so ChangeTab starts from an empty screen.
    /// </summary>
    public void CloseAll()
    {
        this.UiEditorSceneOptions.SetActive(false);
        this.UiMapButton.gameObject.SetActive(false);
        EditorSTF.MainController.CharactersLookController.Close();
        this.UiModEditorCharacter.gameObject.SetActive(false);
        this.UiModEditorCharacter.UiCharactersHeader.gameObject.SetActive(false);
        this._UiEconomyEditor.gameObject.SetActive(false);
        this.UiEditorTextEvents.gameObject.SetActive(false);
        this.UiObjectsPaletteNavigation.SetActive(false);
        this.UiEditorCameraOptions.gameObject.SetActive(false);
        this.UiTodoEditor.gameObject.SetActive(false);
        this.UiEditorGeneralSettings.CloseGeneralSettingsEditor();
        this._UiBastionEditor.CloseBastionEditor();
        this._UiEconomyEditor.CloseWindow();
    }

    private void SetSceneEditModeButtonText(bool state)
    {
        this.SceneEditModeButtonText.text = state ? "Scene edit mode: ON" : "Scene edit mode: OFF";
    }

    /// <summary>
    /// Sets the static IsInputFieldActive flag on EditorHotkeysController, and DeselectInputField
    /// clears it.
    /// </summary>
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
