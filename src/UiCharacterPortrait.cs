/*
 * Keeps a portrait's work icon and work button in step with the selected character. Start
 * registers a per-tick check with the load balancer, subscribes to unit selection, and hooks every
 * character's state-change event once the characters manager is initialized; OnDestroy undoes
 * these. State changes of the selected character swap the work icon, and a death schedules a
 * delayed grey-out guarded by _greyOutRequested.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class UiCharacterPortrait : MonoBehaviour, ILoadBalancerTick
{
	public Image WorkIcon;
	public Button WorkButton;

	Character _character;
	int _loadBalancerId;

	bool _greyOutRequested;

	void Start()
	{
		AddLoadBalancerTick();

		// If characters are already initialized, hook up now; otherwise defer until the
		// initialization event fires.
		if (StaticTagFinder.CharactersManager.IsInitialized)
		{
			InitPortrait();
		}
		else
		{
			StaticTagFinder.CharactersManager.OnCharactersInitialized += InitPortrait;
		}

		UnitsManager.OnUnitSelected += SetPortrait;
	}

	void OnDestroy()
	{
		UnitsManager.OnUnitSelected -= SetPortrait;
		RemoveLoadBalancerTick();

		// Unity's object bool check is false once the manager is destroyed, so teardown order
		// cannot cause an unsubscribe on a destroyed object.
		if (StaticTagFinder.CharactersManager)
		{
			StaticTagFinder.CharactersManager.OnCharactersInitialized -= InitPortrait;
		}
	}

	public void SetWorkButtonInteractable(bool state)
	{
		WorkButton.interactable = state;
	}

	public void UpdateTick()
	{
		// The button component itself is disabled when nothing is selected or the character has
		// WorkType.None.
		if (_character == null || _character.Action.WorkType == WorkType.None)
		{
			WorkButton.enabled = false;
		}
		else
		{
			WorkButton.enabled = true;
		}
	}

	void InitPortrait()
	{
		var charactersRef = StaticTagFinder.CharactersRefManager.GetCharactersRef();

		for (var i = 0; i < charactersRef.Count; i++)
		{
			charactersRef[i].OnCharacterStateChange += OnCharacterStateChange;
		}

		SetPortrait(StaticTagFinder.UnitsManager.SelectedCharacter);
	}

	void SetPortrait(Character character)
	{
		_character = character;
		OnCharacterStateChange(_character);
	}

	void OnCharacterStateChange(Character character)
	{
		// Every character's event arrives here, so only the selected one may change the icon.
		if (character == _character && character != null)
		{
			WorkIcon.sprite = UiManager.Instance.UiCharacterPanel.GetSpriteByWorkType(character.Action.WorkType);
			if (!character.IsAlive)
			{
				WorkButton.interactable = false;
				RequestGreyOutAvatarWithDelay(character);
			}
			else if (character.IsScavenging && !StaticTagFinder.ScavengeManager.IsScavengeModeOn)
			{
				WorkIcon.sprite = UiManager.Instance.UiCharacterPanel.Expedition;
			}
		}
	}

	void RequestGreyOutAvatarWithDelay(Character character)
	{
		// Repeated state changes of a dead character must not start extra delayed grey-out
		// coroutines while one is waiting; a later death can request it again once it has ended.
		if (!_greyOutRequested)
		{
			StartCoroutine(GreyOut(character));
			_greyOutRequested = true;
		}
	}

	IEnumerator GreyOut(Character character)
	{
		yield return WaitConstants.CharacterDieGreyOutAvatar;

		// Selection may have changed during the wait; comparing Ids skips the grey-out then, and
		// the flag is cleared either way.
		if (_character != null && character != null && character.Id == _character.Id)
		{
			UiManager.Instance.UiCharacterPanel.Avatar.sprite = _character.AvatarGrey;
			WorkIcon.sprite = UiManager.Instance.UiCharacterPanel.Death;
		}
		_greyOutRequested = false;
	}

	public void WorkIconBreakWork()
	{
		_character.Action.BreakWork();
		// After breaking work, the agent is sent to the position the character already stands at.
		NavmeshController.SetDestinationIfDifferent(_character.Transform.position, _character.Action.NavMeshAgent);
	}

	public void AddLoadBalancerTick()
	{
		// The returned id is kept for GetId and handed by ref to SafeUnregister.
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}

	public void RemoveLoadBalancerTick()
	{
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}

	public int GetId()
	{
		return _loadBalancerId;
	}
}
