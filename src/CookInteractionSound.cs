/*
 * Supplies the cooking sound list as the interaction sound clips.
 */
using UnityEngine;

public class CookInteractionSound : BaseInteractionSoundController
{
    protected override AudioClip[] _audioClips { get { return StaticTagFinder.GlobalSoundList.CookingSoundList; } }
}
