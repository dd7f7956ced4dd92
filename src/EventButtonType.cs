/// <summary>
/// Kinds of text-event button: narration, plain button or trade.
/// </summary>
public enum EventButtonType
{
	Narration,
	Button,
	Trade
}
