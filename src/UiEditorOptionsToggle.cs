/*
 * A check-box style option. Each click flips an internal flag, shows or hides the check mark, and
 * calls the On or Off action from the ToggleParams given to Init, so Init must run before the
 * first click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEditorOptionsToggle : MonoBehaviour
{
    public Button Button;
    public GameObject CheckMark;
    public GameObject ToolTipHolder;
    public Text TooltipText;
    public Text ToggleName;

    private bool _isOn;
    private ToggleParams _params;

    public void ToggleClick()
    {
        _isOn = !_isOn;
        CheckMark.SetActive(_isOn);
        if (_isOn)
        {
            _params.On.Invoke();
        }
        else
        {
            _params.Off.Invoke();
        }
    }

    public void Init(ToggleParams toggleParams)
    {
        _params = toggleParams;
        TooltipText.text = _params.TooltipText;
        ToggleName.text = _params.ToggleText;
    }
    public void SetToggle(bool state)
    {
        // Syncs the flag and the check mark without calling either action.
        _isOn = state;
        CheckMark.SetActive(state);
    }

    public void TooltipSetActive(bool state)
    {
        ToolTipHolder.SetActive(state);
    }
}
