using UnityEngine;

/// <summary>
/// Base class (mostly empty) for ai system
/// </summary>
public abstract class AiSystemBase : MonoBehaviour
{
    [SerializeField]
    protected AiAgentManager _manager;

    /// <summary>
    /// Setup runs at Init, or immediately if Init has already happened. Dead runs on kill, or
    /// immediately if the ai is already dead.
    /// </summary>
    protected virtual void Start()
    {
        //assign to action to be invoked instantly if already setup or later if not
        _manager.AddOrInvokeOnInitAction(Setup);
        _manager.AddOrInvokeDeadAction(Dead);
    }

    protected virtual void Setup()
    {

    }

    protected virtual void Dead()
    {

    }
}
