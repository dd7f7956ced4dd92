/*
 * Carries a detected click from the interceptor to sound handlers and OnButtonClicked listeners.
 * The values are fixed at construction because the setters are private.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LastClickedButtonEventArgs : System.EventArgs
{
    public LastClickedButtonEventArgs(
        GameObject relatedGameObject,
        Button clickedButton,
        Toggle clickedToggle,
        Dropdown clickedDropdown,
        TMP_Dropdown clickedTMPDropdown)
    {
        LastClickedButtonGO = relatedGameObject;

        LastClickedButton = clickedButton;
        LastClickedToggle = clickedToggle;
        LastClickedDropdown = clickedDropdown;
        LastClickedTMPDropdown = clickedTMPDropdown;
    }

    /// <summary>
    /// This is the object holding the found control, which can be an ancestor of the object
    /// actually hit, and it may hold a Toggle or dropdown rather than a Button.
    /// </summary>
    public GameObject LastClickedButtonGO { get; private set; }

    /// <summary>
    /// The interceptor fills exactly one of these four and leaves the rest null.
    /// </summary>
    public Button LastClickedButton { get; private set; }
    public Toggle LastClickedToggle { get; private set; }
    public Dropdown LastClickedDropdown { get; private set; }
    public TMP_Dropdown LastClickedTMPDropdown { get; private set; }
}
