/// <summary>
/// Mouse buttons by the index Input.GetMouseButton* takes: 0 is the left button, 1 the right.
/// </summary>
public enum MouseButton
{
    LeftButton = 0,
    RightButton = 1,
}
