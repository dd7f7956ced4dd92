/*
 * ScriptableObject holding the multipliers for map resources and the lootpack given at game start,
 * both chosen from the player's starting game settings. Init turns the serialized arrays into a
 * lookup by item id and a set of ignored lootpack ids. GetModForItem reads the MapResources
 * setting, and GetStartingLootpack reads the StartingResources setting. Init must run first, or
 * the per-item mods and ignored lootpacks are not consulted.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartingResourcesData : ScriptableObject
{
    [SerializeField]
    private int _averageStartingResourcesLootpackId;
    [SerializeField]
    private int _easyStartingResourcesLootpackId;

    [SerializeField]
    private float _fewResourcesMod;
    [SerializeField]
    private float _plentyResourcesMod;

    [SerializeField]
    private int[] _lootpacksToIgnore;
    [SerializeField]
    private MapResourcesDataSingleItemMod[] _specificItemsMods;

    private bool _init;
    private Dictionary<int, MapResourcesDataSingleItemMod> _specificItemsModsDict = new Dictionary<int, MapResourcesDataSingleItemMod>();
    private HashSet<int> _lootpacksToIgnoreH = new HashSet<int>();

    public void Init()
    {
        // The _init flag makes repeated calls do nothing. For a duplicated item id, TryAdd keeps
        // the first mod and the later ones are only logged.
        if (!_init)
        {
            _init = true;

            for (int i = 0; i < _specificItemsMods.Length; i++)
            {
                if (!_specificItemsModsDict.TryAdd(_specificItemsMods[i].ItemId, _specificItemsMods[i]))
                {
                    Debug.LogErrorFormat("SpecificItemsModsDict (from StartingResourcesData) already contains item mod for {0}", _specificItemsMods[i].ItemId);
                }
            }

            for (int i = 0; i < _lootpacksToIgnore.Length; i++)
            {
                _lootpacksToIgnoreH.Add(_lootpacksToIgnore[i]);
            }
        }
    }

    /// <summary>
    /// A lootpackId of -1 means no lootpack, so the ignore set is skipped. The scale is tested as
    /// bit flags: AVG, or an ignored lootpack, gives 1; otherwise LOW picks the few mod and any
    /// other value picks the plenty mod.
    /// </summary>
    public float GetModForItem(int itemId, int lootpackId = -1)
    {
        StartingGameSettingsScale mapResourcesScale = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.MapResources);

        if ((mapResourcesScale & StartingGameSettingsScale.AVG) != 0 || (lootpackId != -1 && _lootpacksToIgnoreH.Contains(lootpackId)))
        {
            return 1f;
        }

        if (_specificItemsModsDict.TryGetValue(itemId, out MapResourcesDataSingleItemMod mod))
        {
            // With CanGoBelowOne set, the chosen mod is returned negated; for example, a
            // FewResourcesMod of 0.5 returns -0.5.
            int sign = mod.CanGoBelowOne ? -1 : 1;
            return (mapResourcesScale & StartingGameSettingsScale.LOW) != 0 ? mod.FewResourcesMod * sign : mod.PlentyResourcesMod * sign;
        }

        return (mapResourcesScale & StartingGameSettingsScale.LOW) != 0 ? _fewResourcesMod : _plentyResourcesMod;
    }

    public LootpackItem GetStartingLootpack()
    {
        StartingGameSettingsScale startingResourcesScale = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.StartingResources);
        // LOW gives no starting lootpack; HIGH picks the easy lootpack id, and any other setting
        // picks the average one.
        if ((startingResourcesScale & StartingGameSettingsScale.LOW) != 0)
        {
            return null;
        }

        return StaticTagFinder.ItemDatabase.SpawnLootpackItem((startingResourcesScale & StartingGameSettingsScale.HIGH) != 0 ? _easyStartingResourcesLootpackId : _averageStartingResourcesLootpackId);
    }
}

[System.Serializable]
public class MapResourcesDataSingleItemMod
{
    [SerializeField]
    private int _itemId;
    [SerializeField]
    private float _fewResourcesMod;
    [SerializeField]
    private float _plentyResourcesMod;
    [SerializeField]
    private bool _canGoBelowOne;

    public int ItemId { get { return _itemId; } }
    public float FewResourcesMod { get { return _fewResourcesMod; } }
    public float PlentyResourcesMod { get { return _plentyResourcesMod; } }
    public bool CanGoBelowOne { get { return _canGoBelowOne; } }
}
