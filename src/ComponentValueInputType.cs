/// <summary>
/// Kind of value an input accepts: float, int, string or bool.
/// </summary>
public enum ComponentValueInputType
{
	Float,
	Int,
	String,
	Bool
}
