/*
 * Plays the common click for an interactable Button and the error sound otherwise. The clicked
 * control must be a Button.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class CommonClickSound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (eventArgs.LastClickedButton.interactable)
        {
            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
    }
}
