/*
 * Shows one labelled row of a bastion siege overview, picked by an index from 0 to 11. Init stores
 * the data, looks up the label and calls the matching getter, which computes the value from the
 * bastion data, mostly as "start/max" pairs through BastionSiegeEditorCalculator. GetLabelsCount
 * lets callers create one row per label. The data field is static, so each Init replaces the data
 * that the getters of every row read.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiEditorBastionOverviewValue : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _labelText;

    [SerializeField] private TextMeshProUGUI _valueText;
    
    /// <summary>
    /// Keys here must match those in _actions; an index missing from either makes Init throw
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, string> _labels = new Dictionary<int, string>()
    {
        { 0, "Defence strength (start/max)" },
        { 1, "Defenders at start (healthy/all)" },
        { 2, "Armament strength (start/max)" },
        { 3, "Fortification strength (start/max)" },
        { 4, "Morale (start/max)" },
        { 5, "Victualling value 1 (start/max)" },
        { 6, "Victualling value 2 (start/max)" },
        { 7, "Daily victualling change at start" },
        { 8, "Number of attacks" },
        { 9, "Lowest attack power" },
        { 10, "Highest attack power" },
        { 11, "Last attack day" }
    };

    /// <summary>
    /// Filled in the constructor with static getters, so every row holds the same twelve delegates
    /// and differs only by _index.
    /// </summary>
    private Dictionary<int, Func<string>> _actions;
        
    
    /// <summary>
    /// Shared by every row: Init sets it just before calling the getter, so a row's text reflects
    /// the data passed to its own Init at that moment.
    /// </summary>
    private static BastionInitData _data;

    private int _index;

    public UiEditorBastionOverviewValue()
    {
        _actions = new Dictionary<int, Func<string>>()
        {
            {0, GetDefenceStrength},
            {1, GetDefendersAtStart},
            {2, GetArmamentStrength},
            {3, GetFortificationStrength},
            {4, GetMorale},
            {5, GetVictuallingValueFirst},
            {6, GetVictuallingValueSecond},
            {7, GetVictuallingChangeAtStart},
            {8, GetNumberOfAttacks},
            {9, GetLowestAttackPower},
            {10, GetHighestAttackPower},
            {11, GetLastAttackDay},
        };
    }

    public void Init(int index,BastionInitData data)
    {
        _data = data;
        _index = index;

        _labelText.text = _labels[index];
        _valueText.text = _actions[index]();
    }

    public static int GetLabelsCount()
    {
        return _labels.Count;
    }
    
    /// <summary>
    /// Both totals add the armament and fortification pack values to the healthy defender start
    /// number. For example, packs starting at 30 and 20 with 10 defenders give 60 as the start
    /// figure.
    /// </summary>
    private static string GetDefenceStrength()
    {
        float maxDefenceStrength = BastionSiegeEditorCalculator.GetTotalMaxValueForPacks(_data.ArmamentItemPacks, _data) +
                                   BastionSiegeEditorCalculator.GetTotalMaxValueForPacks(_data.FortificationItemPacks, _data) +
                                   _data.HealthyDefendersStartNumber;
        
        float startDefenceStrength = BastionSiegeEditorCalculator.GetTotalStartValueForPacks(_data.ArmamentItemPacks) +
                                     BastionSiegeEditorCalculator.GetTotalStartValueForPacks(_data.FortificationItemPacks) +
                                     _data.HealthyDefendersStartNumber;

        return $"{startDefenceStrength}/{maxDefenceStrength}";
    }

    private static string GetDefendersAtStart()
    {
        // The start number counts every defender; the wounded and sick are among them.
        int healthy = Mathf.Max(0, _data.HealthyDefendersStartNumber - _data.SickDefendersStartNumber - _data.WoundedDefendersStartNumber);
        int total = _data.HealthyDefendersStartNumber;
        
        return $"{healthy}/{total}";
    }
    
    private static string GetArmamentStrength()
    {
        float startValue = BastionSiegeEditorCalculator.GetTotalStartValueForPacks(_data.ArmamentItemPacks);
        float maxValue = BastionSiegeEditorCalculator.GetTotalMaxValueForPacks(_data.ArmamentItemPacks, _data);

        return $"{startValue}/{maxValue}";
    }
    
    private static string GetFortificationStrength()
    {
        float startValue = BastionSiegeEditorCalculator.GetTotalStartValueForPacks(_data.FortificationItemPacks);
        float maxValue = BastionSiegeEditorCalculator.GetTotalMaxValueForPacks(_data.FortificationItemPacks, _data);

        return $"{startValue}/{maxValue}";
    }

    /// <summary>
    /// Start morale must be above MinMorale and at most MaxMorale. With a minimum of 0, a start of
    /// 0 fails and the row shows the error text instead.
    /// </summary>
    private static string GetMorale()
    {
        if (_data.StartMorale > _data.MinMorale && _data.StartMorale <= _data.MaxMorale)
        {
            return $"{_data.StartMorale}/{_data.MaxMorale}";
        }

        return "WRONG START MORALE: " + _data.StartMorale;
    }
    
    /// <summary>
    /// The first and second victualling rows read packs 0 and 1; a pack that is not there shows "No
    /// item".
    /// </summary>
    private static string GetVictuallingValueFirst()
    {
        if (_data.VictuallingItemPacks.Count > 0)
        {
            return $"{BastionSiegeEditorCalculator.GetStartPackValue(_data.VictuallingItemPacks[0])}/{BastionSiegeEditorCalculator.GetMaxPackValue(_data.VictuallingItemPacks[0], _data)}";
        }

        return "No item";
    }
    
    private static string GetVictuallingValueSecond()
    {
        if (_data.VictuallingItemPacks.Count > 1)
        {
            return $"{BastionSiegeEditorCalculator.GetStartPackValue(_data.VictuallingItemPacks[1])}/{BastionSiegeEditorCalculator.GetMaxPackValue(_data.VictuallingItemPacks[1], _data)}";
        }

        return "No item";
    }
    
    /// <summary>
    /// Per-defender daily consumption times the healthy start number: 0.5 points for 40 defenders
    /// shows 20.
    /// </summary>
    private static string GetVictuallingChangeAtStart()
    {
        var pointsDifference = _data.DailyPointsConsumptionPerDefender * _data.HealthyDefendersStartNumber;

        return pointsDifference.ToString();
    }
    
    private static string GetNumberOfAttacks()
    {
        return _data.Attacks.Count.ToString();
    }
    
    /// <summary>
    /// An attack with AddBastionStrength counts with its MinStrength instead of BaseAttackStrength.
    /// The result is truncated to int, so strengths 12.7 and 8.4 give 8. With no attacks the row
    /// shows 0 rather than int.MaxValue.
    /// </summary>
    private static string GetLowestAttackPower()
    {
        var attacks  = _data.Attacks;
        
        if (attacks.Count == 0)
        {
            return "0";
        }

        int value = int.MaxValue;

        for (int i = 0; i < attacks.Count; i++)
        {
            BastionAttack attack = attacks[i];
            float str = attack.BaseAttackStrength;

            if (attack.AddBastionStrength)
            {
                str = attack.MinStrength;
            }

            if (str < value)
            {
                value = (int)str;   
            }
        }

        return value.ToString();
    }
    
    /// <summary>
    /// Mirrors the lowest-power scan using MaxStrength but starts from 0, so an empty list shows 0
    /// and a strength at or below 0 never replaces it; 12.7 shows as 12.
    /// </summary>
    private static string GetHighestAttackPower()
    {
        var attacks  = _data.Attacks;
        
        int value = 0;

        for (int i = 0; i < attacks.Count; i++)
        {
            BastionAttack attack = attacks[i];
            float str = attack.BaseAttackStrength;

            if (attack.AddBastionStrength)
            {
                str = attack.MaxStrength;
            }

            if (str > value)
            {
                value = (int)str;   
            }
        }

        return value.ToString();
    }
    
    /// <summary>
    /// The average interval is computed once from MinDelayBetweenBattles and once from
    /// MaxDelayBetweenBattles, multiplied by the number of attacks and truncated. For example, 3.5
    /// days over 4 attacks gives 14. Equal bounds print one number; otherwise the row shows a
    /// range.
    /// </summary>
    private static string GetLastAttackDay()
    {
        var attacks  = _data.Attacks;

        int minValue = (int)(BastionSiegeEditorCalculator.GetAverageDaysInterval(attacks, _data.MinDelayBetweenBattles, _data.MinDelayBetweenBattles) * attacks.Count);
        
        int maxValue = (int)(BastionSiegeEditorCalculator.GetAverageDaysInterval(attacks, _data.MaxDelayBetweenBattles, _data.MaxDelayBetweenBattles) * attacks.Count);

        if (minValue != maxValue)
        {
            return $"{minValue} - {maxValue}";
        }
        else
        {
            return minValue.ToString();
        }
    }
}
