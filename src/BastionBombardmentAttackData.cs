/*
 * Serializable editor settings for one bastion bombardment attack. GetCount chooses which of these
 * fields counts as the attack's size, based on BombardmentType.
 */
using System;
using UnityEngine;

[Serializable]
public class BastionBombardmentAttackData
{
  public int Id;
  public BastionBombardmentType BombardmentType;
  [SiegeEditorGroup("BastionBombardment")] public int BuildingTargets;
  [SiegeEditorGroup("BastionBombardment")] public int NumberOfShots;
  [SiegeEditorGroup("BastionBombardment")] public int ArrowsPerShot;
  [SiegeEditorGroup("BastionBombardment")] public int GroundTargets;
  [SiegeEditorGroup("BastionBombardment")] public int Value;

  /// <summary>
  /// Arrows count building targets, corpses count shots, and stones count ground plus building
  /// targets (3 ground and 2 building give 5). Any other type gives 0. ArrowsPerShot and Value
  /// never enter the count.
  /// </summary>
  public int GetCount()
  {
    switch (BombardmentType)
    {
      case BastionBombardmentType.Arrows:
        return BuildingTargets;
      case BastionBombardmentType.Corpses:
        return NumberOfShots;
      case BastionBombardmentType.Stones:
        return GroundTargets + BuildingTargets;

      default:
        return 0;
    }
  }
}
