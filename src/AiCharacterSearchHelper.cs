/*
 * Provides the shared sight and hearing checks an AI character uses to notice opponents.
 * Subclasses supply the per-direction raycast tests through FrontSpot, SidesSpot and BackSpot,
 * each casting from a raised point toward the opponent and matching the hit with
 * DoRayHitActualOpponent. The FindClosestOpponent overloads scan a list for the nearest qualifying
 * entry and also return its index. Hearing succeeds only for loud noise within a scaled distance.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AiCharacterSearchHelper : MonoBehaviour {
    /// <summary>
    /// Each subclass sets this in Awake from its own EnemyConstants value; it reads 0 until then.
    /// </summary>
    public float _maxSightRange { get; protected set; }

    /// <summary>
    /// Only the front test receives isArcher, so archer-specific ranges apply to that direction
    /// alone.
    /// </summary>
    protected abstract AiSearchHelperResults FrontSpot(Transform opponent, Vector3 rayDirection, float distance, bool isArcher, LookForTargets target);
    protected abstract AiSearchHelperResults SidesSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target);
    protected abstract AiSearchHelperResults BackSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target);

    public bool CheckIfCanHearCharacter(Character character, float hearingMod) {
        if(character == null)
            return false;

        // Only the Big noise state can be heard, and any other state returns false whatever the
        // distance.
        NoiseSphereStates noiseState = character.Noise.CurrentNoiseSphereState;

        // The limit scales linearly: hearingMod 0.5 halves NormalHearDistance, and a target
        // exactly at the limit still counts.
        if(noiseState == NoiseSphereStates.Big)
            return (PrineRel.Tools.CalculateDistance(transform.position, character.transform.position) <= (EnemyConstants.NormalHearDistance * hearingMod));

        return false;
    }

    public static FightTarget FindClosestOpponent(List<FightTarget> opponents, Vector3 position, out int closestCharacterIndex) {
        float minDist = float.MaxValue;
        float dist;
        FightTarget closestOpponent = null;

        closestCharacterIndex = 0;
        for(int i=0; i<opponents.Count; i++) {
            // Entries that are not CharacterDie are skipped. If none qualify, null is returned and
            // the index stays 0, so callers must test the result rather than the index.
            var opp = opponents[i] as CharacterDie;
            if(opp != null) {
                dist = PrineRel.Tools.CalculateDistance(position, opponents[i].transform.position);
                // The strict comparison keeps the first of equally distant entries.
                if(minDist > dist) {
                    minDist = dist;
                    closestOpponent = opponents[i];
                    closestCharacterIndex = i;
                }
            }
        }

        return closestOpponent;
    }

    public static AiDie FindClosestOpponent(List<AiDie> opponents, Vector3 position, out int closestCharacterIndex) {
        float minDist = float.MaxValue;
        float dist;
        EnemyDie closestOpponent = null;

        closestCharacterIndex = 0;
        for(int i=0; i<opponents.Count; i++) {
            var opp = opponents[i] as EnemyDie;
            // Only living EnemyDie entries count; the winner is returned through the AiDie type.
            if(opp != null && opp.IsAlive) {
                dist = PrineRel.Tools.CalculateDistance(position, opponents[i].transform.position);
                if(minDist > dist) {
                    minDist = dist;
                    closestOpponent = opponents[i] as EnemyDie;
                    closestCharacterIndex = i;
                }
            }
        }

        return closestOpponent;
    }

    /// <summary>
    /// Measures from this component's own position.
    /// </summary>
    public FightTarget FindClosestOpponent(List<FightTarget> opponents, out int closestCharacterIndex) {
        return FindClosestOpponent(opponents, transform.position, out closestCharacterIndex);
    }

    public Character FindMovingClosestOpponent(List<Character> opponents) {
        float minDist = float.MaxValue;
        float dist;
        Character closestOpponent = null;

        for(int i = 0; i < opponents.Count; i++) {
            // Only running, walking or fighting opponents are considered, so a nearer idle one is
            // ignored, and null comes back when nobody qualifies.
            if(opponents[i].Action.WorkType == WorkType.Running || opponents[i].Action.WorkType == WorkType.Walking || opponents[i].Action.WorkType == WorkType.Fighting) {
                dist = PrineRel.Tools.CalculateDistance(transform.position, opponents[i].transform.position);
                if(minDist > dist) {
                    minDist = dist;
                    closestOpponent = opponents[i];
                }
            }
        }

        return closestOpponent;
    }

    public bool IsPlayerBehindGuard(Transform lookAttPointHolder, Transform opponent, float distanceToPlayer) {
        Vector3 dirFromAtoB = opponent.position - lookAttPointHolder.position;
        // An angle above 135 degrees from the holder's forward means the opponent sits inside a
        // 90-degree cone behind it: straight behind gives 180 and true, directly to the side gives
        // 90 and false.
        bool isBehind = Vector3.Angle(dirFromAtoB, lookAttPointHolder.forward) > 135;
        return isBehind;
    }

    protected static bool DoRayHitActualOpponent(GameObject rayGameObject, Transform opponent) {
        // A hit counts when it is the opponent itself or a direct child of it; deeper descendants
        // do not match.
        if(rayGameObject == opponent.gameObject || rayGameObject.transform.parent == opponent)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Character targets raise the ray origin by 8 units, while torches and every other value raise
    /// it by 1.
    /// </summary>
    protected Vector3 GetUpOffsetFromTargetType(LookForTargets target) {
        switch(target) {
            case LookForTargets.Character:
                return Vector3.up * 8;
            case LookForTargets.Torch:
                return Vector3.up;
        }

        return Vector3.up;
    }
}
