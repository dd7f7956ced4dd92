/*
 * Contract for a world object that characters work on. It covers sending the selected character to
 * work, starting an interaction, finishing single ticks or the whole job, and breaking work off.
 * It also tracks progress and reports when interaction visibility changes.
 */
using System;
using UnityEngine;

public interface IInteractiveObject
{
	Transform Transform { get; }
	Transform SimpleTransform { get; }
	Transform MyTransform { get; }
	WorkType WorkType { get; }
	float Progress { get; set; }
	bool HasWorkpoints { get; }
	bool SendSelectedCharacterToWork();
	/// <summary>
	/// actionNumber defaults to 0 when the caller does not choose an action.
	/// </summary>
	bool StartInteraction(CharacterAction characterAction, int actionNumber = 0);
	void BreakWork();
	void BreakWork(CharacterAction characterAction);
	void FinishOneTick(CharacterAction characterAction);
	void FinishWork(CharacterAction characterAction);
	event Action<bool> OnInteractionVisibilityStateChange;
	void SetInteractionVisibilityState(bool state);
	bool IsInDistanceToInteractive(Vector3 characterPosition, Vector3 desiredPosition);
}
