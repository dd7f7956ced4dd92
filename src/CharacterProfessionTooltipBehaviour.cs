using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Hover panel with a character's name, profession and one row per perk. The rows are built once
/// and reused across Init calls.
/// </summary>
public class CharacterProfessionTooltipBehaviour : TooltipBehaviourBase
{
	private List<UiPerkHorizontalInfo> _uiPerks = new List<UiPerkHorizontalInfo>();

	private CharacterBaseData _characterData;

	public TextMeshProUGUI Header;

	public TextMeshProUGUI Profession;

	public UiPerkHorizontalInfo UiPerkPrefab;

	public RectTransform PerksHolder;

	/// <summary>
	/// Call again with another character to refresh the same panel. The perk rows are reinitialised
	/// rather than rebuilt.
	/// </summary>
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

	private void InitUiPerks()
	{
		int num = _uiPerks.Count;
		// The first call creates one row for every PerkType value. The row count is fixed from
		// then on, so PerkType values added later only appear on a new panel.
		if (num == 0)
		{
			PerkType[] array = (PerkType[])Enum.GetValues(typeof(PerkType));
			int i = 0;
			for (int num2 = array.Length; i < num2; i++)
			{
				PerkType perkType = array[i];
				PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(perkType);
				UiPerkHorizontalInfo uiPerkHorizontalInfo = UnityEngine.Object.Instantiate(UiPerkPrefab, PerksHolder);
				uiPerkHorizontalInfo.Init(_characterData, perkData);
				_uiPerks.Add(uiPerkHorizontalInfo);
			}
			num = _uiPerks.Count;
		}
		else
		{
			for (int j = 0; j < num; j++)
			{
				UiPerkHorizontalInfo uiPerkHorizontalInfo2 = _uiPerks[j];
				PerkData perkData2 = StaticTagFinder.CharactersDatabase.GetPerkData(uiPerkHorizontalInfo2.PerkType);
				uiPerkHorizontalInfo2.Init(_characterData, perkData2);
			}
		}
		// OrderBy is stable and puts IsPositive == false first. Each row is then moved to the
		// front in turn, so the last one moved ends up on top. For [neg, pos], pos becomes the
		// first child, so positive perks are listed above negative ones.
		_uiPerks = _uiPerks.OrderBy((UiPerkHorizontalInfo x) => x.IsPositive).ToList();
		for (int k = 0; k < num; k++)
		{
			_uiPerks[k].transform.SetAsFirstSibling();
		}
	}

	public override void SetupTooltip(ITooltip tooltipData)
	{
	}
}
