/*
 * Moves, rotates, scales and places editor objects with the mouse, acting on whatever
 * ObjectSelector currently has selected. Shift+left click on an object matching the current
 * palette starts a move, and adding Ctrl makes a copy first. While moving, the selection follows
 * the cursor's ground hit each frame. A left click places the objects if every one is in an
 * allowed district, and right click or Escape cancels. Positions and rotations are cached by index
 * when a move starts so that cancelling can restore them. Ending a move unblocks the selection box
 * at once, but the camera's mouse control only two frames later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

public class EditorMoveBuildingController : MonoBehaviour
{
    public event Action<bool> OnMoveBuildingChangeState;

    public float MoveUpDownSpeed;
    private bool _isMovingObject;
    private Ray _camRay;
    private RaycastHit _hit;
    private float _camRayLength = 2000f;
    private float _rotateSensitivity = 5f;
    private Vector3 _scaleChange = new Vector3(0.1f, 0.1f, 0.1f);

    private Quaternion[] _cachedRotations;
    private Vector3[] _cachedPositions;
    private float[] _cachedYOffset;

    /// <summary>
    /// Set when a move ends this frame, so the same left click cannot start a new move in the start
    /// check below.
    /// </summary>
    private bool _stoppedMovingThisFrame = false;

    /// <summary>
    /// Setting this also blocks or unblocks the box selection and raises OnMoveBuildingChangeState
    /// with the new value.
    /// </summary>
    public bool IsMovingObject
    {
        get { return _isMovingObject; }

        set
        {
            EditorSTF.SelectionBox.IsBlocked = value;
            _isMovingObject = value;
            CallOnMoveBuildingChangeState(_isMovingObject);
        }
    }

    /// <summary>
    /// This is the live selection list, so changing the selection changes what moves and what the
    /// cached indices refer to.
    /// </summary>
    private List<ObjectSpeaker> _movedObjects => EditorSTF.ObjectSelector.SelectedSpeakers;

    public bool CanPlaceObjects { get; private set; }

    private void Update()
    {
        _stoppedMovingThisFrame = false;

        if (IsMovingObject)
        {
            // Recomputed every frame and passed to the cursor controller, so the cursor shows
            // whether a click would place.
            CanPlaceObjects = CanPlaceCurrentObjectsInDistrict();
            EditorSTF.CursorEditorController.OnCanPlaceObjectStateChanged(CanPlaceObjects);

            if (Input.GetMouseButtonDown((int) MouseButton.RightButton) || Input.GetKeyDown(KeyCode.Escape))
            {
                BreakMovingObject();
            }
            else if (Input.GetMouseButtonDown((int)MouseButton.LeftButton))
            {
                // A left click over UI cancels the move instead of placing.
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    BreakMovingObject();
                }
                else if (CanPlaceObjects)
                {
                    SuccessfulEndMovingObject();
                }
                else
                {
                    StaticTagFinder.AudioController.PlayErrorSound();
                }
            }
            else
            {
                // Rotation and scaling are applied once per frame while their key is held, so
                // their rate depends on frame rate.
                SetMovedObjectPosition();

                if (Input.GetKey(KeyCode.R))
                {
                    RotateBuilding();
                }
                else if (Input.GetKey(KeyCode.T))
                {
                    RotateBuilding(true);
                }

                // Scaling is ignored while C is held.
                if (!Input.GetKey(KeyCode.C))
                {
                    //Scale

                    if (Input.GetKey(KeyCode.KeypadPlus))
                    {
                        ScaleUp();
                    }
                    else if (Input.GetKey(KeyCode.KeypadMinus))
                    {
                        ScaleDown();
                    }
                }
            }
        }

        //Move start
        if (!IsMovingObject && Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonDown((int)MouseButton.LeftButton) && !_stoppedMovingThisFrame)
        {
            var speaker = RaycastForObjects();
            if(speaker != null)
            {
                if (Input.GetKey(KeyCode.LeftControl))
                {
                    CopySpeakerAndStartMoving(speaker);
                }
                else
                {
                    StartMovingObject(speaker);
                }
            }
        } 
    }

    private bool CanPlaceCurrentObjectsInDistrict()
    {
        // Nothing can be placed while the pointer is over UI. With no moved objects the loop does
        // nothing and the result is true.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return false;
        }

        for (int i = 0; i < _movedObjects.Count; i++)
        {
            var speaker = _movedObjects[i];
            var district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(speaker.transform.position);
            // Each object's district is looked up at its own position and must be among its
            // allowed districts. A single failure makes the whole group unplaceable.
            if (!_movedObjects[i].GetAvailableDistricts().Contains(district))
            {
                return false;
            }
        }

        return true;
    }

    private void ScaleDown()
    {
        for (int i = 0; i < _movedObjects.Count; i++)
        {
            // Each call changes every axis by 0.1, e.g. a scale of 1 becomes 0.9. ScaleUp adds the
            // same step.
            var sizeChange = _movedObjects[i].GetScale().ToVector3() - _scaleChange;
            _movedObjects[i].Scale(sizeChange);
        }
    }

    private void ScaleUp()
    {
        for (int i = 0; i < _movedObjects.Count; i++)
        {
            var sizeChange = _movedObjects[i].GetScale().ToVector3() + _scaleChange;
            _movedObjects[i].Scale(sizeChange);
        }
    }

    private void RotateBuilding(bool reverse = false)
    {
        for (int i = 0; i < _movedObjects.Count; i++)
        {
            // Turns each object by 5 degrees about world up per call, or by minus 5 when reverse
            // is set.
            _movedObjects[i].Rotate(Vector3.up, reverse ? -_rotateSensitivity : _rotateSensitivity);
        }
    }

    private void SetMovedObjectPosition()
    {
        _camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Only colliders in the EditorMove mask are hit. With no hit within 2000 units the objects
        // stay put; otherwise all of them are sent to the same point.
        if (Physics.Raycast(_camRay, out _hit, _camRayLength, MaskConstans.EditorMove))
        {
            for (int i = 0; i < _movedObjects.Count; i++)
            {
                _movedObjects[i].Move(_hit.point);
            }
        }
    }

    private ObjectSpeaker RaycastForObjects()
    {
        _camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(_camRay, _camRayLength);
        // RaycastAll does not return hits in distance order, so they are sorted and the nearest
        // matching object wins.
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        for (int i = 0; i < hits.Length; i++)
        {
            ObjectSpeaker speaker = null;
            // The collider's object or one of its parents must carry an ObjectSpeaker that matches
            // the current palette; any other hit is passed through.
            if (hits[i].collider.TryGetComponentInObjectAndParent<ObjectSpeaker>(out speaker))
            {
                if (speaker.IsMatchingCurrentPalette())
                {
                    return speaker;
                }
            }
        }

        return null;
    }

    public void StartMovingObject(ObjectSpeaker obj)
    {
        // Clearing the selection before selecting obj means the cache taken next covers only the
        // new selection.
        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();

        obj.IsSelected = true;
        CachePosition();
        IsMovingObject = true;
        // The camera's right-mouse handling stays blocked until the move ends, and the object is
        // taken off the transform gizmo.
        EditorSTF.EditorCameraGizmoController.Cam1.IsMouseMovingBlocked = true;
        EditorSTF.TransformGizmo.RemoveObjectSpeaker(obj);
    }

    private void CopySpeakerAndStartMoving(ObjectSpeaker speaker)
    {
        // The cache is taken from the selection before the copy is spawned. The source speaker is
        // then marked as no longer a template.
        CachePosition();
        speaker.CopyAndSpawnObject();
        speaker.IsTemplateObject = false;
    }

    public void BreakMovingObject()
    {
        if (_movedObjects.Count > 0)
        {
            // Only the first object decides the outcome: a template from the palette is deleted,
            // and otherwise the cached transforms are restored.
            if (_movedObjects[0].IsTemplateObject)
            {
                EditorSTF.UiEditorManager.UiEditorObjectsPalette.DeselectObjectsInPalette();
                _movedObjects[0].Delete();
            }
            else
            {
                RevertCachedPosition();
            }

            _stoppedMovingThisFrame = true;
            IsMovingObject = false;
            UnlockCameraAfterFewFrames();
        }
    }

    private void UnlockCameraAfterFewFrames()
    {
        StartCoroutine(UnlockCameraCoroutine());
    }

    /// <summary>
    /// Waits for the end of two frames before re-enabling the camera's right-mouse handling, so the
    /// button press that ended the move is not also read as the start of a look.
    /// </summary>
    private IEnumerator UnlockCameraCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        EditorSTF.EditorCameraGizmoController.Cam1.IsMouseMovingBlocked = false;
    }

    private void RevertCachedPosition()
    {
        for (int i = 0; i < _movedObjects.Count; i++)
        {
            // Index i must still match the index used by CachePosition, which holds as long as the
            // selection list is unchanged.
            _movedObjects[i].transform.rotation = _cachedRotations[i];
            _movedObjects[i].Move(_cachedPositions[i]);
        }
    }

    private void CachePosition()
    {
        _cachedPositions = new Vector3[_movedObjects.Count];
        _cachedRotations = new Quaternion[_movedObjects.Count];
        _cachedYOffset = new float[_movedObjects.Count];

        for (int i = 0; i < _movedObjects.Count; i++)
        {
            _cachedPositions[i] = _movedObjects[i].GetPosition().ToVector3();
            _cachedRotations[i] = _movedObjects[i].GetRotation().ToQuaternion();
        }
    }

    // Placing object
    private void SuccessfulEndMovingObject()
    {
        _stoppedMovingThisFrame = true;

        // Placing a template keeps the move running. The placed object stops being a template, the
        // properties panel is told about it, and a fresh copy goes on following the cursor.
        if (_movedObjects[0].IsTemplateObject)
        {
            _movedObjects[0].IsTemplateObject = false;
            EditorSTF.UiEditorManager.UiPropertiesPanel.OnSpeakerAdded(_movedObjects[0]);
            //one more time so that we don't place template object (one we can break), but new one
            CopySpeakerAndStartMoving(_movedObjects[0]);
        }
        else
        {
            // Placing a normal object clears the selection and ends the move.
            EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();
            IsMovingObject = false;
            UnlockCameraAfterFewFrames();
        }
    }

    // callback calling

    private void CallOnMoveBuildingChangeState(bool state)
    {
        // The event is null when nothing is subscribed.
        if (OnMoveBuildingChangeState != null)
        {
            OnMoveBuildingChangeState(state);
        }
    }
}
