/*
 * Plays the close-inventory sound only for an interactable Button. A non-interactable click stays
 * silent and gets no error sound.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class CloseInventorySound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (eventArgs.LastClickedButton.interactable)
        {
            StaticTagFinder.AudioController.PlayCloseInventorySoundEffect();
        }
    }
}
