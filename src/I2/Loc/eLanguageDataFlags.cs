/*
 * Power-of-two values, so language data states can be combined bitwise.
 */
namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED = 0x1,
		KEEP_LOADED = 0x2,
		NOT_LOADED = 0x4
	}
}
