/*
 * Serializable pair of a waypoint id and the chance attached to it.
 */
using System;

[Serializable]
public class ChanceWaypoint
{
	public int Id;

	public float Chance;

	public ChanceWaypoint()
	{
	}

	public ChanceWaypoint(int id, float chance)
	{
		Id = id;
		Chance = chance;
	}
}
