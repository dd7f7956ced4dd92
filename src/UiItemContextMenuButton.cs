/*
 * Menu button that wraps a translated label and a Button, and records through SetActive whether it
 * was last shown; the menus read that flag to count or toggle visible buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;
using TMPro;

public class UiItemContextMenuButton : MonoBehaviour
{
    public bool IsActive { get; private set; }

    public TextMeshProUGUI Text;
    public Button Button;

    /// <summary>
    /// Adds the listener without clearing earlier ones, unlike the params overload below.
    /// </summary>
    public void Init(string textTag, UnityAction actionOnClick)
    {
        Text.text = LanguageManager.Translate(textTag);
        Button.onClick.AddListener(actionOnClick);
    }

    public void Init(string textTag, params UnityAction[] actionsOnClick)
    {
        Text.text = LanguageManager.Translate(textTag);
        Button.onClick.RemoveAllListeners();
        foreach (var action in actionsOnClick)
        {
            Button.onClick.AddListener(action);
        }
    }

    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
        IsActive = state;
    }
}
