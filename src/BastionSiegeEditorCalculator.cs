/*
 * Static sums and averages over bastion item packs, attacks, defender consequences and bombardment
 * chances; it keeps no state. Pack totals add up each pack's start value or max value, and the max
 * value scales amounts by the defender count.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BastionSiegeEditorCalculator
{
	public static float GetTotalStartValueForPacks(List<BastionItemPack> packs)
	{
		float value = 0f;
		for (int i = 0; i < packs.Count; i++)
		{
			value += GetStartPackValue(packs[i]);
		}

		return value;
	}

	public static float GetTotalMaxValueForPacks(List<BastionItemPack> packs, BastionInitData initData)
	{
		float value = 0f;
		for (int i = 0; i < packs.Count; i++)
		{
			value += GetMaxPackValue(packs[i], initData);
		}

		return value;
	}

	/// <summary>
	/// Sums Value × MaxAmount × multiplier over items not added to armour, where the multiplier is
	/// TotalDefendersAtStart when the item is flagged and 1 otherwise. With PickBestFromPack it
	/// returns only the highest-value item times its multiplier, or the sum if that item adds to
	/// armour. Example: A (value 2, max 3) and B (value 5, max 1, flagged, 4 defenders) sum to 6 +
	/// 20 = 26, and picking the best gives 5 × 4 = 20.
	/// </summary>
	public static float GetMaxPackValue(BastionItemPack pack, BastionInitData initData)
	{
		float sum = 0f;
		float maxValue = 0f;
		int indexOfBest = 0;
		if (pack.BastionItems == null || pack.BastionItems.Count == 0)
		{
			return 0f;
		}
		for (int i = 0; i < pack.BastionItems.Count; i++)
		{
			// The strict comparison keeps the first of several equal values, and if no value is
			// above zero, index 0 stays the best.
			if (pack.BastionItems[i].Value > maxValue)
			{
				maxValue = pack.BastionItems[i].Value;
				indexOfBest = i;
			}
			float multiply = pack.BastionItems[i].MultiplyMaxAmountByDefenders ? initData.TotalDefendersAtStart : 1f;
			if (!pack.BastionItems[i].AddValueToArmour)
			{
				sum += pack.BastionItems[i].Value * pack.BastionItems[i].MaxAmount * multiply;
			}
		}

		if (pack.PickBestFromPack)
		{
			BastionItem item = pack.BastionItems[indexOfBest];
			if (item.AddValueToArmour)
			{
				return sum;
			}
			float multiply = pack.BastionItems[indexOfBest].MultiplyMaxAmountByDefenders ? initData.TotalDefendersAtStart : 1f;
			return item.Value * multiply;
		}

		return sum;
	}

	public static float GetStartPackValue(BastionItemPack pack)
	{
		float sum = 0f;
		for (int i = 0; i < pack.BastionItems.Count; i++)
		{
			BastionItem item = pack.BastionItems[i];
			if (item.AddValueToArmour)
			{
				continue;
			}
			// A dependent item counts at most as many as its dependency starts with, so a start of
			// 5 against 3 counts 3. A dependency that is not in the pack makes the item add
			// nothing.
			if (item.DependentItemId > 0)
			{
				BastionItem dependentItem = GetItemFromPack(pack, item.DependentItemId);
				if (dependentItem != null)
				{
					int startAmount = Mathf.Clamp(item.StartAmount, 0, dependentItem.StartAmount);
					sum += item.Value * startAmount;
				}
			}
			else
			{
				sum += item.Value * item.StartAmount;
			}
		}

		return sum;
	}

	public static BastionItem GetItemFromPack(BastionItemPack pack, int itemID)
	{
		for (int i = 0; i < pack.BastionItems.Count; i++)
		{
			if (pack.BastionItems[i].ItemID == itemID)
			{
				return pack.BastionItems[i];
			}
		}
		return null;
	}

	public static float GetAverageAttacksValue(BastionAttack[] attacks)
	{
		float value = 0f;
		for (int i = 0; i < attacks.Length; i++)
		{
			value += attacks[i].BaseAttackStrength;
		}
		return value / attacks.Length;
	}

	/// <summary>
	/// Averages the gaps between consecutive attacks. An exact-day attack uses its day minus the
	/// previous attack's day, and any other attack uses the midpoint of its shifted delay range,
	/// e.g. delays 2–4 with modifier 1 give (3 + 5) / 2 = 4. Fewer than two attacks give 0.
	/// </summary>
	public static float GetAverageDaysInterval(List<BastionAttack> attacks, int minDelay, int maxDelay)
	{
		float sum = 0f;
		if (attacks.Count > 1)
		{
			for (int i = 1; i < attacks.Count; i++)
			{
				BastionAttack attack = attacks[i];

				if (attack.SetExactDay)
				{
					sum += (attack.Day - attacks[i - 1].Day);
				}
				else
				{
					float start = minDelay + attack.DelayModifier;
					float end = maxDelay + attack.DelayModifier;
					sum += (start + end) / 2f;
				}
			}

			sum /= attacks.Count - 1;
			return sum;
		}
		return 0f;
	}

	public static float GetTotalDefendersChance(BastionDefenderConsequence[] consequences)
	{
		float value = 0f;
		for (int i = 0; i < consequences.Length; i++)
		{
			value += consequences[i].Chance;
		}
		return value;
	}

	public static float GetTotalBombardmentChance(BombardmentChance[] chances)
	{
		float value = 0f;
		for (int i = 0; i < chances.Length; i++)
		{
			// Negative chances count as zero.
			value += Mathf.Clamp(chances[i].Value, 0f, float.MaxValue);
		}
		return value;
	}
}
