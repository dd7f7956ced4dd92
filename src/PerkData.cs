/*
 * Works out, for one perk kind, whether a character's modifiers give that perk and whether it
 * counts as good. Most kinds compare one multiplier with the neutral value 1, and the backpack
 * compares the slot count with fixed thresholds. Trade, eating and fighting combine several
 * signals in private Check helpers, and both HasPerk and IsPositive call these, each reading a
 * different out value.
 */
using System;
using UnityEngine;

[Serializable]
public class PerkData
{
	/// <summary>
	/// Selects the branch taken in both switch statements; a kind with no case falls to default,
	/// and both methods then return false.
	/// </summary>
	public PerkType PerkType;
	public string TooltipTag;
	public Sprite PositiveIcon;
	public Sprite NegativeIcon;

	/// <summary>
	/// For loss multipliers, a value below 1 counts as good; for speed or gain multipliers, a value
	/// above 1 does. For example, FatigueLossMultiplier 0.8 gives true, while 1.2 and exactly 1
	/// give false.
	/// </summary>
	public bool IsPositive(CharacterBaseData characterData)
	{
		switch (PerkType)
		{
		case PerkType.Sleeping:
		{
			float fatigueLossMultiplier = characterData.PerkModifiers.FatigueLossMultiplier;
			return fatigueLossMultiplier < 1f;
		}
		case PerkType.Crafting:
		{
			float craftingSpeedMultiplier = characterData.PerkModifiers.CraftingSpeedMultiplier;
			return craftingSpeedMultiplier > 1f;
		}
		case PerkType.Backpack:
			// Only 9 or more slots is positive; 7 and 8 count as no perk at all in HasPerk.
			return characterData.InventorySlotsNumber >= 9;
		case PerkType.Building:
		{
			float bulidingRepairingSpeedMultiplier = characterData.PerkModifiers.BulidingRepairingSpeedMultiplier;
			return bulidingRepairingSpeedMultiplier > 1f;
		}
		case PerkType.Collecting:
		{
			float interactionsMultiplier = characterData.PerkModifiers.InteractionsMultiplier;
			return interactionsMultiplier > 1f;
		}
		case PerkType.Healing:
		{
			float healthLossMultiplier = characterData.PerkModifiers.HealthLossMultiplier;
			return healthLossMultiplier < 1f;
		}
		case PerkType.Drinking:
		{
			float thirstLossMultiplier = characterData.PerkModifiers.ThirstLossMultiplier;
			return thirstLossMultiplier < 1f;
		}
		case PerkType.Fighting:
		{
			bool isAbleToDisplay;
			bool isPositive;
			CheckFightingPerk(characterData, out isAbleToDisplay, out isPositive);
			return isPositive;
		}
		case PerkType.Trade:
		{
			bool isAbleToDisplay;
			bool isPositive;
			CheckTradePerk(characterData, out isAbleToDisplay, out isPositive);
			return isPositive;
		}
		case PerkType.Eating:
		{
			bool isAbleToDisplay;
			bool isPositive;
			CheckEatingPerk(characterData, out isAbleToDisplay, out isPositive);
			return isPositive;
		}
		default:
			return false;
		}
	}

	/// <summary>
	/// A perk is present when its modifier differs from the neutral value. The float comparison
	/// with 1 is exact, so 1.0001 already counts as having the perk.
	/// </summary>
	public bool HasPerk(CharacterBaseData characterData)
	{
		switch (PerkType)
		{
		case PerkType.Sleeping:
		{
			float fatigueLossMultiplier = characterData.PerkModifiers.FatigueLossMultiplier;
			return fatigueLossMultiplier != 1f;
		}
		case PerkType.Crafting:
		{
			float craftingSpeedMultiplier = characterData.PerkModifiers.CraftingSpeedMultiplier;
			return craftingSpeedMultiplier != 1f;
		}
		case PerkType.Backpack:
			// 6 or fewer slots is the negative backpack perk and 9 or more the positive one. For
			// example, 6 slots gives HasPerk true and IsPositive false.
			return characterData.InventorySlotsNumber <= 6 || characterData.InventorySlotsNumber >= 9;
		case PerkType.Building:
		{
			float bulidingRepairingSpeedMultiplier = characterData.PerkModifiers.BulidingRepairingSpeedMultiplier;
			return bulidingRepairingSpeedMultiplier != 1f;
		}
		case PerkType.Collecting:
		{
			float interactionsMultiplier = characterData.PerkModifiers.InteractionsMultiplier;
			return interactionsMultiplier != 1f;
		}
		case PerkType.Healing:
		{
			float healthLossMultiplier = characterData.PerkModifiers.HealthLossMultiplier;
			return healthLossMultiplier != 1f;
		}
		case PerkType.Drinking:
		{
			float thirstLossMultiplier = characterData.PerkModifiers.ThirstLossMultiplier;
			return thirstLossMultiplier != 1f;
		}
		case PerkType.Fighting:
		{
			bool hasPerk;
			bool isPositive;
			CheckFightingPerk(characterData, out hasPerk, out isPositive);
			return hasPerk;
		}
		case PerkType.Trade:
		{
			bool hasPerk;
			bool isPositive;
			CheckTradePerk(characterData, out hasPerk, out isPositive);
			return hasPerk;
		}
		case PerkType.Eating:
		{
			bool hasPerk;
			bool isPositive;
			CheckEatingPerk(characterData, out hasPerk, out isPositive);
			return hasPerk;
		}
		default:
			return false;
		}
	}

	/// <summary>
	/// A buy multiplier below 1 or a sell multiplier above 1 is a favourable signal, and the
	/// opposites are unfavourable. The perk shows only when every signal present points the same
	/// way.
	/// </summary>
	private void CheckTradePerk(CharacterBaseData characterData, out bool isAbleToDisplay, out bool isPositive)
	{
		isAbleToDisplay = false;
		int positiveCount = 0;
		int negativeCount = 0;
		if (characterData.PerkModifiers.TradeBuyMultiplier < 1f)
		{
			positiveCount++;
		}
		if (characterData.PerkModifiers.TradeSellMultiplier > 1f)
		{
			positiveCount++;
		}
		if (characterData.PerkModifiers.TradeBuyMultiplier > 1f)
		{
			negativeCount++;
		}
		if (characterData.PerkModifiers.TradeSellMultiplier < 1f)
		{
			negativeCount++;
		}
		// For example, buy 0.9 and sell 0.9 give one signal of each kind, so the perk is hidden;
		// buy 0.9 and sell 1 make it display as positive.
		if ((negativeCount >= 1 && positiveCount == 0) || (negativeCount == 0 && positiveCount >= 1))
		{
			isAbleToDisplay = true;
		}
		// Requiring display first means a mixed or all-neutral result is never reported as
		// positive.
		isPositive = (isAbleToDisplay && positiveCount >= 1);
	}

	/// <summary>
	/// Same scheme for hunger: more fulfilment per food or slower hunger loss is favourable, and
	/// the opposites are unfavourable.
	/// </summary>
	private void CheckEatingPerk(CharacterBaseData characterData, out bool isAbleToDisplay, out bool isPositive)
	{
		isAbleToDisplay = false;
		int positiveCount = 0;
		int negativeCount = 0;
		if (characterData.PerkModifiers.HungerFulfillMultiplier > 1f)
		{
			positiveCount++;
		}
		if (characterData.PerkModifiers.HungerLossMultiplier < 1f)
		{
			positiveCount++;
		}
		if (characterData.PerkModifiers.HungerFulfillMultiplier < 1f)
		{
			negativeCount++;
		}
		if (characterData.PerkModifiers.HungerLossMultiplier > 1f)
		{
			negativeCount++;
		}
		if ((negativeCount >= 1 && positiveCount == 0) || (negativeCount == 0 && positiveCount >= 1))
		{
			isAbleToDisplay = true;
		}
		isPositive = (isAbleToDisplay && positiveCount >= 1);
	}

	/// <summary>
	/// Melee damage above 1 and hitpoint loss below 1 are favourable, and the reverse of either is
	/// unfavourable.
	/// </summary>
	private void CheckFightingPerk(CharacterBaseData characterData, out bool isAbleToDisplay, out bool isPositive)
	{
		isAbleToDisplay = false;
		int positiveCount = 0;
		int negativeCount = 0;
		if (characterData.PerkModifiers.MeleeAttackMultiplier > 1f)
		{
			positiveCount++;
		}
		if (characterData.PerkModifiers.HitpointsLossMultiplier < 1f)
		{
			positiveCount++;
		}
		// Character type counts as one more signal. A tough type alone, with neutral
		// multipliers, makes the trait positive; a coward type alone makes it negative.
		if (characterData.CharacterType == CharacterBehaviourType.CharacterTypeTough)
		{
			positiveCount++;
		}
		if (characterData.PerkModifiers.MeleeAttackMultiplier < 1f)
		{
			negativeCount++;
		}
		if (characterData.PerkModifiers.HitpointsLossMultiplier > 1f)
		{
			negativeCount++;
		}
		if (characterData.CharacterType == CharacterBehaviourType.CharacterTypeCoward)
		{
			negativeCount++;
		}
		// For example, melee 1.2 on a coward type gives one favourable and one unfavourable
		// signal, so the fighting perk is hidden despite the better damage.
		if ((negativeCount >= 1 && positiveCount == 0) || (negativeCount == 0 && positiveCount >= 1))
		{
			isAbleToDisplay = true;
		}
		isPositive = (isAbleToDisplay && positiveCount >= 1);
	}
}
