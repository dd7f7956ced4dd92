/*
 * Holds a map mark's text and icon paths, built empty, from another mark, or from a save-game row.
 */
using System;

[Serializable]
public class MapMarkData
{
    public string Text;
    public InteractiveButtonIconPaths IconPaths;

    public MapMarkData()
    { }
    public MapMarkData(MapMarkData modelData)
    {
        this.Text = modelData.Text;
        // Builds new icon paths from the source's, so this mark does not share that object with
        // the source.
        this.IconPaths = new InteractiveButtonIconPaths(modelData.IconPaths);
    }

    public MapMarkData(MapMarkDataSaveGameRow saveGameRow)
    {
        this.Text = saveGameRow.Text;
        this.IconPaths = new InteractiveButtonIconPaths(saveGameRow.IconPaths);
    }
}
