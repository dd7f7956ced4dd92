/*
 * Shows one of three editor panels for the selected vegetable objects, chosen by the label type
 * passed to Init: a pile-content inventory, an items palette with a district caption, or a bin.
 * Each panel is instantiated once and kept in its field, so a later Init of the same type reuses
 * it. The pile-content panel is parented to the editor manager rather than to this label, which is
 * why OnDestroy removes it by hand. The district caption and the pile content both read the first
 * selected speaker.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
///     Style appears when vegetables are selected.
/// </summary>
public class UiVegetablesLabel : UiPropertyLabel
{
    public GameObject DistrictDropdownHolder;
    public TMPro.TextMeshProUGUI DistrictText;

    List<District> _availableDisctricts;

    public Transform ContentHolder;
    public UiItemsPalette UiItemsPalettePrefab;
    public UiEditorPileInventory UiEditorPileInventoryPrefab;
    public UiBinItems UiBinPrefab;

    List<InteractiveSpeaker> _selectedSpeakers;

    UiItemsPalette _uiItemsPalette;
    UiEditorPileInventory _uiPileContent;
    UiBinItems _uiBin;

    /// <summary>
    /// Only the pile-content panel needs this, because it sits under the editor manager and would
    /// outlive this label; the palette and bin live under ContentHolder and go with it.
    /// </summary>
    void OnDestroy()
    {
        if (_uiPileContent != null)
        {
            Destroy(_uiPileContent.gameObject);
        }
    }

    public void Init(List<ObjectSpeaker> speakers, PropertyLabelType labelType)
    {
        // LabelType must be set before SetGridLayoutX, which switches on it to size the grid
        // cells.
        LabelType = labelType;
        // Cast throws if any speaker is not an InteractiveSpeaker.
        _selectedSpeakers = speakers.Cast<InteractiveSpeaker>().ToList();
        SetGridLayoutX();

        switch (labelType)
        {
            case PropertyLabelType.PileContent:
                InitContent();
                break;
            case PropertyLabelType.ItemPalette:
                InitItemPalette();
                break;
            case PropertyLabelType.Bin:
                InitBin();
                break;
        }

        DistrictDropdownHolder.gameObject.SetActive(LabelType == PropertyLabelType.ItemPalette);
    }

    public override void RefreshItemsContainer()
    {
        if (_uiPileContent != null)
        {
            _uiPileContent.RefreshContainer();
        }
    }

    public override void RefreshPalette()
    {
        // The palette is refreshed only while it shows Lootpacks mode; any other mode, or no
        // palette yet, leaves it untouched.
        if (_uiItemsPalette != null && _uiItemsPalette.GetSelectedMode() == UiItemsPalette.Mode.Lootpacks)
        {
            _uiItemsPalette.RefreshContainer();
        }
    }

    public void TryRefreshDistrictNameText()
    {
        SetDistrictName();
    }

    void SetDistrictName()
    {
        // Reads the first selected speaker's position, so the list must not be empty; the district
        // is turned to text and proper-cased after the fixed prefix.
        DistrictText.text = string.Format("District: {0}", StaticTagFinder.SplatMapManager.GetDistrictForPosition(_selectedSpeakers[0].gameObject.transform.position).ToString().ToProperCase());
    }

    void InitBin()
    {
        // Pile content and bin show no header, so the label text object is hidden.
        LabelText.gameObject.SetActive(false);

        if (_uiBin == null)
        {
            _uiBin = Instantiate(UiBinPrefab, ContentHolder);
        }
    }

    void InitItemPalette()
    {
        LabelText.gameObject.SetActive(true);
        LabelText.text = "Items palette";

        if (_uiItemsPalette == null)
        {
            _uiItemsPalette = Instantiate(UiItemsPalettePrefab, ContentHolder);
            _uiItemsPalette.InitPalette(false, false, true, 5, 370f, 56f, 3f);
        }

        SetDistrictName();
    }

    void InitContent()
    {
        LabelText.gameObject.SetActive(false);

        if (_uiPileContent == null)
        {
            _uiPileContent = Instantiate(UiEditorPileInventoryPrefab, EditorSTF.UiEditorManager.transform);
        }

        _uiPileContent.InitForVegetables(_selectedSpeakers, true);
    }

    void SetGridLayoutX()
    {
        switch (LabelType)
        {
            case PropertyLabelType.PileContent:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(305, 200);
                break;
            case PropertyLabelType.ItemPalette:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(310, 450);
                break;
            case PropertyLabelType.Bin:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(290, 100);
                break;
        }
    }
}
