/*
 * Fills one text block with either a numbered day note or a character's translated biography.
 */
using TMPro;
using UnityEngine;

public class UiCharacterNote : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public RectTransform Holder;

    public void SetDayNote(int day, string note)
    {
        Text.text = string.Format("\nDay {0} \n\n{1}", day, note);
    }

    public void SetBio(Character character)
    {
        Text.text = LanguageManager.Translate(character.BiographyTag);
    }
} 
