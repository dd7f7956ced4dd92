/// <summary>
/// Save format versions numbered from 1, so v14_0 is 14 and 0 matches no version.
/// </summary>
public enum FormatterVersion
{
	v1_0 = 1,
	v2_0,
	v3_0,
	v4_0,
	v5_0,
	v6_0,
	v7_0,
	v8_0,
	v9_0,
	v10_0,
	v11_0,
	v12_0,
	v13_0,
	v14_0,
}
