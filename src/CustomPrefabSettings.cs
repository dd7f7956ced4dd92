/*
 * Serializable local position, Euler rotation and scale used to place a transform.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomPrefabSettings
{
    public Vector3 Position;
    public Vector3 Rotation;
    public Vector3 Scale;
}
