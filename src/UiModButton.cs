/*
 * One row in the scenario list, showing a title, a folder name and a start or edit label, with the
 * edit and remove actions supplied by the caller. The workshop overload stores its data so SteamID
 * can match the row on unsubscribe. After the first frame, the three horizontal layout groups are
 * switched off.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using Steamworks;

public class UiModButton : MonoBehaviour
{
	public TextMeshProUGUI ScenarioTitle;
	public TextMeshProUGUI FolderName;
	public TextMeshProUGUI EditScenarioButtonText;

	public Button EditButton;
	public Button RemoveButton;

	public HorizontalLayoutGroup ButtonsParentLayoutGroup;
	public HorizontalLayoutGroup EditButtonLayoutGroup;
	public HorizontalLayoutGroup RemoveButtonLayoutGroup;

	private SteamWorkshopModData _steamWorkshopData;

	/// <summary>
	/// Reads the stored workshop data, so it only makes sense on rows built through the workshop
	/// Init.
	/// </summary>
	public PublishedFileId_t SteamID => _steamWorkshopData.PublishedFileId_T;

	private void Start()
	{
		StartCoroutine(TurnOffLayoutGroupsOnButtons());
	}

	private IEnumerator TurnOffLayoutGroupsOnButtons()
	{
		// Waits one frame before disabling the layout groups, so they are still active for the
		// first frame.
		yield return null;
		ButtonsParentLayoutGroup.enabled = false;
		EditButtonLayoutGroup.enabled = false;
		RemoveButtonLayoutGroup.enabled = false;
	}

	private string GetStartOrEditScenarioTranslatedText(bool isEditor)
	{
		var tag = isEditor ? "GuiScenarioEditor_EditScenario" : "GuiStartGame";

		return LanguageManager.Translate(tag);
	}

	public void Init(string scenarioName, string folderName, bool isEditorInit, UnityAction onEditClickAction, UnityAction onRemoveClickAction)
	{
		ScenarioTitle.text = scenarioName;
		FolderName.text = string.Format("Folder name: <i>{0}</i>", folderName);
		EditScenarioButtonText.text = GetStartOrEditScenarioTranslatedText(isEditorInit);

		// Listeners are cleared first, so initialising a row again does not stack handlers from an
		// earlier call.
		EditButton.onClick.RemoveAllListeners();
		EditButton.onClick.AddListener(onEditClickAction);

		RemoveButton.onClick.RemoveAllListeners();
		RemoveButton.onClick.AddListener(onRemoveClickAction);
	}
	
	public void Init(SteamWorkshopModData workshopModData, bool isEditorInit, UnityAction onEditClickAction, UnityAction onRemoveClickAction)
	{
		_steamWorkshopData = workshopModData;
		
		Init(_steamWorkshopData.MainModule.ScenarioTitle, _steamWorkshopData.MainModule.ModName, isEditorInit, onEditClickAction, onRemoveClickAction);
	}
}
