/*
 * Fills one scenario button from its ScenarioData: translated header and description, button
 * sprites, availability by scenario type and progress, greyed text and a lock image when
 * unavailable, a tooltip, a click action on the UiNewGamePlus controller, and one miniature per
 * scenario character. Init calls SetInteractableState first because the colour, tooltip and
 * miniature steps all read Button.interactable.
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UiScenarioButton : MonoBehaviour
{

    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI DescriptionText;

    public Transform CharacterIconsHolder;
    public UiScenarioCharacterMiniature UiScenarioCharacterMiniaturePrefab;

    public Button Button;
    public UiTextTooltip UiTooltip;

    public Color GrayedOutTextColor;

    public GameObject LockedImage;

    private ScenarioData _scenarioData;
    private UiNewGamePlus _controller;
    private List<CharacterBaseData> _charactersData;

    public void Init(ScenarioData scenarioData, UiNewGamePlus controller, List<CharacterBaseData> charBaseData)
    {
        _controller = controller;
        _scenarioData = scenarioData;
        _charactersData = charBaseData;
        HeaderText.text = LanguageManager.Translate(_scenarioData.HeaderTag);
        DescriptionText.text = LanguageManager.Translate(_scenarioData.DescriptionTag);

        Button.image.sprite = _scenarioData.DefaultButtonImage;
        Button.spriteState = _scenarioData.ButtonSprites;

        SetInteractableState();
        SetInteractableColorsAndLock();
        SetTooltip();
        SetButtonsAction();

        InitMiniatures();
    }


    private void SetInteractableColorsAndLock()
    {
        // The look changes only when the button is locked; an interactable button keeps the
        // prefab's colours and lock image state.
        if (Button.interactable == false)
        {
            HeaderText.color = GrayedOutTextColor;
            DescriptionText.color = GrayedOutTextColor;
            LockedImage.SetActive(true);
        }
    }


    private void InitMiniatures()
    {
        // Miniatures show default portraits on an available button and obscured, desaturated ones
        // otherwise.
        bool isInit = Button.interactable == true;

        for (int i = 0; i < _scenarioData.Characters.Count; i++)
        {
            // A scenario character id missing from the supplied list produces no miniature.
            var data = _charactersData.Find(x => x.Id == _scenarioData.Characters[i]);
            if (data != null)
            {
                var miniature = Instantiate(UiScenarioCharacterMiniaturePrefab, CharacterIconsHolder);
                miniature.Init(data, isInit);
            }
        }
    }


    private void SetButtonsAction()
    {
        // Runtime listeners are cleared first, so calling Init again does not stack click
        // handlers. Listeners assigned in the inspector are not removed by this call.
        Button.onClick.RemoveAllListeners();

        switch (_scenarioData.Type)
        {
            case ScenarioType.Story:
                Button.onClick.AddListener(() => _controller.StartNormalGame());
                break;
            case ScenarioType.Quickstart:
            case ScenarioType.Explorer:
            case ScenarioType.Scavenger:
            case ScenarioType.Defender:
            case ScenarioType.Survivalist:
                // The lambda reads the _scenarioData field when clicked, so it uses whatever data
                // the last Init stored.
                Button.onClick.AddListener(() => _controller.ApplyScenarioSettings(_scenarioData));
                break;
            case ScenarioType.NewGamePlus:
                Button.onClick.AddListener(() => _controller.ShowMainWindow());
                break;
            case ScenarioType.CommunityScenarios:
                Button.onClick.AddListener(() => _controller.ShowCustomScenarioButtonClick());
                break;
            // Any other type gets no click action.
            default:
                break;
        }
    }


    private void SetInteractableState()
    {
        // Story is always available. Every other listed type needs IsPtakiOrSsaki to be false plus
        // its own progress check, and types not listed keep the button's current interactable
        // value.
        switch (_scenarioData.Type)
        {
            case ScenarioType.Story:
                Button.interactable = true;
                break;
            case ScenarioType.Quickstart:
            case ScenarioType.Explorer:
            case ScenarioType.CommunityScenarios:
                // The saved flag defaults to 0 when it is absent, so before any game has started
                // these types need finished onboarding.
                Button.interactable = PetsManager.IsPtakiOrSsaki == false && (GlobalDataSave.GetInt("IsFirstGameEverStarted", 0) != 0 || StaticTagFinder.OnboardingManager.EverFinishedOnboarding);
                break;
            case ScenarioType.Scavenger:
            case ScenarioType.Defender:
            case ScenarioType.NewGamePlus:
                Button.interactable = PetsManager.IsPtakiOrSsaki == false && StaticTagFinder.OnboardingManager.EverFinishedOnboarding;
                break;
            case ScenarioType.Survivalist:
                // Survivalist unlocks with the character whose id the controller gives as
                // SurvivalistCharacterId.
                Button.interactable = PetsManager.IsPtakiOrSsaki == false && StaticTagFinder.CharactersDatabase.IsCharacterUnlocked(_controller.SurvivalistCharacterId);
                break;

        }
    }


    private void SetTooltip()
    {
        // Order of precedence: the IsPtakiOrSsaki tooltip for any non-Story scenario, then the
        // tooltips for a locked button, then per-type hints for an available button.
        if (PetsManager.IsPtakiOrSsaki && _scenarioData.Type != ScenarioType.Story)
        {
            UiTooltip.TooltipTranslationTag = PetsManager.GetTooltipTag();
        }
        else if (Button.interactable == false)
        {
            UiTooltip.TooltipTranslationTag = "TooltipNotAvailableYet";

            // A locked Survivalist button names the character that unlocks it by replacing '#' in
            // the translated restriction text.
            if (_scenarioData.Type == ScenarioType.Survivalist && Button.interactable == false)
            {
                var survivalisCharBaseData = _charactersData.Find(x => x.Id == _controller.SurvivalistCharacterId);

                string unlockedTooltip = LanguageManager.Translate("GuiNewGamePresetCharacterRestrictionTooltip");
                unlockedTooltip = unlockedTooltip.Replace("#", LanguageManager.Translate(survivalisCharBaseData.Name));
                UiTooltip.SetTranslatedTooltip(unlockedTooltip);
            }

            // This check runs last among the locked cases, so unfinished onboarding sets the
            // onboarding restriction tag after the tags above.
            if (StaticTagFinder.OnboardingManager.EverFinishedOnboarding == false)
            {
                UiTooltip.TooltipTranslationTag = "GuiNewGamePresetOnboardingRestrictionTooltip";
            }
        }
        else
        {
            switch (_scenarioData.Type)
            {
                case ScenarioType.Story:
                    UiTooltip.TooltipTranslationTag = "GuiNewGameMainScenarioOnboardingTooltip";
                    break;
                case ScenarioType.Quickstart:
                case ScenarioType.Explorer:
                case ScenarioType.Scavenger:
                case ScenarioType.Defender:
                case ScenarioType.Survivalist:
                case ScenarioType.NewGamePlus:
                    // These types keep whatever tooltip the prefab set.
                    break;
                case ScenarioType.CommunityScenarios:
                    UiTooltip.TooltipTranslationTag = "GuiNewGameCustonScenarioTooltip";
                    break;
                default:
                    break;
            }
        }
    }
}
