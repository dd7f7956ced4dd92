/*
 * Plays the common click only when UiOptions reports a change was made, otherwise stays silent.
 * Interactable state is ignored.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class OptionApplySound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        if (StaticTagFinder.UiOptions.AnyChangeWasMade)
        {
            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
        }
    }
}
