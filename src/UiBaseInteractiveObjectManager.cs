/*
 * Keeps a list of registered interactive widgets and, on each LateUpdate while AlphaLerpOn is set,
 * projects every widget's world object through the main camera and sets the alpha of its button
 * image and optional glow. Objects farther than AlphaMinDistance along the view axis get
 * AlphaValue, nearer ones in front of the camera get full opacity, and ones behind the camera are
 * left unchanged. Widgets add and remove themselves through Register and Unregister.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiBaseInteractiveObjectManager : MonoBehaviour
{
    public bool AlphaLerpOn = true;
    public float AlphaValue;
    public float AlphaMinDistance;
    /// <summary>
    /// Cached once in Start from Camera.main; LateUpdate uses it without a null check.
    /// </summary>
    private Camera _camera;

    private List<UiBaseInteractiveObject> _uiObjects = new List<UiBaseInteractiveObject>();
    public void Register(UiBaseInteractiveObject uiObject)
    {
        // The Contains check makes registration idempotent, which matters because Initialize
        // registers on every call.
        if (_uiObjects.Contains(uiObject) == false)
            _uiObjects.Add(uiObject);
    }

    public void Unregister(UiBaseInteractiveObject uiObject)
    {
        if (_uiObjects.Contains(uiObject))
            _uiObjects.Remove(uiObject);
    }

    void Start()
    {
        _camera = Camera.main;
    }

    void LateUpdate()
    {
        if (AlphaLerpOn)
        {
            UiBaseInteractiveObject uiObject = null;
            for (int x = 0; x < _uiObjects.Count; x++)
            {
                uiObject = _uiObjects[x];
                // The z of WorldToScreenPoint is the distance in world units in front of the
                // camera, negative when behind. With AlphaMinDistance 20: z 35 gives AlphaValue, z
                // 10 gives alpha 1, and z -5 matches neither branch, so the colors keep whatever
                // alpha they had.
                Vector3 screenPoint = _camera.WorldToScreenPoint(_uiObjects[x].GetPositionOfInteractiveObject());
                if (screenPoint.z > AlphaMinDistance)
                {
                    // Writes only when the alpha differs, so the color is not reassigned every
                    // frame.
                    if (AlphaValue != uiObject.Button.image.color.a)
                    {
                        Color newColor = uiObject.Button.image.color;
                        newColor.a = AlphaValue;
                        uiObject.Button.image.color = newColor;
                    }

                    if (uiObject.Glow != null)
                    {
                        if (AlphaValue != uiObject.Glow.color.a)
                        {
                            Color newColor = uiObject.Glow.color;
                            newColor.a = AlphaValue;
                            uiObject.Glow.color = newColor;
                        }
                    }
                }
                else if (screenPoint.z <= AlphaMinDistance && screenPoint.z > 0)
                {
                    if (uiObject.Button.image.color.a != 1f)
                    {
                        Color newColor = uiObject.Button.image.color;
                        newColor.a = 1f;
                        uiObject.Button.image.color = newColor;
                    }

                    if (_uiObjects[x].Glow != null)
                    {
                        if (uiObject.Glow.color.a != 1f)
                        {
                            Color newColor = uiObject.Glow.color;
                            newColor.a = 1f;
                            uiObject.Glow.color = newColor;
                        }
                    }
                }
            }
        }
    }
}
