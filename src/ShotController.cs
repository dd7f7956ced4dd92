/*
 * Fires arrows and throws stones along ballistic arcs. Each shot either hits a target point or
 * misses by a random scatter around it. FireArrow and ThrowStone roll the hit chance. Shots with a
 * shooter, and all stones, go through InstantiateProjectile, which moves the projectile with
 * ProjectileMovement. Arrows without a shooter go through FireProjectile, which uses the lateral
 * arc solver and the Motion component. The public angle field is shared state: every arc solved in
 * InstantiateProjectile writes it, and CalculateArrowPosition reads it to predict where a moving
 * NavMeshAgent will be when the projectile lands.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class ShotController : MonoBehaviour
{
    /// <summary>
    /// Cached scene instance; OnDestroy clears it so the next Instance access searches the scene
    /// again.
    /// </summary>
    private static ShotController _instance;

    public static ShotController Instance
    {
        get
        {
            if (_instance == null)
            {
                // Searches the scene only while the cache is empty; if no ShotController exists,
                // this returns null and the next access searches again.
                _instance = FindObjectOfType<ShotController>();
            }

            return _instance;
        }
    }

    public Projectile ArrowPrefab;
    public Projectile StonePrefab;
    public Projectile AxePrefab;

    /// <summary>
    /// Fraction of the shooter-to-target distance used as the scatter range for random misses in
    /// FireProjectile.
    /// </summary>
    [Range(0, 1)]
    public float MissDispersion;

    /// <summary>
    /// Written by each CalculateBallisticArc call in InstantiateProjectile and read by
    /// CalculateArrowPosition through Mathf.Sin and Cos. A prediction therefore uses the angle of
    /// the most recently solved arc.
    /// </summary>
    public float angle;

    const float _enemyMovePredication = 10f;
    const float _enemyChestOffset = 6f;
    const float _projectileStartOffsetUp = 8f;
    const float _projectileStartOffsetForward = 5f;

    /// <summary>
    /// Speed, ArcPeak and MoveSpeed feed the lateral arc solver in FireProjectile. Gravity is
    /// overwritten by that solver's output on every call.
    /// </summary>
    public float Speed = 10f;
    public float Gravity = 10f;
    public float ArcPeak = 1.1f;
    public float Velocity = 14f;
    public float MoveSpeed = 10f;

    private void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// The two paths differ. With no shooter, the arrow goes through FireProjectile, which needs a
    /// non-null meshAgent and sets damage 30 itself. With a shooter, it goes through
    /// InstantiateProjectile with arrowDamage.
    /// </summary>
    public void FireArrow(Transform startTransform, Transform endTransform, NavMeshAgent meshAgent,
        float arrowDamage, Character shooter = null, bool forceMiss = false, float missChance = 0)
    {
        float offset = InteractiveConstants.MaxMissDistance;
        if (shooter == null)
        {
            Projectile prefab = ArrowPrefab;
            FireProjectile(prefab, startTransform.position, meshAgent, forceMiss, missChance);
        }
        else
        {
            // Random.Range(0, 100) on ints gives 0 to 99, so a missChance of 25 hits on rolls 25
            // to 99, which is 75 percent.
            if (!forceMiss
                && UnityEngine.Random.Range(0, 100) >= missChance)
            {
                InstantiateProjectile(startTransform.position, arrowDamage, endTransform.position, meshAgent, ArrowPrefab, shooter);
            }
            else
            {
                // A miss scatters x and z independently by up to MaxMissDistance and keeps the
                // target's height. A null agent is passed so no movement prediction is made.
                float x = endTransform.position.x + UnityEngine.Random.Range(-offset, offset);
                float z = endTransform.position.z + UnityEngine.Random.Range(-offset, offset);

                Vector3 randomVector = new Vector3(x, endTransform.position.y, z);

                InstantiateProjectile(startTransform.position, arrowDamage, randomVector, null, ArrowPrefab);
            }
        }
    }

    public void ThrowStone(Character whoShoots, Transform whereWeShoot, NavMeshAgent meshAgent)
    {
        float offset = InteractiveConstants.MaxMissDistance;
        float stoneDamage = InteractiveConstants.StoneDamage;

        // Same roll as for arrows, with the fixed stone miss chance. On a miss, the shooter is
        // still passed to the projectile.
        if (UnityEngine.Random.Range(0, 100) >= InteractiveConstants.BaseChanceToMissWithStone)
        {
            InstantiateProjectile(whoShoots.transform.position, stoneDamage, whereWeShoot.position,
                meshAgent,
                StonePrefab, whoShoots);
        }
        else
        {
            float x = whereWeShoot.position.x + UnityEngine.Random.Range(-offset, offset);
            float z = whereWeShoot.position.z + UnityEngine.Random.Range(-offset, offset);

            Vector3 randomVector = new Vector3(x, whereWeShoot.position.y, z);
            InstantiateProjectile(whoShoots.transform.position, stoneDamage, randomVector, null, StonePrefab, whoShoots);
        }
    }

    /// <summary>
    /// Predicts the agent's future position. Flight time is (Vx + sqrt(Vx² + 2g·|Δy|)) / g, with Vx
    /// = speed·sin(angle). For example, speed 10, angle 0 and g 10 with a 5 unit drop give Ax =
    /// 1·(0 + 10) = 10 and time 1. The agent is then moved along its forward by 0.9 × its desired
    /// speed × 1 and raised by 10.
    /// </summary>
    private Vector3 CalculateArrowPosition(Vector3 startPosition, Vector3 whereWeShoot, NavMeshAgent meshAgent)
    {
        float gravity = InteractiveConstants.ProjectileGravity;
        float projectileSpeed = InteractiveConstants.ProjectileSpeed;

        // Only the size of the height difference is used, so shooting up and shooting down give
        // the same term.
        float aDistance = 2 * gravity * Mathf.Abs(startPosition.y - whereWeShoot.y);

        float Vx = projectileSpeed * Mathf.Sin(angle);
        float Vy = projectileSpeed * Mathf.Cos(angle);
        float Ax = Vy / gravity * (Vx + Mathf.Sqrt(Mathf.Pow(Vx, 2) + aDistance));

        float time = Ax / Vy;

        float estimateDistance = meshAgent.desiredVelocity.magnitude * 0.9f * time;

        // The agent's forward is used rather than its velocity direction, so the prediction
        // assumes straight-ahead movement.
        Vector3 estimatePosition = meshAgent.transform.position + meshAgent.transform.forward * estimateDistance + meshAgent.transform.up * _enemyMovePredication;

        return estimatePosition;
    }

    /// <summary>
    /// Chooses the target point from forceMiss and the miss chance. If the lateral arc solver finds
    /// no solution, nothing is spawned.
    /// </summary>
    private void FireProjectile(Projectile prefab, Vector3 startPosition, NavMeshAgent meshAgent, bool forceMiss, float missChance)
    {
        Vector3 target;

        if (forceMiss)
        {
            // A forced miss scatters by half the distance to the target, independent of
            // MissDispersion.
            target = CalculateMissedProjectileEndPosition(startPosition, meshAgent.transform.position, .5f);
        }
        else if (UnityEngine.Random.Range(0, 100) < 100f - missChance)
        {
            target = CalculateArrowPosition(startPosition, meshAgent.transform.position, meshAgent);
        }
        else
        {
            target = CalculateMissedProjectileEndPosition(startPosition, meshAgent.transform.position, MissDispersion);
        }

        Vector3 toDestination = target - startPosition;
        Vector3 toDestinationXz = new Vector3(toDestination.x, 0, toDestination.z);
        Vector3 desiredMovement = MoveSpeed * toDestination.normalized;
        Vector3 impulseVector;
        Vector3 impactPoint;
        if (
            BallisticTrajectory.SolveBallisticArcLateral(
            startPosition, Speed, target, desiredMovement,
            ArcPeak, out impulseVector, out Gravity, out impactPoint))
        {
            // Turns this controller's own transform toward the target in the horizontal plane; the
            // spawned projectile is not rotated here.
            transform.forward = toDestinationXz;
            Projectile projectileObject = Instantiate(prefab, null);

            // Seeds Motion with the gravity the solver just wrote into the Gravity field, then
            // applies the solved launch impulse.
            projectileObject.Motion.Initialize(startPosition, Gravity);
            projectileObject.Motion.AddImpulse(impulseVector);
            projectileObject.Init(30, null);
        }
    }

    /// <summary>
    /// Scatter grows with distance. A target 20 away with dispersion 0.5 lands anywhere within ±10
    /// on both x and z, at the target's height.
    /// </summary>
    private Vector3 CalculateMissedProjectileEndPosition(Vector3 startPosition, Vector3 endPosition, float dispersion)
    {
        float distanceToTarget = Vector3.Distance(startPosition, endPosition);
        float maxDisperstionRange = distanceToTarget * dispersion;
        float x = endPosition.x + UnityEngine.Random.Range(-maxDisperstionRange, maxDisperstionRange);
        float z = endPosition.z + UnityEngine.Random.Range(-maxDisperstionRange, maxDisperstionRange);

        return new Vector3(x, endPosition.y, z);
    }

    /// <summary>
    /// Spawns the projectile from a raised, offset start toward the target's chest height. When an
    /// agent is given, the aim is refined by repeated prediction before the impulse is applied.
    /// </summary>
    private void InstantiateProjectile(Vector3 startPosition, float arrowDamage, Vector3 whereWeShoot,
        NavMeshAgent meshAgent, Projectile projectilePrefab, Character shooter = null)
    {
        Vector3 launchPosition;
        Vector3 target;

        Vector3 whereWeShootUpdate = new Vector3(whereWeShoot.x, whereWeShoot.y + _enemyChestOffset, whereWeShoot.z);
        // The forward offset uses world forward, not the shooter's facing, so the start point
        // shifts along +z whichever way the shooter looks.
        Vector3 startPositionUpdate = startPosition + Vector3.forward * _projectileStartOffsetForward + Vector3.up * _projectileStartOffsetUp;


        float gravity = InteractiveConstants.ProjectileGravity;
        float projectileSpeed = InteractiveConstants.ProjectileSpeed;


        Projectile launchedProjectile = Instantiate(projectilePrefab, null);
        // This path moves the projectile with ProjectileMovement and switches Motion off, the
        // reverse of FireProjectile.
        launchedProjectile.ProjectileMovement.enabled = true;
        launchedProjectile.Motion.IsEnabled = false;
        launchedProjectile.ProjectileMovement.Initialize(startPositionUpdate, gravity, ProjectileType.Projectile, 1f);

        // The first solve aims at the fixed point and sets angle, which the prediction below
        // depends on.
        int result = BallisticTrajectory.CalculateBallisticArc(launchedProjectile.transform.position, projectileSpeed, whereWeShootUpdate, gravity, out launchPosition, out target, out angle);

        if (meshAgent != null)
        {
            // Four rounds alternate between predicting with the current angle and re-solving
            // toward the prediction. The aim converges on where the agent will be. The prediction
            // uses the unoffset start and target heights.
            Vector3 estimatePosition = CalculateArrowPosition(startPosition, whereWeShoot, meshAgent);

            result = BallisticTrajectory.CalculateBallisticArc(launchedProjectile.transform.position, projectileSpeed, estimatePosition, gravity, out launchPosition, out target, out angle);
            estimatePosition = CalculateArrowPosition(startPosition, whereWeShoot, meshAgent);

            result = BallisticTrajectory.CalculateBallisticArc(launchedProjectile.transform.position, projectileSpeed, estimatePosition, gravity, out launchPosition, out target, out angle);
            estimatePosition = CalculateArrowPosition(startPosition, whereWeShoot, meshAgent);

            result = BallisticTrajectory.CalculateBallisticArc(launchedProjectile.transform.position, projectileSpeed, estimatePosition, gravity, out launchPosition, out target, out angle);
            estimatePosition = CalculateArrowPosition(startPosition, whereWeShoot, meshAgent);

            result = BallisticTrajectory.CalculateBallisticArc(launchedProjectile.transform.position, projectileSpeed, estimatePosition, gravity, out launchPosition, out target, out angle);
        }

        // Results 1 and 2 both push with the first solution vector. For any other result, the
        // projectile gets no impulse but is still initialised.
        if (result == 1)
        {
            launchedProjectile.ProjectileMovement.AddImpulse(launchPosition);
        }
        else if (result == 2)
        {
            launchedProjectile.ProjectileMovement.AddImpulse(launchPosition);
        }

        launchedProjectile.Init(arrowDamage, shooter);
    }

    /// <summary>
    /// Read-only query with the same gravity and speed as the real shot, so the angle matches what
    /// would be fired; it still writes no fields.
    /// </summary>
    public float GetShootAngle(Vector3 shooterHandPosition, Vector3 shootingTarget)
    {
        Vector3 lowTrajectory;
        Vector3 highTrajectory;
        float shootAngle = 0f;
        float gravity = InteractiveConstants.ProjectileGravity;
        float projectileSpeed = InteractiveConstants.ProjectileSpeed;
        // Both trajectory vectors are discarded; only the angle is returned, and the local
        // variable keeps the shared angle field untouched.
        BallisticTrajectory.CalculateBallisticArc(shooterHandPosition, projectileSpeed, shootingTarget, gravity, out lowTrajectory, out highTrajectory, out shootAngle);
        return shootAngle;
    }
}
