/*
 * Game modes as single bits from 1 to 128, combined into the grouped masks below. A mode is tested
 * with bitwise AND, for example (mode & CASTLE) != 0 for any castle mode. NightChoices is in none
 * of the castle groups.
 */
using System;

[Flags]
public enum GameMode
{
    Castle = 1,
    PlacingBuilding = 2,
    ScavengeTextEvent = 4,
    CastleTextEvent = 8,
    NightChoices = 16,
    Scavenge = 32,
    PreparingDefence = 64,
    Defence = 128,
    #region COMPOSITIONS
    TEXT_EVENT = ScavengeTextEvent | CastleTextEvent,
    SCAVENGE = Scavenge | ScavengeTextEvent,
    CASTLE = Castle | PlacingBuilding | CastleTextEvent | PreparingDefence | Defence,
    CASTLE_NO_COMBAT = Castle | PlacingBuilding | CastleTextEvent,
    CASTLE_NO_PAUSE = Castle | Defence,
    /// <summary>
    /// Complement of CASTLE_NO_PAUSE inside the castle, plus NightChoices.
    /// </summary>
    CASTLE_PAUSE = PlacingBuilding | CastleTextEvent | NightChoices | PreparingDefence,
    COMBAT_MODES_INSIDE_CASTLE = Defence | PreparingDefence,
    /// <summary>
    /// CASTLE plus NightChoices, which CASTLE alone leaves out.
    /// </summary>
    COMMON_INVENTORY_USES = CASTLE | NightChoices,
    BACKPACK_INVENORY_USES = SCAVENGE,
    COMBAT_READINESS = Scavenge | Defence,
    /// <summary>
    /// Unlike CASTLE_PAUSE, this includes scavenge text events and leaves out PreparingDefence.
    /// </summary>
    PAUSE = PlacingBuilding | TEXT_EVENT | NightChoices
    #endregion
}
