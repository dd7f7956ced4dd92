/*
 * Holds a button and sets its header label, which defaults to "Add new".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEditorAddButton : MonoBehaviour
{
    public Button Button;
    public TextMeshProUGUI HeaderText;
    
    public void Init(string text = "Add new")
    {
        HeaderText.text = text;
    }
}
