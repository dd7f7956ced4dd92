/// <summary>
/// Editor palette entry: category, model id, prefab to place, and icon and label data.
/// </summary>
public interface IEditorPaletteObject
{
	SmallInteractivePaletteType Category	{ get;}
	int					ModelId					{ get; }
	InteractiveObjectBase InteractiveObjectPrefab {get;}
	string IconPath { get; }
	string LabelName { get; }
	InteractiveButtonIconPaths IconPaths { get; }
}
