/*
 * Turns a spot in the scene into a hiding place for the scavenging character. Its load-balancer
 * tick runs only during Scavenge mode, started and stopped by game-mode callbacks. Each tick shows
 * the interaction button only while the living scavenger is within 50 units, the scavenge hour has
 * not passed, and aggro is off. Starting the interaction begins kneeling work and hides the
 * character and its noise; BreakWork reverses this, and the tick forces BreakWork once the
 * scavenge hour passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrineRel;

public class HideObject : InteractiveObjectBase, ILoadBalancerTick, ILoadBalancer
{
	public Transform Workplace;
	public UiBaseInteractiveObject UiPrefab;
	public GameObject SceneModel;
	private List<Character> _playableCharacters;
	public bool AddedToLoadBalancer;
	private int _loadBalancerId;

	public override BuildingComponentDataBase ComponentData => StaticTagFinder.IODatabase.HideObjectComponentDataBase;

	public WorkType WorkType => WorkType.Hiding;

	private void OnDestroy()
	{
		if (SiegeEditorMainController.IsEditor || !AddedToLoadBalancer)
			return;
		RemoveLoadBalancerTick();
	}

	/// <summary>
	/// In the editor this only shows the scene model. In play it registers mode callbacks and
	/// creates its interaction panel. Visibility registration waits for OnCharactersInitialized
	/// when characters are not ready yet.
	/// </summary>
	private void Start()
	{
		if (SiegeEditorMainController.IsEditor)
		{
			if (SceneModel != null)
				SceneModel.SetActive(true);
		}
		else
		{
			StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, true, new Action(this.OnScavengeStarted));
			StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, false, new Action(this.OnScavengeEnded));
			this._uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
			this._uiInteractionPanel.Init(this, this.GetButtonPlaceAndSetIfNeeded);
			this._playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
			if (StaticTagFinder.CharactersManager.IsInitialized)
			{
				this.RegisterToVisibilityManager();
			}
			else
			{
				StaticTagFinder.CharactersManager.OnCharactersInitialized += new System.Action(this.RegisterToVisibilityManager);
			}
			this.SetVisibilityOnStart();
		}
	}

	private void SetVisibilityOnStart()
	{
		// The starting visibility matches whether Scavenge mode is already active.
		this._isVisible = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge);
		this.MadeOnInteractionVisibilityStateChange();
	}

	private void OnScavengeStarted()
	{
		AddLoadBalancerTick();
	}

	private void OnScavengeEnded()
	{
		RemoveLoadBalancerTick();
	}

	public void UpdateTick()
	{
		ChangeVisibility();
		BreakIfInteractingAfterScavengeHourPassed();
	}

	private void BreakIfInteractingAfterScavengeHourPassed()
	{
		// Interrupts an ongoing hide once the scavenge hour has passed, then refreshes visibility.
		if (!this._interacting || !StaticTagFinder.ScavengeManager.ScavengeHourPassed)
			return;
		this._characterAction.BreakWork();
		this.MadeOnInteractionVisibilityStateChange();
	}

	private void ChangeVisibility()
	{
		bool visible = false;
		Character scavengerCharacter = StaticTagFinder.ScavengeManager.ScavengerCharacter;
		// The button stays hidden while someone is hiding here or a node hides it.
		if (!this._interacting && !this._isButtonHiddenByNode && scavengerCharacter != null)
		{
			bool isScavengerNear = Tools.CalculateDistance(scavengerCharacter.transform.position, this.transform.position) < 50.0;
			bool scavengeHourPassed = StaticTagFinder.ScavengeManager.ScavengeHourPassed;
			bool isAggroOn = StaticTagFinder.ScavengeAggroController.IsAggroOn;
			if (scavengerCharacter.IsAlive && isScavengerNear && (!scavengeHourPassed && !isAggroOn))
				visible = true;
		}
		// Refreshes only when the value changes, so repeated ticks with the same result do
		// nothing.
		if (visible == this._isVisible)
			return;
		this._isVisible = visible;
		this.MadeOnInteractionVisibilityStateChange();
	}

	public override void SetInteractionVisibilityState(bool state)
	{
	}

	public override bool SendSelectedCharacterToWork()
	{
		return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
	}

	/// <summary>
	/// Undoes StartInteraction: unhides the character and its noise, clears the occupant, and shows
	/// the panel again.
	/// </summary>
	public override void BreakWork(CharacterAction characterAction)
	{
		characterAction.Character.IsHidden = false;
		characterAction.Character.Noise.ShowNoise();
		this._interacting = false;
		characterAction.Character.CallOnCharacterStateChanged();
		this._characterAction = null;
		this._uiInteractionPanel.gameObject.SetActive(true);
	}

	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		// Only one character can hide here at a time; a second call while occupied returns true
		// without starting new work.
		if (!this._interacting)
		{
			this.TryStopButtonGlow();
			this._characterAction = characterAction;
			this._interacting = true;
			CharacterAction characterAction1 = this._characterAction;
			bool enableAcceleration = InteractiveData != null && InteractiveData.EnableAcceleration;
			// The hiding work uses the kneeling interruptable activity, with float.MaxValue and
			// int.MaxValue as its limits.
			Work work = new Work(this._workType, this.Progress, float.MaxValue, int.MaxValue, CharacterInterruptableActivityType.Kneeling, true, false, false, false, true, false, CharacterEmotionActivityType.NONE, 1f, enableAcceleration);
			characterAction1.StartWork(work, CharacterStateType.Interruptable);
			characterAction.Character.IsHidden = true;
			characterAction.Character.Noise.HideNoise();
		}
		return this._interacting;
	}

	public override void FinishWork(CharacterAction characterAction)
	{
		this._interacting = false;
	}

	public void RemoveLoadBalancerTick()
	{
		// Also returns when the load balancer no longer exists.
		if (StaticTagFinder.LoadBalancer == null || !this.AddedToLoadBalancer)
			return;
		LoadBalancer.SafeUnregister(ref this._loadBalancerId, LoadBalancerTickType.UpdateTick, this);
		this.AddedToLoadBalancer = false;
	}

	public void AddLoadBalancerTick()
	{
		if (this.AddedToLoadBalancer)
			return;
		this._loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
		this.AddedToLoadBalancer = true;
	}

	public int GetId()
	{
		return this._loadBalancerId;
	}
}
