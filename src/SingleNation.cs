/*
 * Serializable per-nation data: a nation type, a tag name, four sprites and a list of scene
 * objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SingleNation
{
    public NationType NationType;
    public string TagName;
    public Sprite Bar;
    public Sprite BarHighlighted;
    public Sprite BarBanner;
    public Sprite BigBanner;
    public List<GameObject> SceneObjects;
}
