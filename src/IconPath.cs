/*
 * Serializable pair of a path string and the Sprite assigned to it.
 */
using System;
using UnityEngine;

[Serializable]
public class IconPath
{
    public string Path;
    public Sprite Icon;
}
