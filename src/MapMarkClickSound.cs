/*
 * Looks up a UiScavengeMapMark on this object or its parents at each click, and makes no sound if
 * none is found. A mark without a spawner, or with an active and unblocked spawner, gets the
 * common click. Any other spawner state gets the error sound. The event arguments are not read.
 */
using UnityEngine;

public class MapMarkClickSound : MonoBehaviour, ISoundPlayable
{
    private UiScavengeMapMark _uiScavengeMapMark;
    
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if ((_uiScavengeMapMark = GetComponentInParent<UiScavengeMapMark>()) != null)
        {
            if (_uiScavengeMapMark.ScavengeSpawner == null)
            {
                StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
            }
            else if (_uiScavengeMapMark.ScavengeSpawner.IsActive && !_uiScavengeMapMark.ScavengeSpawner.IsBlocked)
            {
                StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
            }
            else
            {
                StaticTagFinder.AudioController.PlayErrorSound();
            }
        }
    }
}
