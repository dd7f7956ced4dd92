/*
 * Fills one end-of-game summary note from an EndGameNoteData and fades it in. Init shifts
 * right-hand notes sideways, sets the translated text and the icon, and shows the character avatar
 * only when the note names a valid character. InitAlphaFadeOut sets the image, background and text
 * alpha to zero, then tweens each back to one on unscaled time, so it still runs while the game is
 * paused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class UiGameSummaryNote : MonoBehaviour
{
    public Image Image;
    public Image BackgroundImage;
    public TextMeshProUGUI Text;
    public GameObject CharacterImageHolder;
    public Image CharacterImage;
    public RectTransform Holder;

    /// <summary>
    /// Horizontal shift, in anchored-position units, applied to notes that are not on the left.
    /// </summary>
    private float _offset = 270;

    public void Init(EndGameNoteData noteData, bool isLeft)
    {
        if (!isLeft)
        {
            // This adds to the current position rather than setting it, so each Init call on a
            // right-hand note moves it another 270 units.
            Holder.anchoredPosition += new Vector2(_offset, 0 );
        }



        Text.text = LanguageManager.Translate(noteData.TextTag);

        // A negative CharacterId means no character, so the uint cast is only reached for ids of
        // zero or more.
        CharacterData characterData = noteData.CharacterId < 0 ? null : StaticTagFinder.CharactersDatabase.GetCharacterData((uint) noteData.CharacterId);
        
        if (characterData != null)
        {
            CharacterImageHolder.SetActive( true);
            CharacterImage.sprite = characterData.Avatar;
            // Each '#' in the translated text becomes the translated character name; with no
            // character, the '#' stays in the text.
            Text.text = Text.text.Replace("#", LanguageManager.Translate(characterData.Name));
        }
        else
        {
            CharacterImageHolder.SetActive(false);
        }

        Image.sprite = StaticTagFinder.IODatabase.GetIconForPath(noteData.ImageName, false);
    }


    public void InitAlphaFadeOut(float delay, float fadeOutTime, LeanTweenType easingType)
    {
        Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, 0);
        BackgroundImage.color = new Color(BackgroundImage.color.r, BackgroundImage.color.g, BackgroundImage.color.b, 0);
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 0);

        // Text and background fade over the full time after the delay, while the image starts
        // halfway through and has no easing. With delay 1 and time 2, text and background run from
        // 1 to 3 and the image from 2 to 3, so all three finish together.
        Text.LeanAlphaText( 1, fadeOutTime).setIgnoreTimeScale(true)
            .setDelay(delay)
            .setEase(easingType);

        LeanTween.alpha(Image.rectTransform, 1, fadeOutTime/2).setIgnoreTimeScale(true)
            .setDelay(delay + fadeOutTime / 2);

        LeanTween.alpha(BackgroundImage.rectTransform, 1, fadeOutTime).setIgnoreTimeScale(true)
            .setDelay(delay)
            .setEase(easingType);
    }

   
}
