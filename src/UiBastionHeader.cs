/*
 * Handles the bastion editor's header, which has a preview button and four tab buttons. SetHeader
 * must run first: it stores the editor controller, builds the tab-to-button map once, and opens
 * the requested tab. Every tab click goes through OnTabClicked, which records the tab, asks the
 * controller to open it and recolours the buttons. Only the four tab buttons are in the map, so
 * the preview button is never recoloured.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiBastionHeader : MonoBehaviour
{
    public Color SelectedColor;
    public Color NotSelectedColor;

    public UiInteractionButton UiInteractionPreviewButton;
    public Button UiPreviewButton;
    public Button UiMainProperitesButton;
    public Button UiBastionItemsButton;
    public Button UiBattleSettingsButton;
    public Button UiAttacksButton;

    private Dictionary<BastionEditorTab, Button> _buttons;
    private bool _buttonsDictInitialized;
    private _UiBastionEditor _controller;

    private BastionEditorTab _selectedTab;

    private void Start()
    { 
        // Gives the interaction preview button the bastion icon from the database.
        UiInteractionPreviewButton.SetButtonSprites(StaticTagFinder.IODatabase.BastionIcon);
    }

    public void SetHeader(_UiBastionEditor controller, BastionEditorTab tab)
    {
        _controller = controller;
        _selectedTab = tab;
        TryInitButtonsDict();
        RefreshButtonColors();
        // Opens the starting tab through the same path as a user click, so the controller shows it
        // and colours are applied.
        OnTabClicked(_selectedTab);
    }

    private void TryInitButtonsDict()
    {
        // The map is built only once. Building it again would throw, because Dictionary.Add
        // rejects duplicate keys.
        if(!_buttonsDictInitialized)
        {
            _buttons = new Dictionary<BastionEditorTab, Button>();
            _buttons.Add(BastionEditorTab.MainProperites, UiMainProperitesButton);
            _buttons.Add(BastionEditorTab.BastionItems, UiBastionItemsButton);
            _buttons.Add(BastionEditorTab.BattleSettings, UiBattleSettingsButton);
            _buttons.Add(BastionEditorTab.Attacks, UiAttacksButton);
            _buttonsDictInitialized = true;
        }
    }

    public void RefreshButtonColors()
    {
        // Needs the map from TryInitButtonsDict; exactly one tab button gets SelectedColor.
        foreach(KeyValuePair<BastionEditorTab, Button> pair in _buttons)
        {
            if(pair.Key == _selectedTab)
            {
                pair.Value.image.color = SelectedColor;
            }
            else
            {
                pair.Value.image.color = NotSelectedColor;
            }
        }
    }

    public void OnPreviewClick()
    {
        _controller.InitPreview();
    }

    /// <summary>
    /// Stores the tab before opening it so GetCurrentTab and the colours agree with what the
    /// controller shows.
    /// </summary>
    public void OnTabClicked(BastionEditorTab tab)
    {
        _selectedTab = tab;
        _controller.OpenTab(tab);
        RefreshButtonColors();
    }

    public void MainPropertiesClick()
    {
        OnTabClicked(BastionEditorTab.MainProperites);
    }

    public void BastionItemsClick()
    {
        OnTabClicked(BastionEditorTab.BastionItems);
    }

    public void BattleSettingsClick()
    {
        OnTabClicked(BastionEditorTab.BattleSettings);
    }

    public void AttacksClick()
    {
        OnTabClicked(BastionEditorTab.Attacks);
    }

    public BastionEditorTab GetCurrentTab()
    {
        return _selectedTab;
    }
}
