/*
 * Flies an arrow along a computed ballistic arc toward a target, then sticks it into the trigger
 * it enters and applies the hit. StartProjectile sets the launch angle and stores the shooter's
 * root. Update advances the position from elapsed flight time until a hit sets _blockMove.
 * OnTriggerEnter ignores the shooter, parents the arrow to the collider and passes control to
 * HandleCollision, which places the arrow, interrupts work and deals damage at most once. The
 * object destroys itself 20 unscaled seconds after launch, hit or not.
 */
using UnityEngine;

public class PlayerProjectile : MonoBehaviour
{
    public GameObject Trail;
    public float ArrowSpeed = 1.0f;
    public float Gravity = 10.0f;

    private Vector3 _startingPosition;
    private Vector3 _targetPosition;
    private float _flyingTime;
    private float _angle;
    private Transform _sourceRoot;
    private bool _blockMove;
    private float _startTime;
    private bool _dealtDamage;

    public void StartProjectile(Vector3 start, Vector3 end, Transform source, Vector3 mod)
    {
        _startTime = Time.unscaledTime;

        // The shooter's root is kept so that hits on any part of the shooter's hierarchy are
        // ignored.
        _sourceRoot = source.root == null ? source : source.root;

        _startingPosition = start;
        _targetPosition = end + mod;

        // GetAngle gives the flat-ground launch angle for the straight-line distance; the next
        // lines add the target's elevation above the horizontal, or subtract its depression below
        // it.
        _angle = GetAngle(Vector3.Distance(start, _targetPosition), ArrowSpeed);

        Vector3 vectorToTarget = _targetPosition - start;

        Vector3 normalPosition = start - new Vector3(_targetPosition.x, (start.y + float.Epsilon), _targetPosition.z);
        // normalPosition points horizontally from the target back to the start. A target at equal
        // height gives an angle of 180, so the correction is 0; a target raised 10 degrees gives
        // 170, so the correction is 10.
        float angleToNormal = 180 - Vector3.Angle(normalPosition, vectorToTarget);
        _angle += start.y < _targetPosition.y ? angleToNormal : -angleToNormal;

        // The pitch is negated because a positive X Euler angle tilts the forward axis downward.
        gameObject.transform.eulerAngles = new Vector3(-_angle,
            gameObject.transform.eulerAngles.y, gameObject.transform.eulerAngles.z);

        Trail.SetActive(true);
    }

    private float GetAngle(float xDistance, float vel)
    {
        // This uses the range formula sin(2θ) = d·g/v². For example, d=5, g=10 and v=10 give 0.5,
        // asin gives 30°, and the result is 15°. A value above 1 means the target is out of reach,
        // and 45° (maximum range) is returned.
        float result = (xDistance * Gravity) / (vel * vel);

        if (result > 1)
        {
            return 45;
        }

        float angleInRadian = Mathf.Asin(result);
        var angle = angleInRadian * 57.29578f;
        angle = angle / 2;
        return angle;
    }

    private void Update()
    {
        if (!_blockMove)
        {
            _flyingTime += Time.deltaTime;

            // Position comes from the closed-form arc, not from accumulated steps. Distance along
            // the target direction is v·t·cosθ, and height is v·t·sinθ − g·t²/2.
            var targetInRangeVector = (_targetPosition - _startingPosition).normalized * (ArrowSpeed * _flyingTime * Mathf.Cos(_angle * Mathf.Deg2Rad));
            var yDirection = ArrowSpeed * _flyingTime * Mathf.Sin(_angle * Mathf.Deg2Rad) - (Gravity / 2) * (_flyingTime * _flyingTime);
            var directionVector = _startingPosition + new Vector3(targetInRangeVector.x, yDirection, targetInRangeVector.z);
            // LookAt runs before the move, so the arrow points along its direction of travel.
            transform.LookAt(directionVector);

            transform.position = directionVector;
        }

        // Unscaled time keeps the 20 s lifetime running regardless of Time.timeScale.
        if (Time.unscaledTime - _startTime > 20f)
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // Collisions with the shooter's own hierarchy are ignored.
        if (collider.transform.root == null && collider.transform == _sourceRoot 
           || collider.transform.root != null && collider.transform.root == _sourceRoot)
        {
            return;
        }

        transform.SetParent(collider.transform);
        _blockMove = true;
        Trail.SetActive(false);

        HandleCollision(collider);
    }

    private void HandleCollision(Collider col)
    {
        RaycastHit hit;
        bool rayResult = Physics.Raycast(transform.position, transform.forward, out hit, 100f,
           Layers.Projectile);

        Debug.DrawRay(transform.position, transform.forward * 100, Color.green, 5f);

        CharacterEquipment characterEquipment;
        if ((characterEquipment = col.gameObject.GetComponentInChildren<CharacterEquipment>()) != null)
        {
            SkinnedMeshRenderer skinnedMesh = null;
            Transform shieldTransform = null;
            if (characterEquipment != null)
            {
                skinnedMesh = characterEquipment.Body.GetComponentInChildren<SkinnedMeshRenderer>();
            }
            else
            {
                EquipmentPrefab equipmentPrefab = col.GetComponentInParent<EquipmentPrefab>();
                if (equipmentPrefab != null && equipmentPrefab.EquipmentSpecyficType == GV.EquipmentSpecyficType.Shield)
                {
                    shieldTransform = col.transform;
                }
            }

            // 9999 is the starting minimum for the nearest-bone search.
            float smallestDistance = 9999;
            int boneIndex = 0;

            if (shieldTransform != null)
            {
                transform.position = hit.point;
                transform.SetParent(shieldTransform, true);
            }
            else if (skinnedMesh != null && skinnedMesh.bones != null)
            {
                for (int i = 0; i < skinnedMesh.bones.Length; i++)
                {
                    float distance = Vector3.Distance(transform.position, skinnedMesh.bones[i].position);
                    if (distance < smallestDistance)
                    {
                        smallestDistance = distance;
                        boneIndex = i;
                    }
                }

                // The arrow is parented to the nearest bone and takes that bone's x and z while
                // keeping its own height.
                if (skinnedMesh.bones.Length > 0)
                {
                    var closestBone = skinnedMesh.bones[boneIndex].transform;
                    transform.parent = closestBone;
                    transform.position = new Vector3(closestBone.position.x, transform.position.y,
                        closestBone.position.z);
                }
            }
            else
            {
                // Without a character body, the arrow snaps to the forward raycast hit on the
                // Projectile layer if there was one, and otherwise stays where it is.
                transform.position = rayResult ? hit.point : transform.position;
            }
        }
        else
        {
            transform.position = rayResult ? hit.point : transform.position;
        }

        CharacterAction characterAction = col.gameObject.GetComponentInChildren<CharacterAction>();
        if (characterAction != null)
        {
            if (characterAction.IsInteractingWithObject)
            {
                // Fighting and guarding characters keep their action; any other work is
                // interrupted by the hit.
                if (characterAction.WorkType != WorkType.Fighting && characterAction.WorkType != WorkType.Guarding)
                {
                    characterAction.BreakWork();
                }
            }
        }

        // _dealtDamage limits each arrow to one application of damage, even if it enters further
        // triggers.
        if (!_dealtDamage)
        {
            FightTarget fightTarget;
            if ((fightTarget = col.gameObject.GetComponentInChildren<FightTarget>()) != null)
            {
                _dealtDamage = true;
                // The damage is ArrowDamage scaled by the global DamageMod, with no attacker
                // passed.
                fightTarget.ChangeHitPoints(null, EnemyConstants.ArrowDamage * EnemyPatrolFight.DamageMod, false, false);
                fightTarget.MecanimControllerOfFightTarget.ReceiveHitAnimation();
            }
        }
    }
}
