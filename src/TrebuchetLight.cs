/*
 * Pulses the width of an area light by one unit on each load-balancer tick, bouncing it between 60
 * and 150. The component registers for ticks in Start and unregisters in OnDestroy.
 */
using UnityEngine;

public class TrebuchetLight : MonoBehaviour, ILoadBalancerTick
{
	public Light Light;

	private Vector2 _lightSize;
	private bool _isLightSizeGetBigger;
	private float _currentLightSize;
	private const float _maxLightSize = 150f;
	private const float _minLightSize = 60f;
	private const float _lightSizeTick = 1f;
	private const float _lightSizeHeight = 1f;

	private void Start()
	{
		// Only x changes afterwards, so the light's height stays at 1.
		_lightSize = new Vector2(1f,1f);
		AddLoadBalancerTick();
	}

	private void OnDestroy()
	{
		RemoveLoadBalancerTick();
	}

	public void UpdateTick()
	{
		// The size starts at 0 while shrinking. The first tick therefore gives -1, which is at or
		// below 60 and flips the direction to growing. The first climb starts below 60; after that
		// the width cycles between 60 and 150.
		if (_isLightSizeGetBigger)
		{
			_currentLightSize++;
			if (_currentLightSize >= _maxLightSize)
			{
				_isLightSizeGetBigger = false;
			}
		}
		else
		{
			_currentLightSize--;
			if (_currentLightSize <= _minLightSize)
			{
				_isLightSizeGetBigger = true;
			}
		}
		_lightSize.x = _currentLightSize;
		// The whole Vector2 is reassigned because areaSize is a property, and changing a copy
		// would not reach the light.
		Light.areaSize = _lightSize;
	}

	#region Load Balancer

	private int _loadBalancerId;

	public void RemoveLoadBalancerTick()
	{
		// The id is passed by ref so the unregister helper can update the stored id.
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

	#endregion
}
