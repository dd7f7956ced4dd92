/*
 * Base for anything that can be fought. It holds hit points and their maximum, a godmode flag, a
 * danger level used for sorting, and an IsAlive flag. Damage subtracts hit points, kills at or
 * below zero and spawns blood. The kind of blood depends on whether the target is alive and in its
 * attack release state. Subclasses supply Kill and GetUi, which Start calls.
 */
using UnityEngine;
using UnityEngine.AI;

public abstract class FightTarget : MonoBehaviour, System.IComparable<FightTarget>
{
    public bool Godmode;

    public float HitPoints { get; protected set; }

    private Transform _transform;
    private PlayerInHearingRangeManager playerInHearingRangeManager_;

    public bool IsTargetableForGuard;
    public int DangerLevel;
    public NavMeshAgent NavMeshAgent { get; set; }
    public MecanimController MecanimControllerOfFightTarget;
    public float MaxHitPoints { get; protected set; }

    /// <summary>
    /// Caches the component's transform on first access.
    /// </summary>
    public Transform Transform
    {
        get
        {
            if (_transform == null)
            {
                _transform = transform;
            }

            return _transform;
        }
    }

    public bool IsVisible { get; protected set; }

    public abstract void Kill(bool spawnCorpse);

    private void Start()
    {
        GetUi();
    }

    public virtual void EnemyOnRunningAway(bool subscribeToEvent, System.Action TryEndAttack)
    {

    }

    public virtual void TryChangeActiveOpponent(FightTarget character)
    {

    }
    public virtual void ChangeHitPoints(FightTarget attacker, float change, bool wasThisAssasinateAttack = false, bool projectileDamage = false)
    {
        if (!Godmode)
        {
            // Not clamped here, so hit points can go below zero and Kill runs on every hit at or
            // below zero; subclasses decide how repeats are handled.
            HitPoints -= change;
        }

        Debug.Log("Changed AI HP into " + HitPoints + " , the change was " + change);
        if (HitPoints <= 0f && !Godmode)
        {
            Kill(true);
        }
        SpawnBlood(Random.Range(1, 4));
    }

    /// <summary>
    /// Sets hit points directly without checking MaxHitPoints.
    /// </summary>
    public void LoadHealth(float health)
    {
        HitPoints = health;
    }

    public virtual void ChangeHealthToMax()
    {
        HitPoints = MaxHitPoints;
    }

    /// <summary>
    /// Also resets current hit points, so raising the maximum from 50 to 80 leaves the target at
    /// 80.
    /// </summary>
    public virtual void SetMaxHitPoints(float value)
    {
        MaxHitPoints = value;
        HitPoints = value;
    }
    protected abstract void GetUi();

    public int CompareTo(FightTarget x)
    {
        // Unity's overloaded equality also treats destroyed objects as null, and such comparisons
        // count as equal.
        if (this == null || x == null)
        {
            return 0;
        }
        // Orders by DangerLevel, ascending.
        return DangerLevel.CompareTo(x.DangerLevel);
    }

    public void SpawnBlood(int number)
    {
        if (MecanimControllerOfFightTarget != null)
        {
            if (IsAlive)
            {
                // During attack release, blood shoots from the bleed bone, or from the object's
                // position raised by AiDefaultHeight when there is no bone. Otherwise a swipe with
                // the given count is spawned.
                if (MecanimControllerOfFightTarget.CurrentActivityStateType == CharacterStateType.AttackRelease)
                {
                    MecanimControllerOfFightTarget.BloodSystem.ShootBloodParticles(MecanimControllerOfFightTarget.BloodSystem.BleedBone == null
                   ? MecanimControllerOfFightTarget.transform.position + MecanimControllerOfFightTarget.transform.up * ControllerConstants.AiDefaultHeight
               : MecanimControllerOfFightTarget.BloodSystem.BleedBone.position, MecanimControllerOfFightTarget.BloodSystem.BloodSwipeShoot);
                }
                else
                {
                    MecanimControllerOfFightTarget.BloodSystem.SpawnBloodParticles(MecanimControllerOfFightTarget.BloodSystem.BloodSwipe, number, ControllerConstants.AiDefaultHeight);
                }
            }
            else
            {
                MecanimControllerOfFightTarget.BloodSystem.SpawnBloodParticles(MecanimControllerOfFightTarget.BloodSystem.BloodSwipeDeath, number, ControllerConstants.AiDefaultHeight);
            }
        }
    }

    public bool IsAlive = true;
    public PlayerInHearingRangeManager PlayerInHearingRangeManager
    {
        get
        {
            // Searched once among children, inactive ones included, then cached.
            return  playerInHearingRangeManager_ ?? (playerInHearingRangeManager_ = gameObject.GetComponentInChildren<PlayerInHearingRangeManager>(true));
        }
    }
}
