using UnityEngine;


/// <summary>
/// Combat AI: each cone has a close range and a far range; hits in the far band give FarFoundEnemy.
/// </summary>
public class AiStandartCharacterSearchHelper : AiCharacterSearchHelper {

    private void Awake() {
        _maxSightRange = 150;
    }

    // arbitralne wartości znalezione empirycznie
    protected override AiSearchHelperResults FrontSpot(Transform opponent, Vector3 rayDirection, float distance, bool isArcher, LookForTargets target) {

        // Archers have equal close and far ranges, so they only ever get CloseFoundEnemy within
        // 90.
        float rangeClose = isArcher ? 90f : 37f;
        float rangeFar = isArcher ? 90f : 80f;
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        if(distance < rangeClose && Physics.Raycast(transform.position + offset, rayDirection, out hit, rangeClose, MaskConstans.NoEnemies)) {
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
        if(distance < 20 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 20, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }
        else if(distance < 45 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 45, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.FarFoundEnemy;
        }
        return AiSearchHelperResults.NotFoundEnemy;
    }

    protected override AiSearchHelperResults BackSpot(Transform opponent, Vector3 rayDirection, float distance, LookForTargets target) {
        Vector3 offset = GetUpOffsetFromTargetType(target);
        RaycastHit hit;
        if(distance < 10 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 10, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.CloseFoundEnemy;
        }
        else if(distance < 15 && Physics.Raycast(transform.position + offset, rayDirection, out hit, 15, MaskConstans.NoEnemies)) {
            if(AiCharacterSearchHelper.DoRayHitActualOpponent(hit.collider.gameObject, opponent))
                return AiSearchHelperResults.FarFoundEnemy;
        }
        return AiSearchHelperResults.NotFoundEnemy;
    }
}
