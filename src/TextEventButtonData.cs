/*
 * Serializable settings pairing a TextEventButtonType with default, highlighted and disabled
 * sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class TextEventButtonData
{
    public TextEventButtonData() { }

    public TextEventButtonType TextEventButtonType;
    public Sprite Default;
    public Sprite Highlighted;
    public Sprite Disabled;
}
