/*
 * Scenario browser that lists local scenarios and Steam Workshop scenarios, for either the editor
 * (edit or create a scenario) or the game menu (start a scenario or browse the workshop).
 * InitWindowAs sets the mode and calls RefreshModList, which turns the loaded local main modules
 * into buttons and asks the workshop manager to check subscriptions. Workshop buttons are built by
 * InitSteamEditorButtons. Each rebuild destroys the old buttons first, and UpdatePanelsVisibility
 * shows each panel only when it has buttons and shows an empty text when neither panel has any.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Steamworks;

public class UiModSelector : MonoBehaviour
{

	public UiEditorNewScenarioWindow UiEditorCreateNewScenarioWindowPrefab;
	public RectTransform YourScenariosPanel;
	public RectTransform YourScenariosContentHolder;
	public RectTransform WorkshopScenariosPanel;
	public RectTransform WorkshopScenariosContentHolder;
	
	public TextMeshProUGUI EmptyDescriptionText;

	public TextMeshProUGUI CreateScenarioButtonText;

	public UiModButton UiScenarioPresenterPrefab;
	
	public Button CreateScenarioButton;
	public Button BackButton;
	public Button CloseButton;
	
	public const string STEAM_WORKSHOP_URL = "https://steamcommunity.com/workshop/browse/?appid=YOUR_STEAM_APP_ID";

	private bool _isEditorWindow { get; set; }

	private UiEditorNewScenarioWindow uiEditorNewScenarioWindow_;

	/// <summary>
	/// Created under the main canvas on first use and reused afterwards.
	/// </summary>
	private UiEditorNewScenarioWindow _uiEditorNewScenarioWindow
	{
		get
		{
			if (uiEditorNewScenarioWindow_ == null)
			{
				uiEditorNewScenarioWindow_ = Instantiate(UiEditorCreateNewScenarioWindowPrefab, StaticTagFinder.MainCanvas.transform,
					false);
			}
			
			return uiEditorNewScenarioWindow_;
		} 
	}
	
	private List<UiModButton> _localModButtons = new List<UiModButton>();
	private List<UiModButton> _steamModButtons = new List<UiModButton>();

	private List<MainModule> _mainModModules = new List<MainModule>();
	private List<SteamWorkshopModData> _steamMods = new List<SteamWorkshopModData>();

	private void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy, so the handler stays attached while the
		// panel is inactive.
		StaticTagFinder.SteamWorkshopManager.OnScenarioUnsubscribed += OnScenarioUnsubscribedHandler;
	}

	private void OnDestroy()
	{
		StaticTagFinder.SteamWorkshopManager.OnScenarioUnsubscribed -= OnScenarioUnsubscribedHandler; 
	}

	public void InitWindowAs(bool editor)
	{
		_isEditorWindow = editor;
		
		CreateScenarioButtonText.text = editor ? LanguageManager.Translate("GuiScenarioEditor_CreateScenario") : LanguageManager.Translate("TagGuiBrowseWorkshop");
		// Shown in editor mode, or in game mode only when Steam is initialised.
		CreateScenarioButton.gameObject.SetActive(editor || SteamManager.Initialized);
		
		RefreshModList();
		gameObject.SetActive(true);
	}

	private void RefreshModList()
	{
		List<MainModule> loadedMainModules;
		// On a failed load, the old local buttons are cleared and the panels updated here, because
		// only InitLocalModButtons does that on success.
		if (SiegeModSaver.LoadAllMainModModulesFromFile(out loadedMainModules))
		{
			InitLocalModButtons(loadedMainModules);
		}
		else
		{
			DestroyLocalModButtons();
			UpdatePanelsVisibility();
		}
		
		if (SteamManager.Initialized)
		{
			// The workshop list is rebuilt through InitSteamEditorButtons, not here.
			StaticTagFinder.SteamWorkshopManager.CheckAndDownloadSubscribedScenarios();
		}
		else
		{
			DestroySteamModButtons();
			UpdatePanelsVisibility();
		}
	}

	#region Local Mod buttons callbacks

	private void DeleteModWithConfirmation(string fullPathToMod)
	{
		StaticTagFinder.UiWindowDecision.Init(
			() =>
			{
				// The list is reloaded only when the deletion reports success.
				if (SiegeModSaver.DeleteMod(fullPathToMod))
				{
					RefreshModList();
				}
			}, $"Do you really want to delete scenario {fullPathToMod}?", null, null, true, false, false);
	}

	private void LoadModOnMenuStart(string fullPathToMod)
	{
		ModData mod;
		if (SiegeModSaver.TryToLoadModWithPath(fullPathToMod, out mod))
		{
			LoadingManager.StartModdedGame(mod);
		}
		else
		{
			Debug.LogErrorFormat("Can't load mod \"{0}\"", fullPathToMod);
		}
	}
	
	#endregion

	

	public void UpdatePanelsVisibility()
	{
		bool containsLocalModules = _localModButtons.Count > 0;
		bool containsSteamModules = _steamModButtons.Count > 0;
		
		YourScenariosPanel.gameObject.SetActive(containsLocalModules);
		WorkshopScenariosPanel.gameObject.SetActive(containsSteamModules);

		EmptyDescriptionText.gameObject.SetActive(!containsLocalModules && !containsSteamModules);
	}
	
	public void InitLocalModButtons(List<MainModule> mainModules)
	{
		SiegeEditorMainController.IsModOpened = false;
		_mainModModules = mainModules;
        
		DestroyLocalModButtons();
		for (int i = 0; i < _mainModModules.Count; i++)
		{
			// Declared inside the loop, so each button's lambdas capture their own module.
			var mainModModule = _mainModModules[i];
			var modButton = Instantiate(UiScenarioPresenterPrefab, YourScenariosContentHolder);
            
			// In editor mode the edit button stores creation data for the module's path and loads
			// the editor scene behind the loading screen. In game mode it starts the scenario from
			// disk. The remove button asks for confirmation before deleting.
			modButton.Init(mainModModule.ScenarioTitle, mainModModule.ModName,_isEditorWindow,
				_isEditorWindow
					? new UnityAction(() =>
					{
						SiegeEditorMainController.ScenarioCreationData = new ScenarioCreationData(mainModModule.PathToLocalStorage);
						StaticTagFinder.LoadingScreen.ShowLoadingScreen(
							() => { SceneManager.LoadScene("SiegeEditor"); });
					})
					: (() => { LoadModOnMenuStart(mainModModule.PathToLocalStorage); }),
				() =>
				{
					DeleteModWithConfirmation(mainModModule.PathToLocalStorage);
				});

			_localModButtons.Add(modButton);
		}
		
		UpdatePanelsVisibility();
	}

	public void InitSteamEditorButtons(List<SteamWorkshopModData> data)
	{
		_steamMods = data;
		
		DestroySteamModButtons();
		for (int i = 0; i < _steamMods.Count; i++)
		{
			var workshopModData = _steamMods[i];
			var modButton = Instantiate(UiScenarioPresenterPrefab, WorkshopScenariosContentHolder);
            
			modButton.Init(workshopModData,_isEditorWindow,
				_isEditorWindow
					? new UnityAction(() =>
					{
						SiegeEditorMainController.ScenarioCreationData = new ScenarioCreationData(workshopModData);
						StaticTagFinder.LoadingScreen.ShowLoadingScreen(
							() => { SceneManager.LoadScene("SiegeEditor"); });
					})
					: (() =>
					{
						// The mod data is initialised on click, and if that fails an error is
						// logged and nothing starts.
						if (workshopModData.TryInitModData())
						{
							LoadingManager.StartModdedGame(workshopModData.ModData);
						}
						else
						{
							Debug.LogErrorFormat("Can't load workshop mod \"{0}\"", workshopModData.PublishedFileId_T);
						}
					}),
				() =>
				{
					// This asks the workshop manager to unsubscribe. The button itself is removed
					// in OnScenarioUnsubscribedHandler when that event fires.
					StaticTagFinder.SteamWorkshopManager.UnsubscribeWithConfirmation(workshopModData.PublishedFileId_T);
				});

			_steamModButtons.Add(modButton);
		}
		
		UpdatePanelsVisibility();
	}

	private void OnScenarioUnsubscribedHandler(PublishedFileId_t publishedFileId_T)
	{
		// Removes the first button whose SteamID matches and then stops, so the cached count is
		// never used after RemoveAt shortens the list.
		for (int i = 0, count = _steamModButtons.Count; i < count; i++)
		{
			var modButton = _steamModButtons[i];
			if (modButton.SteamID == publishedFileId_T)
			{
				Destroy(modButton.gameObject);
				_steamModButtons.RemoveAt(i);
				break;
			}
		}
		
		UpdatePanelsVisibility();
	}

	private void DestroyLocalModButtons()
	{
		for (int i = 0, count = _localModButtons.Count; i < count; i++)
		{
			Destroy(_localModButtons[i].gameObject);
		}
		
		_localModButtons.Clear();
	}

	private void DestroySteamModButtons()
	{
		for (int i = 0, count = _steamModButtons.Count; i < count; i++)
		{
			Destroy(_steamModButtons[i].gameObject);
		}
		
		_steamModButtons.Clear();
	}

	#region Buttons callbacks

	/// <summary>
	/// In editor mode this hides the panel and opens the new-scenario window. In game mode it opens
	/// the workshop page in the Steam overlay when Steam is up, or in the system browser otherwise.
	/// </summary>
	public void CreateNewModClick()
	{
		if (_isEditorWindow)
		{
			gameObject.SetActive(false);
			_uiEditorNewScenarioWindow.OpenWindow();
		}
		else if (SteamManager.Initialized)
		{
			SteamFriends.ActivateGameOverlayToWebPage(STEAM_WORKSHOP_URL);
		}
		else
		{
			Application.OpenURL(STEAM_WORKSHOP_URL);
		}
	}

	/// <summary>
	/// Returns to the left menu in editor mode, or to the new-game-plus window otherwise.
	/// </summary>
	public void BackButtonClick()
	{
		gameObject.SetActive(false);
		if (_isEditorWindow)
		{
			StaticTagFinder.MainMenu.LeftMenuHolder.gameObject.SetActive(true);
		}
		else
		{
			StaticTagFinder.MainMenu.ShowNewGamePlusWindow();
		}
	}

	public void CloseButtonClick()
	{
		// In game mode, closing also shuts the new-game-plus window instead of returning to it.
		if (_isEditorWindow)
		{
			BackButtonClick();
		}
		else
		{
			gameObject.SetActive(false);
			StaticTagFinder.UiNewGamePlus.CloseWindow();
		}
	}

	#endregion
}
