/*
 * Static extension helpers for animation and combat code, with no shared state between them. They
 * map gameplay weapon types to the animator's weapon categories and turn keyboard axes into an
 * attack direction. They also provide coroutine waits on a predicate, bulk layer weight setters
 * and queries across all layers. The rest are a sign function, a string array lookup and a
 * geometric test for whether a block faces an incoming collider.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

/// <summary>
/// Some code to make animators work better and be cleaner
/// </summary>
public static class AnimatorMisc
{
	/// <summary>
	/// Several weapons collapse into one category; the two-handed hammer, bardiche and two-handed
	/// spear all use TwoHandedAxe. Unknown values fall back to Unarmed, the same result as None.
	/// This overload never returns OneHandedShield.
	/// </summary>
	public static AnimatorWeaponType ToAnimatorWeaponType(this WeaponType weapon)
	{
		switch (weapon)
		{
			case WeaponType.None:
				return AnimatorWeaponType.Unarmed;
			case WeaponType.OneHandedSword:
			case WeaponType.OneHandedAxe:
			case WeaponType.OneHandedMace:
			case WeaponType.OneHandedHammer:
			case WeaponType.OneHandedSpear:
				return AnimatorWeaponType.OneHanded;
			case WeaponType.Bow:
				return AnimatorWeaponType.Bow;
			case WeaponType.Knife:
				return AnimatorWeaponType.Dagger;
			case WeaponType.TwoHandedHammer:
			case WeaponType.Bardiche:
			case WeaponType.TwoHandedSpear:
				return AnimatorWeaponType.TwoHandedAxe;
			case WeaponType.TwoHandedSword:
				return AnimatorWeaponType.TwoHandedSword;
			default:
				return AnimatorWeaponType.Unarmed;
		}
	}
	
	/// <summary>
	/// Only the one-handed weapons look at hasShield; for example OneHandedMace with a shield gives
	/// OneHandedShield, while Knife, Bow and two-handers ignore the flag.
	/// </summary>
	public static AnimatorWeaponType ToAnimatorWeaponType(this WeaponType weapon, bool hasShield)
	{
		switch (weapon)
		{
			case WeaponType.None:
				return AnimatorWeaponType.Unarmed;
			case WeaponType.OneHandedSword:
			case WeaponType.OneHandedAxe:
			case WeaponType.OneHandedMace:
			case WeaponType.OneHandedHammer:
			case WeaponType.OneHandedSpear:
				if (hasShield)
				{
					return AnimatorWeaponType.OneHandedShield;
				}

				return AnimatorWeaponType.OneHanded;
			case WeaponType.Knife:
				return AnimatorWeaponType.Dagger;
			case WeaponType.Bow:
				return AnimatorWeaponType.Bow;
			case WeaponType.TwoHandedHammer:
			case WeaponType.Bardiche:
			case WeaponType.TwoHandedSpear:
				return AnimatorWeaponType.TwoHandedAxe;
			case WeaponType.TwoHandedSword:
				return AnimatorWeaponType.TwoHandedSword;
			default:
				return AnimatorWeaponType.Unarmed;
		}
	}

	public static AttackDirection GetKeyboardAttackDirection(float keyboardX, float keyboardY)
	{
		// Both axes inside the 0.1 dead zone pick a random direction. The integer Random.Range
		// excludes its maximum, so with four enum names the cast value is 1, 2 or 3.
		if (Mathf.Abs(keyboardX) < 0.1f && Mathf.Abs(keyboardY) < 0.1f)
		{
			return (AttackDirection) UnityEngine.Random.Range(1, Enum.GetNames(typeof(AttackDirection)).Length);
		}

		// Equal magnitudes fall through to the horizontal branch; for example x = 0.5, y = -0.5
		// gives RightToLeft.
		if (Mathf.Abs(keyboardX) < Mathf.Abs(keyboardY))
		{
			return AttackDirection.Stab;
		}

		if (keyboardX > 0)
		{
			return AttackDirection.RightToLeft;
		}

		return AttackDirection.LeftToRight;
	}
    /// <summary>
    /// Waits while the flag reads true.
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public static IEnumerator WhileFlagIsTrue(this Func<bool> flag)
	{
		// The flag is read again each frame, so later changes by the caller are seen. The
		// do-while also always yields at least once.
		do
		{
			yield return null;
		} while (flag());
	}

	/// <summary>
	/// Always waits at least one frame, then keeps yielding until the predicate returns true.
	/// </summary>
	public static IEnumerator WhileFlagIsFalse(this Func<bool> flag)
	{
		do
		{
			yield return null;
		} while (!flag());
	}

	public static void TunnelVisionLayer(this Animator animator, string layerName)
	{
		// turns off all layers but Base.
		for (int i = 1; i < animator.layerCount; i++)
		{
			// Layer 0 is skipped by the loop start, so the base layer keeps its weight; every
			// layer with a matching name, duplicates included, gets weight 1.
			if (animator.GetLayerName(i) == layerName)
			{
				animator.SetLayerWeight(i, 1);
			}
			else
			{
				animator.SetLayerWeight(i, 0);
			}
		}
	}

	public static void TunnelVisionLayers(this Animator animator, string[] layerName)
	{
		// turns off all layers but Base.
		for (int i = 1; i < animator.layerCount; i++)
		{
			// Membership uses exact, case-sensitive comparison, so a name differing only in case
			// gets weight 0.
			if (layerName.Contains(animator.GetLayerName(i)))
			{
				animator.SetLayerWeight(i, 1);
			}
			else
			{
				animator.SetLayerWeight(i, 0);
			}
		}
	}

	public static void SetLayerWeightsToOne(this Animator animator)
	{
		// Touches at most layers 1 to 4; for example layerCount 3 sets layers 1 and 2, and
		// layerCount 7 stops at 4.
		for (int i = 1; i < animator.layerCount && i <= 4 /* layers doesnt exist on other mobs */; i++)
		{
			animator.SetLayerWeight(i, 1);
		}
	}

	public static bool isTag(this Animator animator, string tag)
	{

		// Includes the base layer and checks only each layer's current state; an animator with no
		// layers returns false.
		for (int i = 0; i < animator.layerCount; i++)
		{
			if (animator.GetCurrentAnimatorStateInfo(i).IsTag(tag))
			{
				return true;
			}
		}

		return false;
	}

	public static bool isInAnyTransition(this Animator animator)
	{
		for (int i = 0; i < animator.layerCount; i++)
		{
			if (animator.IsInTransition(i))
			{
				return true;
			}
		}

		return false;
	}

	public static float normalized(this float number)
	{

		// Unlike Mathf.Sign, zero maps to 0. NaN fails every comparison and reaches the last
		// branch, so it also returns 0.
		if (number == 0)
		{

			return 0;
		}
		else if (number > 0)
		{

			return 1;
		}
		else if (number < 0)
		{

			return -1;
		}
		else
		{

			return 0;
		}
	}

	public static bool Contains(this string[] strings, string str)
	{
		return Contains(strings, str, true);
	}

	public static bool Contains(this string[] strings, string str, bool caseSensitive)
	{
		foreach (string s in strings)
		{
			// Case-sensitive mode uses string ==, an ordinal comparison; otherwise
			// OrdinalIgnoreCase is used. An empty array returns false.
			if (caseSensitive? s == str : string.Equals(s, str, StringComparison.OrdinalIgnoreCase))
            {
				return true;
			}
		}

		return false;
	}

	public static bool IsAGoodAngleForBlocking(this Transform playerTransform, Transform colliderTransform)
	{
		// If both positions coincide, Unity's normalized gives a zero vector, the dot product is
		// 0, and only the facing test below can pass.
		Vector3 directionToCollideTransform = (colliderTransform.transform.position - playerTransform.position).normalized;
		// 1 matching, -1 opposites
		float blockingMatching = Vector3.Dot(directionToCollideTransform, playerTransform.forward);
		// A dot product above 0.6 means the collider lies within about 53 degrees of the player's
		// forward direction.
		bool isWithingAngle = blockingMatching > 0.6f ? true : false;
		var playerForward = playerTransform.forward;
		var otherForward = colliderTransform.forward;
		
		var facingEachOther = Vector3.Dot(playerForward, otherForward);
		// Either test is enough: the two forward vectors point more than slightly opposite (dot
		// below -0.1), or the collider is inside the front cone.
		if ((facingEachOther < -0.1f || isWithingAngle))
		{
			return true;
		}

		return false;
	}
}
