/*
 * Shows one character as a card in the character panel: avatar, work icon, tooltips and two
 * buttons that both try to select the character. Initialize builds the card at once, or stores its
 * arguments until the characters manager raises OnCharactersInitialized. After it is built, the
 * card follows its character's state changes and the global unit-selection event.
 * OnCharacterStateChange picks the avatar, work icon and interactability. HighlightCard hides the
 * selected character's card and shows the others unless they are hidden. OnDestroy undoes the
 * subscriptions and the panel registration.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterCard : MonoBehaviour
{
    public GameObject PortaitMask;
    /// <summary>
    /// Set in SetCharacterCard and read by every handler; _character below only holds a pending
    /// argument until DelayInit runs.
    /// </summary>
    public Character Character;

    [Header("Images")]
    public Image AvatarImage;
    public Image WorkIcon;
    public Image Background;

    [Header("Buttons")]
    public Button CharacterButton;
    public Button CharacterWorkButton;

    [Header("Text tooltips")]
    public UiTextTooltip UiWorkIconTextTooltip;
    public UiTextTooltip UiPortraitTextTooltip;

    [Header("Colors")]
    public Color HighLightColor;

    [Header("Other properties")]
    public GameObject GraphicsHolder;
    public bool IsOnLeftSide;
    /// <summary>
    /// False for the selected character's card and true for the others, as set by HighlightCard.
    /// </summary>
    public bool IsActive;

    private bool _isHidden;
    private Character _character;
    private CharacterData _data;

    #region Properties

    /// <summary>
    /// Setting the value changes the GameObject only when its activity disagrees with it. Hiding an
    /// active card deactivates it. Unhiding an inactive card activates it, except for the selected
    /// character, whose card stays off.
    /// </summary>
    public bool IsHidden
    {
        get { return _isHidden; }
        set
        {
            _isHidden = value;
            if (gameObject.activeSelf == _isHidden)
                if (!_isHidden && StaticTagFinder.UnitsManager.SelectedCharacter != Character ||
                   _isHidden)
                {
                    gameObject.SetActive(!_isHidden);
                }
        }
    }

    #endregion

    private void OnDestroy()
    {
        UnitsManager.OnUnitSelected -= HighlightCard;
        UiManager.Instance.UiCharacterPanel.UnregisterCard(this);

        if (Character != null)
            Character.OnCharacterStateChange -= OnCharacterStateChange;
        // Reports the change in the card set, as SetCharacterCard does when a card is added.
        StaticTagFinder.UiNotificationsManager.OnCharacterCardsChanged();
    }

    public void Initialize(Character character, CharacterData characterData)
    {
        // Building needs the characters manager ready; otherwise the arguments wait in _character
        // and _data.
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            SetCharacterCard(character, characterData);
        }
        else
        {
            _character = character;
            _data = characterData;
            StaticTagFinder.CharactersManager.OnCharactersInitialized += DelayInit;
        }
    }

    private void DelayInit()
    {
        SetCharacterCard(_character, _data);
        // Unsubscribes after the first call, so a deferred card is built only once.
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= DelayInit;
    }

    private void SetCharacterCard(Character character, CharacterData characterData)
    {
        UiManager.Instance.UiCharacterPanel.RegisterCard(this);

        // Index 0 moves the card to the front of its siblings, so the most recently built card
        // comes first in the layout.
        transform.SetSiblingIndex(0);
        this.Character = character;
        AvatarImage.sprite = characterData.Avatar;

        // Highlight and press show the normal avatar and the disabled state shows the grey one.
        var selectableButtonSprites = new SpriteState()
        {
            highlightedSprite = characterData.Avatar,
            pressedSprite = characterData.Avatar,
            disabledSprite = characterData.AvatarGrey
        };
        CharacterButton.spriteState = selectableButtonSprites;

        // Clearing the listeners first stops a repeated SetCharacterCard from stacking duplicate
        // handlers; the lambdas capture the character argument.
        CharacterButton.onClick.RemoveAllListeners();
        CharacterButton.onClick.AddListener(() =>
        {
            StaticTagFinder.UnitsManager.TryToSelectUnit(character);
        });
        // Only the portrait button plays the click sound.
        CharacterButton.onClick.AddListener(PlayClickSound);

        CharacterWorkButton.onClick.RemoveAllListeners();
        CharacterWorkButton.onClick.AddListener(() =>
        {
            StaticTagFinder.UnitsManager.TryToSelectUnit(character);
        });

        character.OnCharacterStateChange += OnCharacterStateChange;
        UnitsManager.OnUnitSelected += HighlightCard;

        // Runs the state handler once so the card shows the current state without waiting for an
        // event.
        OnCharacterStateChange(character);
        StaticTagFinder.UiNotificationsManager.OnCharacterCardsChanged();

        // In scavenge mode only the scavenger's card stays visible.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            if (StaticTagFinder.ScavengeManager.ScavengerCharacter != character)
                IsHidden = true;
    }

    private void PlayClickSound()
    {
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[8]);
    }

    public void HighlightCard(Character character)
    {
        // The selected character's card is made non-interactable and deactivated entirely.
        if (Character == character)
        {
            AvatarImage.sprite = Character.AvatarSelected;
            WorkIcon.enabled = false;
            SetCardInteractable(false);
            IsActive = false;
            gameObject.SetActive(false);
        }
        else
        {
            // Non-selectable characters get the grey avatar; the others get the normal one.
            if (!Character.IsSelectable)
            {
                AvatarImage.sprite = Character.AvatarGrey;
            }
            else
            {
                AvatarImage.sprite = Character.Avatar;
            }
            WorkIcon.enabled = true;
            IsActive = true;
            if (IsHidden)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }

    private void OnCharacterStateChange(Character character)
    {
        // Ignores events for other characters.
        if (Character != character)
        {
            return;
        }

        WorkIcon.sprite =
        UiManager.Instance.
            UiCharacterPanel.
            GetSpriteByWorkType(character.Action.WorkType);

        SetTooltip(character);

        // The branch order sets priority: dead, then scavenging outside scavenge mode, then
        // selected, then non-scavengers during scavenge mode, then normal. A character dead 2 days
        // destroys the card; at 0 or 1 days the card turns grey with the death icon.
        if (!character.IsAlive)
        {
            if (character.CharacterSaveGameRow.DaysBeingDead > 1)
            {
                Destroy(gameObject);
            }
            else
            {
                SetCardInteractable(false);
                AvatarImage.sprite = character.AvatarGrey;
                WorkIcon.sprite = UiManager.Instance.UiCharacterPanel.Death;
            }
        }
        else if (character.IsScavenging && !StaticTagFinder.ScavengeManager.IsScavengeModeOn)
        {
            SetCardInteractable(false);
            AvatarImage.sprite = character.AvatarGrey;
            WorkIcon.sprite = UiManager.Instance.UiCharacterPanel.Expedition;
        }
        else if (character.IsSelected)
        {
            SetCardInteractable(false);
            AvatarImage.sprite = character.AvatarSelected;
            // A selected character is also pushed to the panel's character display.
            UiManager.Instance.UiCharacterPanel.ShowCharacter(character);
        }
        else if (StaticTagFinder.ScavengeManager.IsScavengeModeOn && !character.IsScavenging)
        {
            SetCardInteractable(false);
            AvatarImage.sprite = character.AvatarGrey;
        }
        else
        {
            SetCardInteractable(true);
            AvatarImage.sprite = character.Avatar;
        }
    }

    private void SetTooltip(Character character)
    {
        if (Character == character)
        {
            UiPortraitTextTooltip.TooltipTranslationTag = character.NameTag;
            if (character.IsAlive)
            {
                UiWorkIconTextTooltip.TooltipTranslationTag =
                    WorkTypeManager.ToTranslateableString(character.Action.WorkType);
            }
            else
                UiWorkIconTextTooltip.TooltipTranslationTag = "WorkTypeDead";
        }
    }

    private void SetCardInteractable(bool state)
    {
        CharacterButton.interactable = state;
        CharacterWorkButton.interactable = state;
    }
} 
