/// <summary>
/// Stores a search point's position and layer mask (default 31); the copy constructor builds a new
/// SiegeVector3 from the source's components.
/// </summary>
[System.Serializable]
public class SearchPointData
{
    public SiegeVector3 Position;
    public int LayerMask = 31;

    public SearchPointData()
    {

    }

    public SearchPointData(SearchPointData source)
    {
        this.Position = new SiegeVector3(source.Position.x, source.Position.y, source.Position.z);
        this.LayerMask = source.LayerMask;
    }
}
