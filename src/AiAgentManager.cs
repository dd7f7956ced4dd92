using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The top of the ai managment hierarchy.
/// </summary>
public class AiAgentManager : MonoBehaviour
{
    [SerializeField]
    private NavMeshAgent _navmeshAgent;
    /// <summary>
    /// The navmesh agent for this ai (this agent will be switched off when ai is dead)
    /// </summary>
    public NavMeshAgent NavmeshAgent => _navmeshAgent;

    [SerializeField]
    private AiHealthSystem _aiHealthSystem;
    /// <summary>
    /// The health system - used for killing ai and enabling init systems
    /// </summary>
    public AiHealthSystem AiHealthSystem => _aiHealthSystem;

    /// <summary>
    /// The transform - non monobehaviour transform
    /// </summary>
    public Transform MyTransform { get; private set; }
    /// <summary>
    /// The ai unique id in game (must be set up by calling Init)
    /// </summary>
    public ushort Id { get; private set; }

    [SerializeField]
    private PileObject _corpse;
    protected PileObject Corpse => _corpse;

    private bool _init;

    private event Action _onInit;
    /// <summary>
    /// Adds the action to init event or invoke instantly if already setup
    /// </summary>
    /// <param name="action">The action.</param>
    public void AddOrInvokeOnInitAction(Action action)
    {
        // Actions added after Init run immediately, so the order of Start and Init does not matter
        // to subscribers.
        if (_init)
        {
            action.Invoke();
        }
        else
        {
            _onInit += action;
        }
    }

    private event Action _onDead;
    /// <summary>
    /// Adds the dead action or optionaly invoke if errady dead
    /// </summary>
    /// <param name="action">The action to add</param>
    /// <param name="invokeIfAlreadyDead">if set to <c>true</c> [invoke if already dead].</param>
    public void AddOrInvokeDeadAction(Action action, bool invokeIfAlreadyDead = true)
    {
        // After death, an action either runs once now or is dropped. It is never stored.
        if (AiHealthSystem.IsAlive == false)
        {
            if(invokeIfAlreadyDead == true)
                action.Invoke();
        }
        else
        {
            _onDead += action;
        }
    }

    /// <summary>
    /// Init this instance - must be invoked to enable other systems
    /// </summary>
    /// <param name="id">The identifier - unique in game</param>
    protected void Init(ushort id)
    {
        Id = id;
        MyTransform = transform;

        // The flag is set before invoking, so any handler that adds another init action gets it
        // run right away rather than queued.
        _init = true;
        if (_onInit != null)
        {
            // Every handler is then removed, so each init action runs exactly once.
            _onInit.Invoke();
            //remove
            foreach (Action invoce in _onInit.GetInvocationList())
            {
               _onInit -= invoce;
            }
        }
    }

    public void Kill()
    {
        // Invokes and clears the dead handlers. A second Kill finds an empty list and does
        // nothing.
        if (_onDead != null)
        {
            _onDead.Invoke();
            //remove invocation list after call
            foreach (Action invoce in _onDead.GetInvocationList())
            {
                _onDead -= invoce;
            }
        }
    }
}
