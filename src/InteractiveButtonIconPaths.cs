/*
 * Serializable icon paths for an interaction button, with a single background path that defaults
 * to a blue button. It can be copied from another instance or built from a save row.
 */
using System;
using UnityEngine;

[System.Serializable]
public class InteractiveButtonIconPaths
{
    /// <summary>
    /// Paths to icons for ui
    /// </summary>
    public string IconDefaultPath = string.Empty;
    public string IconHighlightedPath = string.Empty;
    public string IconPressedPath = string.Empty;
    public string BackgroundPath = "GUI_IconButton_Blue";

    public InteractiveButtonIconPaths() { }

    /// <summary>
    /// Copies all four paths. modelData must be non-null.
    /// </summary>
    public InteractiveButtonIconPaths(InteractiveButtonIconPaths modelData)
    {
        IconDefaultPath = modelData.IconDefaultPath;
        IconHighlightedPath = modelData.IconHighlightedPath;
        IconPressedPath = modelData.IconPressedPath;
        BackgroundPath = modelData.BackgroundPath;
    }

    /// <summary>
    /// Copies the same four paths from a save row, so a loaded button matches the saved one.
    /// </summary>
    public InteractiveButtonIconPaths(InteractiveButtonIconPathsSaveGameRow saveGameRow)
    {
        IconDefaultPath = saveGameRow.IconDefaultPath;
        IconHighlightedPath = saveGameRow.IconHighlightedPath;
        IconPressedPath = saveGameRow.IconPressedPath;
        BackgroundPath = saveGameRow.BackgroundPath;
    }
}
