/*
 * Character biography window. Opening it, through Init or through a unit selection while it is
 * active, clears the old notes and adds a main note with name, profession and portrait. It then
 * refreshes the perk icons and shows the window. Perk icons are created once, one per PerkType
 * value, reused on later openings and reordered so positive perks come first. Day notes come from
 * the biography manager as a day-to-tags map, one note per day.
 */
using Elvivia.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowCharacterBio : UiBaseWindow
{
    public UiCharacterNote UiCharacterNotePrefab;
    public Image PortraitImage;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Profession;

    public Transform PerksHolder;
    public UiPerk UiPerkPrefab;

    public Transform CharacterNotesHolder;
    public VerticalLayoutGroup VerticalGroup;
    private Character _character;
    private const string TAG_PREFIX = "CharacterName";

    List<UiPerk> _uiPerks = new List<UiPerk>();

    void Awake()
    {
        // While the window is open, a unit selection rebuilds the biography for the selected character.
        UnitsManager.OnUnitSelected += OnUnitSelected;
    }

    void OnDestroy()
    {
        // The event is static, so the handler must be removed here or it would keep reaching a
        // destroyed window.
        UnitsManager.OnUnitSelected -= OnUnitSelected;
    }

    private void OnUnitSelected(Character character)
    {
        // A selection is ignored while the window is closed, so selecting alone never opens it.
        if (WantToBeActive)
            OpenThisWindow(character);
    }

    public void Init(Character character)
    {
        _character = character;
        OpenWindow(character);
    }

    public void CloseWindow()
    {
        CloseWindow(_character, true);
    }

    private void SetMainBiography(Character character)
    {
        UiCharacterNote note = Instantiate(UiCharacterNotePrefab, CharacterNotesHolder);
        Name.text = LanguageManager.Translate(character.NameTag);
        Profession.text = LanguageManager.Translate(character.ProfessionTag);
        PortraitImage.sprite = character.Avatar;
        note.SetBio(character);
        note.gameObject.SetActive(true);
    }

    private void RefreshBioNotesPanel()
    {
        VerticalGroup.SetLayoutVertical();
        // Forcing a canvas update applies the layout group's new sizes within the same frame.
        Canvas.ForceUpdateCanvases();
    }

    private void LoadAndSetNotes(Character character)
    {
        Dictionary<int, List<string>> allCharacterNotes = StaticTagFinder.CharacterBiographyManager.GetAllCharacterNotes(character);

        foreach (var nofeDayAndTagsKvp in allCharacterNotes)
        {
            UiCharacterNote note = Instantiate(UiCharacterNotePrefab, CharacterNotesHolder);

            StringBuilder sb = new StringBuilder();
            // Every tag is followed by a newline, so the text ends with one; tags go to SetDayNote
            // untranslated.
            for (int i = 0; i < nofeDayAndTagsKvp.Value.Count; i++)
            {
                sb.Append(nofeDayAndTagsKvp.Value[i]);
                sb.Append("\n");
            }
            note.SetDayNote(nofeDayAndTagsKvp.Key, sb.ToString());
            note.gameObject.SetActive(true);
        }
    }

    private void ClearNotes()
    {
        // Destroy is deferred to the end of the frame, so childCount and GetChild stay valid while
        // this loop runs.
        for (int i = 0; i < CharacterNotesHolder.childCount; i++)
        {
            Destroy(CharacterNotesHolder.GetChild(i).gameObject);
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void OpenThisWindow(Character character)
    {
        _character = character;
        // Clearing first keeps notes of the previously shown character from stacking.
        ClearNotes();
        SetMainBiography(character);
        InitPerks();
        WantToBeActive = true;
        ChangeActivity();
    }

    void InitPerks()
    {
        CharacterBaseData charBaseData = StaticTagFinder.LoadingManager.CurrentModData.CharactersData.Find(x => x.Id == _character.Id);
        // An empty list means the first opening; later openings re-run Init on the existing icons
        // with the new character's data.
        if (_uiPerks.Count == 0)
        {
            PerkType[] perks = Enum.GetValues(typeof(PerkType)) as PerkType[];
            foreach (var perkType in perks)
            {
                PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(perkType);
                UiPerk uiPerk = Instantiate(UiPerkPrefab, PerksHolder);
                uiPerk.Init(charBaseData, perkData);
                _uiPerks.Add(uiPerk);
            }
        }
        else
        {
            for (int i = 0; i < _uiPerks.Count; i++)
            {
                UiPerk uiPerk = _uiPerks[i];
                PerkData perkData = StaticTagFinder.CharactersDatabase.GetPerkData(uiPerk.PerkType);
                uiPerk.Init(charBaseData, perkData);
            }
        }

        // OrderBy is stable and puts false before true, then moving each icon to first sibling
        // reverses that order: [negA, posB] ends as posB, negA in the holder.
        _uiPerks = _uiPerks.OrderBy(x => x.IsPositive).ToList();
        for (int i = 0; i < _uiPerks.Count; i++)
        {
            _uiPerks[i].transform.SetAsFirstSibling();
        }
    }

    protected override void RefreshThisWindow()
    {
    }
}
