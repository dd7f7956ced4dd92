/// <summary>
/// How a state change treats the state stack: push, return, unroll or swap.
/// </summary>
public enum CharacterStateTransitionMethod
{
	None,
	AddNew,
	BackToPrevious,
	UnrollStack,
	SwapTop
}
