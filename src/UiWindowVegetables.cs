/*
 * Inventory window for a vegetables pile that only adds a translated info text, set once in Start.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// UiWindowScript
/// </summary>
public class UiWindowVegetables : Elvivia.Windows.UiInventoryWindow
{
    public TextMeshProUGUI InfoText;

    private void Start()
    {
        InfoText.text = LanguageManager.Translate("GuiVegetablesPileInfo");
    }
}
