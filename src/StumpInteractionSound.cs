/*
 * Supplies the global wood-chopping sound list to the base interaction sound controller.
 */
using UnityEngine;

public class StumpInteractionSound : BaseInteractionSoundController
{
    protected override AudioClip[] _audioClips
    {
        get
        {
            return StaticTagFinder.GlobalSoundList.ChopingWoodSoundList;
        }
    }
}
