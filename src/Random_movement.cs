/*
 * Moves the object along a random horizontal direction chosen once at start.
 */
using System;
using UnityEngine;

public class Random_movement : MonoBehaviour
{
	private void Start()
	{
		this.dir = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
	}

	private void FixedUpdate()
	{
		// Translate works in local space and moves 0.05 units per physics step.
		base.transform.Translate(this.dir / 20f);
	}

	private Vector3 dir;
}
