/*
 * Plays the open-inventory sound only for an interactable Button. A non-interactable click stays
 * silent, with no error sound.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class OpenInventorySound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (eventArgs.LastClickedButton.interactable)
        {
            StaticTagFinder.AudioController.PlayOpenInventorySoundEffect();
        }
    }
}
