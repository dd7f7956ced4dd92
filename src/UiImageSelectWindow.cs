/*
 * Base pop-up for picking an image. OpenWindow stores the callback, loads the choices only on the
 * first open, blocks the screen and shows the window. RefreshWindow reloads on demand. The loading
 * hook is empty here and is filled in by subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiImageSelectWindow : UiEditorPopUpWindow
{
    public Transform IconsHolder;
    public Transform BackgroundsHolder;
    public UiItemIconSelect UiItemIconSelectPrefab;    

    /// <summary>
    /// Set after the first load, so reopening the window reuses the spawned entries instead of
    /// loading them again.
    /// </summary>
    protected bool _iconsInitialized = false;
    protected List<UiItemIconSelect> _uiIcons = new List<UiItemIconSelect>();
    protected Action<string> _onIconSelected;

    public void OpenWindow(Action<string> onIconSelected)
    {
        _onIconSelected = onIconSelected;
        if(!_iconsInitialized)
        {
            LoadIconsFromDbandFolder();
            _iconsInitialized = true;
        }
        InitScreenBlock();
        gameObject.SetActive(true);
    }

    public virtual void RefreshWindow()
    {
        LoadIconsFromDbandFolder();
    }

    protected virtual void LoadIconsFromDbandFolder()
    {

    }
}
