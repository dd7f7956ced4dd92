/*
 * Supplies the global searching-bag clips as this interaction sound's random clip pool.
 */
using UnityEngine;

public class BagPileInteractionSound : BaseInteractionSoundController
{
    protected override AudioClip[] _audioClips
    {
        get { return StaticTagFinder.GlobalSoundList.SearchingBagSoundList; }
    }
}
