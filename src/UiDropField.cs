/*
 * Runs one stored action when the event system reports a drop on this object.
 */
using System;
using static EditorSTF;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiDropField : MonoBehaviour, IDropHandler
{
	private event Action _action;
	
	/// <summary>
	/// Replaces any earlier action rather than adding to it.
	/// </summary>
	public void SetActionOnDrop(Action action)
	{
		_action = action;
	}

	public void OnDrop(PointerEventData eventData)
	{
		_action?.Invoke();
	}
}
