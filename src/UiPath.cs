/*
 * Holds a start and end waypoint speaker, logs the start agent's path corners when set, and hides
 * or shows its game object on request.
 */
using UnityEngine;

public class UiPath : MonoBehaviour
{
	private WaypointSpeaker _startSpeaker;
	private WaypointSpeaker _endSpeaker;

	public void SetPath(WaypointSpeaker startSpeaker, WaypointSpeaker endSpeaker)
	{
		_startSpeaker = startSpeaker;
		_endSpeaker = endSpeaker;
		var corners = startSpeaker.Agent.path.corners;
		
		Debug.Log(corners);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);
	}
}
