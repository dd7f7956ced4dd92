/*
 * Plays the close-button sound only when the clicked Button is active and enabled (IsActive),
 * whether or not it is interactable.
 */
using UnityEngine;

public class CharacterCancelWorkSound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (eventArgs.LastClickedButton.IsActive())
        {
            StaticTagFinder.AudioController.PlayCloseButtonClickSoundEffect();
        }
    }
}
