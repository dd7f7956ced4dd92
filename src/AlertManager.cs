/*
 * Tracks per-district alert levels for scavenging, plus a global alert level, and keeps the UI
 * informed as the scavenger moves and fights. A hard-coded adjacency map produces one AlertZone
 * per district. Aggro, enemy-death and character-death events from ScavengeAggroController are
 * passed to the matching zone, which is found by mapping a world position to a district. Init is
 * reached only through LoadAlertLevel, and it must run before any event or night callback so that
 * the zones and subscriptions exist. Each scavenge starts two coroutines that OnNightEnded stops,
 * and OnNightStarted resets the per-night flags HadAggro, EnemyDied and CharacterDied.
 */
using System.Collections;
using System.Collections.Generic;
using PrineRel;
using UnityEngine;

public class AlertManager : MonoBehaviour
{
    private AlertLevel alertLevel_;
    public UiAlertLevel UiAlertLevel;
    public List<AlertZone> AlertZones = new List<AlertZone>();
    private const int _minimalAlertIncreaseDay = 15;
    private const int _maxLevel = 4;
    private float _firstDistrictDelay = 3.0f;
    /// <summary>
    /// Keys are every district that gets a zone, and each list holds the neighbours that
    /// AlertZone.OnEnemyDiedInThisDistrict raises when an enemy dies there. A district that is not
    /// a key gets no zone, so lookups for it fall through to the null checks below.
    /// </summary>
    private Dictionary<District, List<District>> _adjacentDistricts;
    /// <summary>
    /// Point where the district under the scavenger last changed; the displayed district switches
    /// only once the scavenger is far enough from it.
    /// </summary>
    private Vector3 _characterCrossingZonesPosition;

    public District CurrentCharacterDistrict;
    private District _newCharacterDistrict;
    /// <summary>
    /// Minimum distance in world units from the crossing point before a district change is
    /// committed; the constructor sets it again.
    /// </summary>
    private float _distanceTochangeDistricts = 30;
    private Coroutine _scavengeStartedCoroutine;
    private Coroutine _scavengerMovingCoroutine;

    public AlertManager()
    {
        // The map is symmetric as written: each neighbour lists the key back, e.g. Marketplace
        // lists Cheapside and Cheapside lists Marketplace. Dictionary.Add throws on a duplicate
        // key, so each district appears as a key once.
        _adjacentDistricts = new Dictionary<District, List<District>>();
        _adjacentDistricts.Add(
            District.Marketplace,
            new List<District>()
            {
                District.TheGoldenCorner,
                District.TheCraftsDistrict,
                District.Cheapside,
                District.TheHighCity
            });
        _adjacentDistricts.Add(
            District.Cheapside,
            new List<District>()
            {
                District.Marketplace,
                District.TheCraftsDistrict,
                District.TheLowTown,
                District.TheTempleOfTheForefather,
                District.TheHighCity
            });
        _adjacentDistricts.Add(
            District.TheCraftsDistrict,
            new List<District>()
            {
                District.TheFilthies,
                District.TheHarbour,
                District.TheLowTown,
                District.Cheapside,
                District.Marketplace,
                District.TheGoldenCorner
            });
        _adjacentDistricts.Add(
            District.TheHarbour,
            new List<District>()
            {
                District.TheFilthies,
                District.TheCraftsDistrict
            });
        _adjacentDistricts.Add(
            District.TheFilthies,
            new List<District>()
            {
                District.TarSmokersIsle,
                District.TheGoldenCorner,
                District.TheCraftsDistrict,
                District.TheHarbour
            });
        _adjacentDistricts.Add(
            District.TheGoldenCorner,
            new List<District>()
            {
                District.TheFilthies,
                District.TarSmokersIsle,
                District.TheHighCity,
                District.Marketplace,
                District.TheCraftsDistrict
            });
        _adjacentDistricts.Add(
            District.TheTempleOfTheForefather,
            new List<District>()
            {
                District.TheHighCity,
                District.TheLowTown,
                District.Cheapside
            });
        _adjacentDistricts.Add(
            District.TheHighCity,
            new List<District>()
            {
                District.TheTempleOfTheForefather,
                District.Cheapside,
                District.Marketplace,
                District.TheGoldenCorner
            });
        _adjacentDistricts.Add(
            District.TheLowTown,
            new List<District>()
            {
                District.TheCraftsDistrict,
                District.Cheapside,
                District.TheTempleOfTheForefather
            });
        _adjacentDistricts.Add(
            District.TarSmokersIsle,
            new List<District>()
            {
                District.TheFilthies,
                District.TheGoldenCorner
            });

        _distanceTochangeDistricts = 30;
    }

    /// <summary>
    /// Setting FourthLevel requests the maximum-alert achievement on every such assignment,
    /// including when LoadAlertLevel restores a save at that level.
    /// </summary>
    public AlertLevel AlertLevel
    {
        get { return alertLevel_; }
        set
        {
            alertLevel_ = value;
            if (alertLevel_ == AlertLevel.FourthLevel)
            {
                TryAddAchievement();
            }
        }
    }

    /// <summary>
    /// Per-night flag, set by a true aggro state or by DebugSetAlertLevel and cleared by
    /// OnNightStarted.
    /// </summary>
    public bool HadAggro { get; private set; }

    /// <summary>
    /// Set on any enemy death during the night, even after the character has died.
    /// </summary>
    public bool EnemyDied { get; private set; }

    /// <summary>
    /// Once set, later enemy deaths that night no longer raise zone levels or the global level.
    /// </summary>
    public bool CharacterDied { get; private set; }

    private Character _scavengerCharacter
    {
        get { return StaticTagFinder.ScavengeManager.ScavengerCharacter; }
    }

    private void InitAlertZonesData()
    {
        // Every difficulty passes ZeroLevel, so all zones start at level zero and are reset to it
        // when the scavenger dies.
        var startAlertLevel =
            (AlertLevel) StaticTagFinder.StartingGameSettingsManager.StartingGameSettings
                .GetValueBySetting(StartingGameSettingsSettingType.ScavangeDifficulty,
                    valueOnEasy: AlertLevel.ZeroLevel,
                    valueOnAvg: AlertLevel.ZeroLevel,
                    valueOnHard: AlertLevel.ZeroLevel);
        int startLevel = (int) startAlertLevel;
        // Zones are created in the dictionary's enumeration order, and each shares its neighbour
        // list with the map rather than holding its own.
        foreach (var district in _adjacentDistricts)
        {
            var alertZone = new AlertZone();
            alertZone.Init(district.Key, district.Value, startLevel);
            AlertZones.Add(alertZone);
        }
    }

    /// <summary>
    /// Restores the global level from the first row and hooks saving. It then builds the zones and
    /// event subscriptions before overwriting zone levels from the saved rows. Saved rows whose
    /// district has no zone are ignored, and zones with no saved row keep their start level.
    /// </summary>
    public void LoadAlertLevel(ISaveGameTable table)
    {
        var alertLevelRow = table.Rows[0] as AlertLevelSaveGameRow;
        AlertLevel = (AlertLevel) alertLevelRow.AlertLevel;
        // When a save is requested, OnSave writes the current global level and zone list back into
        // this same row.
        alertLevelRow.OnSaveRequested += OnSave;
        // Must come before the loop, because the zones it fills are created here.
        Init();
        for (int rowIndex = 0; rowIndex < alertLevelRow.AlertZones.Count; rowIndex++)
        {
            var row = alertLevelRow.AlertZones[rowIndex];
            var zone = AlertZones.Find(x => x.District == row.District);
            if (zone != null)
            {
                zone.LoadData(row);
            }
        }
    }

    private void OnSave(ISaveGameRow row)
    {
        row.SetData((int) AlertLevel, AlertZones);
    }

    private void OnDestroy()
    {
        if (StaticTagFinder.ScavengeAggroController != null)
        {
            StaticTagFinder.ScavengeAggroController.OnAggroStateChanged -= OnAggroStateChanged;
            StaticTagFinder.ScavengeAggroController.OnEnemyDied -= OnEnemyDied;
            StaticTagFinder.ScavengeAggroController.OnCharacterDied -= OnCharacterDied;
        }
    }

    /// <summary>
    /// Creates the zones, registers OnNightEnded as a very-low-priority new-day action and
    /// subscribes to the aggro controller; OnDestroy undoes only the controller subscriptions.
    /// </summary>
    private void Init()
    {
        InitAlertZonesData();
        CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.VeryLow, OnNightEnded);
        StaticTagFinder.ScavengeAggroController.OnAggroStateChanged += OnAggroStateChanged;
        StaticTagFinder.ScavengeAggroController.OnEnemyDied += OnEnemyDied;
        StaticTagFinder.ScavengeAggroController.OnCharacterDied += OnCharacterDied;
    }

    /// <summary>
    /// Polls once per second for the whole scavenge. It commits a district change only after the
    /// scavenger has moved more than _distanceTochangeDistricts from where the underlying district
    /// last changed. Example: walking from Marketplace into Cheapside records the border point, and
    /// the UI switches to Cheapside only once the scavenger is more than 30 units past it. Stepping
    /// back into Marketplace first sets the pending district back to the current one, so nothing
    /// changes.
    /// </summary>
    private IEnumerator UpdateOnScavengerMoving()
    {
        while (true)
        {
            // The scavenger can be missing on a given tick; the loop then just waits.
            if (_scavengerCharacter != null)
            {
                // Despite its name, this holds the scavenger's position.
                var cameraPosition = _scavengerCharacter.transform.position;
                var district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(_scavengerCharacter.transform.position);
                if (_newCharacterDistrict != district)
                {
                    _characterCrossingZonesPosition = cameraPosition;
                    _newCharacterDistrict = district;
                }

                if (CurrentCharacterDistrict != _newCharacterDistrict
                    && PrineRel.Tools.CalculateDistance(cameraPosition, _characterCrossingZonesPosition) >
                    _distanceTochangeDistricts)
                {
                    CurrentCharacterDistrict = _newCharacterDistrict;
                    Debug.LogErrorFormat("Changing districts. Current district: {0}", CurrentCharacterDistrict);
                    UiAlertLevel.OnDistrictChanged(CurrentCharacterDistrict);
                }

            }
            yield return new WaitForSeconds(1);

        }
    }

    /// <summary>
    /// Runs as a new-day action: each zone promotes its next-day level, any scavenge coroutines
    /// still running are stopped, and the alert UI is refreshed.
    /// </summary>
    public void OnNightEnded()
    {
        for (var i = 0; i < AlertZones.Count; i++)
        {
            var alertZone = AlertZones[i];
            alertZone.OnNightEnded();
        }

        // The handles are cleared so a later OnScavengeStarted stores fresh ones and a repeated
        // night end skips the stop.
        if (_scavengeStartedCoroutine != null)
        {
            StopCoroutine(_scavengeStartedCoroutine);
            _scavengeStartedCoroutine = null;
        }

        if (_scavengerMovingCoroutine != null)
        {
            StopCoroutine(_scavengerMovingCoroutine);
            _scavengerMovingCoroutine = null;
        }

        RefreshAlertLevelUi();
    }

    /// <summary>
    /// Resets the per-night flags before a new night of scavenging.
    /// </summary>
    public void OnNightStarted()
    {
        HadAggro = false;
        EnemyDied = false;
        CharacterDied = false;
        UiAlertLevel.RefreshArrowsAndGlow();
    }

    /// <summary>
    /// Requires a scavenger character. Its position seeds the current, pending and crossing values
    /// so the polling coroutine sees no change at the start.
    /// </summary>
    public void OnScavengeStarted()
    {
        CurrentCharacterDistrict = StaticTagFinder.SplatMapManager.GetDistrictForPosition(_scavengerCharacter.transform.position);
        _characterCrossingZonesPosition = _scavengerCharacter.transform.position;
        _newCharacterDistrict = CurrentCharacterDistrict;
        _scavengerMovingCoroutine = StartCoroutine(UpdateOnScavengerMoving());
        _scavengeStartedCoroutine = StartCoroutine(ChangeDistrictWithDelayOnScavengeStarted());
    }

    /// <summary>
    /// Keeps district info hidden for _firstDistrictDelay seconds (3 by default) before showing the
    /// starting district, and skips showing it if the scavenger is gone by then.
    /// </summary>
    private IEnumerator ChangeDistrictWithDelayOnScavengeStarted()
    {
        UiAlertLevel.HideDistrictInfo();
        yield return new WaitForSeconds(_firstDistrictDelay);
        if (_scavengerCharacter != null)
        {
            UiAlertLevel.OnDistrictChanged(CurrentCharacterDistrict);
        }
    }

    /// <summary>
    /// Raises the zone that contains the enemy, not the scavenger. Arrows and glow always refresh,
    /// but the level readout is redrawn only when that district is the one on screen.
    /// </summary>
    public void OnEnemyAggroed(EnemyAi enemyAi)
    {
        var district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(enemyAi.transform.position);
        var zone = AlertZones.Find(x => x.District == district);
        if (zone != null)
        {
            zone.OnEnemyAggroed();
        }

        UiAlertLevel.RefreshArrowsAndGlow();
        if (UiAlertLevel.DisplayedDistrict == district)
        {
            UiAlertLevel.RefreshAlertLevel();
        }
    }

    /// <summary>
    /// Only a true state sets HadAggro; a false state leaves it set for the rest of the night.
    /// </summary>
    private void OnAggroStateChanged(bool state)
    {
        if (state)
        {
            HadAggro = true;
        }

        UiAlertLevel.RefreshArrowsAndGlow();
    }

    /// <summary>
    /// While the scavenger is alive this night, a kill sets the enemy's district to level four and
    /// bumps its neighbours. It also sets the global level to FourthLevel, which requests the
    /// achievement.
    /// </summary>
    private void OnEnemyDied(EnemyPatrolFight enemy)
    {
        if (!CharacterDied)
        {
            var district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(enemy.transform.position);
            var zone = AlertZones.Find(x => x.District == district);
            if (zone != null)
            {
                zone.OnEnemyDiedInThisDistrict();
            }

            AlertLevel = AlertLevel.FourthLevel;
        }
        EnemyDied = true;
        UiAlertLevel.RefreshArrowsAndGlow();
    }

    /// <summary>
    /// Every zone's next-day level drops back to its starting minimum.
    /// </summary>
    private void OnCharacterDied()
    {
        CharacterDied = true;
        for (int zoneIndex = 0; zoneIndex < AlertZones.Count; ++zoneIndex)
        {
            AlertZones[zoneIndex].OnScavengerDied();
        }
    }

    private void RefreshAlertLevelUi()
    {
        UiAlertLevel.OnAlertLevelChanged();
    }

    /// <summary>
    /// Adds value to the zone's next-day level; an unknown district changes nothing, but the UI is
    /// still refreshed.
    /// </summary>
    public void ChangeAlertLevelOnTextEventConsequence(int value, District district)
    {
        var zone = AlertZones.Find(x => x.District == district);
        if (zone != null)
        {
            zone.ChangeAlertLevelOnTextEventConsequence(value);
        }

        UiAlertLevel.OnAlertLevelChanged();
    }

    /// <summary>
    /// Sets the next-day level rather than adding to it; AlertZone decides how the raised flag
    /// follows.
    /// </summary>
    public void SetAlertLevelOnTextEventConsequence(int value, District district)
    {
        var zone = AlertZones.Find(x => x.District == district);
        if (zone != null)
        {
            zone.SetAlertLevelOnTextEventConsequence(value);
        }

        UiAlertLevel.OnAlertLevelChanged();
    }

    /// <summary>
    /// Also marks aggro, so the night counts as having had one.
    /// </summary>
    public void DebugSetAlertLevel(AlertLevel level)
    {
        HadAggro = true;
        AlertLevel = level;
        RefreshAlertLevelUi();
    }

    /// <summary>
    /// Returns the level the district will have after the coming night end, not its current one;
    /// returns ZeroLevel when no zone matches.
    /// </summary>
    public AlertLevel GetAlertLevelInDistrict(District district)
    {
        var zone = AlertZones.Find(x => x.District == district);
        if (zone != null)
        {
            return zone.NextDayAlertLevel;
        }

        return AlertLevel.ZeroLevel;
    }

    public AlertLevel GetAlertLevelInPosition(Vector3 pos)
    {
        var district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(pos);
        return GetAlertLevelInDistrict(district);
    }

    private void TryAddAchievement()
    {
        StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_ALERT_LEVEL_MAX);
    }
}
