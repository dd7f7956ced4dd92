/// <summary>
/// Byte-sized gender where All is 255, standing for either value.
/// </summary>
public enum Gender : byte
{
	Female = 0,
	Male = 1,
	All = byte.MaxValue
}
