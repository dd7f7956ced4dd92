/*
 * Plays the building-build sound when the clicked Button is interactable and the error sound
 * otherwise. It needs a non-null LastClickedButton.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class BuildingBuildSound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (eventArgs.LastClickedButton.interactable)
        {
            StaticTagFinder.AudioController.PlayBuildingBuildClickSoundEffect();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
    }
}
