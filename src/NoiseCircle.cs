/*
 * Plays a noise particle effect around an enemy on each load balancer tick while three things
 * hold: the enemy is moving, a playable character is within 150 units, and the spot is not visible
 * in FowManager's main grid. Otherwise it stops the effect. It registers with the load balancer on
 * start and unregisters on destroy, outside the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoiseCircle : MonoBehaviour, ILoadBalancerTick
{
    public ParticleSystem ParticleSystem;
    public EnemyDie EnemyDie;
    private const float _noiseDistance = 150f;
    private List<Character> _characters;
    private int _loadBalancerId;

    private void Awake()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
    }

    private void Start()
    {
        // Fetched before the editor check, so the list is read in the editor too.
        _characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Playable);
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        
        // Registered only outside the editor, matching the unregister in OnDestroy.
        AddLoadBalancerTick();
    }

    private void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        RemoveLoadBalancerTick();
    }

    public void UpdateTick()
    {
        SetActiveNoiseCircle(IsEnemyMoving() && IsAnyCharacterInDistance() && !IsVisible());
    }

    protected bool IsAnyCharacterInDistance()
    {
        if (_characters != null)
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                Character character = _characters[i];

                // Returns at the first character in range.
                if(PrineRel.Tools.CalculateDistance(character.Action.transform.position, transform.position) <= _noiseDistance)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //jezeli null przyjmij ze porusza się
    protected bool IsEnemyMoving()
    {
        if(EnemyDie != null)
        {
            // Any movement state other than Idle counts as moving.
            return EnemyDie.Enemy.MecanimController.CurrentMovementStateType != CharacterStateType.Idle;
        }
        else
        {
            return true;
        }
    }

    protected bool IsVisible()
    {
        return FowManager.Instance.MainGrid.IsVisible(transform.position, false);
    }

    protected virtual void SetActiveNoiseCircle(bool state)
    {
        // A dead enemy never starts the effect, and stopping only happens when the state is false.
        if ((EnemyDie == null || EnemyDie.IsAlive) && state && !ParticleSystem.isPlaying ) { ParticleSystem.Play(); }
        else if(!state && ParticleSystem.isPlaying) { ParticleSystem.Stop(); }
    }

    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    } 
}
