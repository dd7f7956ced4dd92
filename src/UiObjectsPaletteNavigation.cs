/*
 * Tab bar for the object palette: each button opens its palette type in the shared palette window,
 * then recolors the buttons so the current type is white. While the navmesh validation palette is
 * open, the type buttons only recolor and don't switch palettes; NavmeshValidationSetState enters
 * that mode remembering the previous palette and reopens it on exit. Start builds the
 * type-to-button map, opens the enemies palette and hides the layer controls outside the Unity
 * Editor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiObjectsPaletteNavigation : MonoBehaviour
{
	public Button EnemiesButton;
	public Button CharactersButton;
	public Button TextEventsButton;
	public Button PilesButton;
	public Button CastleObjectsButton;
	public Button ScavengeObjectsButton;
	public GameObject LayersHolder;
	private PaletteObjectType _lastSelectedPalette;
	private Dictionary<PaletteObjectType, Button> _buttonsDict = new Dictionary<PaletteObjectType, Button>();
	private UiEditorObjectPalette _paletteWindow { get { return EditorSTF.UiEditorManager.UiEditorObjectsPalette; } }

	private void Start()
	{
		SetButtonsDict();
		EnemiesButtonClick();
		if (!Application.isEditor)
			LayersHolder.SetActive(false);
	}

	/// <summary>
	/// Called once from Start; a second call would throw on the duplicate keys.
	/// </summary>
	private void SetButtonsDict()
	{
		_buttonsDict.Add(PaletteObjectType.Enemies, EnemiesButton);
		_buttonsDict.Add(PaletteObjectType.Characters, CharactersButton);
		_buttonsDict.Add(PaletteObjectType.TextEvents, TextEventsButton);
		_buttonsDict.Add(PaletteObjectType.Piles, PilesButton);
		_buttonsDict.Add(PaletteObjectType.CastleObjects, CastleObjectsButton);
		_buttonsDict.Add(PaletteObjectType.ScavengeObjects, ScavengeObjectsButton);
	}

	public void EnemiesButtonClick()
	{
		// The same guard is in each type button: the click is ignored while validation is open,
		// but SetButtons still runs.
		if(_paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.Enemies, true);
		SetButtons();
	}

	public void CharactersButtonClick()
	{
		if(_paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.Characters, true);
		SetButtons();
	}
	
	public void TextEventsButtonClick()
	{
		if(_paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.TextEvents, true);
		SetButtons();
	}
	
	public void PilesButtonClick()
	{
		if(_paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.Piles, true);
		SetButtons();
	}
	
	public void CastleObjectsButtonClick()
	{
		if(_paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.CastleObjects, true);
		SetButtons();
	}
	
	public void ScavengeObjectsButtonClick()
	{
		if(_paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.ScavengeObjects, true);
		SetButtons();
	}
	
	public void NavmeshValidationSetState(bool state)
	{
		// Turning it on while validation is already open falls to the else branch and reopens the
		// remembered palette; if validation was never entered, _lastSelectedPalette still holds
		// the enum's default value.
		if (state == true && _paletteWindow.CurrentPalette != PaletteObjectType.NavmeshValidation)
		{
			_lastSelectedPalette = _paletteWindow.CurrentPalette;
			_paletteWindow.OpenOrCloseWindow(PaletteObjectType.NavmeshValidation, true);
		}
		else
		{
			_paletteWindow.OpenOrCloseWindow(_lastSelectedPalette, true);
		}
		SetButtons();
	}

	public void Refresh()
	{
		_paletteWindow.CloseWindow();
		EnemiesButtonClick();
	}
	
	public void SetActive(bool state)
	{
		gameObject.SetActive(state);
		if(state==false)
			_paletteWindow.CloseWindow();
	}
	
	private void SetButtons()
	{
		var currentPallete = _paletteWindow.CurrentPalette;
		// Also syncs the game-view object buttons with the visibility option on every palette
		// change.
		EditorSTF.UiEditorManager.GameViewButtonsHolder.gameObject.SetActive(EditorSTF.SiegeEditorOptions.IsObjectsButtonVisibilityOn);
		
		// NavmeshValidation has no button in the map, so while it is current every button gets the
		// unselected tint.
		foreach (var data in _buttonsDict)
		{
			if (data.Key == currentPallete)
				data.Value.image.color = Color.white;
			else
				data.Value.image.color = new Color(80.0f / 255, 99.0f / 255, 156.0f / 255);
		}
	}
}
