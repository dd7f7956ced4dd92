/*
 * Animates one inventory slot: the item image scales between 1 and 1.2, and the amount text's font
 * size pulses. Image scaling is a small state machine. SetScaleAnimationState picks the state and
 * seeds the timer from the current scale, so a reversed pass resumes mid-way; UpdateTick then
 * advances ScalingUp/ScalingDown by unscaled time and pins the idle states. Coroutines only add a
 * delay before a state change and set follow-up flags, which are read when a scaling pass ends.
 * Requests made while the object is inactive are kept as flags and replayed in OnEnable, because
 * coroutines cannot start on an inactive object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlotAnimator : MonoBehaviour, ILoadBalancerTick
{
	public InventorySlot InvSlot;

	private IEnumerator _amountScaleUpAndDownCoroutine;
	private IEnumerator _imageScaleDownCoroutine;
	private IEnumerator _imageScaleUpCoroutine;
	private bool _shouldStartAmountAnimation;
	private bool _shouldStartImageAnimation;
	private const float _minContainerAmountSize = 100f;
	private const float _maxContainerAmountSize = 150f;
	/// <summary>
	/// The amount font size pulses from 14 up to 21 and back to 14.
	/// </summary>
	private float _maxAmountScale = 21f;
	private float _minAmountScale = 14f;
	private const float _minImageScale = 1f;
	private const float _maxImageScale = 1.2f;
	/// <summary>
	/// Length of one image scaling pass; a timer value maps to progress as t = timer / 0.15.
	/// </summary>
	private const float _scaleAnimationTime = 0.15f;
	/// <summary>
	/// Hover delay before the image starts scaling up on pointer enter.
	/// </summary>
	private const float _scaleOnHoverWaitTime = 0.2f;
	private float _animationTimer;

	public virtual Image ImageToAnimate => InvSlot.Image;

	private Item _currentItem => InvSlot.CurrentItem;
	private bool _scaleUpAfterDown;
	private bool _scaleDownAfterUp;
	private bool _setSlotOnEndAnimationIfPointerIsOnSlot;
	/// <summary>
	/// Starting idle and scaled down means the first tick pins the image at scale 1.
	/// </summary>
	private InvSlotAnimationState _animationState = InvSlotAnimationState.IdleScaledDown;

	private int _loadBalancerId;

	/// <summary>
	/// Replays requests that InitAmountAnimation and InitItemImageScaleUpAndDownAnimation deferred
	/// while the object was inactive.
	/// </summary>
	private void OnEnable()
	{
		if (_shouldStartAmountAnimation)
		{
			StartScaleAmountAnimation();
		}
		if (_shouldStartImageAnimation)
		{
			StartScaleImageUpAndDownAnimation();
		}
	}

	/// <summary>
	/// Registration makes the load balancer call UpdateTick; OnDestroy undoes it.
	/// </summary>
	private void Start()
	{
		AddLoadBalancerTick();
	}

	private void OnDestroy()
	{
		RemoveLoadBalancerTick();
	}

	/// <summary>
	/// Idle states rewrite the scale on every tick, so any other change to the image scale is
	/// overwritten while idle.
	/// </summary>
	public void UpdateTick()
	{
		switch (_animationState)
		{
			case InvSlotAnimationState.IdleScaledUp:
				ImageToAnimate.transform.localScale = Vector2.one * _maxImageScale;
				break;
			case InvSlotAnimationState.IdleScaledDown:
				ImageToAnimate.transform.localScale = Vector2.one * _minImageScale;
				break;
			case InvSlotAnimationState.ScalingUp:
				_animationTimer += Time.unscaledDeltaTime;
				ScaleUp();
				break;
			case InvSlotAnimationState.ScalingDown:
				_animationTimer += Time.unscaledDeltaTime;
				ScaleDown();
				break;
		}
	}
	
	/// <summary>
	/// Runs two linear ramps of about 0.15 s each, with t growing by unscaledDeltaTime / 0.15 per
	/// step. At 60 fps (dt ≈ 0.0167) that is about 9 steps per ramp.
	/// </summary>
	private IEnumerator ScaleAmountAnimationCoroutine()
	{
		var time = 0.15f;
		var fromScale = _minAmountScale;
		var toScale = _maxAmountScale;
		for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / time)
		{
			InvSlot.Amount.fontSize = (fromScale + (toScale - fromScale) * t);
			yield return WaitConstants.TimeSkipFadeIn;
		}

		fromScale = _maxAmountScale;
		toScale = _minAmountScale;
		for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / time)
		{
			InvSlot.Amount.fontSize = (fromScale + (toScale - fromScale) * t);
			yield return WaitConstants.TimeSkipFadeIn;
		}
		
		// The loop exits before t reaches 1, so this pins the final size at exactly 14.
		InvSlot.Amount.fontSize = (toScale);
	}
	
	public void InitAmountAnimation()
	{
		if (gameObject.activeInHierarchy)
		{	
			StartScaleAmountAnimation();
		}
		else
		{
			_shouldStartAmountAnimation = true;
		}
	}

	private void StartScaleAmountAnimation()
	{
		_shouldStartAmountAnimation = false;
		// Only stackable items (MaxStack > 1) pulse; an empty slot does nothing.
		if (_currentItem != null && _currentItem.MaxStack > 1)
		{
			// Stopping the running pulse first keeps two coroutines from writing the font size at
			// once.
			TryStopScaleAmountAnimation();
			_amountScaleUpAndDownCoroutine = ScaleAmountAnimationCoroutine();
			StartCoroutine(_amountScaleUpAndDownCoroutine);
		}
	}

	/// <summary>
	/// Seeds the timer from the current scale. For example, at scale 1.1, ScalingUp gives (0.1 /
	/// 0.2) * 0.15 = 0.075, and ScalingDown gives (1 - 0.5) * 0.15 = 0.075, so half the pass
	/// remains either way. At or beyond the starting end, the timer keeps its value.
	/// </summary>
	public void SetScaleAnimationState(InvSlotAnimationState state)
	{
		switch (state)
		{
			case InvSlotAnimationState.ScalingUp:
				var currentScale = ImageToAnimate.transform.localScale.x;
				if (currentScale > _minImageScale)
				{
					_animationTimer = (currentScale - _minImageScale) / (_maxImageScale - _minImageScale) * 
					                  _scaleAnimationTime;
				}
				break;
			case InvSlotAnimationState.ScalingDown:
				var currentScale2 = ImageToAnimate.transform.localScale.x;
				if (currentScale2 < _maxImageScale)
				{
					_animationTimer = (1f - (currentScale2 - _minImageScale) / (_maxImageScale - _minImageScale)) * 
					                  _scaleAnimationTime;
				}
				break;
		}
		_animationState = state;
	}

	private void ScaleDown()
	{
		var currentScale = ImageToAnimate.transform.localScale.x;
		// The pass continues while the image is above 1 and time remains; scale = 1.2 - t * 0.2.
		if (currentScale > _minImageScale && _animationTimer < _scaleAnimationTime)
		{
			var t = _animationTimer / _scaleAnimationTime;
			var scale = _maxImageScale - t * (_maxImageScale - _minImageScale);
			ImageToAnimate.transform.localScale = new Vector3(scale, scale, 1f);
		}
		else
		{
			// The timer is reset before the state change, so the next pass starts from 0 unless
			// SetScaleAnimationState seeds it.
			_animationTimer = 0f;
			SetScaleAnimationState(InvSlotAnimationState.IdleScaledDown);
			// With a pointer check, the up follow-up runs only if the pointer is still over the
			// slot.
			if (_scaleUpAfterDown)
			{
				_scaleUpAfterDown = false;
				if (_setSlotOnEndAnimationIfPointerIsOnSlot)
				{
					if (!IsPointerOnCurrentSlot())
					{
						SetScaleAnimationState(InvSlotAnimationState.IdleScaledDown);
						return;
					}

					SetScaleAnimationState(InvSlotAnimationState.ScalingUp);
					return;
				}
				SetScaleAnimationState(InvSlotAnimationState.ScalingUp);
			}
			else if (_setSlotOnEndAnimationIfPointerIsOnSlot)
			{
				_setSlotOnEndAnimationIfPointerIsOnSlot = false;
				if (IsPointerOnCurrentSlot())
				{
					SetScaleAnimationState(InvSlotAnimationState.IdleScaledUp);
				}
				else
				{
					SetScaleAnimationState(InvSlotAnimationState.IdleScaledDown);
				}
			}
		}
	}

	private void ScaleUp()
	{
		var currentScale = ImageToAnimate.transform.localScale.x;
		// Mirror of ScaleDown: scale = 1 + t * 0.2 until 1.2 or 0.15 s is reached.
		if (currentScale < _maxImageScale && _animationTimer < _scaleAnimationTime)
		{
			var t = _animationTimer / _scaleAnimationTime;
			var scale = _minImageScale + t * (_maxImageScale - _minImageScale);
			ImageToAnimate.transform.localScale = new Vector3(scale, scale, 1f);
		}
		else
		{
			_animationTimer = 0f;
			SetScaleAnimationState(InvSlotAnimationState.IdleScaledUp);
			if (_scaleDownAfterUp)
			{
				_scaleDownAfterUp = false;
				// With a pointer check, the down follow-up is skipped while the pointer is on the
				// slot, so the image stays enlarged for hover.
				if (_setSlotOnEndAnimationIfPointerIsOnSlot)
				{
					if (IsPointerOnCurrentSlot())
					{
						SetScaleAnimationState(InvSlotAnimationState.IdleScaledUp);
						return;
					}
					SetScaleAnimationState(InvSlotAnimationState.ScalingDown);
					return;
				}
				SetScaleAnimationState(InvSlotAnimationState.ScalingDown);
			}
			else if (_setSlotOnEndAnimationIfPointerIsOnSlot)
			{
				_setSlotOnEndAnimationIfPointerIsOnSlot = false;
				if (IsPointerOnCurrentSlot())
				{
					SetScaleAnimationState(InvSlotAnimationState.IdleScaledUp);
				}
				else
				{
					SetScaleAnimationState(InvSlotAnimationState.IdleScaledDown);
				}
			}
		}
	}

	protected virtual bool IsPointerOnCurrentSlot()
	{
		return InvSlot.IsPointerOnCurrentSlot();
	}

	private IEnumerator ImageScaleDownCoroutine(float delay = 0f, bool startScaleUpAfter = false,
		bool checkIfPointerIsOnSlot = false)
	{
		// WaitForSecondsRealtime ignores time scale. Flags are set only after the delay, so
		// stopping the coroutine during the delay leaves the earlier flags in place.
		yield return new WaitForSecondsRealtime(delay);
		_scaleUpAfterDown = startScaleUpAfter;
		_setSlotOnEndAnimationIfPointerIsOnSlot = checkIfPointerIsOnSlot;
		SetScaleAnimationState(InvSlotAnimationState.ScalingDown);
	}

	private IEnumerator ImageScaleUpCoroutine(float delay = 0f, bool startScaleDownAfter = false,
		bool checkIfPointerIsOnSlot = false, bool playFlashAnimationIfPointerOnSlot = false)
	{
		yield return new WaitForSecondsRealtime(delay);
		_scaleDownAfterUp = startScaleDownAfter;
		_setSlotOnEndAnimationIfPointerIsOnSlot = checkIfPointerIsOnSlot;
		SetScaleAnimationState(InvSlotAnimationState.ScalingUp);
	}

	/// <summary>
	/// Scales up after 0.2 s, then settles to the idle state that matches the pointer.
	/// </summary>
	public void InitImageScaleAnimationOnPointerEnter()
	{
		var delay = _scaleOnHoverWaitTime;
		_imageScaleUpCoroutine = ImageScaleUpCoroutine(delay, false, true, true);
		StartCoroutine(_imageScaleUpCoroutine);
	}

	public void InitImageScaleAnimationOnPointerExit()
	{
		// Cancels a hover scale-up that is still waiting out its delay.
		if (_imageScaleUpCoroutine != null)
		{
			StopCoroutine(_imageScaleUpCoroutine);
			_imageScaleUpCoroutine = null;
		}

		// Nothing to do if the image is already shrinking or at its minimum.
		if (_animationState == InvSlotAnimationState.IdleScaledDown || 
		    _animationState == InvSlotAnimationState.ScalingDown)
		{
			return;
		}
		_animationTimer = 0f;
		SetScaleAnimationState(InvSlotAnimationState.ScalingDown);
	}

	public void TryStopScaleAmountAnimation()
	{
		_shouldStartAmountAnimation = false;
		if (_amountScaleUpAndDownCoroutine != null)
		{
			StopCoroutine(_amountScaleUpAndDownCoroutine);
		}
		_amountScaleUpAndDownCoroutine = null;
	}

	/// <summary>
	/// Up-then-down bounce, used when the pointer is not over the slot.
	/// </summary>
	private void StartScaleImageUpAndDownAnimation(float delay = 0f)
	{
		_shouldStartImageAnimation = false;
		if (_currentItem != null)
		{
			_imageScaleUpCoroutine = ImageScaleUpCoroutine(delay, true, true, false);
			StartCoroutine(_imageScaleUpCoroutine);
		}
	}

	/// <summary>
	/// Down-then-up bounce, used when the image is already enlarged under the pointer.
	/// </summary>
	private void StartScaleImageDownAndUpAnimation(float delay)
	{
		_shouldStartImageAnimation = false;
		if (_currentItem != null)
		{
			_imageScaleDownCoroutine = ImageScaleDownCoroutine(delay, true, true);
			StartCoroutine(_imageScaleDownCoroutine);
		}
	}

	public void InitItemImageScaleUpAndDownAnimation(float delay = 0f)
	{
		if (gameObject.activeInHierarchy)
		{
			if (IsPointerOnCurrentSlot())
			{
				// The immediate tick sets scale 1.2 now, so the delayed down pass begins from full
				// size.
				SetScaleAnimationState(InvSlotAnimationState.IdleScaledUp);
				UpdateTick();
				StartScaleImageDownAndUpAnimation(delay);
			}
			else
			{
				StartScaleImageUpAndDownAnimation(delay);
			}
		}
		else
		{
			_shouldStartImageAnimation = true;
		}
	}
	

	/// <summary>
	/// Clears deferred requests so the next OnEnable replays nothing.
	/// </summary>
	public void StopAnimationsOnEnable()
	{
		_shouldStartAmountAnimation = false;
		_shouldStartImageAnimation = false;
	}

	/// <summary>
	/// Cancels pending coroutines and follow-up flags; the scale drops to 1 on the next tick, not
	/// in this call.
	/// </summary>
	public void ScaleDownInstantly()
	{
		if (_imageScaleDownCoroutine != null)
		{
			StopCoroutine(_imageScaleDownCoroutine);
			_imageScaleDownCoroutine = null;
		}

		if (_imageScaleUpCoroutine != null)
		{
			StopCoroutine(_imageScaleUpCoroutine);
			_imageScaleUpCoroutine = null;
		}

		_scaleUpAfterDown = false;
		_scaleDownAfterUp = false;
		_setSlotOnEndAnimationIfPointerIsOnSlot = false;
		SetScaleAnimationState(InvSlotAnimationState.IdleScaledDown);
	}

	public void RemoveLoadBalancerTick()
	{
		// Skipped when StaticTagFinder.LoadBalancer is null.
		if (StaticTagFinder.LoadBalancer != null) LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}

	public void AddLoadBalancerTick()
	{
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}

	/// <summary>
	/// The id returned when this object registered with the load balancer.
	/// </summary>
	public int GetId()
	{
		return _loadBalancerId;
	}
}
