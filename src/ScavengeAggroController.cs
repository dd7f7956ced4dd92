/*
 * Tracks which enemies are currently aggroed on the scavenging character and turns an "aggro on"
 * state on or off from that set. Enemies register themselves when they start fighting and
 * unregister by instance ID, and aggro switches off when no fighter IDs remain. Every state
 * assignment raises OnAggroStateChanged. In scavenge mode, the local handler for that event adds
 * or removes the fight notification and switches the music. A coroutine re-reports every tracked
 * enemy to the alert manager each second, and a high-priority new-day action wipes all tracking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScavengeAggroController : MonoBehaviour 
{
    private bool isAggroOn_;

    /// <summary>
    /// Instance IDs of aggroed fighters; this set, not the enemy list, decides when aggro turns
    /// off.
    /// </summary>
    private HashSet<int> _fighters = new HashSet<int>();
    private List<EnemyAi> _enemies = new List<EnemyAi>();

    private UiNotificationButton _uiNotificationButton;

    public bool IsAggroOn {
        get {
            return isAggroOn_;
        }
        // Raises the event on every assignment, including one that repeats the current value, so
        // listeners run on each registration.
        private set 
        {
            isAggroOn_ = value;
            if (OnAggroStateChanged != null)
                OnAggroStateChanged(value);
        }
    }

    public event System.Action<bool> OnAggroStateChanged;
    public event System.Action<EnemyPatrolFight> OnEnemyDied;
    public event System.Action OnCharacterDied;

    private void Start()
    {
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.High, ClearAggro);
        OnAggroStateChanged += AggroStateChanged;
        // Runs for the lifetime of this component and re-alerts each tracked enemy once per second
        // of scaled time.
        StartCoroutine(UpdateAggroedEnemies());
    }

    private IEnumerator UpdateAggroedEnemies()
    {
        while(true)
        {
            for (int i = 0; i < _enemies.Count; i++)
            {
                StaticTagFinder.AlertManager.OnEnemyAggroed(_enemies[i]);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    private void ClearAggro()
    {
        IsAggroOn = false;
        _fighters.Clear();
        _enemies.Clear();
    }

    public void RegisterAggroedFighter(EnemyAi enemyAi)
    {
        if (!_enemies.Contains(enemyAi))
        {
            _enemies.Add(enemyAi);
        }
        // The HashSet ignores a repeated ID, while the list is guarded by Contains, so one enemy
        // is tracked once in each.
        _fighters.Add(enemyAi.GetInstanceID());
        IsAggroOn = true;
        StaticTagFinder.AlertManager.OnEnemyAggroed(enemyAi);
    }

    public void UngisterAggroedFighter(int id)
    {
        _fighters.Remove(id);
        if(_fighters.Count == 0)
        {
            IsAggroOn = false;
        }


        // The enemy is looked up by the same instance ID that was stored in _fighters, so
        // unregistering by ID removes both entries.
        EnemyAi enemyAi = _enemies.Find(x => x.GetInstanceID() == id);

        if (enemyAi != null && _enemies.Contains(enemyAi))
        {
            _enemies.Remove(enemyAi);
        }
    }

    private void AggroStateChanged(bool value)
    {
        Debug.LogFormat("[Scavenge aggro] {0}", value ? "ON" : "OFF");

        // The notification button is only created or deleted in scavenge mode. It is kept so that
        // the "off" transition can delete exactly the button the "on" transition added.
        if(StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE)) 
        {
            if (value)
            {
                _uiNotificationButton = StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.Fight, null, StaticTagFinder.ScavengeManager.ScavengerCharacter);
            }
            else
            {
                StaticTagFinder.UiNotificationsManager.DeleteUiNotificationButton(_uiNotificationButton);
            }

            StaticTagFinder.AudioController.ChangeMusicOnScavengeAggro(value);
        }
    }

    public void EnemyDied(EnemyPatrolFight enemy)
    {
        if (OnEnemyDied != null)
        {
            OnEnemyDied(enemy);
        }

        // The EnemyKilled notification is added after subscribers have handled the death event.
        StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.EnemyKilled);
    }

    public void CharacterDied()
    {
        if(OnCharacterDied != null)
        {
            OnCharacterDied();
        }
    }
}
