/*
 * Drives one property panel for the selected piles, whose kind is set by the PropertyLabelType
 * passed to Init: pile content, item palette or bin. Init sizes the grid cells for that kind, then
 * creates the matching sub-panel once and reuses it on later calls. The palette also gets a
 * treasure checkbox and a district line, both taken from the first selected pile only. The pile
 * content panel lives under the editor manager rather than under this label, so OnDestroy removes
 * it by hand.
 */
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiPileLabel : UiPropertyLabel
{
	public GameObject DistrictDropdownHolder;
	public TextMeshProUGUI DistrictText;
	public Transform ContentHolder;
	public Transform TreasureCheckboxHolder;
	public UiItemsPalette UiItemsPalettePrefab;
	public UiEditorPileInventory UiEditorPileInventoryPrefab;
	public UiBinItems UiBinPrefab;

	private List<PileObjectSpeaker> _selectedSpeakers;
	private UiItemsPalette _uiItemsPalette;
	private UiEditorPileInventory _uiPileContent;
	private UiBinItems _uiBin;
	private UiCheckboxEditorEdit _uiTreasureCheckbox;

	/// <summary>
	/// Needed because the pile content panel is parented to EditorSTF.UiEditorManager, not to this
	/// label, so it would outlive it.
	/// </summary>
	private void OnDestroy()
	{
		if (_uiPileContent != null)
		{
			Destroy(_uiPileContent.gameObject);
		}
	}

	public void Init(List<ObjectSpeaker> speakers, PropertyLabelType labelType)
	{
		LabelType = labelType;
		// Cast throws if any speaker is not a PileObjectSpeaker. The palette path reads index 0,
		// so it needs at least one speaker.
		_selectedSpeakers = speakers.Cast<PileObjectSpeaker>().ToList();

		// LabelType must be assigned first, since SetGridLayoutX switches on it. A type outside
		// the three cases leaves both the cell size and the content untouched.
		SetGridLayoutX();

		switch (labelType)
		{
			case PropertyLabelType.PileContent:
				InitPileContent();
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

	public void TryRefreshDistrictNameText()
	{
		SetDistrictName();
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
		// Only the lootpack view is refreshed here; other palette modes are left as they are.
		if (_uiItemsPalette != null && _uiItemsPalette.GetSelectedMode() == UiItemsPalette.Mode.Lootpacks)
		{
			_uiItemsPalette.RefreshContainer();
		}
	}

	private void InitBin()
	{
		Destroy(LabelText.gameObject);

		if (_uiBin == null)
		{
			_uiBin = Instantiate(UiBinPrefab, ContentHolder);
		}
	}

	private void InitItemPalette()
	{
		LabelText.text = "Items palette";

		if (_uiItemsPalette == null)
		{
			_uiItemsPalette = Instantiate(UiItemsPalettePrefab, ContentHolder);
			_uiItemsPalette.InitPalette(false, false, true, 5, 370f, 56f, 3f);
			SetItemPaletteButtonTooltips();
		}

		InitTreasureCheckbox();
		SetDistrictName();
	}

	private void SetItemPaletteButtonTooltips() 
	{
		var defaultItemsButtonTooltip = _uiItemsPalette.DefaultItemsButton.gameObject.AddComponent<UiTextTooltip>();
		defaultItemsButtonTooltip.IsTooltipTranslationTag = false;
		defaultItemsButtonTooltip.TooltipTranslationTag = "Choose from all the items";

		var lootpackItemsButtonTooltip = _uiItemsPalette.LootpackItemsButton.gameObject.AddComponent<UiTextTooltip>();
		lootpackItemsButtonTooltip.IsTooltipTranslationTag = false;
		lootpackItemsButtonTooltip.TooltipTranslationTag = "Choose from random groups earlier prepared at “Economy” tab (placed rubbles / setups to random)";
	}

	private void SetDistrictName()
	{
		DistrictText.text = string.Format("District: {0}", StaticTagFinder.SplatMapManager
			.GetDistrictForPosition(_selectedSpeakers[0].gameObject.transform.position).ToString().ToProperCase());
	}

	private void InitPileContent()
	{
		Destroy(LabelText.gameObject);

		if (_uiPileContent == null)
		{
			_uiPileContent = Instantiate(UiEditorPileInventoryPrefab, EditorSTF.UiEditorManager.transform);
		}

		_uiPileContent.Init(_selectedSpeakers, true);
	}

	private void InitTreasureCheckbox()
	{
		PileBaseData data = _selectedSpeakers[0].PileBaseData;

		if (_uiTreasureCheckbox == null)
		{
			// The first call builds a checkbox bound to the pile's IsTreasure value. Later calls
			// rebind that same checkbox to the current first pile instead of adding another.
			_uiTreasureCheckbox =
				EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(data, "IsTreasure", TreasureCheckboxHolder)
				as UiCheckboxEditorEdit;
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(data, "IsTreasure", _uiTreasureCheckbox);
		}
	}

	private void SetGridLayoutX()
	{
		switch (LabelType)
		{
			case PropertyLabelType.PileContent:
				GridLayoutGroupInputsHolder.cellSize = new Vector2(305f, 200f);
				break;
			case PropertyLabelType.ItemPalette:
				GridLayoutGroupInputsHolder.cellSize = new Vector2(310f, 450f);
				break;
			case PropertyLabelType.Bin:
				GridLayoutGroupInputsHolder.cellSize = new Vector2(290f, 100f);
				break;
		}
	}
}
