/*
 * Default click sound for a clicked control. It checks the event's Button, Toggle, Dropdown and
 * TMP_Dropdown in that order and handles only the first non-null one. An interactable control gets
 * its type's sound, and both dropdown kinds share the dropdown sound. A non-interactable control
 * gets the error sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BaseInterceptedUiSoundBehaviour : ISoundPlayable
{
    private AudioController _audioControllerRef;

    private Button _button;
    private Toggle _toggle;
    private Dropdown _dropdown;
    private TMP_Dropdown _tmpDropdown;

    public BaseInterceptedUiSoundBehaviour()
    {
        // The controller reference is read once here, so later changes to
        // StaticTagFinder.AudioController are not picked up by this instance.
        _audioControllerRef = StaticTagFinder.AudioController;
    }

    ~BaseInterceptedUiSoundBehaviour()
    {
        _audioControllerRef = null;
    }

    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
        // When the controller reports no free sound interface, nothing plays at all, not even the
        // error sound.
        if (!_audioControllerRef.IsAnySoundInterfaceFree)
        {
            return;
        }

        // The fields are overwritten on each click; if all four controls are null, the method ends
        // without any sound.
        if ((_button = eventArgs.LastClickedButton) != null)
        {
            if (_button.interactable)
            {
                _audioControllerRef.PlayCommonButtonClickSoundEffect();
            }
            else
            {
                _audioControllerRef.PlayErrorSound();
            }

            return;
        }

        if ((_toggle = eventArgs.LastClickedToggle) != null)
        {
            if (_toggle.interactable)
            {
                _audioControllerRef.PlayToggleClickSoundEffect();
            }
            else
            {
                _audioControllerRef.PlayErrorSound();
            }

            return;
        }

        if ((_dropdown = eventArgs.LastClickedDropdown) != null)
        {
            if (_dropdown.interactable)
            {
                _audioControllerRef.PlayDropdownClickSoundEffect();
            }
            else
            {
                _audioControllerRef.PlayErrorSound();
            }

            return;
        }

        if ((_tmpDropdown = eventArgs.LastClickedTMPDropdown) != null)
        {
            if (_tmpDropdown.interactable)
            {
                _audioControllerRef.PlayDropdownClickSoundEffect();
            }
            else
            {
                _audioControllerRef.PlayErrorSound();
            }

            return;
        }
    }
}
