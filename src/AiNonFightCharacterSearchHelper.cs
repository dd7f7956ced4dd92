/*
 * Gives non-fighting AI a short-range version of the sight tests. The front and back rays reach 25
 * units and the side rays 10. A successful sighting is always reported as CloseFoundEnemy, never
 * as far. Rays use the TerrainAndModels mask.
 */
using UnityEngine;


public class AiNonFightCharacterSearchHelper : AiCharacterSearchHelper {

    private void Awake() {
        // Overwrites the base sight range before other components read it.
        _maxSightRange = EnemyConstants.NonFighterMaxSightRange;
    }

    protected override AiSearchHelperResults FrontSpot(Transform opponent, Vector3 rayDirection, float distance, bool isArcher, LookForTargets target) {
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        // The distance test runs first, so no raycast is made for opponents 25 units or more away.
        // An obstacle hit before the opponent yields NotFoundEnemy.
        if(distance < 25 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 25, MaskConstans.TerrainAndModels)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }

        return AiSearchHelperResults.NotFoundEnemy;
    }

    protected override AiSearchHelperResults SidesSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target) {
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        // Sides see only 10 units: an opponent at 12 units to the side goes unnoticed, though the
        // same distance in front would be tested.
        if(distance < 10 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 10, MaskConstans.TerrainAndModels)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }

        return AiSearchHelperResults.NotFoundEnemy;
    }

    protected override AiSearchHelperResults BackSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target) {
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        // Uses the same 25-unit reach as the front test.
        if(distance < 25 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 25, MaskConstans.TerrainAndModels)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }

        return AiSearchHelperResults.NotFoundEnemy;
    }
}
