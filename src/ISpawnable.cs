/*
 * Spawned object with an Id, a flag for whether it should be despawned, and an event raised when
 * it is destroyed.
 */
using System;

public interface ISpawnable
{
	bool ShouldBeDespawned{ get; }
	event Action OnSpawnableDestroyed;
	int Id { get; }

}
