/*
 * Base for AI fight targets that have an enemy UI and are registered with the visibility manager.
 * Start marks the target visible and, outside the editor, registers it now or once characters
 * finish initializing. Damage clamps hit points, refreshes the UI and kills at zero. Killing runs
 * once and destroys both the UI and this object; destruction kills first if the target is still
 * alive, then unregisters it.
 */
using UnityEngine;

public abstract class AiDie : FightTarget
{
    public object MainAiScript;

    private UiEnemy uiEnemy_;
    /// <summary>
    /// Built on first read, so any access, including the null checks below, creates the UI if it is
    /// missing.
    /// </summary>
    public UiEnemy UiEnemy
    {
        get
        {
            if (uiEnemy_ == null)
            {
                uiEnemy_ = UiManager.Instance.CreateUiEnemy(GetInstanceID(), this);
            }
            return uiEnemy_;
        }
    }

    private int _id = -1;
    private static int _freeId;
    /// <summary>
    /// Taken lazily from a counter shared by all instances: the first instance read gets 0 and the
    /// next gets 1.
    /// </summary>
    public int Id
    {
        get
        {
            if (_id == -1)
            {
                _id = _freeId++;
            }
            return _id;
        }
    }

    private void Start()
    {
        OnStart();
    }

    private void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        if (IsAlive)
        {
            Kill(false);
        }
        StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterEnemy(this);
    }
    protected virtual void OnStart()
    {
        IsVisible = true;
        if (!SiegeEditorMainController.IsEditor)
        {
            GetUi();
         
        }
    }
    protected override void GetUi()
    {
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterEnemy(this);
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
    }

    protected virtual void RegisterToVisibilityManager()
    {
        StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterEnemy(this);
        // Unsubscribes itself, so the event registers this enemy only once.
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= RegisterToVisibilityManager;
    }

    public virtual void SetVisibility(bool state)
    {
        if (state && HitPoints <= 0)
        {
            return;
        }

        if (state != IsVisible)
        {
            IsVisible = state;
            UiEnemy.SetVisibility(state);
        }
    }

    public bool IsCharacter
    {
        get
        {
            return false;
        }
    }

    public override void ChangeHitPoints(FightTarget attacker, float change, bool wasThisAssasinateAttack = false, bool projectileDamage = false)
    {
        if (!Godmode)
        {
            // Clamped to 0..MaxHitPoints: at HP 30 of 50, a change of 40 gives 0 and kills, while
            // a change of -30 gives 50, not 60.
            HitPoints = Mathf.Clamp(HitPoints - change, 0, MaxHitPoints);
        }
        if (UiEnemy != null)
        {
            UiEnemy.RefreshHitPointsAmmount();
        }

        Debug.Log("Changed AI HP into " + HitPoints + " , the change was " + change);
        if (HitPoints <= 0f && !Godmode)
        {
            Kill(true);
        }
        SpawnBlood(Random.Range(1, 4));
    }

    public override void Kill(bool spawnCorpse = false)
    {
        // The IsAlive guard makes repeated calls do nothing, such as a call from OnDestroy after a
        // kill.
        if (IsAlive)
        {
            IsAlive = false;
            if(UiEnemy != null)
            {
                Destroy(UiEnemy.gameObject);
            }
            Destroy(gameObject);
        }

    }
}
