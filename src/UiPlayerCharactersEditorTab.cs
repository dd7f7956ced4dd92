/*
 * Edits the player characters of the mod one selected character at a time, covering info fields,
 * perk multipliers, starting perks, portrait, gender and behaviour type. Each action that changes
 * the selection (next, previous, create, delete) assigns SelectedCharacter and then calls Refresh,
 * which reruns LoadMod. LoadMod sorts the list by Id, rebuilds or updates every panel and rewires
 * the toggle and dropdown listeners. The SelectedCharacter setter also forwards the choice to the
 * characters look controller, so the look editor follows the same character.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

public class UiPlayerCharactersEditorTab : UiCharactersEditorTab
{
    public TextMeshProUGUI CharacterNameText;
    public Transform CharacterInfoPanelHolder;
    public Transform StartingStatisticsHolder;
    public Transform MultipliersHolder;
    public Transform NgPlusCharacterHolder;
    public UiPerk UiPerkPrefab;
    public UiPortraitSelector UiPortraitSelector;
    public Button NextButton;
    public Button PreviousButton;
    public Toggle MaleToggle;
    public Toggle FemaleToggle;
    public TMP_Dropdown CharacterTypeDropdown;
    public Transform PerkIconsHolder;

    private List<UiPerk> _uiPerkIcons = new List<UiPerk>();

    private UiValueEditorEdit[] _uiCharacterInfos;
    private UiValueEditorEdit[] _uiMultipliers;
    private UiValueEditorEdit[] _uiPerks;
    private UiValueEditorEdit _isNgPlus;

    public CharacterBaseData selectedCharacter_;

    /// <summary>
    /// Read on each access, so every method sees the mod data the main controller currently holds.
    /// </summary>
    private ModData _modData
    {
        get { return EditorSTF.MainController.EditedData; }
    }

    public CharacterBaseData SelectedCharacter
    {
        get { return selectedCharacter_; }
        set
        {
            selectedCharacter_ = value;
            EditorSTF.MainController.CharactersLookController.SetSelectedCharacter(value);
        }
    }

    public override void Init()
    {
        base.Init();

        // The first load passes freshLoad, which makes the portrait selector gather its sprites;
        // later loads through Refresh do not.
        LoadMod(_modData, EditorSTF.ModData.CharactersData[0], true);
    }

    public void CreateNewCharacterClick()
    {
        var newChar = EditorSTF.MainController.CharactersLookController.CreateNewCharacter();
        SelectedCharacter = newChar;

        Refresh();
    }

    public void OpenCharacterLookEdit()
    {
        EditorSTF.MainController.ChangeEditorMode(EditorMode.Character3DEditor);
    }

    public void DeleteCharacterClick()
    {
        // At least one character must remain, so deleting the last one is refused before any
        // confirmation is shown.
        if (_modData.CharactersData.Count <= 1)
        {
            EditorSTF.MainController.ShowWindowYouCantRemoveIt();
            return;
        }

        // Nothing changes until the decision window runs this callback, so the index and the
        // speaker are looked up at that moment.
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            int lastIndex = _modData.CharactersData.IndexOf(SelectedCharacter);

            var speakers = EditorSTF.MainController.ObjectsEditorController.GetCharacterSpeakers();
			CharacterSpeaker speakerForDuplicatedCharacter = speakers
				.Find(x => x.Data.Id == SelectedCharacter.Id);

            // A placed speaker with the same Id is removed through the objects editor controller
            // before the data entry itself goes.
            if (speakerForDuplicatedCharacter != null)
            {
                EditorSTF.MainController.ObjectsEditorController.RemoveCharacterSpeaker(speakerForDuplicatedCharacter);
            }

            _modData.CharactersData.Remove(SelectedCharacter);

            // Selection moves to the character just before the deleted one, or to the new first
            // one when the first was deleted. With A, B, C and B deleted, A is selected; with A
            // deleted, B is.
            if (lastIndex == 0)
            {
                SelectedCharacter = _modData.CharactersData[lastIndex];
            }
            else
            {
                SelectedCharacter = _modData.CharactersData[lastIndex - 1];
            }

            Refresh();
        }, string.Format("Are you sure you want to delete \"{0}\"? (It cannot be undone)", CharacterNameText.text));
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    public void NextCharacterClick()
    {
        int charactersCount = _modData.CharactersData.Count;
        int characterIndex = _modData.CharactersData.IndexOf(SelectedCharacter);

        // Wraps past the end: with 3 characters, index 2 goes to 0.
        characterIndex++;
        if (characterIndex > (charactersCount - 1))
        {
            characterIndex = 0;
        }

        SelectedCharacter = _modData.CharactersData[characterIndex];
        Refresh();
    }

    public void PreviousCharacterClick()
    {
        int lastIndex = _modData.CharactersData.IndexOf(SelectedCharacter);
        int charactersCount = _modData.CharactersData.Count;

        lastIndex--;
        // Wraps from the first character to the last.
        if (lastIndex < 0)
        {
            SelectedCharacter = _modData.CharactersData[_modData.CharactersData.Count - 1];
        }
        else
        {
            SelectedCharacter = _modData.CharactersData[lastIndex];
        }

        Refresh();
    }

    private void SetUiPerksData()
    {
        // Created if missing because the multipliers editor below is generated from this object.
        if (SelectedCharacter.PerkModifiers == null)
        {
            SelectedCharacter.PerkModifiers = new CharacterPerksModifier();
        }

        // Each group of field editors is generated once and afterwards only rebound to the
        // selected character, so switching characters never adds duplicate fields.
        if (_uiCharacterInfos == null)
        {
            _uiCharacterInfos =
                EditorSTF.UiValueEditorGenerator.GenerateUiEdits(SelectedCharacter, CharacterInfoPanelHolder,
                    null, null, ValueEditorEditType.Characters, "CharacterInfo");
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(SelectedCharacter, _uiCharacterInfos,
                "CharacterInfo");
        }

        if (_uiMultipliers == null)
        {
            // InitPerkIcons is handed to the generator as its callback for both the multipliers
            // and the perks groups.
            _uiMultipliers = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(SelectedCharacter.PerkModifiers,
                MultipliersHolder,
                InitPerkIcons, null, ValueEditorEditType.Characters);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(SelectedCharacter.PerkModifiers, _uiMultipliers);
        }

        if (_uiPerks == null)
        {
            _uiPerks = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(SelectedCharacter,
                StartingStatisticsHolder,
                InitPerkIcons, null, ValueEditorEditType.Default, new[] { "Perks" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(SelectedCharacter, _uiPerks,
                new[] { null, "Perks" });
        }
    }

    private void InitPerkIcons()
    {
        // Icons are made once, one per PerkType value; later calls reinitialise the same icons for
        // the selected character.
        if (_uiPerkIcons.Count == 0)
        {
            foreach (PerkType perkType in (Enum.GetValues(typeof(PerkType)) as PerkType[]))
            {
                PerkData perk = StaticTagFinder.CharactersDatabase.GetPerkData(perkType);
                UiPerk newIconPerk = Instantiate(UiPerkPrefab, PerkIconsHolder);
                newIconPerk.Init(SelectedCharacter, perk);
                _uiPerkIcons.Add(newIconPerk);
            }
        }
        else
        {
            for (int i = 0; i < _uiPerkIcons.Count; i++)
            {
                UiPerk droppedIconPerk = _uiPerkIcons[i];
                PerkData perk = StaticTagFinder.CharactersDatabase.GetPerkData(droppedIconPerk.PerkType);
                droppedIconPerk.Init(SelectedCharacter, perk);
            }
        }

        // OrderBy puts non-positive perks first, and because each icon in turn is moved to the
        // top, the last one ends up first. So [negative A, negative B, positive C] shows as C, B,
        // A, and positive perks lead.
        _uiPerkIcons = _uiPerkIcons.OrderBy(x => x.IsPositive).ToList();
        for (int j = 0; j < _uiPerkIcons.Count; j++)
        {
            _uiPerkIcons[j].transform.SetAsFirstSibling();
        }
    }

    public void BackButtonClick()
    {
        EditorSTF.MainController.OpenModSelectorUi();
    }

    public void LoadMod(ModData data, CharacterBaseData character, bool freshLoad = false)
    {
        // This guard means the rest of the tab always works with at least one character.
        if (data.CharactersData == null || data.CharactersData.Count == 0)
        {
            Debug.LogWarning("Can't load characters data");
            return;
        }

        // Sorting by Id keeps next and previous stepping in Id order.
        data.CharactersData.Sort((x, y) => x.Id.CompareTo(y.Id));

        SelectedCharacter = character;

        UiPortraitSelector.LoadSprites(SelectedCharacter, data, freshLoad);

        HideButtonsIfNeeded();
        SetUiPerksData();
        SetCharacterTypeDropdown();
        CharacterNameText.text = string.Format("{0} (ID: {1})",
            LanguageManager.Translate(SelectedCharacter.Name), SelectedCharacter.Id);

        // Listeners are removed while isOn is set from the data, so loading a character does not
        // run UpdateMaleGender or UpdateFemaleGender and wipe its equipment. They are added back
        // afterwards.
        MaleToggle.onValueChanged.RemoveAllListeners();
        FemaleToggle.onValueChanged.RemoveAllListeners();

        if (SelectedCharacter.Gender == Gender.Male)
        {
            MaleToggle.isOn = true;
        }
        else
        {
            FemaleToggle.isOn = true;
        }

        MaleToggle.onValueChanged.AddListener(UpdateMaleGender);
        FemaleToggle.onValueChanged.AddListener(UpdateFemaleGender);
    }

    private void SetCharacterTypeDropdown()
    {
        var characterTypes = (CharacterBehaviourType[])Enum.GetValues(typeof(CharacterBehaviourType));
        List<TMP_Dropdown.OptionData> characterTypesOptionData = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < characterTypes.Length; i++)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = LanguageManager.Translate(characterTypes[i].ToString());
            characterTypesOptionData.Add(optionData);
        }

        CharacterTypeDropdown.ClearOptions();
        CharacterTypeDropdown.AddOptions(characterTypesOptionData);
        // The dropdown index is the enum's integer value. This matches the option order only while
        // CharacterBehaviourType values run 0, 1, 2 and so on in declaration order.
        CharacterTypeDropdown.value = (int)SelectedCharacter.CharacterType;
        CharacterTypeDropdown.onValueChanged.RemoveAllListeners();
        CharacterTypeDropdown.onValueChanged.AddListener(x => { UpdateCharacterType(x); });
    }

    private void UpdateCharacterType(int value)
    {
        SelectedCharacter.CharacterType = (CharacterBehaviourType)value;
    }

    private void Refresh()
    {
        LoadMod(_modData, SelectedCharacter);
    }

    public void UpdateMaleGender(bool isChecked)
    {
        // Only a real change of gender clears equipment, so re-checking the current gender keeps
        // it.
        if (isChecked && SelectedCharacter.Gender != Gender.Male)
        {
            SelectedCharacter.Gender = Gender.Male;
            GetDefaultEq();
        }
    }

    public void UpdateFemaleGender(bool isChecked)
    {
        if (isChecked && SelectedCharacter.Gender != Gender.Female)
        {
            SelectedCharacter.Gender = Gender.Female;
            GetDefaultEq();
        }
    }

    private void GetDefaultEq()
    {
        // Every slot already present in EqNames is set to an empty name; slots missing from the
        // dictionary stay absent.
        foreach (Slot slot in Enum.GetValues(typeof(Slot)).Cast<Slot>())
        {
            if (SelectedCharacter.EqNames.ContainsKey(slot))
            {
                SelectedCharacter.EqNames[slot] = String.Empty;
            }
        }
    }

    private void HideButtonsIfNeeded()
    {
        if (_modData.CharactersData.Count == 1)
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
