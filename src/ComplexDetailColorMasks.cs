/// <summary>
/// Channel bits in R, G, B, A order, the reverse of ColorMask's layout.
/// </summary>
public enum ComplexDetailColorMasks
{ 
	MaskR = 1 << 0,
	MaskG = 1 << 1,
	MaskB = 1 << 2,
	MaskA = 1 << 3
}
