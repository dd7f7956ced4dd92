/*
 * Blends the fog-of-war colour between day and night. Every castle and scavenge minute checks for
 * the exact configured start minute; on a match it sets the desaturation immediately and starts a
 * timed colour lerp that the load-balanced update tick advances. Awake starts from the day colour,
 * and EditorUpdate snaps both values to whichever period the current time falls in.
 */
using UnityEngine;

public class FogLoop : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
	public int StartNightHour;

	public int StartNightMinute;

	public float StartNightLerpTime;

	public float NightSaturation;

	public Color NightFowColor;

	public int StartDayHour;

	public int StartDayMinute;

	public float StartDayLerpTime;

	public float DaySaturation;

	public Color DayFowColor;

	private bool _isDayLerping;

	private bool _isNightLerping;

	/// <summary>
	/// Seconds into the running lerp, reset to 0 when it finishes.
	/// </summary>
	[SerializeField]
	private float _timer;

	private int _loadBalancerId;

	private void Start()
	{
		AddLoadBalancerTick();
		CheckForFoWChange();
		// Subscribed to both clocks so changes happen in castle and scavenge play alike.
		StaticTagFinder.CoreLoop.RegisterMinuteAction(CheckForFoWChange);
		StaticTagFinder.CoreLoop.RegisterScavengeMinuteAction(CheckForFoWChange);
	}

	private void OnDestroy()
	{
		RemoveLoadBalancerTick();
	}

	public void UpdateTick()
	{
		// A day lerp takes precedence if both flags are set. For example, with StartDayLerpTime 4,
		// after 1 s the blend factor is 0.25; Color.Lerp clamps it, so the final frame lands on
		// the target colour.
		if (_isDayLerping)
		{
			_timer += Time.deltaTime;
			StaticTagFinder.FowManager.FowColor = Color.Lerp(NightFowColor, DayFowColor, _timer / StartDayLerpTime);
			if (_timer >= StartDayLerpTime)
			{
				_isDayLerping = false;
				_timer = 0f;
			}
		}
		else if (_isNightLerping)
		{
			_timer += Time.deltaTime;
			StaticTagFinder.FowManager.FowColor = Color.Lerp(DayFowColor, NightFowColor, _timer / StartNightLerpTime);
			if (_timer >= StartNightLerpTime)
			{
				_isNightLerping = false;
				_timer = 0f;
			}
		}
	}

	/// <summary>
	/// Fires only on the exact hour and minute, so a skipped minute misses the change.
	/// </summary>
	public void CheckForFoWChange()
	{
		if (Castle.Hour == StartNightHour && Castle.Minute == StartNightMinute)
		{
			NightFowChanges();
		}
		else if (Castle.Hour == StartDayHour && Castle.Minute == StartDayMinute)
		{
			DayFowChanges();
		}
	}

	/// <summary>
	/// Day means normalized time from the day start up to, but not including, the night start.
	/// </summary>
	private bool IsFowDay()
	{
		float normalizedTimeWithoutDays = Castle.GetNormalizedTimeWithoutDays();
		if (normalizedTimeWithoutDays >= Castle.TimeToNormalizedTime(StartDayHour, StartDayMinute) && normalizedTimeWithoutDays < Castle.TimeToNormalizedTime(StartNightHour, StartNightMinute))
		{
			return true;
		}
		return false;
	}

	private bool IsFowNight()
	{
		float normalizedTimeWithoutDays = Castle.GetNormalizedTimeWithoutDays();
		if (normalizedTimeWithoutDays >= Castle.TimeToNormalizedTime(StartNightHour, StartNightMinute) && normalizedTimeWithoutDays < Castle.TimeToNormalizedTime(StartDayHour, StartDayMinute))
		{
			return true;
		}
		return false;
	}

	private void NightFowChanges()
	{
		StaticTagFinder.FowManager.FowDesaturation = NightSaturation;
		_isNightLerping = true;
	}

	private void DayFowChanges()
	{
		StaticTagFinder.FowManager.FowDesaturation = DaySaturation;
		_isDayLerping = true;
	}

	private void Awake()
	{
		StaticTagFinder.FowManager.FowColor = DayFowColor;
	}

	/// <summary>
	/// Anything not counted as day gets the night colour and saturation.
	/// </summary>
	public void EditorUpdate()
	{
		if (IsFowDay())
		{
			StaticTagFinder.FowManager.FowColor = DayFowColor;
			StaticTagFinder.FowManager.FowDesaturation = DaySaturation;
		}
		else
		{
			StaticTagFinder.FowManager.FowColor = NightFowColor;
			StaticTagFinder.FowManager.FowDesaturation = NightSaturation;
		}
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
