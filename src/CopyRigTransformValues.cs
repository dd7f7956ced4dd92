/*
 * Copies transforms from this object's hierarchy onto a target hierarchy, matching bones by
 * GameObject name. It runs once when Copy is set, or every frame while UpdateLive is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyRigTransformValues : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		// With a null CopyTo, this returns before Copy is cleared, so a one-shot request stays
		// pending until a target is assigned.
		if (this.Copy || this.UpdateLive)
		{
			if (this.CopyTo == null)
			{
				return;
			}
			this.Copy = false;
			Transform[] sourceBones = base.GetComponentsInChildren<Transform>();
			Transform[] targetBones = this.CopyTo.GetComponentsInChildren<Transform>();
			foreach (Transform targetBone in targetBones)
			{
				// With duplicate names, each match is applied in order and the last source wins.
				// World position and rotation are copied, but scale is local.
				foreach (Transform sourceBone in sourceBones)
				{
					if (targetBone.gameObject.name == sourceBone.gameObject.name)
					{
						targetBone.position = sourceBone.position;
						targetBone.rotation = sourceBone.rotation;
						targetBone.localScale = sourceBone.localScale;
					}
				}
			}
		}
	}

	public bool Copy;

	public bool UpdateLive;

	public Transform CopyTo;
}
