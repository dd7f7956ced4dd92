/// <summary>
/// Item editor modes: Base is 0, Dependent is 1, and Broken is 2.
/// </summary>
public enum BastionItemEditorType
{
	Base,
	Dependent,
	Broken
}
