/*
 * Editor helper that draws debug shapes for whichever drawing Init overload ran last. A bounds can
 * be shown as a line box or a solid cube, and a corner list as a closed four-sided outline. A
 * marker sphere for Point is always drawn. When their flags are set, Update logs whether Point
 * lies inside the corner polygon or the box collider.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class helper for drawing gizmos in editor
/// </summary>
[ExecuteInEditMode]
public class BoundsGizmoDrawer : MonoBehaviour {
    public Color LinesColor = Color.red;
    public bool CheckPointInsideCorners;
    public bool CheckPointInsideCollider;
    public Vector2 Point;

    private Bounds _bounds;
    private Rect _rect;
    /// <summary>
    /// Eight box corners filled by Init(Bounds): index 0 is min, index 1 is max, and the rest mix
    /// their components.
    /// </summary>
    private Vector3[] _boundPoints = new Vector3[8];
    private bool _initialized;
    private List<Vector3> _corners;
    public bool UseLines;
    private bool _drawRect;
    private bool _drawBounds;
    private bool _drawFromCorners;
    private BoxCollider _collider;

    private void Update() {
        if (CheckPointInsideCorners) {
            // Relies on _corners having been set by Init(List<Vector3>).
            Debug.Log(PrineRel.Tools.IsInPolygon(_corners.Get2DPoints(), Point));
        }
        if (_collider != null && CheckPointInsideCollider) {
            // Point.y is used as world z, and the test is made at height 0.
            var contains = _collider.IsInside(new Vector3(Point.x, 0f, Point.y));
            Debug.LogFormat("Contains: {0}", contains);
        }
    }

    public void Init(BoxCollider collider) {
        _collider = collider;
    }

    public void Init(Bounds bounds) {
        _bounds = bounds;
        _initialized = true;

        _boundPoints[0] = _bounds.min;
        _boundPoints[1] = _bounds.max;

        // Example with min (0,0,0) and max (1,2,3): [2]=(0,0,3), [3]=(0,2,0), [4]=(1,0,0),
        // [5]=(0,2,3), [6]=(1,0,3), [7]=(1,2,0).
        _boundPoints[2] = new Vector3(_boundPoints[0].x, _boundPoints[0].y, _boundPoints[1].z);
        _boundPoints[3] = new Vector3(_boundPoints[0].x, _boundPoints[1].y, _boundPoints[0].z);
        _boundPoints[4] = new Vector3(_boundPoints[1].x, _boundPoints[0].y, _boundPoints[0].z);

        _boundPoints[5] = new Vector3(_boundPoints[0].x, _boundPoints[1].y, _boundPoints[1].z);
        _boundPoints[6] = new Vector3(_boundPoints[1].x, _boundPoints[0].y, _boundPoints[1].z);
        _boundPoints[7] = new Vector3(_boundPoints[1].x, _boundPoints[1].y, _boundPoints[0].z);

        // The three mode flags are kept mutually exclusive, so the last drawing Init call decides
        // what is drawn. Init(BoxCollider) changes none of them.
        _drawFromCorners = false;
        _drawRect = false;
        _drawBounds = true;
    }

    public void Init(Rect rect) {
        _drawRect = true;
        _drawBounds = false;
        _drawFromCorners = false;
        _initialized = true;
    }

    public void Init(List<Vector3> corners) {
        _corners = corners;
        _drawRect = false;
        _drawBounds = false;
        _drawFromCorners = true;
        _initialized = true;
    }

    void OnDrawGizmos() {
        if (_initialized) {
            if (_drawRect) {
            } else if (_drawBounds) {
                if (UseLines) {
                    DrawCube();
                } else {
                    Gizmos.DrawCube(_bounds.center, _bounds.size);
                }
            } else if (_drawFromCorners) {
                // Uses only the first four corners, drawn as a closed loop, so the list needs at
                // least four entries.
                Debug.DrawLine(_corners[0], _corners[1], LinesColor);
                Debug.DrawLine(_corners[1], _corners[2], LinesColor);
                Debug.DrawLine(_corners[2], _corners[3], LinesColor);
                Debug.DrawLine(_corners[3], _corners[0], LinesColor);
            }
        }
        // Drawn whether or not any Init ran, at a fixed height of 650 with radius 15.
        Gizmos.DrawSphere(new Vector3(Point.x, 650f, Point.y), 15f);
    }

    /// <summary>
    /// The first four lines trace the face at max y (points 5,1,7,3), the next four the face at min
    /// y (2,6,4,0), and the last four join the two faces vertically.
    /// </summary>
    private void DrawCube() {
        //Right
        Debug.DrawLine(_boundPoints[5], _boundPoints[1], LinesColor);
        Debug.DrawLine(_boundPoints[1], _boundPoints[7], LinesColor);
        Debug.DrawLine(_boundPoints[7], _boundPoints[3], LinesColor);
        Debug.DrawLine(_boundPoints[3], _boundPoints[5], LinesColor);
        //Left
        Debug.DrawLine(_boundPoints[2], _boundPoints[6], LinesColor);
        Debug.DrawLine(_boundPoints[6], _boundPoints[4], LinesColor);
        Debug.DrawLine(_boundPoints[4], _boundPoints[0], LinesColor);
        Debug.DrawLine(_boundPoints[0], _boundPoints[2], LinesColor);
        //Up
        Debug.DrawLine(_boundPoints[5], _boundPoints[2], LinesColor);
        Debug.DrawLine(_boundPoints[1], _boundPoints[6], LinesColor);
        Debug.DrawLine(_boundPoints[7], _boundPoints[4], LinesColor);
        Debug.DrawLine(_boundPoints[3], _boundPoints[0], LinesColor);
    }
}
