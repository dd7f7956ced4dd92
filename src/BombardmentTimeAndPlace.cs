/*
 * Pairs a world position to hit with the projectile type used there.
 */
using UnityEngine;

internal struct BombardmentTimeAndPlace
{
    public Vector3 WhereToHit;

    public ProjectileType ProjectileType;
    public BombardmentTimeAndPlace(Vector3 whereToHit, ProjectileType trebuchetProjectileType)
    {
        WhereToHit = whereToHit;
        ProjectileType = trebuchetProjectileType;
    }
}
