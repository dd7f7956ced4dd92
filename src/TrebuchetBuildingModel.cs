/*
 * Trebuchet model that marks the trebuchet unlocked when activated and animates its shots. Each
 * firing detaches the current shoot object as a projectile, moves it along a straight line, and
 * keeps an inactive clone under the same parent for the next shot.
 */
using System.Collections;
using UnityEngine;

public class TrebuchetBuildingModel : BuildingModel
{
    public Animator Animator;
    public Transform ProjectileDirection;
    public GameObject ShootObject;
    public Transform ProjectileSpawn;
    private GameObject _projectile;

    public override void OnModelActivated()
    {
        base.OnModelActivated();
        StaticTagFinder.BastionManager.TrebuchetUnlocked = true;
    }

    private void Start()
    {
        ShootObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // A projectile still referenced is destroyed together with the model.
        if(_projectile != null)
        {
            Destroy(_projectile);
        }
    }

    public void ActivateShootObjectOnModel()
    {
        ShootObject.SetActive(true);
    }

    public void DeactivateShootObjectOnModel()
    {
        ShootObject.SetActive(false);
    }

    public void FireProjectile()
    {
        StartCoroutine(SpawnStoneCoroutine());
    }

    IEnumerator SpawnStoneCoroutine()
    {
        Vector3 spawnPos = ProjectileSpawn.position;
        Vector3 directionPos = ProjectileDirection.position;

        var shootObjectParent = ShootObject.transform.parent;
        // The clone takes the shot object's place under the same parent before the original is
        // detached and flown.
        var nextShootObject = Instantiate(ShootObject, shootObjectParent);
        nextShootObject.SetActive(false);
        _projectile = ShootObject;
        _projectile.transform.SetParent(null);

        float moveTime = 3f;
        float directionMultiplier = 20f;
        // The target lies 20 times the spawn-to-direction offset from the spawn point: with the
        // points 1 unit apart, it lands 20 units away, reached linearly over about 3 seconds.
        Vector3 destinationPos = spawnPos +(directionPos - spawnPos) * directionMultiplier;
        for (float t = 0; t <= 1; t += Time.deltaTime / moveTime)
        {
            _projectile.transform.position = Vector3.Lerp(spawnPos,destinationPos,t);
            yield return null;
        }
        ShootObject = nextShootObject;
        Destroy(_projectile, 0.5f);
    }

}
