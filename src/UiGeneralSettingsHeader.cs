/*
 * Tab bar of the general settings window: maps each tab value to its button, colors the selected
 * one and asks the settings controller to open the clicked tab. SetHeader must run first, since it
 * stores the controller and builds the button map that the click and recolor paths use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiGeneralSettingsHeader : MonoBehaviour
{
    public Color SelectedColor;
    public Color NotSelectedColor;
    public Button UiMainTabButton;
    public Button UiAreasButton;
    public Button UiCharactersButton;
    public Button UiAnimalsButton;


    private GeneralSettingsEditorTab _selectedTab;
    private UiEditorGeneralSettings _controller;
    private Dictionary<GeneralSettingsEditorTab, Button> _tabEnumPerButton;

    /// <summary>
    /// Stores the controller, builds the button map once, then opens the given tab, which also
    /// recolors the buttons.
    /// </summary>
    public void SetHeader(UiEditorGeneralSettings controller, GeneralSettingsEditorTab tab)
    {
        _controller = controller;
        _selectedTab = tab;

        InitButtonsDict();
        RefreshButtonColors();
        OnTabClicked(tab);
    }
    
    private void InitButtonsDict()
    {
        if (_tabEnumPerButton == null)
        {
            _tabEnumPerButton = new Dictionary<GeneralSettingsEditorTab, Button>()
            {
                {GeneralSettingsEditorTab.Main, UiMainTabButton},
                {GeneralSettingsEditorTab.Areas, UiAreasButton},
                {GeneralSettingsEditorTab.Characters, UiCharactersButton},
                {GeneralSettingsEditorTab.Animals, UiAnimalsButton}
            };
        }
    }

    /// <summary>
    /// Exactly one button, the one mapped to the selected tab, gets the selected color; all others
    /// get the other color.
    /// </summary>
    public void RefreshButtonColors()
    {
        foreach (var pair in _tabEnumPerButton)
        {
            if (pair.Key == _selectedTab)
            {
                pair.Value.image.color = SelectedColor;
            }
            else
            {
                pair.Value.image.color = NotSelectedColor;
            }
        }
    }

    /// <summary>
    /// The tab is opened before the buttons are recolored; the four click methods below only pass a
    /// fixed tab here.
    /// </summary>
    public void OnTabClicked(GeneralSettingsEditorTab tab)
    {
        _selectedTab = tab;
        _controller.OpenTab(tab);
        RefreshButtonColors();
    }

    public void MainTabButtonClick()
    {
        OnTabClicked(GeneralSettingsEditorTab.Main);
    }

    public void AreasTabButtonClick()
    {
        OnTabClicked(GeneralSettingsEditorTab.Areas);
    }

    public void CharactersTabButtonClick()
    {
        OnTabClicked(GeneralSettingsEditorTab.Characters);
    }

    public void AnimalsTabButtonClick()
    {
        OnTabClicked(GeneralSettingsEditorTab.Animals);
    }
}
