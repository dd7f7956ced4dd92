/*
 * Pop-up editor menu for save, save as, publish, test, exit and quit. The game is paused while it
 * is open. Button availability is recalculated on enable and whenever SiegeModSaver reports a save
 * to app data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiEditorMenuOptions : UiEditorPopUpWindow
{
    public bool IsOpen;
    public Button SaveButton;
    public Button PublishButton;
    public UiEditorSaveAsWindow UiSaveAsWindow;
    public UiPublicToWorkshopWindow UiPublishToWorkshopWindow;
    public UiTextTooltip SaveButtonInactiveTooltip;
    public UiTextTooltip PublishButtonInactiveTooltip;

    private void Awake()
    {
        // Subscribes to a static event, so the handler is removed again in OnDestroy.
        SiegeModSaver.OnScenarioSavedToAppData += RefreshButtonActivity;
    }

    private void OnDestroy()
    {
        SiegeModSaver.OnScenarioSavedToAppData -= RefreshButtonActivity;
    }

    private void OnEnable()
    {
        RefreshButtonActivity();
    }

    /// <summary>
    /// Saving is disabled for workshop mods. Publishing needs a non-workshop mod with a non-empty
    /// local storage path, and the publish button is hidden unless Steam is initialized. Each
    /// tooltip is enabled exactly when its button is not interactable.
    /// </summary>
    private void RefreshButtonActivity()
    {
        bool isSteamWorkshopMod = EditorSTF.ModData.IsSteamWorkshopMod;
        bool canPublishMod = !isSteamWorkshopMod && !string.IsNullOrEmpty(EditorSTF.ModData.MainModule.PathToLocalStorage);

        this.SaveButton.interactable = !isSteamWorkshopMod;
        this.SaveButtonInactiveTooltip.enabled = isSteamWorkshopMod;

        this.PublishButton.interactable = canPublishMod;
        this.PublishButtonInactiveTooltip.enabled = !canPublishMod;
        this.PublishButton.gameObject.SetActive(SteamManager.Initialized);
    }

    public void OpenWindow()
    {
        this.gameObject.SetActive(true);
        InitScreenBlock();
        // The time scale and camera are restored by CloseWindow, which sets timeScale back to 1
        // and unlocks the camera.
        Time.timeScale = 0f;
        EditorSTF.EditorCameraGizmoController.BlockCamera();
        IsOpen = true;
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        Time.timeScale = 1f;
        EditorSTF.EditorCameraGizmoController.UnlockCamera();
        IsOpen = false;
    }

    /// <summary>
    /// Saves using the previously recorded name, then records the current ModName as the old name
    /// for the next save.
    /// </summary>
    public void SaveClick()
    {
        SiegeModSaver.OverrideMod(EditorSTF.ModData, EditorSTF.MainController.OldModName);
        EditorSTF.MainController.UpdateOldModeName(EditorSTF.ModData.ModName);
    }

    public void SaveAsClick()
    {
        this.CloseWindow();
        this.UiSaveAsWindow.OpenWindow(EditorSTF.ModData.ModName);
    }

    public void PublishClick()
    {
        this.CloseWindow();
        this.UiPublishToWorkshopWindow.OpenWindow();
    }

    public void TestClick()
    {
        SiegeEditorMainController.IsTest = true;
        LoadingManager.StartModdedGame(EditorSTF.ModData);
    }

    public void ExitClick()
    {
        // Only after the user confirms is the loading screen shown and the MenuStart scene loaded.
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            StaticTagFinder.LoadingScreen.ShowLoadingScreen(() =>
            {
                SceneManager.LoadScene("MenuStart");
            });
        }, "Unsaved progress will be lost. Do you wish to continue?", null, null, true, false, false);
    }

    public void CloseGameClick()
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            Application.Quit();
        }, "Unsaved progress will be lost. Do you wish to continue?", null, null, true, false, false);
    }

    public void BackClick()
    {
        this.CloseWindow();
    }
}
