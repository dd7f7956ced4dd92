/*
 * Interaction sound that is reset onto an AudioSource and then updated with whether interaction
 * goes on.
 */
using UnityEngine;

public interface IPlayableInteractionSound
{
    void Reset(AudioSource audioSource);
    void UpdatePlaying(bool isInteracting);
}
