/*
 * Each frame this moves a cursor object to scaled mouse coordinates and passes pointer events to
 * VRInputModule. Trigger enter and exit become pointer enter and exit, and a left click submits on
 * the collider entered most recently.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour
	{
		public float xSens;
		public float ySens;

		Collider currentCollider;

		void Update()
		{
			Vector3 pos;
			pos.x = Input.mousePosition.x * xSens;
			pos.y = Input.mousePosition.y * ySens - 1;
			pos.z = transform.position.z;
			transform.position = pos;

			VRInputModule.cursorPosition = transform.position;

			if (Input.GetMouseButtonDown(0))
			{
				if (currentCollider)
				{
					VRInputModule.PointerSubmit(currentCollider.gameObject);
				}
			}
		}
		void OnTriggerEnter(Collider other)
		{
			VRInputModule.PointerEnter(other.gameObject);
			currentCollider = other;
		}
		void OnTriggerExit(Collider other)
		{
			VRInputModule.PointerExit(other.gameObject);
			// Exit clears the target even if another collider is still overlapping, so clicks then
			// submit nothing until a new enter.
			currentCollider = null;
		}
	}
}
