/*
 * Serializable entry pairing one splat-map color with its District.
 */
using UnityEngine;

#pragma warning disable 108, 114, 628

[System.Serializable]
public class SplatMapColorData
{
    public Color Color;
    public District District;

}
