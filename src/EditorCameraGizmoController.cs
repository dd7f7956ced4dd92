/*
 * Turns the free camera on and off, and stops its looking when it is blocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorCameraGizmoController : MonoBehaviour
{
	public EditorFreeCamera Cam1;

	private bool _isBlocked;
	
	public void BlockCamera()
	{
		_isBlocked = true;
		Cam1.enabled = false;
		Cam1.StopLooking();
	}

	public void UnlockCamera()
	{
		_isBlocked = false;
		Cam1.enabled = true;
	}
}
