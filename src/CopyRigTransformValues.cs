using UnityEngine;

[ExecuteInEditMode]
public class CopyRigTransformValues : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		// Copy fires once and UpdateLive fires every frame, in edit mode too. If CopyTo is null,
		// Copy stays set until a target is assigned.
		if (this.Copy || this.UpdateLive)
		{
			if (this.CopyTo == null)
			{
				return;
			}
			this.Copy = false;
			Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>();
			Transform[] componentsInChildren2 = this.CopyTo.GetComponentsInChildren<Transform>();
			// Bones are matched only by name, and every same-named pair is copied, so the last
			// match wins. Position and rotation are copied in world space, scale in local space.
			foreach (Transform transform in componentsInChildren2)
			{
				foreach (Transform transform2 in componentsInChildren)
				{
					if (transform.gameObject.name == transform2.gameObject.name)
					{
						transform.position = transform2.position;
						transform.rotation = transform2.rotation;
						transform.localScale = transform2.localScale;
					}
				}
			}
		}
	}

	public bool Copy;

	public bool UpdateLive;

	public Transform CopyTo;
}
