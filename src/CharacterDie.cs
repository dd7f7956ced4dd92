/*
 * Fight target attached to a character. Kills are routed to the character's own Kill, enemy AIs
 * chasing it are tracked and registered with the scavenge aggro controller, and incoming damage
 * reaches hit points only for playable characters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterDie : FightTarget
{
    public Character Character;

    private UiNotificationButton _uiButton;

    public List<EnemyAi> Followers = new List<EnemyAi>();

    private void Start()
    {
        // The nav mesh agent is taken from the character's action component when the object
        // starts.
        this.NavMeshAgent = this.Character.Action.NavMeshAgent;
    }

    /// <summary>
    /// Left empty, so this target fetches no UI of its own.
    /// </summary>
    protected override void GetUi()
    {

    }

    /// <summary>
    /// Always reports the death as Killed with the DeathKilled notification.
    /// </summary>
    public override void Kill(bool spawnCorpse = true)
    {
        this.Character.Kill(DeathType.Killed, NotificationType.DeathKilled, true);
    }

    public void AddFollower(EnemyAi enemyChaseAndFight)
    {
        // The count is checked before adding, so the alarm speech fires only when the first
        // follower arrives: from 0 followers it fires, from 1 or more it does not.
        if (this.Followers.Count == 0)
            this.AggroEvent();
        this.Followers.Add(enemyChaseAndFight);
        StaticTagFinder.ScavengeAggroController.RegisterAggroedFighter(enemyChaseAndFight);
    }

    public void RemoveFollower(EnemyAi enemyChaseAndFight)
    {
        // RemoveAll drops every copy, since AddFollower does not check for duplicates.
        this.Followers.RemoveAll(x => x == enemyChaseAndFight);
        StaticTagFinder.ScavengeAggroController.UngisterAggroedFighter(enemyChaseAndFight.GetInstanceID());
    }

    public override void ChangeHitPoints(FightTarget attacker, float change, bool wasThisAssasinateAttack = false, bool projectileDamage = false)
    {
        // Null or non-playable characters take no damage and spawn no blood.
        if (this.Character != null && this.Character.IsPlayable)
        {
            // Dmg of projectiles on upper battlements is 50%
            if (Character.Transform.position.y >= EnemyConstants.WallsHeightY && projectileDamage)
            {
                // Both conditions must hold, so melee hits on the battlements are not scaled.
                change *= EnemyConstants.WallsSelfDamageModifitier;
            }

            if (attacker != null && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge))
            {
                StaticTagFinder.ScavengeManager.OnScavengeFightStarted();
            }
            // Godmode skips only the hit-point change; the clash frame and blood below still
            // happen.
            if (!this.Godmode)
            {
                // The change is negated, so a positive change value lowers hit points.
                this.Character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.HitPoints, -change), forceSpeech: false, multiplier: 1, enemyAttacked: attacker != null);
            }
            this.Character.Action.FightingObject.LastAttackClashFrame = Time.frameCount;
            // The int Random.Range excludes 4, so 1 to 3 blood effects spawn.
            this.SpawnBlood(UnityEngine.Random.Range(1, 4));
        }
    }

    protected void AggroEvent()
    {
        if (this.Character.IsPlayable)
        {
            StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.EnemyAggroOnCharacter, SpeechType.Alarm), this.Character, transform);
        }
    }
}
