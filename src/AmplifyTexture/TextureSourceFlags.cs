/*
 * Power-of-two values, so texture source options can be combined bitwise.
 */
namespace AmplifyTexture
{
	internal enum TextureSourceFlags
	{
		Texture = 0x1,
		Invert = 0x2,
		SRGB = 0x4
	}
}
