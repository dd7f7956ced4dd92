/*
 * Lets the user pick a character's portrait from the built-in avatar sprites, followed by PNGs
 * from the mod's "Custom Portraits" folder. The sprite list is gathered on the first LoadSprites
 * call or when freshLoad is set; other calls only switch to a new character. The character's
 * PortraitsId is the index into that list: Refresh reads it, and the next and previous buttons
 * write it back.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiPortraitSelector : MonoBehaviour
{
    public UiModEditorCharacter UiModEditorCharacter;
    public Image Portrait;
    public TextMeshProUGUI PortraitNumber;
    public Sprite ModelSprite;
    public Button NextButton;
    public Button PreviousButton;

    private List<Sprite> _loadedSprites;
    private int _selectedPortraitIndex;
    private CharacterBaseData _data;
    private bool _isInitialized;

    public void LoadSprites(CharacterBaseData data, ModData modData, bool freshLoad)
    {
        if (!_isInitialized || freshLoad)
        {
            // _data is set before loading because LoadSpritesFromFolder ends in Refresh, which
            // reads it.
            _data = data;
            _loadedSprites = StaticTagFinder.CharactersDatabase.GetAllAvatarSprites();
            LoadSpritesFromFolder(modData);
            Refresh();
            _isInitialized = true;
        }
        else
        {
            _data = data;
            Refresh();
        }
    }

    public void LoadSpritesFromFolder(ModData modData)
    {
        if (modData.MainModule.PathToLocalStorage != null)
        {
            var customPortraits = SiegeModSaver.LoadPNG(modData.MainModule.PathToLocalStorage, "Custom Portraits");

            foreach (var customPortraitTexture in customPortraits)
            {
                var newSprite = SiegeModSaver.CreateSpriteBasedOnModel(ModelSprite, customPortraitTexture);
                _loadedSprites.Add(newSprite);
            }
        }

        Refresh();
    }

    public void Refresh()
    {
        // PortraitsId must be a valid index into _loadedSprites, or LoadPortrait throws when it
        // indexes the list.
        _selectedPortraitIndex = _data.PortraitsId;
        LoadPortrait();
        HideButtonsIfNeeded();
    }

    private void LoadPortrait()
    {
        Portrait.sprite = _loadedSprites[_selectedPortraitIndex];
        PortraitNumber.text = string.Format("{0}/{1}", _selectedPortraitIndex + 1, _loadedSprites.Count);
        HideButtonsIfNeeded();
    }

    public void NextPortraitClick()
    {
        int spritesCount = _loadedSprites.Count;

        _selectedPortraitIndex++;
        // Wraps to the first portrait: with 3 sprites, index 2 becomes 0 and the label reads
        // "1/3".
        if (_selectedPortraitIndex > (spritesCount - 1))
        {
            _selectedPortraitIndex = 0;
        }

        _data.PortraitsId = _selectedPortraitIndex;

        LoadPortrait();
    }

    public void PreviousPortraitClick()
    {
        int spritesCount = _loadedSprites.Count;

        _selectedPortraitIndex--;
        // Wraps to the last portrait: from index 0 with 3 sprites it becomes 2.
        if (_selectedPortraitIndex < 0)
        {
            _selectedPortraitIndex = spritesCount - 1;
        }

        _data.PortraitsId = _selectedPortraitIndex;

        LoadPortrait();
    }

    private void HideButtonsIfNeeded()
    {
        if (_loadedSprites.Count == 1)
        {
            PreviousButton.gameObject.SetActive(false);
            NextButton.gameObject.SetActive(false);
        }
        else
        {
            PreviousButton.gameObject.SetActive(true);
            NextButton.gameObject.SetActive(true);
        }
    }
}
