/*
 * Base for Button click sounds that depend on a condition supplied by a subclass. When the Button
 * is interactable, the condition chooses between two hooks: by default, true plays the
 * open-inventory sound and false plays nothing. A non-interactable Button gets the error sound.
 * Subclasses must supply the condition and may override any hook.
 */
using Siege;
using UnityEngine;

public abstract class InventoryButtonClickBase : MonoBehaviour, ISoundPlayable
{
    /// <summary>
    /// The delegate is invoked on each click, so it reflects state at that moment rather than at
    /// startup.
    /// </summary>
    protected abstract ConditionSound _playOpenSoundCondition { get; }

    #region Methods

    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        // Precondition: eventArgs.LastClickedButton must be non-null, so this suits only objects
        // whose detected control is a Button.
        if (eventArgs.LastClickedButton.interactable)
        {
            if (_playOpenSoundCondition())
            {
                PlayIfConditionIsTrue();
            }
            else
            {
                PlayIfConditionIsFalse();
            }
        }
        else
        {
            PlayIfButtonIsNotInteractable();
        }
    }

    protected virtual void PlayIfConditionIsTrue()
    {
        StaticTagFinder.AudioController.PlayOpenInventorySoundEffect();
    }

    protected virtual void PlayIfConditionIsFalse()
    {
        //No sound for closing.
    }

    protected virtual void PlayIfButtonIsNotInteractable()
    {
        StaticTagFinder.AudioController.PlayErrorSound();
    }

    #endregion Methods

    #region Declarations

    protected delegate bool ConditionSound();

    #endregion Declarations
}
