/*
 * Supplies the default searching sound list as the interaction clips.
 */
using UnityEngine;

public class DefaultInteractionSound : BaseInteractionSoundController
{
    protected override AudioClip[] _audioClips { get { return StaticTagFinder.GlobalSoundList.SearchingDefaultSoundList; } }
}
