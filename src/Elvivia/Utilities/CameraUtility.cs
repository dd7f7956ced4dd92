using UnityEngine;
using UnityEngine.UI;

namespace Elvivia.Utilities
{
	/// <summary>
	/// Static helpers that keep screen-space UI inside the visible area. All results are in pixels.
	/// </summary>
	public class CameraUtility : MonoBehaviour
	{
		/** Transforms a world position into a camera space clamped position
		 * Position is adjust so it is always visible - translates by difference to edge */
		public static Vector3 TransformToCameraPoint(Canvas uiCanvas, Vector3 objectPositionOnScreen, RectTransform objectRectTransform, RectTransform offset)
		{
			// Margin = (offset size + half the object size) × canvas scaleFactor. For example, (20
			// + 60/2) × 1.5 = 75 px, so edgeTop = Screen.height − 75.
			float edgeTop =
					Screen.height - (offset.rect.height + (objectRectTransform.sizeDelta.y / 2)) * uiCanvas.scaleFactor;  // vertical margins
			float edgeBottom = (offset.rect.height + (objectRectTransform.sizeDelta.y / 2)) * uiCanvas.scaleFactor;
			float edgeRight =
					Screen.width - (offset.rect.width + (objectRectTransform.sizeDelta.x / 2)) * uiCanvas.scaleFactor;    // horizontal margins
			float edgeLeft = (offset.rect.width + (objectRectTransform.sizeDelta.x / 2)) * uiCanvas.scaleFactor;
			// Reflecting across the middle of the allowed box (edgeLeft + edgeRight − x) moves a
			// point from behind the camera to the opposite side before clamping.
			if (objectPositionOnScreen.z < 0)
			{
				// The screen coordinates are positive whenever objects are in front of
				// a camera; negative otherwise. If it’s negative, let’s just invert it.
				float clampedX = Mathf.Clamp(edgeLeft + edgeRight - objectPositionOnScreen.x, edgeLeft, edgeRight);
				float clampedY = Mathf.Clamp(edgeBottom + edgeTop - objectPositionOnScreen.y, edgeBottom, edgeTop);
				return new Vector3(clampedX, clampedY);
			}
			float clampedX2 = Mathf.Clamp(objectPositionOnScreen.x, edgeLeft, edgeRight);
			float clampedY2 = Mathf.Clamp(objectPositionOnScreen.y, edgeBottom, edgeTop);
			return new Vector3(clampedX2, clampedY2);
		}

		/** Moves a screen position along its direction from the screen centre onto the screen edge, less the buffer */
		public static Vector3 ScreenPointEdgeClamp(Vector2 screenPos, float edgeBuffer)
		{
			// This is half the screen size, which is also the screen centre. If screenPos is the
			// centre, delta is zero and the centre is returned.
			Vector2 dimensions = new Vector2(Screen.width / 2f, Screen.height / 2f);
			Vector2 delta = (screenPos - dimensions).normalized;
			// Atan2(x, y) measures the angle from the up axis. Cos(angle) is the vertical part of
			// the direction and Cos(angle + π/2) is the horizontal part. The nearer edge gives the
			// smaller distance. Example at 1920×1080 with buffer 0, pointing right: boundY is
			// infinite, boundX is 960, and the result is x = 1920.
			float angle = Mathf.Atan2(delta.x, delta.y);

			float boundY = Mathf.Abs((dimensions.y - edgeBuffer) / Mathf.Cos(angle));
			float boundX = Mathf.Abs((dimensions.x - edgeBuffer) / Mathf.Cos(angle + (Mathf.PI / 2.0f)));
			float bounded = Mathf.Min(boundY, boundX);

			return (Vector3)dimensions + (Vector3)delta * bounded;
		}

		public static bool IsPositionOnScreen(Vector3 objectPositionOnScreen)
		{
			// Zero counts as off screen, but exactly width or height counts as on screen. z is not
			// checked.
			if (objectPositionOnScreen.x > 0 && objectPositionOnScreen.y > 0)
			{
				float width = Screen.width;
				float height = Screen.height;

				if (objectPositionOnScreen.x > width || objectPositionOnScreen.y > height)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/** The problem with Camera.WorldToScreenPoint() is the fact that
		 * it WILL indeed return screen coordinates in spite that the point
		 * is actually behind the camera.*/
		public static Vector2 WorldToScreenPointProjected(Camera camera, Vector3 worldPos)
		{
			Vector3 normal = camera.transform.forward;
			Vector3 toPos = worldPos - camera.transform.position;
			float dot = Vector3.Dot(normal, toPos);
			// For a point behind the camera or on its plane, removing 1.01 × its forward component
			// puts it just in front while keeping its sideways offset. For example, dot −5 becomes
			// +0.05.
			if (dot <= 0)
			{
				Vector3 proj = normal * dot * 1.01f;
				worldPos = camera.transform.position + toPos - proj;
			}
			return RectTransformUtility.WorldToScreenPoint(camera, worldPos);
		}

		/**
       * Calculates a given offset on screen involving the size of the rect  and matters the scaleFactor
       */
		public static Vector3 CalculateOffsetOnScreen(Canvas uiCanvas, Vector3 offsetIn1920x1080, Vector2 rectSize)
		{
			// Half the rect size is added so the rect's edge, not its centre, sits at the offset
			// from the cursor. The sum is then scaled to pixels.
			Vector3 correctedBySizeOffset = new Vector3(rectSize.x / 2, rectSize.y / 2, 0);
			Vector3 correctedByScaleOffset = (offsetIn1920x1080 + correctedBySizeOffset) * uiCanvas.scaleFactor;

			Vector3 predictedPosition = Input.mousePosition + correctedByScaleOffset;

			float endOfTheScreenRight = Screen.width - (rectSize.x * uiCanvas.scaleFactor / 2);

			float endOfTheScreenTop = Screen.height - (rectSize.y * uiCanvas.scaleFactor / 2);

			// The offset flips to the other side of the cursor only at the right and top edges.
			// The left and bottom edges are not checked.
			if (predictedPosition.x > endOfTheScreenRight)
			{
				correctedByScaleOffset.x *= -1;
			}

			if (predictedPosition.y > endOfTheScreenTop)
			{
				correctedByScaleOffset.y *= -1;
			}

			predictedPosition = Input.mousePosition + correctedByScaleOffset;
			return predictedPosition;
		}
	}
}
