/*
 * Holds references to a button and its label so other code can set both.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiButtonHolder : MonoBehaviour
{
    public Button Button;
    public Text Text;
}
