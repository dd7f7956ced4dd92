/*
 * Fills a character's perk tooltip with one row per PerkType value. The first Init builds the rows
 * from a prefab, and later calls re-initialise the same rows. Both paths then reorder the rows so
 * positive perks sit above the rest.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterPerksInfoTooltipBehaviour : TooltipBehaviourBase
{
    public RectTransform HorizontalPerksHolder;
    public UiPerkHorizontalInfo UiPerkHorizontalInfoPrefab;

    CharacterBaseData _characterData;
    /// <summary>
    /// This list grows only on the first Init, so its count stays the number of PerkType values.
    /// </summary>
    List<UiPerkHorizontalInfo> _uiPerks = new List<UiPerkHorizontalInfo>();
    public void Init(CharacterBaseData characterBaseData)
    {
        _characterData = characterBaseData;
        int uiPerkCount = _uiPerks.Count;
        if (uiPerkCount == 0)
        {
            var perkValues = System.Enum.GetValues(typeof(PerkType)) as PerkType[];
            for (int i = 0; i < perkValues.Length; i++)
            {
                PerkType perkType = perkValues[i];
                PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(perkType);
                UiPerkHorizontalInfo uiPerk = Instantiate(UiPerkHorizontalInfoPrefab, HorizontalPerksHolder);
                uiPerk.Init(_characterData, perkData);
                _uiPerks.Add(uiPerk);
            }
            uiPerkCount = _uiPerks.Count;
        }
        else
        {
            for (int i = 0; i < uiPerkCount; i++)
            {
                UiPerkHorizontalInfo uiPerk = _uiPerks[i];
                PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(uiPerk.PerkType);
                uiPerk.Init(_characterData, perkData);
            }
        }
        // OrderBy is stable and puts IsPositive false before true. Moving each row to first
        // sibling in that order reverses it, so a sorted list of negative A, negative B, positive
        // C ends in the holder as C, B, A.
        _uiPerks = _uiPerks.OrderBy(x => x.IsPositive).ToList();
        for (int i = 0; i < uiPerkCount; i++)
        {
            _uiPerks[i].transform.SetAsFirstSibling();
        }
    }

    public override void SetupTooltip(ITooltip tooltipData)
    {
    }
}
