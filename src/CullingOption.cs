/// <summary>
/// Which faces get culled: none, front faces or back faces.
/// </summary>
public enum CullingOption
{
    Off,
    Front,
    Back,
}
