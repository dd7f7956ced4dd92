/*
 * Fills one day entry of a save. The label is the translated day text with "#" replaced by the
 * day, and one portrait is spawned under CharactersHolder per character.
 */
using Siege;
using TMPro;
using UnityEngine;

public class UiSingleSavedItemDay : MonoBehaviour
{
    public UiSingleSavedItemSingleCharacter SingleCharacterPrefab;
    public Transform CharactersHolder;
    public TextMeshProUGUI DayLabel;

    private string _changesetString;

    public void Init(ConsistentDataSaveGameRow data)
    {
        _changesetString = string.Empty;
        // _changesetString is empty, so a "Day #" translation with day 4 gives "Day 4 " with a
        // trailing space.
        string textToShow = string.Format("{0} {1}", LanguageManager.Translate("GuiDay"),
            _changesetString);
        textToShow = textToShow.Replace("#", data.Day.ToString());
        DayLabel.text = textToShow;

        for (int i = 0; i < data.CharacterData.Count; i++)
        {
            UiSingleSavedItemSingleCharacter spawnedCharacter =
                Instantiate(SingleCharacterPrefab, CharactersHolder);
            spawnedCharacter.Setup(data.CharacterData[i].Name, data.CharacterData[i].AvatarName,
                data.CharacterData[i].ProfessionTag);
        }
    }
}
