/*
 * Holds one character's tunable modifiers: multiplicative factors for combat, movement, trade,
 * work speed and stat decay, plus fixed morale deltas for specific events. The class is
 * Unity-serializable, so the field initializers serve as defaults until saved or editor data
 * overrides them. Fields tagged with the range, name and tooltip attributes are shown in the Siege
 * editor within the _MIN.._MAX bounds, while the morale fields are marked SiegeEditorExclude. The
 * copy constructor duplicates every public field so a template can be cloned per character.
 * GetMoraleChangeValue translates a morale-change reason into the matching stored delta.
 */
using System;
using UnityEngine.Serialization;

[Serializable]
public class CharacterPerksModifier
{
    /// <summary>
    /// Lower bound handed to every SiegeEditorRange attribute below, so no editor-exposed
    /// multiplier is offered below 0.1.
    /// </summary>
    [NonSerialized]
    private const float _MIN = 0.1f;

    /// <summary>
    /// Upper bound for the same attributes, so editor-exposed multipliers go up to 5, five times
    /// the default of 1.
    /// </summary>
    [NonSerialized]
    private const float _MAX = 5f;

    /// <summary>
    /// Each multiplier starts at 1, the neutral factor, so a freshly created modifier changes
    /// nothing until edited.
    /// </summary>
    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Melee Attack")]
    [SiegeEditorCustomTextTooltip("Melee damage dealt by the character", false)]
    public float MeleeAttackMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Range Attack")]
    [SiegeEditorCustomTextTooltip("Damage dealt with bow by the character", false)]
    public float RangedAttackMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Assassination")]
    [SiegeEditorCustomTextTooltip("Assasination damage – melee attack while enemy doesn’t see the character", false)]
    public float AssasinationMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Movement Speed")]
    [SiegeEditorCustomTextTooltip("Walking and running speed", false)]
    public float MovementSpeedMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Trade Buy")]
    [SiegeEditorCustomTextTooltip("Price of purchased items (lower is better)", false)]
    public float TradeBuyMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Trade Sell")]
    [SiegeEditorCustomTextTooltip("Price of sold items", false)]
    public float TradeSellMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Crafting Speed")]
    [SiegeEditorCustomTextTooltip("Speed of creating items", false)]
    public float CraftingSpeedMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Building & Repair Speed")]
    [SiegeEditorCustomTextTooltip("Speed of building, upgrading and repairing the buildings", false)]
    public float BulidingRepairingSpeedMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Interactions")]
    [SiegeEditorCustomTextTooltip("Speed of gathering piles, removing obstacles and rummaging", false)]
    public float InteractionsMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Hunger Fulfill")]
    [SiegeEditorCustomTextTooltip("Value of eaten meals", false)]
    public float HungerFulfillMultiplier = 1f;

    /// <summary>
    /// The morale values below are kept out of the editor, so they take their initializer values
    /// unless serialized data says otherwise; negative values are losses, positive values are
    /// gains.
    /// </summary>
    [SiegeEditorExclude]
    public float MoraleChangeAfterDeathOfFriend = -2f;

    [SiegeEditorExclude]
    public float MoraleChangeAfterOldDeath = -0.5f;

    [SiegeEditorExclude]
    public float SuicideMoraleChange = -2f;

    [SiegeEditorExclude]
    public float RunAwayMoraleChange = -1f;

    /// <summary>
    /// The two positive deltas, +0.5 and +0.25, are the only morale gains among these defaults.
    /// </summary>
    [SiegeEditorExclude]
    public float MoraleChangeAfterEatingWithSomeone = 0.50f;

    [SiegeEditorExclude]
    public float MoraleChangeAfterSittingInFireplace = 0.25f;

    /// <summary>
    /// Neither loss multiplier is returned by GetMoraleChangeValue; they are only carried and
    /// copied here.
    /// </summary>
    [SiegeEditorExclude]
    public float MoraleLossMultiplier = 1f;

    [SiegeEditorExclude]
    public float LongTermMoraleLossMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Hunger Loss")]
    [SiegeEditorCustomTextTooltip("Speed of losing hunger (lower is better)", false)]
    public float HungerLossMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Thirst Loss")]
    [SiegeEditorCustomTextTooltip("Speed of losing thirst (lower is better)", false)]
    public float ThirstLossMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Fatigue Loss")]
    [SiegeEditorCustomTextTooltip("Speed of losing fatigue (lower is better)", false)]
    public float FatigueLossMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Hitpoints Loss")]
    [SiegeEditorCustomTextTooltip("Speed of losing hit points (lower is better)", false)]
    public float HitpointsLossMultiplier = 1f;

    [SiegeEditorRange(_MIN, _MAX, false)]
    [SiegeEditorTagNameField("Health Loss")]
    [SiegeEditorCustomTextTooltip("Speed of losing health (lower is better)", false)]
    public float HealthLossMultiplier = 1f;

    /// <summary>
    /// Leaves every field at its initializer, e.g. all multipliers at 1 and the friend-death delta
    /// at -2.
    /// </summary>
    public CharacterPerksModifier()
    {
    }

    /// <summary>
    /// Copies every field one by one into a separate instance, so later edits to either object do
    /// not affect the other. A null modelData throws on the first read. A field added to the class
    /// must also be copied here, or the clone silently keeps its default.
    /// </summary>
    public CharacterPerksModifier(CharacterPerksModifier modelData)
    {
        MeleeAttackMultiplier = modelData.MeleeAttackMultiplier;
        RangedAttackMultiplier = modelData.RangedAttackMultiplier;
        AssasinationMultiplier = modelData.AssasinationMultiplier;
        MovementSpeedMultiplier = modelData.MovementSpeedMultiplier;
        TradeBuyMultiplier = modelData.TradeBuyMultiplier;
        TradeSellMultiplier = modelData.TradeSellMultiplier;
        CraftingSpeedMultiplier = modelData.CraftingSpeedMultiplier;
        BulidingRepairingSpeedMultiplier = modelData.BulidingRepairingSpeedMultiplier;
        InteractionsMultiplier = modelData.InteractionsMultiplier;
        HungerFulfillMultiplier = modelData.HungerFulfillMultiplier;

        MoraleChangeAfterDeathOfFriend = modelData.MoraleChangeAfterDeathOfFriend;
        MoraleChangeAfterOldDeath = modelData.MoraleChangeAfterOldDeath;
        SuicideMoraleChange = modelData.SuicideMoraleChange;
        RunAwayMoraleChange = modelData.RunAwayMoraleChange;
        MoraleChangeAfterEatingWithSomeone = modelData.MoraleChangeAfterEatingWithSomeone;
        MoraleChangeAfterSittingInFireplace = modelData.MoraleChangeAfterSittingInFireplace;
        MoraleLossMultiplier = modelData.MoraleLossMultiplier;
        LongTermMoraleLossMultiplier = modelData.LongTermMoraleLossMultiplier;
        HungerLossMultiplier = modelData.HungerLossMultiplier;
        ThirstLossMultiplier = modelData.ThirstLossMultiplier;
        FatigueLossMultiplier = modelData.FatigueLossMultiplier;
        HitpointsLossMultiplier = modelData.HitpointsLossMultiplier;
        HealthLossMultiplier = modelData.HealthLossMultiplier;
    }

    /// <summary>
    /// Maps a reason onto exactly one of the six event deltas; with defaults, DeathOfFriend gives
    /// -2, AfterOldDeath gives -0.5, and Fireplace gives +0.25.
    /// </summary>
    public float GetMoraleChangeValue(CharacterMoraleChangeReason reason)
    {
        switch (reason)
        {
            case CharacterMoraleChangeReason.DeathOfFriend:
                return MoraleChangeAfterDeathOfFriend;
            case CharacterMoraleChangeReason.AfterOldDeath:
                return MoraleChangeAfterOldDeath;
            case CharacterMoraleChangeReason.AfterSuicide:
                return SuicideMoraleChange;
            case CharacterMoraleChangeReason.RunAway:
                return RunAwayMoraleChange;
            case CharacterMoraleChangeReason.EatingWithSomeone:
                return MoraleChangeAfterEatingWithSomeone;
            case CharacterMoraleChangeReason.Fireplace:
                return MoraleChangeAfterSittingInFireplace;
        }
        // Any reason without a case, including future enum values, yields 0, meaning no morale
        // change.
        return 0;
    }
}
