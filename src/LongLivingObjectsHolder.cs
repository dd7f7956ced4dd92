/// <summary>
/// Reports the LongLivingObjectsHolder type to its DontDestroyOnLoad lookup base class and adds
/// nothing else.
/// </summary>
public class LongLivingObjectsHolder : DontDestroyOnLoadStaticTagFinderObject
{
    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get
        {
            return DontDestroyOnLoadStaticTagFinderObjectType.LongLivingObjectsHolder;
        }
    }
}
