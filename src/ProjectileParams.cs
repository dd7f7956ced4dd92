using System;
using UnityEngine;

/// <summary>
/// Parameters for each projectile.
/// </summary>
[Serializable]
public class ProjectileParams
{
    /// <summary>
    /// Projectile speed.
    /// </summary>
    public Vector3 projectileSpeed;

    /// <summary>
    /// Sideways speed for lateral movement.
    /// </summary>
    public float lateralSpeed;

    /// <summary>
    /// World position the projectile is aimed at.
    /// </summary>
    public Vector3 target;

    /// <summary>
    /// Velocity vector of the target.
    /// </summary>
    public Vector3 targetVelocity;

    /// <summary>
    /// Max offset from start to impact point trajectory to carry projectile to it (max height of trajectory).
    /// </summary>
    public float maxHeightOffset;

    /// <summary>
    /// Velocity vector of the projectile.
    /// </summary>
    public Vector3 fireVelocity;

    /// <summary>
    /// Gravity provided.
    /// </summary>
    public float gravity;

    /// <summary>
    /// Impact point of projectile.
    /// </summary>
    public Vector3 impactPoint;
}
