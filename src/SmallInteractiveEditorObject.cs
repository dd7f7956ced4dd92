/*
 * Holds one small interactive's palette entry as public fields, marked Serializable so Unity can
 * store them, and exposes them read-only through IEditorPaletteObject for the editor palette: its
 * category, id, prefab, icon paths and label.
 */
using System;
using UnityEngine;

[Serializable]
public class SmallInteractiveEditorObject : IEditorPaletteObject
{
    public SmallInteractivePaletteType PalleteCategory;
    public int Id;
    public InteractiveObjectBase InteractivePrefab;
    public string EditorIconPath;
    public string EditorLabelName;
    public InteractiveButtonIconPaths ButtonIconPaths;

    #region IEditorPaletteObject

    public SmallInteractivePaletteType Category
    {
        get { return PalleteCategory; }
    }

    public int ModelId
    {
        get { return Id; }
    }

    public InteractiveObjectBase InteractiveObjectPrefab
    {
        get { return InteractivePrefab; }
    }

    public string IconPath
    {
        get { return EditorIconPath; }
    }

    public string LabelName
    {
        get { return EditorLabelName; }
    }

    public InteractiveButtonIconPaths IconPaths
    {
        get { return ButtonIconPaths; }
    }

    #endregion //IEditorPaletteObject
}
