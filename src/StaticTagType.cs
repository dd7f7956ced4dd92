/// <summary>
/// Objects named by a StaticTag attribute.
/// </summary>
public enum StaticTagType
{
    AudioController,
}
