/*
 * Keeps one instance per listed type alive across scene loads. A static set records which types
 * have already woken; a later object of the same type destroys itself and sets a flag subclasses
 * can check. Only objects at the root of the hierarchy are marked as persistent.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DontDestroyOnLoadStaticTagFinderObject : MonoBehaviour
{
	protected enum DontDestroyOnLoadStaticTagFinderObjectType
	{
		GameStateManager,
		OnboardingManager,
		ProjectDataHolder,
		StartingGameSettingsManager,
		GameInfoManager,
		LongLivingObjectsHolder,
		SceneLoader,
		LoadingScreen,
		Trello,
		SaveGame,
		MenuOptions,
		CharactersSelectionManager,
		AudioController,
		ControlsManager,
		IntroController,
		SteamAchievmentsClient,
		ChangesetUpdater,
		LoadBalancer,
		LastClickedButtonInterceptor,
		GlobalSoundList,
		Telemetry,
		LoadGame
	}

	private static HashSet<DontDestroyOnLoadStaticTagFinderObjectType> _initializedData = new HashSet<DontDestroyOnLoadStaticTagFinderObjectType>();

	protected bool _isBeeingDestroyed;

	protected abstract DontDestroyOnLoadStaticTagFinderObjectType _myType { get; }

	protected virtual void Awake()
	{
		// HashSet.Add returns false for a type already recorded, so duplicates are destroyed.
		if (!_initializedData.Add(_myType))
		{
			UnityEngine.Object.Destroy(base.gameObject);
			_isBeeingDestroyed = true;
		}
		else if (!(base.transform.parent != null))
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
	}
}
