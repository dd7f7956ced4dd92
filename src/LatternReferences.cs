/*
 * Serializable pair of a light GameObject and a bone name.
 */
using System;
using UnityEngine;

[Serializable]
public class LatternReferences
{
    public GameObject LatternLightObject;
    public string BoneName;
}
