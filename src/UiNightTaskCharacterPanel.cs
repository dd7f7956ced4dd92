/*
 * Shows one character's name, avatar, backpack size, six stat readouts and a row of night-job
 * toggles. Init must run before the other methods, since it stores the character that the status
 * and tooltip updates read, and it hands the same click and deselect callbacks to every toggle.
 * The chosen job is read back by scanning the toggles in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiNightTaskCharacterPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned only by Init and null until then.
    /// </summary>
    public Character Character { get; private set; }
    public TextMeshProUGUI Name;
    public TextMeshProUGUI BackpackSlotsText;
    public Image Avatar;
    public UiCharacterStatus UiCharacterStatusPrefab;
    public Transform StatusesHolder;
    public UiTextTooltip BackpackTextTooltip;
    public UiCharacterProfessionTooltipHandler NameProfessionTooltip;
    public UiCharacterProfessionTooltipHandler PortraitProfessionTooltip;
    public List<UiNightChoiceToggle> UiNightChoiceToggles;
    
    /// <summary>
    /// Filled with six status widgets on the first SetStatuses call and reused afterwards; slot
    /// order matches the stats set there.
    /// </summary>
    private List<UiCharacterStatus> _uiStatuses = new List<UiCharacterStatus>();
    
    #region MONO_BEHAVIOUR
    
    private void Start()
    {
        BackpackTextTooltip.TooltipTranslationTag = "TooltipBackpackSize";
    }
    
    #endregion

    public void Init(Character character, UnityEngine.Events.UnityAction actionOnClick, UnityEngine.Events.UnityAction actionOnDeselect)
    {
        Debug.Log($"Init: {character.NameTag}");
        Character = character;
        Name.text = LanguageManager.Translate(character.NameTag);
        BackpackSlotsText.text = character.Equipment.Backpack.Slots.ToString();
        Avatar.sprite = character.Avatar;
        // Activated here, so a panel kept inactive in the hierarchy appears once it is given a
        // character.
        gameObject.SetActive(true);
        for (int i = 0; i < UiNightChoiceToggles.Count; i++)
        {
            UiNightChoiceToggles[i].Init(actionOnClick, actionOnDeselect);
        }

        SetStatuses();
        
        SetProfessionTooltips();
    }

    private void SetProfessionTooltips()
    {
        CharacterBaseData currentCharacterData = StaticTagFinder.CharactersDatabase.GetCharacterData(Character.Id);
        // When the database has no entry for the character's id, both profession tooltips keep
        // whatever they showed before.
        if (currentCharacterData != null)
        {
            NameProfessionTooltip.SetProfessionTooltip(currentCharacterData);
            PortraitProfessionTooltip.SetProfessionTooltip(currentCharacterData);
        }
    }

    public void RefreshStatuses()
    {
        SetStatuses();
    }

    /// <summary>
    /// Returns the job of the first selected toggle in list order, or NightJob.None when none is
    /// selected.
    /// </summary>
    public NightJob GetSelectedNightJob()
    {
        for (int i = 0; i < UiNightChoiceToggles.Count; i++)
        {
            UiNightChoiceToggle uiNightChoiceToggle = UiNightChoiceToggles[i];
            if (uiNightChoiceToggle.IsSelected)
            {
                return uiNightChoiceToggle.NightJob;
            }
        }
        return NightJob.None;
    }

    /// <summary>
    /// Same scan, but skipToggle is passed over even when selected; if it is the only selected
    /// toggle the result is NightJob.None.
    /// </summary>
    public NightJob GetSelectedNightJob(UiNightChoiceToggle skipToggle)
    {
        for (int i = 0; i < UiNightChoiceToggles.Count; i++)
        {
            UiNightChoiceToggle uiNightChoiceToggle = UiNightChoiceToggles[i];
            if (uiNightChoiceToggle.IsSelected && uiNightChoiceToggle != skipToggle)
            {
                return uiNightChoiceToggle.NightJob;
            }
        }
        return NightJob.None;
    }
    
    private void SetStatuses()
    {
        // Widgets are created only while the list is empty, so repeated Init or RefreshStatuses
        // calls just point the same six widgets at the current character.
        if (_uiStatuses.Count == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                UiCharacterStatus uiStatus = Instantiate(UiCharacterStatusPrefab, StatusesHolder);
                _uiStatuses.Add(uiStatus);
            }
        }
        _uiStatuses[0].SetStatus(Character, BaseStats.Hunger);
        _uiStatuses[1].SetStatus(Character, BaseStats.Thirst);
        _uiStatuses[2].SetStatus(Character, BaseStats.Fatigue);
        _uiStatuses[3].SetStatus(Character, BaseStats.HitPoints);
        _uiStatuses[4].SetStatus(Character, BaseStats.Health);
        _uiStatuses[5].SetStatus(Character, BaseStats.Morale);
    }
}
