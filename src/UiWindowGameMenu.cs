/*
 * Runs the in-game escape menu: resume, load, options, finished tutorials, main menu and quit.
 * Start subscribes to the close events of the options, done-tutorials and load-game windows so the
 * menu can reopen when they close, and OnDestroy removes those handlers. Quit and main menu go
 * through the shared decision window with this menu as its start window, and the menu is masked
 * while that prompt is up.
 */
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UiWindowGameMenu : UiBaseWindow
{
    public string BackToMenuText;
    public string ExitGameText;

    private void Start()
    {
        Type = UiSelectableType;
        SubscribeToDisabler();

        StaticTagFinder.UiOptions.OnOptionsClosed += OnWindowOpenedFromEscMenuClosed;
        StaticTagFinder.WindowsManager.UiWindowDoneTutorials.OnDoneTutorialsClosed += OnWindowOpenedFromEscMenuClosed;
        StaticTagFinder.UiLoadGameWindow.OnLoadGameWindowClosed += NullOpen;
    }

    private void OnDestroy()
    {
        // The load-game window is null-checked before unsubscribing, unlike the other two event
        // sources.
        UnubsribeFromDisabler();
        StaticTagFinder.UiOptions.OnOptionsClosed -= OnWindowOpenedFromEscMenuClosed;
        StaticTagFinder.WindowsManager.UiWindowDoneTutorials.OnDoneTutorialsClosed -= OnWindowOpenedFromEscMenuClosed;
        if (StaticTagFinder.UiLoadGameWindow != null)
        {
            StaticTagFinder.UiLoadGameWindow.OnLoadGameWindowClosed -= NullOpen;
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void OpenThisWindow(Character Character)
    {
        WantToBeActive = true;
        ChangeActivity();
        // Opening always clears the mask that ExitGameClick and MainMenuClick set.
        MaskThisWindow(false);
    }

    private void NullOpen()
    {
        OpenWindow(null);
    }

    private void OnWindowOpenedFromEscMenuClosed()
    {
        if (!StaticTagFinder.WindowsManager.UiTutorial.WasDoneTutorialsWindowOpenWhenTutorialStarted)
        {
            OpenWindow(null);
        }
    }

    protected override void RefreshThisWindow()
    {
    }

    public void ExitGameClick()
    {
        MaskThisWindow(true);

        StaticTagFinder.UiWindowDecision.Init(
            // accept
            delegate {

                // In the editor no quit happens, so accepting there only affects the windows.
                if (!Application.isEditor)
                {
                    Application.Quit();
                }
                
            },
            ExitGameText, 
            null, 
            this, 
            true);
    }

    public void ResumeGameClick()
    {
        CloseWindow();
    }

    public void LoadGameClick()
    {
        CloseWindow();
        StaticTagFinder.UiLoadGameWindow.Open();
    }

    public void OptionsClick()
    {
        // The menu closes before the options window opens; closing the options later reopens the
        // menu through OnOptionsClosed.
        CloseWindow(null, true);
        StaticTagFinder.WindowsManager.UiWindowGameOptions.OpenWindow(null);
    }

    public void DoneTutorialsClick()
    {
        CloseWindow(null, true);
        StaticTagFinder.WindowsManager.UiWindowDoneTutorials.OpenWindow(null);
    }

    public void MainMenuClick()
    {
        MaskThisWindow(true);
        StaticTagFinder.UiWindowDecision.Init(
            // accept
            delegate {
                SceneManager.LoadScene("MenuStart");
            },
            BackToMenuText, 
            null, 
            this, 
            true);
    }

    public void GameMenuClick()
    {
        OpenWindow(null);
    }

    public void ResetTutorialClicked()
    {
        TutorialsManager.ResetTutorial();
    }
}
