/*
 * Drives the three tab buttons of the characters editor. The selected tab's button gets
 * SelectedColor and the others NotSelectedColor, and every tab change is passed to
 * UiModEditorCharacter.OpenTab. SetHeader must run before any other method, since it stores the
 * controller and builds the tab-to-button map that RefreshButtonColors walks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCharactersHeader : MonoBehaviour
{
    public Color SelectedColor;
    public Color NotSelectedColor;
    public Button UiPlayerCharactersButton;
    public Button UiNPCsButton;
    public Button UiEnemiesButton;
    private Dictionary<CharactersEditorTab, Button> _buttons;
    private bool _buttonsDictInitialized;
    private CharactersEditorTab _selectedTab;
    private UiModEditorCharacter _controller;

    public void SetHeader(UiModEditorCharacter controller, CharactersEditorTab tab)
    {
        _controller = controller;
        _selectedTab = tab;

        TryInitButtonsDict();
        RefreshButtonColors();
        OnTabClicked(tab);
    }

    public void OpenCurrentTab()
    {
        OnTabClicked(_selectedTab);
    }

    void TryInitButtonsDict()
    {
        // The map is built once per instance, so a later SetHeader reuses it instead of adding
        // duplicate keys, which Dictionary.Add would reject with an exception.
        if(!_buttonsDictInitialized)
        {
            _buttons = new Dictionary<CharactersEditorTab, Button>();
            _buttons.Add(CharactersEditorTab.PlayerCharacters, UiPlayerCharactersButton);
            _buttons.Add(CharactersEditorTab.NPCs, UiNPCsButton);
            _buttons.Add(CharactersEditorTab.Enemies, UiEnemiesButton);

            _buttonsDictInitialized = true;
        }
    }

    public void RefreshButtonColors()
    {
        foreach (KeyValuePair<CharactersEditorTab, Button> item in _buttons)
        {
            if (item.Key == _selectedTab)
            {
                item.Value.image.color = SelectedColor;
            }
            else
            {
                item.Value.image.color = NotSelectedColor;
            }
        }
    }

    public void PlayerCharactersClick()
    {
        OnTabClicked(CharactersEditorTab.PlayerCharacters);
    }

    public void NPCsClick()
    {
        OnTabClicked(CharactersEditorTab.NPCs);
    }

    public void EnemiesClick()
    {
        OnTabClicked(CharactersEditorTab.Enemies);
    }

    public void OnTabClicked(CharactersEditorTab tab)
    {
        // The tab is stored before the controller opens it and colors are refreshed afterwards, so
        // the highlight follows the last requested tab.
        _selectedTab = tab;
        _controller.OpenTab(tab);
        RefreshButtonColors();
    }
}
