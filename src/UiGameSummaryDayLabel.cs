/*
 * Shows a translated day caption with its "#" replaced by the day number, and fades it from
 * transparent to opaque after a delay on unscaled time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiGameSummaryDayLabel : MonoBehaviour
{
    public TextMeshProUGUI Text;

    public void SetDay(int day)
    {
        string dayLangKey = LanguageManager.Translate("GuiDay");
        string dayText = dayLangKey.Replace("#", day.ToString());
        Text.text = dayText;
    }

    public void InitAlphaFadeOut(float delay, float fadeOutTime, LeanTweenType easingType)
    {
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 0f);

        Text
            .LeanAlphaText(1f, fadeOutTime)
            .setIgnoreTimeScale(true)
            .setDelay(delay);
    }
}
