/*
 * One character slot in the new-game-plus grid: a toggle with portrait, frame, lock icon and
 * tooltips. Setup fills it from character data and uses the unlock state to decide whether the
 * toggle is usable and which portrait shows. Toggle changes go through OnToggleSelected, which
 * either reports to the grid's selected and deselected callbacks or, when the grid has capped
 * selection, undoes the tick and shows an error. Hovering swaps to highlighted sprites and shows a
 * profession tooltip only on usable slots.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiNewGamePlusSingleCharacterField : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image Avatar;
    public Image ToggleImage;
    public Image Frame;
    public GameObject LockedIcon;
    public Toggle CharacterToggle;
    public Sprite FrameDefault;
    public Sprite FrameHighlighted;
    public UiTextTooltip CharacterLockedTooltip;

    private Sprite _avatarHighlighted;
    private Sprite _avatarDefault;

    private string _name;
    private string _description;
    private ITooltipFactory _characterProfessionTooltipFactory;
    private TooltipBehaviourBase _tooltip;
    private System.Action _onCharacterSelected;
    private System.Action _onCharacterDeselected;
    /// <summary>
    /// Cleared by SetTogleInteractable when the selection cap is reached; the toggle itself stays
    /// interactable.
    /// </summary>
    private bool _canBeSelected = true;

    public bool IsFilled { get; private set; }
    public uint CharacterId { get; private set; }

    void OnDisable()
    {
        TooltipManager tooltipManager = StaticTagFinder.TooltipManager;
        // Hides the tooltip only if the one showing belongs to this field, and restores the
        // default sprites so a slot disabled while hovered does not stay highlighted.
        if (tooltipManager != null && _tooltip == tooltipManager.Tooltip)
        {
            tooltipManager.HideTooltip();
        }
        if (CharacterToggle.interactable)
        {
            Frame.sprite = FrameDefault;
            Avatar.sprite = _avatarDefault;
        }
    }

    public void Setup(CharacterBaseData data, bool isUnlocked, System.Action onCharacterSelected, System.Action onCharacterDeselected)
    {
        IsFilled = true;
        CharacterId = data.Id;
        CharacterPortraits portraits = StaticTagFinder.CharactersDatabase.GetPortraitsWithId(data.PortraitsId);
        // Locked characters show the obscured portrait, which also becomes their default sprite
        // below.
        Avatar.sprite = isUnlocked ? portraits.Selected : portraits.Obscured;
        ToggleImage.sprite = portraits.Default;
        _avatarHighlighted = portraits.SelectedHighlighted;
        _avatarDefault = Avatar.sprite;
        _characterProfessionTooltipFactory = new CharacterProfessionTooltipFactory(data);
        CharacterToggle.interactable = isUnlocked;
        LockedIcon.gameObject.SetActive(!isUnlocked);
        Frame.gameObject.SetActive(isUnlocked);
        CharacterLockedTooltip.enabled = !isUnlocked;

        // Clearing the listeners first keeps repeated Setup calls from stacking handlers.
        CharacterToggle.onValueChanged.RemoveAllListeners();
        CharacterToggle.onValueChanged.AddListener(OnToggleSelected);

        _onCharacterDeselected = onCharacterDeselected;
        _onCharacterSelected = onCharacterSelected;

        gameObject.SetActive(true);
    }

    public void SetTogleInteractable(bool state)
    {
        // Disabling applies only to unticked fields, so a ticked character can still be unticked
        // at the cap; enabling always applies.
        if (CharacterToggle.isOn == false && state == false || state == true)
        {
            _canBeSelected = state;
        }
    }

    private void OnToggleSelected(bool val)
    {
        if (_canBeSelected == false)
        {
            if (val == true)
            {
                // Setting isOn re-enters this handler with false; _canBeSelected is still false,
                // so that call returns without invoking the deselect callback.
                CharacterToggle.isOn = false;
                StaticTagFinder.UiWindowDecision.Init(null, LanguageManager.Translate("GuiNewGameSelectCharactersError"), null, null, true, true);
            }
            return;
        }

        if (val == true)
        {
            _onCharacterSelected.Invoke();
        }
        else
        {
            _onCharacterDeselected.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Locked slots get no highlight or profession tooltip; Setup enables their locked tooltip
        // instead.
        if (CharacterToggle.interactable)
        {
            Frame.sprite = FrameHighlighted;
            Avatar.sprite = _avatarHighlighted;
            StaticTagFinder.TooltipManager.ShowTooltip(_characterProfessionTooltipFactory);
            // Remembers the tooltip instance so that OnDisable can tell whether the one showing
            // belongs to this slot.
            _tooltip = StaticTagFinder.TooltipManager.Tooltip;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CharacterToggle.interactable)
        {
            Frame.sprite = FrameDefault;
            Avatar.sprite = _avatarDefault;
            StaticTagFinder.TooltipManager.HideTooltip();
        }
    }
}
