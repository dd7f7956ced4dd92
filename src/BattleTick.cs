/*
 * Serializable point in battle time, with hour and minute set through editor sliders and an attack
 * category defaulting to Random; the copy constructor duplicates all three fields.
 */
using System;

[Serializable]
public class BattleTick
{
	[SiegeEditorGroup("BastionBattleSettings")]
	[SiegeEditorSlider(0, 59)]
    public int Minute = 0;
    [SiegeEditorGroup("BastionBattleSettings")]
    [SiegeEditorSlider(0, 100)]
    public int Hour = 12;
    public BastionConsequenceCategory AttackCategory = BastionConsequenceCategory.Random;

    public BattleTick() { }

    public BattleTick(BattleTick source) {
        Hour = source.Hour;
        Minute = source.Minute;
        AttackCategory = source.AttackCategory;
    }
}
