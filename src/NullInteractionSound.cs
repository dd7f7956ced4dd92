/*
 * Implements IPlayableInteractionSound with Reset and UpdatePlaying that do nothing.
 */
using UnityEngine;

public class NullInteractionSound : IPlayableInteractionSound
{
    public void Reset(AudioSource audioSource)
    {
    }

    public void UpdatePlaying(bool isInteracting)
    {
    }
}
