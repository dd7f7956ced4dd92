/// <summary>
/// Container editing modes: off, edit, add, or a rebuild followed by add or edit.
/// </summary>
public enum ContainerEditMode
{
    Off,
    Edit,
    Add,
    RebuildWithAdd,
    RebuildWithEdit
}
