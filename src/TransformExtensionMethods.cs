/*
 * Gives a Transform an axis-aligned box. A RectTransform yields its rectangle centred from the
 * pivot; otherwise the code uses a Renderer's bounds, then a Collider's, and finally a box at the
 * position sized by the scale. GetLocalBounds uses localPosition and localScale, GetBounds uses
 * position and lossyScale; Renderer and Collider bounds are returned as Unity reports them, in
 * world space.
 */
using UnityEngine;

public static class TransformExtensionMethods {
	
	public static Bounds GetLocalBounds(this Transform targetTransform) {
		Bounds bounds;
		if(targetTransform is RectTransform) {
			Vector3 localPivotPosition = targetTransform.localPosition;
			RectTransform rectTransform = (targetTransform as RectTransform);
			Vector3 targetSize = new Vector3(rectTransform.rect.width, rectTransform.rect.height, rectTransform.localScale.z);
			// Shifts from the pivot to the rectangle centre: a 100 x 40 rect at (10, 20) with
			// pivot (0, 1) gets centre (60, 0).
			localPivotPosition.x += targetSize.x * (0.5f - rectTransform.pivot.x);
			localPivotPosition.y += targetSize.y * (0.5f - rectTransform.pivot.y);
			bounds = new Bounds(localPivotPosition, targetSize);
		}
		else if(targetTransform.GetComponent<Renderer>() != null) {
			bounds = targetTransform.GetComponent<Renderer>().bounds;
		}
		else if(targetTransform.GetComponent<Collider>() != null) {
			bounds = targetTransform.GetComponent<Collider>().bounds;
		}
		else {
			bounds = new Bounds(targetTransform.localPosition, new Vector3(targetTransform.localScale.x, targetTransform.localScale.y, targetTransform.localScale.z));
		}
		return bounds;
	}

	public static Bounds GetBounds(this Transform targetTransform) {
		Bounds bounds;
		if(targetTransform is RectTransform) {
			Vector3 localPivotPosition = targetTransform.position;
			RectTransform rectTransform = (targetTransform as RectTransform);
			// Width and height come from rect and are not multiplied by the scale; only the depth
			// uses lossyScale.
			Vector3 targetSize = new Vector3(rectTransform.rect.width, rectTransform.rect.height, rectTransform.lossyScale.z);
			localPivotPosition.x += targetSize.x * (0.5f - rectTransform.pivot.x);
			localPivotPosition.y += targetSize.y * (0.5f - rectTransform.pivot.y);
			bounds = new Bounds(localPivotPosition, targetSize);
		}
		else if(targetTransform.GetComponent<Renderer>() != null) {
			bounds = targetTransform.GetComponent<Renderer>().bounds;
		}
		else if(targetTransform.GetComponent<Collider>() != null) {
			bounds = targetTransform.GetComponent<Collider>().bounds;
		}
		else {
			bounds = new Bounds(targetTransform.position, new Vector3(targetTransform.lossyScale.x, targetTransform.lossyScale.y, targetTransform.lossyScale.z));
		}
		return bounds;
	}

}
