/*
 * On Start, wires the English and Polski buttons to switch the game language to EN and PL.
 */
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiGraphicOptions : UiOptionsTab
{
    public Button English;
    public Button Polski;

    private void Start()
    {
        English.onClick.AddListener(delegate { LanguageManager.ChangeLanguage(Languages.EN); });
        Polski.onClick.AddListener(delegate { LanguageManager.ChangeLanguage(Languages.PL); });
    }
}
