/*
 * Plays the speed-up sound for an interactable Button and the error sound otherwise. The clicked
 * control must be a Button.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpClickSound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (eventArgs.LastClickedButton.interactable)
        {
            StaticTagFinder.AudioController.PlaySpeedUpClickSoundEffect();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
    }
}
