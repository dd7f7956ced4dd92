// The scene SiegeMainScene: the game menu's own buttons (Esc opens it): resume, load, options, back to the main menu, exit;
// the load window's rows are the main menu's (a game folder with its day list, Load and Remove).
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>Builds the game menu's buttons after the wiring.</summary>
        static void GameMenu()
        {
            UiWindowGameMenu menu = Object.FindObjectOfType<UiWindowGameMenu>();
            menu.BackToMenuText = "GuiGameMenuBackToMenuConfirmation";
            menu.ExitGameText = "GuiMainMenuExitGameConfirmation";
            Make.Button(menu.transform, "ResumeButton", menu.ResumeGameClick);
            Make.Button(menu.transform, "LoadButton", menu.LoadGameClick);
            Make.Button(menu.transform, "OptionsButton", menu.OptionsClick);
            Make.Button(menu.transform, "MainMenuButton", menu.MainMenuClick);
            Make.Button(menu.transform, "ExitButton", menu.ExitGameClick);
            Object.FindObjectOfType<UiLoadGameWindow>().UiSingleSavedItemPrefab = MenuStartScene.SavedGameRow().GetComponent<UiSingleSavedItem>();
        }
    }
}
