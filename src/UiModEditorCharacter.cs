/*
 * Holds the character editor's header and its tabs. The header is set up once with the
 * player-characters tab. Opening a tab flags each tab open or closed and initialises only the
 * matching one.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiModEditorCharacter : MonoBehaviour {
	public UiCharactersHeader UiCharactersHeader;
	public List<UiCharactersEditorTab> UiTabs;

	private bool _headerInitialized;

	public bool TryInitHeader() {
		// Returns whether the header was already set, so the first call returns false and later
		// calls return true.
		bool ret = _headerInitialized;

		if (!_headerInitialized) {
			UiCharactersHeader.SetHeader(this, CharactersEditorTab.PlayerCharacters);
			_headerInitialized = true;
		}

		return ret;
	}

	public void OpenTab(CharactersEditorTab tab) {
		for (int i = 0; i < UiTabs.Count; i++) {
			bool open = tab == UiTabs[i].Tab;

			UiTabs[i].IsOpen = open;
			if (open) {
				UiTabs[i].Init();
			}
		}
	}

	public void OpenCurrentTab() {
		UiCharactersHeader.OpenCurrentTab();
	}
}
