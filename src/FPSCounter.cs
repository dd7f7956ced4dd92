/*
 * Measures average frame rate once per second on a load-balanced update tick. It steps a
 * performance override between None, Medium and High using thresholds with hysteresis, and raises
 * an event on each change.
 */
using System;
using TMPro;
using UnityEngine;

public class FPSCounter : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
	private const float UpdateTimeForAverageFPS = 1f;

	private const float MinimalFPSToTurnOnSpecialSettingsDeepness2 = 12f;

	private const float MinimalFPSToTurnOnSpecialSettingsDeepness1 = 20f;

	private const float AmountOfFPSRequiredToTakeOffRestrictions = 5f;

	private float _timeLeft;

	private float _accum;

	private int _frapsCount;

	public TextMeshProUGUI DebugLabel;

	/// <summary>
	/// −1 marks no registration, and RemoveLoadBalancerTick skips unregistering then.
	/// </summary>
	private int _loadBalancerId = -1;

	public bool ShowDebug = true;

	public int AverageFrames { get; private set; }

	public PerformanceSpecialSettingsLevel DeepnesOfPerformanceSettingsOverride { get; private set; }

	public event Action<PerformanceSpecialSettingsLevel> SpecialPerformanceSettingsUsageChanged;

	private void Start()
	{
		AddLoadBalancerTick();
	}

	private void OnDestroy()
	{
		RemoveLoadBalancerTick();
	}

	public void RemoveLoadBalancerTick()
	{
		if (_loadBalancerId != -1)
		{
			LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
		}
	}

	public void AddLoadBalancerTick()
	{
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}

	/// <summary>
	/// Each frame adds timeScale divided by deltaTime. For example, 60 frames of 0.0167 s at scale
	/// 1 sum to about 3600, which divided by 60 gives 60. Because _timeLeft starts at 0, the first
	/// average comes from a single frame.
	/// </summary>
	public void AverageFPSCounterTick()
	{
		_timeLeft -= Time.deltaTime;
		_accum += Time.timeScale / Time.deltaTime;
		_frapsCount++;
		if (_timeLeft < 0f)
		{
			AverageFrames = (int)_accum / _frapsCount;
			_timeLeft = UpdateTimeForAverageFPS;
			_frapsCount = 0;
			_accum = 0f;
			// Drops to High at 12 or below from any other level. High sets the property before
			// raising the event, while the Medium and None branches raise it before the property
			// changes.
			if (DeepnesOfPerformanceSettingsOverride != PerformanceSpecialSettingsLevel.High && AverageFrames <= MinimalFPSToTurnOnSpecialSettingsDeepness2)
			{
				Debug.Log("Setting ShouldUseSpeciallPerformanceSettings 2 " + AverageFrames + " time is " + Time.time + " frame " + Time.frameCount);
				DeepnesOfPerformanceSettingsOverride = PerformanceSpecialSettingsLevel.High;
				if (this.SpecialPerformanceSettingsUsageChanged != null)
				{
					this.SpecialPerformanceSettingsUsageChanged(DeepnesOfPerformanceSettingsOverride);
				}
			}
			else if ((DeepnesOfPerformanceSettingsOverride == PerformanceSpecialSettingsLevel.None && AverageFrames <= MinimalFPSToTurnOnSpecialSettingsDeepness1) || (DeepnesOfPerformanceSettingsOverride == PerformanceSpecialSettingsLevel.High && AverageFrames <= MinimalFPSToTurnOnSpecialSettingsDeepness1 && AverageFrames > MinimalFPSToTurnOnSpecialSettingsDeepness2 + AmountOfFPSRequiredToTakeOffRestrictions))
			{
				Debug.Log("Setting ShouldUseSpeciallPerformanceSettings 1 " + AverageFrames + " time is " + Time.time + " frame " + Time.frameCount);
				if (this.SpecialPerformanceSettingsUsageChanged != null)
				{
					this.SpecialPerformanceSettingsUsageChanged(PerformanceSpecialSettingsLevel.Medium);
				}
				DeepnesOfPerformanceSettingsOverride = PerformanceSpecialSettingsLevel.Medium;
			}
			else if ((DeepnesOfPerformanceSettingsOverride == PerformanceSpecialSettingsLevel.High && AverageFrames > MinimalFPSToTurnOnSpecialSettingsDeepness1) || (DeepnesOfPerformanceSettingsOverride == PerformanceSpecialSettingsLevel.Medium && AverageFrames > MinimalFPSToTurnOnSpecialSettingsDeepness1 + AmountOfFPSRequiredToTakeOffRestrictions))
			{
				Debug.Log("Setting ShouldUseSpeciallPerformanceSettings 0 " + AverageFrames + " time is " + Time.time + " frame " + Time.frameCount);
				if (this.SpecialPerformanceSettingsUsageChanged != null)
				{
					this.SpecialPerformanceSettingsUsageChanged(PerformanceSpecialSettingsLevel.None);
				}
				DeepnesOfPerformanceSettingsOverride = PerformanceSpecialSettingsLevel.None;
			}
		}
	}

	public void UpdateTick()
	{
		AverageFPSCounterTick();
	}
}
