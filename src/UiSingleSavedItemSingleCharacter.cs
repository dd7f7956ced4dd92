/*
 * Shows one character portrait: Setup activates the widget, fetches the avatar sprite by name, and
 * sets the tooltip's header and body tags from the name and perk.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiSingleSavedItemSingleCharacter : MonoBehaviour
{
    public Image Avater;
    public UiTextTooltip Tooltip;

    private string _name;
    private string _perk;

    public void Setup(string charName, string avatar, string perk)
    {
        gameObject.SetActive(true);
        _name = charName;
        _perk = perk;

        Avater.sprite = StaticTagFinder.CharactersDatabase.GetAvatarWithName(avatar);
        Tooltip.TooltipHeaderTranslationTag = charName;
        Tooltip.TooltipTranslationTag = perk;
    }
}
