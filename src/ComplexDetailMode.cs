/// <summary>
/// Detail modes using UV alone, or UV with two, four or six vertex colour masks.
/// </summary>
public enum ComplexDetailMode
{
	OnlyUV,
	UvAnd2VertexColorMasks,
	UvAnd4VertexColorMasks,
	UvAnd6VertexColorMasks
}
