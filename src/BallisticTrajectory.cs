using UnityEngine;

public class BallisticTrajectory : MonoBehaviour
{

    /// <summary>
    /// Attempts to find a parabolic return trajectory given a initial speed, a target, and target movement. 
    /// </summary>
    /// <returns>True in case of target found or false when target couldn't be found.</returns>
    /// <param name="projectileSpeed">Projectile start position.</param>
    /// <param name="lateralSpeed">Projectile xz plane speed.</param>
    /// <param name="target">Target position.</param>
    /// <param name="targetVelocity">Targets movement speed and direction.</param>
    /// <param name="maxHeightOffset">Offset height to gravity force.</param>
    /// <param name="fireVelocity">Velocity to fire projectile at.</param>
    /// <param name="gravity">Gravity used to reflect projectile.</param>
    /// <param name="impactPoint">Point of projectiles impact.</param>
    public static bool SolveBallisticArcLateral(Vector3 projectileSpeed, float lateralSpeed, Vector3 target, Vector3 targetVelocity, float maxHeightOffset, out Vector3 fireVelocity, out float gravity, out Vector3 impactPoint)
    {
        fireVelocity = Vector3.zero;
        gravity = 0;
        impactPoint = Vector3.zero;

        // Despite its name, this parameter is the projectile's start position.
        Vector3 diff = target - projectileSpeed;
        Vector3 diffXz = new Vector3(diff.x, 0f, diff.z);
        Vector3 targetVelocityXz = new Vector3(targetVelocity.x, 0f, targetVelocity.z);

        // The quadratic in t has |diffXz + targetVelocityXz·t| = lateralSpeed·t, which gives the
        // flight time at which the lateral travel meets the moving target.
        float a = Vector3.Dot(targetVelocityXz, targetVelocityXz) - lateralSpeed * lateralSpeed;
        float b = 2 * Vector3.Dot(diffXz, targetVelocityXz);
        float c = Vector3.Dot(diffXz, diffXz);


        double p;
        double q;

        var quadricSolveStatus = SolveQuadric(a, b, c, out p, out q);
        bool pPositive = quadricSolveStatus > 0 && p > 0.0;
        bool qPositive = quadricSolveStatus > 1 && q > 0.0;

        if (!pPositive && !qPositive) {
            return false;
        }

        float t;
        if (pPositive && qPositive)
        {
            // The smallest positive root is the earliest hit.
            t = Mathf.Min((float)p, (float)q);
        }
        else
        {
            t = (pPositive ? (float)p : (float)q);
        }

        impactPoint = target + targetVelocity * t;
        Vector3 v = impactPoint - projectileSpeed;
        // Horizontal speed is fixed at lateralSpeed; only gravity and vertical speed change to fit
        // the arc.
        fireVelocity = new Vector3(v.x, 0f, v.z).normalized * lateralSpeed;

        float start = projectileSpeed.y;
        // The apex sits maxHeightOffset above the higher of start and impact.
        float top = Mathf.Max(projectileSpeed.y, impactPoint.y) + maxHeightOffset;
        float end = impactPoint.y;

        // These fit a parabola through start, top at t/2 and end at t; for example start=0, top=2,
        // end=0, t=2 gives gravity=4 and vy=4. Gravity comes out positive, meaning downward
        // strength.
        gravity = -4 * (start - 2f * top + end) / (t * t);
        fireVelocity.y = -(3f * start - 4 * top + end) / t;

        return true;
    }

    /// <summary>
    /// Solves the quadratic equation c0 * x^2 + c1 * x + c2 = 0.
    /// </summary>
    /// <param name="s0">First root, NaN when no root is found.</param>
    /// <param name="s1">Second root, NaN when fewer than two roots are found.</param>
    /// <returns>Return status for 0, 1, or 2 solutions for quadratic.</returns>
    public static int SolveQuadric(double c0, double c1, double c2, out double s0, out double s1)
    {
        s0 = double.NaN;
        s1 = double.NaN;

        double p, q, r;

        // c0 must be nonzero; a=0 happens when the target's lateral speed equals lateralSpeed, and
        // the division then gives infinity or NaN.
        p = c1 / (2 * c0);
        q = c2 / c0;
        r = p * p - q;

        // A near-zero discriminant is treated as one double root, within 1e-9.
        if (IsZero(r))
        {
            s0 = -p;
            return 1;
        }

        if (r < 0)
        {
            return 0;
        }

        double sqrt = System.Math.Sqrt(r);
        // s0 is always the larger root.
        s0 = sqrt - p;
        s1 = -sqrt - p;
        return 2;
    }

    /// <summary>
    /// Calculates one or two bolistic arcs on fixed target point, with fixed projectile speed and gravity. 
    /// </summary>
    /// <param name="projectilePosition">The starting point.</param>
    /// <param name="projectileSpeed">Projectile speed, and launch force at the same time.</param>
    /// <param name="target">Target point that projectile needs to land on.</param>
    /// <param name="gravity">Gravity of world. Negative is down, positive is up.</param>
    /// <param name="lowTrajectory">Trajectory with lower angle.</param>
    /// <param name="highTrajectory">Trajectory with higher angle when 2 angles are found.</param>
    /// <param name="angle">Angle of projectile shot.</param>
    /// <returns>0 for no solution, 1 for one and 2 for two angles.</returns>
    public static int CalculateBallisticArc(Vector3 projectilePosition, float projectileSpeed, Vector3 target, float gravity, out Vector3 lowTrajectory, out Vector3 highTrajectory, out float angle)
    {
        lowTrajectory = Vector3.zero;
        highTrajectory = Vector3.zero;
        angle = 0f;

        Vector3 diff = target - projectilePosition;
        Vector3 diffXZ = new Vector3(diff.x, 0f, diff.z);
        float distanceXZ = diffXZ.magnitude;

        float a = projectileSpeed * projectileSpeed;
        float b = projectileSpeed * projectileSpeed * projectileSpeed * projectileSpeed;

        float y = diff.y;
        float x = distanceXZ;
        float g = gravity * x;

        // Standard angle formula: tanθ = (v² ± √(v⁴ − g(gx² + 2yv²)))/(gx). A negative
        // discriminant means the target is out of reach.
        float root = b - gravity * (gravity * x * x + 2f * y * a);
        if (root < 0f)
        {
            // cannot throw at speed
            return 0;
        }
        root = Mathf.Sqrt(root);
        // Atan2 with g as x means the sign of gravity sets the quadrant.
        float lowAngle = Mathf.Atan2(a - root, g);
        float highAngle = Mathf.Atan2(a + root, g);
        int solutions = lowAngle != highAngle ? 2 : 1;

        Vector3 horizontalDirection = diffXZ.normalized;
        lowTrajectory = horizontalDirection * Mathf.Cos(lowAngle) * projectileSpeed + Vector3.up * Mathf.Sin(lowAngle) * projectileSpeed;
        if (solutions > 1)
        {
            highTrajectory = horizontalDirection * Mathf.Cos(highAngle) * projectileSpeed + Vector3.up * Mathf.Sin(highAngle) * projectileSpeed;
        }
        // Only the low angle is reported.
        angle = lowAngle;

        return solutions;
    }

    /// <summary>
    /// Calculates bolistic arcs range to fire point for linear function on angles.
    /// </summary>
    /// <param name="speed">Projectile speed, and launch force at the same time.</param>
    /// <param name="gravity">Gravity of world. Negative is down, positive is up.</param>
    /// <returns>Distance of projectile arc fired at 45 degrees angle</returns>
    public static float BallisticRange(float speed, float gravity, float initial_height)
    {
        float angle = Mathf.PI / 4; //45 degrees angle

        var cos = Mathf.Cos(angle);
        var sin = Mathf.Sin(angle);

        // The 45° range allows for a launch height: R = v·cosθ/g·(v·sinθ + √((v·sinθ)² + 2gh)).
        // Here gravity has to be positive.
        var range = speed * cos / gravity * (speed * sin + Mathf.Sqrt(Mathf.Pow(speed * sin, 2) + 2 * gravity * initial_height));

        return range;
    }

    public static bool IsZero(double d)
    {
        return d > -1E-09 && d < 1E-09;
    }
}
