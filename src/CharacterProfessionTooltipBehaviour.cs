/*
 * Fills a tooltip with a character's translated name and profession and one perk row per PerkType
 * value. SetupTooltip does nothing, so Init must be called to fill it. The first Init creates the
 * rows under PerksHolder, and later calls reuse those rows for the new character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class CharacterProfessionTooltipBehaviour : TooltipBehaviourBase
{
	private List<UiPerkHorizontalInfo> _uiPerks = new List<UiPerkHorizontalInfo>();

	private CharacterBaseData _characterData;

	public TextMeshProUGUI Header;

	public TextMeshProUGUI Profession;

	public UiPerkHorizontalInfo UiPerkPrefab;

	public RectTransform PerksHolder;

	public void Init(CharacterBaseData characterData)
	{
		_characterData = characterData;
		InitTextInfo();
		InitUiPerks();
	}

	private void InitTextInfo()
	{
		Header.text = LanguageManager.Translate(_characterData.Name);
		Profession.text = LanguageManager.Translate(_characterData.Profession);
	}

	/// <summary>
	/// On the first call _uiPerks is empty, so one row is instantiated per enum value and
	/// perkRowCount is recounted. Later calls only re-initialise the existing rows.
	/// </summary>
	private void InitUiPerks()
	{
		int perkRowCount = _uiPerks.Count;
		if (perkRowCount == 0)
		{
			PerkType[] perkTypes = (PerkType[])Enum.GetValues(typeof(PerkType));
			int i = 0;
			for (int perkTypeCount = perkTypes.Length; i < perkTypeCount; i++)
			{
				PerkType perkType = perkTypes[i];
				PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(perkType);
				UiPerkHorizontalInfo uiPerkHorizontalInfo = UnityEngine.Object.Instantiate(UiPerkPrefab, PerksHolder);
				uiPerkHorizontalInfo.Init(_characterData, perkData);
				_uiPerks.Add(uiPerkHorizontalInfo);
			}
			perkRowCount = _uiPerks.Count;
		}
		else
		{
			for (int j = 0; j < perkRowCount; j++)
			{
				UiPerkHorizontalInfo uiPerkHorizontalInfo = _uiPerks[j];
				PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(uiPerkHorizontalInfo.PerkType);
				uiPerkHorizontalInfo.Init(_characterData, perkData);
			}
		}
		// OrderBy on the bool puts rows whose IsPositive is false first and keeps their order.
		// Moving each row to first sibling in turn then reverses the list: sorted [n1, n2, p1]
		// ends as p1, n2, n1, so positive perks sit on top.
		_uiPerks = _uiPerks.OrderBy((UiPerkHorizontalInfo x) => x.IsPositive).ToList();
		for (int k = 0; k < perkRowCount; k++)
		{
			_uiPerks[k].transform.SetAsFirstSibling();
		}
	}

	public override void SetupTooltip(ITooltip tooltipData)
	{
	}
}
