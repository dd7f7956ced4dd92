/*
 * Shows an info panel with its text only while the linked button is not interactable; hiding
 * always applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiExpeditionTooltip : MonoBehaviour {
    public string Info;
    public Button Button;
    public GameObject TooltipPanel;
    public Text Text;
    public void EnableTooltip() {
        if (!Button.interactable) {
            TooltipPanel.SetActive(true);
            Text.text = Info;
        }
    }

    public void DisableTooltip() {
        TooltipPanel.SetActive(false);
    }
}
