/*
 * Drives the main menu scene: most button handlers hide the left menu, open a window and restore
 * the menu when that window reports it closed. Start resets global state through StaticTagFinder,
 * begins preloading the intro scene and hides a loading screen left over from gameplay. Close
 * handlers remove themselves from the window events so each opening subscribes once, and OnDestroy
 * drops subscriptions that outlive the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Image Logo;
    public Sprite DefaultLogo;
    public Sprite DemoLogo;

	public UiWindowMainMenuStartNewGame UiWindowMainMenuStartNewGame;

	public UiMainMenuControls UiMainMenuControls;

	public UiSoundOptions UiSoundOptions;

	public UiNGPlusSelectMap UiNGPlusSelectMap;

	public GameObject UiOptionsMask;

	public Transform ButtonsHolder;
	public Transform OptionsButtonsHolder;
	public GameObject LeftMenuHolder;

	public UiMenuStartButton[] UiMenuStartButtons;

	public UiLoadGameWindow UiLoadGameWindowHolder;

	public UiModSelector UiModSelectorPrefab;
	UiModSelector _uiModSelector;
	/// <summary>
	/// Created on first access under the main canvas and reused while it exists.
	/// </summary>
	public UiModSelector UiModSelector
	{
		get
		{
			if (_uiModSelector == null)
				_uiModSelector = Instantiate(UiModSelectorPrefab, StaticTagFinder.MainCanvas.transform, false);
			return _uiModSelector;
		}
	}


	public UiCredits UiCredits;

	string _exitGameTextTag = "GuiMainMenuExitGameConfirmation";

	void Start()
	{
		Debug.LogFormat("Application version: {0}.", Application.version);
	    Logo.sprite = PetsManager.IsPtaki ? DemoLogo : DefaultLogo;

	    StaticTagFinder.SceneLoader.OnSceneChanged += OnSceneChanged;
		// Resets time scale to 1 so menu animations and timers run at normal speed whatever the
		// previous scene set.
		Time.timeScale = 1f;
		// References cached from the previous scene are dropped before the managers below are
		// used.
		StaticTagFinder.NullAllReferences();
		StaticTagFinder.ControlsManager.ClearManager();
		// The intro starts loading now with activation held, so starting it later only has to
		// activate it.
		StaticTagFinder.SceneLoader.PreloadScene("IntroScene");
		
        // The event is static and outlives this menu; OnDestroy unsubscribes.
        UiLoadGameWindow.OnSessionRemoved -= UpdateMainMenuButtons;
		// Removing before adding keeps this menu at one subscription.
		UiLoadGameWindow.OnSessionRemoved += UpdateMainMenuButtons;
		//jeżeli wchodzimy z gameplayu, ukrywamy plansze ładowania
		if (StaticTagFinder.LoadingScreen.IsOnScreen)
		{
			StaticTagFinder.LoadingScreen.Hide(null);
		}
	}

    void OnDestroy()
    {
		StaticTagFinder.SceneLoader.OnSceneChanged -= OnSceneChanged;
		UiLoadGameWindow.OnSessionRemoved -= UpdateMainMenuButtons;
		if (UiLoadGameWindowHolder != null)
		{
			UiLoadGameWindowHolder.OnLoadGameWindowClosed -= OnLoadGameWindowClosed;
		}
    }

	//Kliknięcie kontynuuj
	public void ContinueGameClick()
    {
		ConsistentDataSaveGameRow loadedData = null;
	    
        // A save that fails to read is logged and treated like no save, so the player gets the
        // no-game dialog instead of an exception.
        try
	    {
	        loadedData = StaticTagFinder.SaveGameSystem.GetConsistantData(StaticTagFinder.SaveGameSystem.FileManager.GetLoadGameFileNameFullPath);
	    }
	    catch (Exception e)
	    {
            Debug.LogErrorFormat("Save corrupted on continue. Path: {0}, Exeption: {1}", StaticTagFinder.SaveGameSystem.FileManager.GetLastSaveSessionIniFullPath, e.ToString());
        }
	    
		if (loadedData != null)
		{
            StaticTagFinder.SaveGameSystem.ContinueGame();
        }
	    else
	    {
	        // Accept-only notice with an empty callback; the menu stays as it is.
	        StaticTagFinder.UiWindowDecision.Init(() => { }, "GuiSaveNoGameToContinue", acceptOnly: true);
	    }
	}
	
	/// <summary>
	/// Sets all main buttons to proper interactivity
	/// </summary>
	public void UpdateMainMenuButtons()
	{
		// Each button rechecks its own state; this also runs whenever a save session is removed.
		for (int i = 0; i < UiMenuStartButtons.Length; i++)
		{
			UiMenuStartButtons[i].UpdateButtonInteractivity();
		}
	}

    /// <summary>
    /// Klikniecie New Game+
    /// </summary>
    public void TryToStartNewGameClicked()
    {
        ShowNewGamePlusWindow();
    }

    public void ShowNewGamePlusWindow()
    {
        StaticTagFinder.UiNewGamePlus.ShowWindow(OnNewGamePlusWindowClosed);
        LeftMenuHolder.gameObject.SetActive(false);
    }

    void OnNewGamePlusWindowClosed()
    {
        StaticTagFinder.UiNewGamePlus.OnWindowClosed -= OnNewGamePlusWindowClosed;
        // The handler removes itself, so the menu is restored once per window opening.
        LeftMenuHolder.gameObject.SetActive(true);
    }


	//uruchamiamy nową sesję
	public void NewGameClick()
	{
		AnalyticsManager.AddScenarioChoosenSettings(StaticTagFinder.StartingGameSettingsManager.StartingGameSettings);
		StaticTagFinder.GameManager.RequestNewGame();

	}

	public void LoadGameClick()
	{
		LeftMenuHolder.SetActive(false);
		// Subscribed on every opening and removed in OnLoadGameWindowClosed, so repeated openings
		// never stack handlers.
		UiLoadGameWindowHolder.OnLoadGameWindowClosed += OnLoadGameWindowClosed;
		UiLoadGameWindowHolder.Open();
	}

	void OnLoadGameWindowClosed()
	{
		LeftMenuHolder.SetActive(true);
		UiLoadGameWindowHolder.OnLoadGameWindowClosed -= OnLoadGameWindowClosed;
	}

	public void BackToMainMenu()
	{
		ButtonsHolder.gameObject.SetActive(true);
		OptionsButtonsHolder.gameObject.SetActive(false);
	}

	public void NewModdedGameClick()
	{
		SiegeModSaver.LoadAllModsFromFile(out List<ModData> mods);
	}

	public void EditorClick()
	{
		LeftMenuHolder.SetActive(false);
		UiModSelector.InitWindowAs(true);
	}

	public void OptionsClick()
	{
		LeftMenuHolder.SetActive(false);
		StaticTagFinder.WindowsManager.UiWindowGameOptions.OpenWindow(null);
		// Subscribed after opening; OnOptionsClosed removes itself when the window closes.
		StaticTagFinder.WindowsManager.UiWindowGameOptions.OnOptionsClosed += OnOptionsClosed;
	}

	void OnOptionsClosed()
	{
		StaticTagFinder.WindowsManager.UiWindowGameOptions.OnOptionsClosed -= OnOptionsClosed;
		LeftMenuHolder.SetActive(true);
	}

	public void CreditsClick()
	{
		LeftMenuHolder.SetActive(false);
		UiCredits.AnimateCredits(null, true);
	}

	public void OnCreditsEnd()
	{
		// Pairs with CreditsClick, bringing the menu back and hiding the credits.
		LeftMenuHolder.SetActive(true);
		UiCredits.gameObject.SetActive(false);
	}

	public void ExitGameClick()
	{
		LeftMenuHolder.SetActive(false);
		// Confirming quits the application; cancelling only shows the menu again.
		StaticTagFinder.UiWindowDecision.Init(() => { ExitGame(); }, _exitGameTextTag, () => { LeftMenuHolder.SetActive(true); });
	}

	void OnSceneChanged()
	{
		// Runs on every scene change while this menu exists, clearing base game data held by
		// LoadingManager.
		LoadingManager.NullBaseGameData();
	}

	void ExitGame()
	{
		// Application.Quit has no effect in the Unity editor.
		Application.Quit();
	}
	
}
