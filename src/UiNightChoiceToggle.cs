/*
 * Drives one night-job toggle for a character. Init registers the toggle with the night-choices
 * manager, stores the scavenge select and deselect callbacks, and sets whether it can be clicked
 * from the scouting and sleeping-on-ground flags. OnSelect either selects this job and turns off
 * the other toggles in the panel's list, or deselects it through Disable. A static flag shared by
 * all instances lets only the first change in a burst play the interface sound. ChangeLabel
 * rewrites the label with bed or scout counts and updates interactability to match.
 */
using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiNightChoiceToggle : MonoBehaviour
{
    [SerializeField]
    private UiNightTaskCharacterPanel _controller;
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private TextMeshProUGUI _label;

    public NightJob NightJob;
    private UnityAction _scavengeAction;
    private UnityAction _deselectScavengeAction;

    public NightJob LastSelectedNightJob { get; private set; }

    public bool HasOtherCharacterscavenge { get; set; }

    public bool IsSelected { get; private set; }

    /// <summary>
    /// Shared by all toggles: the first OnSelect that plays the sound sets it, and
    /// SetInterfaceSoundFlagWithDelay clears it.
    /// </summary>
    public static bool PlayingToggleInterfaceSound;
    public UiTextTooltip TextTooltip;

    private NightChoicesManager _nightChoicesManager
    {
        get { return StaticTagFinder.NightChoicesManager; }
    }

    private void Start()
    {
        switch(NightJob)
        {
            case NightJob.Scavenge:
                ChangeLabel("NightJobScavenge");
                break;
            case NightJob.Scout:
                ChangeLabel("NightJobScout");
                break;
            case NightJob.SleepOnGround:
                ChangeLabel("NightJobSleepOnGround");
                break;
        }
    }

    public void ClickToggleExternally()
    {
        // Setting isOn through the property raises the toggle's value-changed event, so its
        // handlers run as they would for a click.
        _toggle.isOn = true;
    }
    public void Init(UnityAction actionOnClick, UnityAction actionOnDeselect)
    {
        _nightChoicesManager.UiNightChoiceToggles.Add(this);
        IsSelected = false;
        _toggle.isOn = false;
        _scavengeAction = actionOnClick;
        _deselectScavengeAction = actionOnDeselect;

        // Scout and SleepOnGround start locked while their feature flags are off, and every other
        // job starts interactable.
        if (NightJob == NightJob.Scout && !NightChoicesManager.EnabledScouting)
        {
            SetInteractable(false);
        }
        else if (NightJob == NightJob.SleepOnGround && !NightChoicesManager.EnabledSleepingOnGround)
        {
            SetInteractable(false);
        }
        else
        {
            SetInteractable(true);
        }

        gameObject.SetActive(true);
    }

    private void SetInteractable(bool state)
    {
        _toggle.interactable = state;
        // The tooltip is shown only while the toggle is locked. When scouting is enabled, a locked
        // Scout toggle comes from the scout cap in ChangeLabel, so it gets the no-increase tag.
        TextTooltip.enabled = !state;

        if(NightJob == NightJob.Scout)
        {
            TextTooltip.TooltipTranslationTag = NightChoicesManager.EnabledScouting ? "TooltipScoutingLevelNoIncrease" : "TooltipNotAvailableYet";
        }
        else
        {
            TextTooltip.TooltipTranslationTag ="TooltipNotAvailableYet";
        }    
    }



    public void OnSelect()
    {
        // Later changes within the same two-frame window see the flag and play no sound.
        if (!PlayingToggleInterfaceSound)
        {
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[0]);
            PlayingToggleInterfaceSound = true;
        }

        // The toggle is selected only when it turns on while not yet selected. Any other call,
        // such as the toggle being turned off, goes to Disable(true) as a user deselection.
        if (!IsSelected && _toggle.isOn)
        {
            // The other toggles in the panel are cleared before this one is marked selected, so
            // only one job stays on.
            DisableAllSiblings();
            IsSelected = true;
            LastSelectedNightJob = NightJob;

            switch (NightJob)
            {
                case NightJob.Scavenge:
                    // Only Scavenge notifies the manager and runs the stored click callback. The
                    // other jobs just record the selection.
                    _nightChoicesManager.SelectedScavenge(this);
                    DisableAllSiblings();
                    _scavengeAction.Invoke();
                    break;
                case NightJob.Scout:
                    break;
                case NightJob.SleepOnGround:
                    break;
                case NightJob.SleepInBed:
                    break;
                default:
                    break;
            }


        }
        else
        {
            Disable(true);
        }

        StaticTagFinder.WindowsManager.UiWindowNightChoices.UpdateButtonAndCharacterStatuses();

        if (PlayingToggleInterfaceSound)
        {
            StartCoroutine(SetInterfaceSoundFlagWithDelay());
        }
    }


    private IEnumerator SetInterfaceSoundFlagWithDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        PlayingToggleInterfaceSound = false;
    }

    private void DisableAllSiblings()
    {
        for (int i = 0; i < _controller.UiNightChoiceToggles.Count; i++)
        {
            UiNightChoiceToggle toggle = _controller.UiNightChoiceToggles[i];
            if (toggle != this)
            {
                toggle.Disable();
            }
        }
    }

    public void Disable(bool clickedOn = false)
    {
        // This switch reads LastSelectedNightJob before it is reset below. The deselect callback
        // runs only when the user deselects Scavenge, not when a sibling clears this toggle with
        // clickedOn false.
        switch (LastSelectedNightJob)
        {
            case NightJob.Scavenge:
                if (clickedOn)
                {
                    _deselectScavengeAction.Invoke();
                }
                break;
            case NightJob.SleepInBed:
                break;
            default:
                break;
        }


        _toggle.isOn = false;
        IsSelected = false;
        LastSelectedNightJob = NightJob.None;

        if (clickedOn)
        {
            StaticTagFinder.WindowsManager.UiWindowNightChoices.UpdateAllSleepInBedAndScoutingButtons();
        }
    }

    public void ChangeLabel(string text, short numberOfTakenBeds = 0)
    {
        if (NightJob == NightJob.SleepInBed)
        {
            // With no dormitory the capacity is 0, so the toggle locks unless it is on. The '#' in
            // the translated text becomes taken/capacity: 2 taken of 3 gives (2/3) and stays
            // interactable, while 3 of 3 locks the toggle unless it is already on, so a chosen bed
            // can still be released.
            int maxCount = ((StaticTagFinder.DormitoryObject != null) ? StaticTagFinder.DormitoryObject.BedSleepingManager.SleepingSpots.Count : 0);
            string info = string.Format("({0}/{1})", numberOfTakenBeds, maxCount);
            _label.text = LanguageManager.Translate(text).Replace("#", info);

            if (numberOfTakenBeds >= maxCount && _toggle.isOn == false)
            {
                SetInteractable(false);
            }
            else
            {
                SetInteractable(true);
            }
        }
        else if (NightJob == NightJob.Scout)
        {
            if (NightChoicesManager.EnabledScouting)
            {
                int maxScouting = StaticTagFinder.BastionManager.InitData.GetMaxScouting();
                int currentScouting = StaticTagFinder.BastionManager.CurrentData.GetScoutingLevelIncludingNextAttackInfo();
                int selectedScouts = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetSelectedNightJobsCount(NightJob.Scout);
                // The label shows selected scouts over the remaining levels. With a maximum of 5,
                // a current level of 3 and 2 selected, it reads (2/2); since 3+2 is not below 5,
                // only toggles that are already selected stay interactable.
                _label.text = string.Format("{0} ({1}/{2})", LanguageManager.Translate("NightJobScout"), selectedScouts, maxScouting - currentScouting);
                SetInteractable(currentScouting + selectedScouts < maxScouting || IsSelected);
            }
            else
            {
                _label.text = LanguageManager.Translate("NightJobScout");
                SetInteractable(false);
            }
        }
        else
        {
            _label.text = LanguageManager.Translate(text);
        }
    }
}
