/*
 * Serializable pairing of a path string with a Unity Texture.
 */
using UnityEngine;

[System.Serializable]
public class TexturePath
{
    public string Path;
    public Texture Texture;
}
