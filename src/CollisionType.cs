/// <summary>
/// Whether a collision check uses a collider or a raycast.
/// </summary>
public enum CollisionType
{
	Collider,
	Raycast
}
