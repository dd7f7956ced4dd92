/*
 * Lists the items a dismantle building returns and asks for confirmation before dismantling. Init
 * rebuilds the item list, the header with the building's tiered name and the interaction buttons.
 * The dismantle button stores the current and previous characters, then opens the shared decision
 * window with this window as its start window. Both answers restore those characters through
 * WindowsManager; an accept also closes this window and starts dismantling with the stored
 * character's action.
 */
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowDismantle : UiBaseWindow
{
    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI DescriptionHeaderText;
    public Transform ItemsHolder;
    public UiDismantleItem UiItemPrefab;
    public Button UpgradeButton;

    private DismantleObject _dismantleObj;
    private Character _selectedCharForAcceptWindow;
    private Character _previousCharForAcceptWindow;
    private readonly List<UiDismantleItem> _uiItems = new List<UiDismantleItem>();

    /// <summary>
    /// This always returns true, so DismantleClick always shows the pause background behind the
    /// confirmation.
    /// </summary>
    public override bool ShouldPauseBetweenInventories { get { return true; } }

    public void Init(DismantleObject dismantleObject)
    {
        _dismantleObj = dismantleObject;
        InitItemsAndSetButton();
        InitDescription();
        InitInteractionButtons(_dismantleObj, _dismantleObj.GetInteractionPanel(), BuildingType.Dismantle);
    }

    private void Start()
    {
        HeaderText.text = LanguageManager.Translate("GuiDismantle");
        ButtonText.text = LanguageManager.Translate("GuiDismantle");
        DescriptionText.text = LanguageManager.Translate("GuiDismantleDescription");
    }

    public override bool OnEnterPressed()
    {
        if (UpgradeButton.interactable)
        {
            UpgradeButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        return true;
    }

    private void InitDescription()
    {
        BuildingBaseData buildingDesc = StaticTagFinder.IODatabase.GetBuildingData(_dismantleObj.Building.BuildingId);     
        DescriptionHeaderText.text = string.Format("{0}: {1}", LanguageManager.Translate("GuiDismantle"), buildingDesc.GetTranslatedNameWithTier());
    }

    private void InitItemsAndSetButton()
    {
        // Old entries are destroyed first, so repeated Init calls show only the current building's
        // items.
        for (int i = 0; i < _uiItems.Count; i++)
        {
            Destroy(_uiItems[i].gameObject);
        }

        _uiItems.Clear();

        for (int i = 0; i < _dismantleObj.DismantleComponentData.ItemsToReturn.Count; i++)
        {
            UiDismantleItem item = Instantiate(UiItemPrefab, ItemsHolder);
            item.Init(_dismantleObj.DismantleComponentData.ItemsToReturn[i]);
            _uiItems.Add(item);
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        gameObject.SetActive(false);

        // Work is broken only when a character is given.
        if (character != null)
        {
            character.Action.BreakWork();
        }
    }


    protected override void OpenThisWindow(Character Character)
    {
        gameObject.SetActive(true);
    }

    protected override void RefreshThisWindow()
    {
    }

    public void CloseWindowClick()
    {
        CloseWindow(dgo);
    }

    public void DismantleClick()
    {
        // The characters are saved in fields so DismantleAccept and DismantleCancel can restore
        // them after the decision window has been answered.
        _selectedCharForAcceptWindow = dgo;
        _previousCharForAcceptWindow = _previousCharacter;
        StaticTagFinder.UiWindowDecision.Init(DismantleAccept, LanguageManager.Translate("GuiAreYouSure"), DismantleCancel, this, true);

        if (ShouldPauseBetweenInventories)
        {
            // This runs after the decision window's OpenWindow, which hides the pause background,
            // so the background ends up shown.
            UiManager.Instance.ShowPauseBackgroundBetweenInventories();
        }
    }

    private void DismantleCancel()
    {
        StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(
            _selectedCharForAcceptWindow, _previousCharForAcceptWindow);
    }

    private void DismantleAccept()
    {
        StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(
            _selectedCharForAcceptWindow, _previousCharForAcceptWindow);

        // The window is closed with the stored character before StartDismantling receives that
        // same character's action.
        CloseWindow(_selectedCharForAcceptWindow);
        _dismantleObj.StartDismantling(_selectedCharForAcceptWindow.Action);
    }
}
