/*
 * Picks a sound from the clicked Button's interactable state: the common click when interactable,
 * the error sound when not. Each case goes through a virtual hook, so subclasses can replace
 * either sound.
 */
using Siege;
using Elvivia.Windows;
using UnityEngine;

public class CloseBaseWindowSoundClick : MonoBehaviour, ISoundPlayable
{
    public UiBaseWindow RelatedWindow;
    public bool PlaySoundOnWindowsClose;

    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        // Precondition: eventArgs.LastClickedButton must be non-null, because it is read directly.
        if (eventArgs.LastClickedButton.interactable)
        {
            PlayIfButtonInteractable();
        }
        else
        {
            PlayIfButtonIsNotInteractable();
        }
    }

    protected virtual void PlayIfButtonInteractable()
    {
        StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
    }

    protected virtual void PlayIfButtonIsNotInteractable()
    {
        StaticTagFinder.AudioController.PlayErrorSound();
    }
}
