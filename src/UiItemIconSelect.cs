/*
 * Shows one selectable icon in an icon picker. One of three Init overloads sets the icon's path,
 * sprite and click callback, and SelectIconClick marks it selected and runs that callback.
 */
using System;
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;
using UnityEngine.UI;

public class UiItemIconSelect : MonoBehaviour
{
    public string Path { get; private set; }
    public Image Icon;
    public GameObject Frame;

    protected bool isSelected_;
    /// <summary>
    /// The setter also shows or hides Frame, if one is assigned, so the selection state and the
    /// frame stay in step.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return this.isSelected_;
        }
        set
        {
            isSelected_ = value;
            if (Frame != null)
            {
                Frame.SetActive(value);
            }
        }
    }
    
    private Action _actionOnclick;

    /// <summary>
    /// Takes the path from the key and the sprite from the value of a path-to-sprite pair.
    /// </summary>
    public void Init(KeyValuePair<string, Sprite> iconPair, Action action)
    {
        this.Path = iconPair.Key;
        this._actionOnclick = action;
        Icon.sprite = iconPair.Value;
    }
    
    public void Init(IconPath iconPath, Action action)
    {
        this._actionOnclick = action;
        this.Path = iconPath.Path;
        Icon.sprite = iconPath.Icon;
    }

    /// <summary>
    /// Builds the displayed sprite from the texture using modelSprite as the template, rather than
    /// using a ready-made sprite.
    /// </summary>
    public void Init(TexturePath texturePath, Action action, Sprite modelSprite)
    {
        this._actionOnclick = action;
        this.Path = texturePath.Path;
        Icon.sprite = SiegeModSaver.CreateSpriteBasedOnModel(modelSprite, (Texture2D) texturePath.Texture);
    }

    public void SelectIconClick()
    {
        this.IsSelected = true;
        // The callback is optional; a null action is skipped.
        this._actionOnclick?.Invoke();
    }
}
