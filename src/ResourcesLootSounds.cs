/*
 * Serializable holder for an AudioClip array, edited as one field.
 */
using System;
using UnityEngine;

[Serializable]
public class ResourcesLootSounds
{
    [SerializeField]
    public AudioClip[] Clips;
}
