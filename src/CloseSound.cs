/*
 * Plays the close sound on every click, ignoring the event arguments and the interactable state.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class CloseSound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        StaticTagFinder.AudioController.PlayCloseButtonClickSoundEffect();
    }
}
