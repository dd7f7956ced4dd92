/*
 * Keeps the visibility of registered interactive objects and enemies in step with the fog-of-war
 * grid. Start registers the manager with the load balancer. Each UpdateTick then shows an object
 * only if it is in front of the camera and FowManager.MainGrid.IsVisible reports its position as
 * visible. Registering applies the current state at once, and OnDestroy unregisters the tick and
 * empties both registries.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObjectsVisibilityManager : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
    public Camera Camera;
    
    private List<IInteractiveObject> _registeredInteractiveObjects = new List<IInteractiveObject>();
    Dictionary<int, AiDie> _registredEnemies = new Dictionary<int, AiDie>();
    private int _loadBalancerId;
    private FowManager _fowManagerInstance;

    /// <summary>
    /// The FowManager is looked up on first use and cached.
    /// </summary>
    private FowManager _fowManager
    {
        get
        {
            if (_fowManagerInstance == null)
            {
                _fowManagerInstance = StaticTagFinder.FowManager;
            }
            return _fowManagerInstance;            
        }
    }
    
    private void Start()
    {
        AddLoadBalancerTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
        _registeredInteractiveObjects.Clear();
        _registredEnemies.Clear();
    }
    
    public void UpdateTick()
    {
        SetInteractiveObjectsVisibility();
        SetEnemyVisibility();
    }

    public void RegisterInteractiveObject(IInteractiveObject interactiveObject)
    {
        // Objects without a SimpleTransform are not registered, and registering the same object a
        // second time has no effect.
        if (!_registeredInteractiveObjects.Contains(interactiveObject)
            && interactiveObject.SimpleTransform != null)
        {
            _registeredInteractiveObjects.Add(interactiveObject);
            interactiveObject.SetInteractionVisibilityState(_fowManager.MainGrid.IsVisible(interactiveObject.SimpleTransform.position, false));
        }
    }

    public void RegisterEnemy(AiDie aiDie)
    {
        // Enemies are keyed by Id, so an enemy whose Id is already present is ignored even if it
        // is a different object.
        if (!_registredEnemies.ContainsKey(aiDie.Id))
        {
            _registredEnemies.Add(aiDie.Id, aiDie);
            aiDie.SetVisibility(_fowManager.MainGrid.IsVisible(aiDie.gameObject.transform.position, false));
        }        
    }

    public void UnregisterEnemy(AiDie aiDie)
    {
        _registredEnemies.Remove(aiDie.Id);
    }

    public void UnregisterInteractiveObject(IInteractiveObject interactiveObject)
    {
        _registeredInteractiveObjects.Remove(interactiveObject);
    }

    private void SetEnemyVisibility()
    {
        foreach (var enemy in _registredEnemies)
        {
            // A negative screen z means the position is behind the camera, so the enemy is hidden
            // whatever the grid says.
            if (Camera.WorldToScreenPoint(enemy.Value.transform.position).z < 0)
            {
                enemy.Value.SetVisibility(false);
                continue;
            }
            
            enemy.Value.SetVisibility(_fowManager.MainGrid.IsVisible(enemy.Value.gameObject.transform.position, false));
        }
    }
    
    private void SetInteractiveObjectsVisibility()
    {
        for (var i = 0; i < _registeredInteractiveObjects.Count; i++)
        {
            IInteractiveObject interactiveObject = _registeredInteractiveObjects[i];
            Transform interactivePoint = interactiveObject.SimpleTransform;

            // An object whose transform has since become null keeps its last visibility state.
            if (interactivePoint == null)
            {
                continue;
            }

            // Same behind-camera test as for enemies.
            if (Camera.WorldToScreenPoint(interactivePoint.position).z < 0)
            {
                interactiveObject.SetInteractionVisibilityState(false);
                continue;
            }

            if (_fowManager.MainGrid.IsVisible(interactivePoint.position, false))
            {
                interactiveObject.SetInteractionVisibilityState(true);
            }
            else
            {
                interactiveObject.SetInteractionVisibilityState(false);
            }
        }
    }

    public void Test()
    {
        _registeredInteractiveObjects.Clear();
        _registredEnemies.Clear();
        Debug.Log("registred objects: " + _registeredInteractiveObjects.Count);

        for (var i = 0; i < _registeredInteractiveObjects.Count; i++)
        {
            if (_registeredInteractiveObjects[i] == null)
            {
                Debug.Log("obj null");
            }
        }
    }
    
    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        // The id returned here is what GetId reports and what RemoveLoadBalancerTick passes back
        // when unregistering.
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
