/*
 * Gives standard fighting AI two-band sight, where each direction reports CloseFoundEnemy within
 * its near range and FarFoundEnemy within its far range. Front ranges depend on whether the
 * searcher is an archer, and side and back ranges come from EnemyConstants. Rays use the NoEnemies
 * mask.
 */
using UnityEngine;


public class AiStandartCharacterSearchHelper : AiCharacterSearchHelper {

    private void Awake() {
        // Sets the base sight range before any search runs.
        _maxSightRange = EnemyConstants.MaxSightRange;
    }

    // arbitralne wartości znalezione empirycznie
    protected override AiSearchHelperResults FrontSpot(Transform opponent, Vector3 rayDirection, float distance, bool isArcher, LookForTargets target) {

        // Archers use 90 for both bands. When the close ray misses, the far ray repeats the same
        // cast, so archers report any sighting within 90 as close.
        float rangeClose = isArcher ? 90f : 37f;
        float rangeFar = isArcher ? 90f : 80f;
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        // The far branch runs only when the close condition is false. For a non-archer at distance
        // 50, 50 is not below 37, so the 80-unit ray is cast, and a hit on the opponent yields
        // FarFoundEnemy.
        if(distance < rangeClose && Physics.Raycast(transform.position + offset, rayDirection, out hit, rangeClose, MaskConstans.NoEnemies)) {
            // When the close ray hits something other than the opponent, the far branch is not
            // tried and the result is NotFoundEnemy.
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }
        else if(distance < rangeFar && Physics.Raycast(transform.position + offset, rayDirection, out hit, rangeFar, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.FarFoundEnemy;
        }

        return AiSearchHelperResults.NotFoundEnemy;
    }

    protected override AiSearchHelperResults SidesSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target) {
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        // Same two-band pattern using the side constants.
        if(distance < EnemyConstants.CloseSidesSight && Physics.Raycast(transform.position + offset, rayDirection, out hit, EnemyConstants.CloseSidesSight, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }
        else if(distance < EnemyConstants.FarSidesSight && Physics.Raycast(transform.position + offset, rayDirection, out hit, EnemyConstants.FarSidesSight, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.FarFoundEnemy;
        }
        return AiSearchHelperResults.NotFoundEnemy;
    }

    protected override AiSearchHelperResults BackSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target) {
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        // Same two-band pattern using the back constants.
        if(distance < EnemyConstants.CloseBackSight && Physics.Raycast(transform.position + offset, rayDirection, out hit, EnemyConstants.CloseBackSight, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }
        else if(distance < EnemyConstants.FarBackSight && Physics.Raycast(transform.position + offset, rayDirection, out hit, EnemyConstants.FarBackSight, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.FarFoundEnemy;
        }
        return AiSearchHelperResults.NotFoundEnemy;
    }
}
