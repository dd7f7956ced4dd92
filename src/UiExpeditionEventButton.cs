/*
 * Drives one choice button in a text event. Init fills its label, sets visibility and
 * interactability from the node's requirements for the character, picks arrow sprites and may set
 * up a fade. A left click plays a sound and reports the option index to the root node, or plays an
 * error sound when the button is disabled. Static sets shared by all buttons make each listed
 * tutorial show once, and tutorials triggered while time is stopped wait until time starts again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiExpeditionEventButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
    public Button Button;
    public TMP_Text ButtonText;
    public int Option;

    public Image ArrowImage;
    public Image HighlightedImage;

    public bool IsFadeInEnabled = true;

    private RootNode _rootNode;
    private TextEventNode _textEventNode;
    private Character _characterOnTextEvent;

    public TextEventButtonFader TextEventButtonFader;

    /// <summary>
    /// Static, so a tutorial counts as shown for every button for the rest of the session.
    /// </summary>
    private static readonly HashSet<int> _tutorialsShown = new HashSet<int>();
    private static readonly HashSet<int> _tutorialsToBeShow = new HashSet<int>();
    /// <summary>
    /// Maps root node ids to the tutorial shown when such a tree's buttons are built.
    /// </summary>
    private static Dictionary<int, TutorialContext> _tutorialToContext = new Dictionary<int, TutorialContext> {
        { 2002, TutorialContext.Trebuchet }
    };

    public void Init(RootNode rootNode, TextEventNode node, Character character, int buttonIndex, bool startedEventNodeTree, bool fadeInEnabled, float duration, LeanTweenType easingType) {
        _rootNode = rootNode;
        _textEventNode = node;
        _characterOnTextEvent = character;
        Option = buttonIndex;
        IsFadeInEnabled = fadeInEnabled;

        // When fading is off the fader is not initialized here, so StartAnimation and
        // SkipAnimation below do nothing unless it was initialized earlier.
        if (IsFadeInEnabled) {
            TextEventButtonFader.Init(this, duration, easingType);
        }

        ButtonText.text = GetButtonName(node);
        HighlightedImage.enabled = false;

        bool requirementsMet = node.AreAllRequirementsMet(_characterOnTextEvent);
        Button.interactable = startedEventNodeTree ? false : requirementsMet;
        // Nodes flagged as hidden when requirements are unmet disappear entirely instead of
        // showing as disabled.
        if (!node.IsHiddenIfRequirementsNotMet) {
            Button.gameObject.SetActive(true);
        } else {
            Button.gameObject.SetActive(requirementsMet);
        }
        // This later assignment is the value the button keeps, so interactability ends up
        // following the requirements alone.
        Button.interactable = requirementsMet;

        SetArrowImage();

        // A null root node is passed as id 0.
        Tutorial(rootNode != null ? rootNode.Id : 0);
    }

    private void Tutorial(int id) {
        if (_tutorialToContext.ContainsKey(id) && (!_tutorialsShown.Contains(id))) {
            // The id is marked shown before it is displayed, so later buttons in the same tree do
            // not queue it again.
            _tutorialsShown.Add(id);
            if (TimeController.IsTimeStopped()) {
                // The handler is added only when the queue is empty, so it is subscribed once
                // however many ids are queued.
                if (_tutorialsToBeShow.Count == 0) {
                    TimeController.OnTimeStarted += ShowTutorialAndInsubscribe;
                }
                _tutorialsToBeShow.Add(id);
            } else {
                FinalShowTutorial(id);
            }
        }
    }

    private void FinalShowTutorial(int id) {
        if (_tutorialToContext.ContainsKey(id)) {
            StaticTagFinder.TutorialsManager.ShowTutorial(_tutorialToContext[id], false);
        }
    }

    /// <summary>
    /// Unsubscribes first and then shows every queued tutorial and empties the queue, so the next
    /// stop of time starts a fresh subscription.
    /// </summary>
    private void ShowTutorialAndInsubscribe() {
        TimeController.OnTimeStarted -= ShowTutorialAndInsubscribe;
        foreach (int tutId in _tutorialsToBeShow) {
            FinalShowTutorial(tutId);
        }
        _tutorialsToBeShow.Clear();
    }

    private void SetArrowImage() {
        TextEventButtonType imageType = _textEventNode.ImageButtonType;
        // Trade buttons take their sprite type from the character's trade multipliers.
        if (imageType == TextEventButtonType.Trade) {
            imageType = GetTradeButtonType();
        }

        TextEventButtonData textEventButtonImageData = StaticTagFinder.IODatabase.GetTextEventButtonImageData(imageType);

        // The pressed sprite reuses the default sprite.
        SpriteState spriteState = new SpriteState() {
            disabledSprite = textEventButtonImageData.Disabled,
            highlightedSprite = textEventButtonImageData.Highlighted,
            pressedSprite = textEventButtonImageData.Default
        };

        Button.image.sprite = textEventButtonImageData.Default;
        Button.spriteState = spriteState;
    }

    /// <summary>
    /// Returns TradeBonus when the buy multiplier is below 1 or the sell multiplier above 1, and
    /// neither the buy is above 1 nor the sell below 1. TradePenalty is the reverse case, and mixed
    /// results or both exactly 1 give Trade. Example: buy 0.9 and sell 1.0 give multiPenalty 1 and
    /// multiBonus 0, so TradeBonus.
    /// </summary>
    private TextEventButtonType GetTradeButtonType() {
        int multiPenalty = 0;
        int multiBonus = 0;
        if (_characterOnTextEvent.CharacterPerksModifier.TradeBuyMultiplier < 1.0f) {
            multiPenalty++;
        }
        if (_characterOnTextEvent.CharacterPerksModifier.TradeSellMultiplier > 1.0f) {
            multiPenalty++;
        }
        if (_characterOnTextEvent.CharacterPerksModifier.TradeBuyMultiplier > 1.0f) {
            multiBonus++;
        }
        if (_characterOnTextEvent.CharacterPerksModifier.TradeSellMultiplier < 1.0f) {
            multiBonus++;
        }

        if ((multiBonus >= 1 && multiPenalty == 0) || (multiBonus == 0 && multiPenalty >= 1)) {
            if (multiPenalty >= 1) {
                return TextEventButtonType.TradeBonus;
            }
            if (multiBonus >= 1) {
                return TextEventButtonType.TradePenalty;
            }
            return TextEventButtonType.Trade;
        }
        return TextEventButtonType.Trade;
    }

    private string GetButtonName(TextEventNode node) {
        // An empty or whitespace description falls back to the node's default button text tag.
        // Both are passed through translation.
        if (string.IsNullOrEmpty(node.Description) || node.Description.IsNullOrWhiteSpace()) {
            return LanguageManager.Translate(node.DefaultThisNodeButtonTextTag);
        }
        return LanguageManager.Translate(node.Description);
    }

    /// <summary>
    /// With isPlayerClick false no sound plays, but an interactable button still chooses its
    /// option.
    /// </summary>
    public void ButtonClicked(bool isPlayerClick) {
        if (Button.interactable) {
            if (isPlayerClick) {
                StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[4]);
            }
            _rootNode.OnOptionChoosen(Option);
        } else {
            if (isPlayerClick) {
                StaticTagFinder.AudioController.PlayErrorSound();
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            ButtonClicked(true);
        }
    }

    public void StartAnimation() {
        if (TextEventButtonFader.IsInited) {
            TextEventButtonFader.StartAnimation();
        }
    }

    public void SkipAnimation() {
        if (TextEventButtonFader.IsInited) {
            TextEventButtonFader.SkipAnimation();
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData) {
        // The highlight appears only over an interactable button.
        HighlightedImage.enabled = Button.interactable;
    }

    public void OnPointerExit(PointerEventData eventData) {
        HighlightedImage.enabled = false;
    }
}
