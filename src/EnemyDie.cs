/*
 * Handles a patrolling enemy's health and death. It sets a difficulty-scaled max HP at start and
 * applies damage with blood and fight notifications. A one-time kill reports the death, tears down
 * chase and navigation, and either leaves a lootable corpse pile until the next day or destroys
 * the object at once. The linked EnemyPatrolFight supplies the nav agent, animator and opponent
 * used throughout.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyDie : AiDie, IDeadCharacter
{
    public EnemyPatrolFight Enemy;
    public List<Collider> CollidersToBeDisabledOnDead;
    public PileObject PileObjectPrefab;
    public MecanimController MecanimControllerPrefab;
    public AiTorch Torch;
    /// <summary>
    /// Invoked with this component during Kill, after the fight teardown and before the corpse is
    /// made.
    /// </summary>
    public System.Action<EnemyDie> EnemyDied;

    /// <summary>
    /// Returns the assigned prefab field as it is; ActivateRottingCorpse marks that same object.
    /// </summary>
    public PileObject PileObject
    {
        get
        {
            return PileObjectPrefab;
        }
    }

    public MecanimController MecanimController
    {
        get
        {
            return MecanimControllerPrefab;
        }
    }

    /// <summary>
    /// Medium keeps the base health. Easy uses EasyModMaxHealth and any other setting uses
    /// HardModMaxHealth, each multiplied into EnemyConstants.MaxHealth.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        NavMeshAgent = Enemy.NavMeshAgent;
        var enemiesHpModifier = 1.0f;
        if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.ScavangeDifficulty) !=
            StartingGameSettingsScale.Medium)
        {
            enemiesHpModifier = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.ScavangeDifficulty) == StartingGameSettingsScale.Easy ? EnemyConstants.EasyModMaxHealth : EnemyConstants.HardModMaxHealth;
        }

        Debug.LogFormat("Set AI health to {0}", EnemyConstants.MaxHealth * enemiesHpModifier);
        SetMaxHitPoints(EnemyConstants.MaxHealth * enemiesHpModifier);
    }

    /// <summary>
    /// In the editor no runtime controllers are touched; otherwise the enemy is unregistered and
    /// its UI removed.
    /// </summary>
    private void OnDestroy()
    {
        if (!SiegeEditorMainController.IsEditor)
        {
            StaticTagFinder.EnemyController.UnregisterPatrollingEnemy(Enemy);
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterEnemy(this);
            TryToDestroyUi();
        }
    }

    private void TryToDestroyUi()
    {
        if (UiManager.Instance != null)
            UiManager.Instance.DestroyUiEnemy(GetInstanceID());
    }

    private void TryToFadeLightOut()
    {
        if (Torch != null)
            Torch.TryToFadeLightOut();
    }

    /// <summary>
    /// Godmode skips the damage and the kill but still refreshes the UI, plays the hit and spawns
    /// blood. A hit with a known attacker during Scavenge mode tells the scavenge manager a fight
    /// began. A negative change raises HitPoints, with no cap here.
    /// </summary>
    public override void ChangeHitPoints(FightTarget attacker, float change, bool wasThisAssasinateAttack = false, bool projectileDamage = false)
    {
        if (!Godmode)
        {
            HitPoints -= change;
        }

        UiEnemy.RefreshHitPointsAmmount();

        if (attacker != null && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge))
        {
            StaticTagFinder.ScavengeManager.OnScavengeFightStarted();
        }

        Debug.Log("Changed AI HP into " + HitPoints + " , the change was " + change + " Time " + Time.time);

        if (Enemy != null)
        {
            Enemy.GetHit();
        }

        if (HitPoints <= 0.0f && !Godmode)
        {
            Kill();
        }

        // Integer Random.Range excludes its upper bound, so this spawns 1 to 3 blood.
        SpawnBlood(UnityEngine.Random.Range(1, 4));
    }

    public override void ChangeHealthToMax()
    {         
        HitPoints = MaxHitPoints;
        UiEnemy.RefreshHitPointsAmmount();
    }

    /// <summary>
    /// Requests the dead animation states, then Object.Destroy on a component removes only the
    /// EnemyPatrolFight script, leaving the game object for the corpse.
    /// </summary>
    protected void ProperDestroyEnemyChaseAndFight()
    {
        if (Enemy != null)
            Enemy.GetKilled();
        var character = Enemy.Opponent as CharacterDie;
        if (character != null)
            character.RemoveFollower(Enemy);
        Enemy.MecanimController.RequestMovementState(CharacterStateType.Idle);
        Enemy.MecanimController.RequestActivityState(CharacterStateType.Dead);
        UnityEngine.Object.Destroy(Enemy);

    }

    /// <summary>
    /// Freezes the agent so it no longer moves or turns the body.
    /// </summary>
    protected void StopNavMeshAgent()
    {
        var agent = Enemy.NavMeshAgent;
        agent.updateRotation = false;
        agent.updatePosition = false;
        agent.isStopped = true;
    }

    /// <summary>
    /// IsAlive is cleared first, so repeated calls from further hits do nothing. The death is
    /// reported to ScavengeAggroController, whose events AlertManager subscribes to.
    /// </summary>
    public override void Kill(bool spawnCorpse = true)
    {
        if (IsAlive)
        {
            IsAlive = false;

            if (Enemy != null && StaticTagFinder.EnemyController != null)
            {
                Enemy.Highlighter.enabled = false;
                StaticTagFinder.ScavengeAggroController.EnemyDied(Enemy);
            }

            if (Enemy != null)
            {
                ProperDestroyEnemyChaseAndFight();
                StopNavMeshAgent();
            }

            if (EnemyDied != null)
                EnemyDied(this);


            if (spawnCorpse)
            {
                ActivateRottingCorpse();
                CreateCorpsePile();
                for (int collIndex = 0; collIndex < CollidersToBeDisabledOnDead.Count; ++collIndex)
                {
                    CollidersToBeDisabledOnDead[collIndex].enabled = false;
                }

                // The body stays until the next new-day action; DestroyEnemyBody unregisters
                // itself so it runs once.
                StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, DestroyEnemyBody);
            }
            else
            {
                Destroy(gameObject);
            }

            TryToDestroyUi();
            TryToFadeLightOut();

            Enemy.Died();

            StaticTagFinder.ScavengeManager.TryTriggerKilledEnemyAchievement();
        }
    }

    private void DestroyEnemyBody()
    {
        StaticTagFinder.CoreLoop.UnregisterNewDayAction(DestroyEnemyBody);
        Destroy(gameObject);
    }

    /// <summary>
    /// Builds an unlooted pile at the enemy's position, with an empty item list and the model
    /// hidden. It is instantiated without registration so that item 502 can be added before the
    /// pile is registered for saving and activated.
    /// </summary>
    private void CreateCorpsePile()
    {
        var baseData = new PileBaseData();

        baseData.ShowModelAtStart = false;
        baseData.ModelId = 9;

        baseData.Position = transform.position.ToSiegeVector3();
        baseData.AlreadyLooted = false;
        baseData.ShowButtonAtStart = true;
        baseData.Items = new List<RandomValue>();

        baseData.LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask;

        var pile = StaticTagFinder.IODatabase.InstantiatePile(baseData, null, needToRegister: false, pileType: PileType.EnemyBody);
        pile.Inventory.AddItem(502, 1);

        StaticTagFinder.IODatabase.RegisterPileToSaveSystem(pile);
        pile.gameObject.SetActive(true);
    }

    /// <summary>
    /// The highlight colour changes only when state differs from IsVisible, checked before the base
    /// call. ReferenceEquals tests the plain reference rather than Unity's overloaded equality.
    /// </summary>
    public override void SetVisibility(bool state)
    {
        if (!ReferenceEquals(Enemy, null) && state != IsVisible)
        {
            Enemy.ChangeBackHighlighColor(state);
        }
        base.SetVisibility(state);
    }

    public void ActivateRottingCorpse()
    {
        PileObject.DeadEnemyInventory = true;
    }
}
