/// <summary>
/// Inset states: default, hidden or ended.
/// </summary>
public enum InsetState
{
	Default,
	Hidden,
	End
}
