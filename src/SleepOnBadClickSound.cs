/*
 * Chooses between the click and error sound from its own pointer tracking rather than from the
 * event arguments. Enter and exit track hover, and down marks a press. A release over the button
 * after a press stores RelatedButton.interactable, and PlaySoundOnClick reads only that stored
 * flag.
 */
using Siege;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SleepOnBadClickSound : MonoBehaviour, ISoundPlayable, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Button RelatedButton;

    private bool _isPointerOnButton;
    private bool _wasPressed;

    private bool _shouldCommonClickSoundBeFired;

    #region Methods

    #region Pointer

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isPointerOnButton = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerOnButton = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _wasPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release off the button, or one without a prior press, leaves the flag unchanged from
        // the last qualifying release.
        if (_isPointerOnButton && _wasPressed)
        {
            _shouldCommonClickSoundBeFired = RelatedButton.interactable;
        }

        _wasPressed = false;
    }

    #endregion Pointer

    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        // The flag starts false, so the error sound plays until a qualifying release has stored
        // true. It matches the current click only if OnPointerUp has already run.
        if (_shouldCommonClickSoundBeFired)
        {
            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
    }

    #endregion Methods
}
