/// <summary>
/// Language codes after None at 0, so PL is 1 and EN is 16.
/// </summary>
public enum Languages
{
	None,
	PL,
	DE,
	RU,
	ITA,
	GRE,
	DUT,
	BUL,
	FR,
	BR,
	POR,
	SWE,
	TR,
	ES,
	CN,
	KO,
	EN,
	CNT,
    JAP,
}
