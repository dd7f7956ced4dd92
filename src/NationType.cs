/// <summary>
/// Byte-sized nations with explicit values 0 to 2.
/// </summary>
public enum NationType : byte
{
    Midland = 0,
    Ismir = 1,
    Sangmar = 2,
}
