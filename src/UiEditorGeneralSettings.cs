/*
 * Opens and closes the general settings editor together with its header, and switches between its
 * tabs. OpenTab sets IsOpen on each tab by comparing its Tab value. It initialises only the
 * matching tab, using the mod's current general settings, which are read fresh from EditorSTF on
 * every call.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;

public class UiEditorGeneralSettings : MonoBehaviour
{
	public UiGeneralSettingsHeader UiHeader;
	public List<UiGeneralSettingsEditorTab> UiTabs;

	private ModGeneralSettings _data => EditorSTF.ModData.ModGeneralSettings;

	private void Start()
	{
		// Hands the header this editor and Main as its starting tab.
		UiHeader.SetHeader(this, GeneralSettingsEditorTab.Main);
	}

	public void OpenGeneralSettingsEditor()
	{
		gameObject.SetActive(true);
		UiHeader.gameObject.SetActive(true);
	}

	public void CloseGeneralSettingsEditor()
	{
		gameObject.SetActive(false);
		UiHeader.gameObject.SetActive(false);
	}

	public void OpenTab(GeneralSettingsEditorTab tab)
	{
		int tabsCount = UiTabs.Count;

		for (var i = 0; i < tabsCount; i++)
		{
			var isTabOpen = tab == UiTabs[i].Tab;

			UiTabs[i].IsOpen = isTabOpen;

			if (isTabOpen)
			{
				UiTabs[i].Init(_data);
			}
		}
	}
}
