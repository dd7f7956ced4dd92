/*
 * Binds a UI button to an in-world interactive object. Initialize wires the click action, stores
 * the object and joins the UI disabler, then registers with the shared manager that fades button
 * alpha by camera distance; the first overload also makes the widget follow a transform and
 * subscribes to the object's visibility event. Visibility events, Show and Hide all go through
 * OnActivityStateChange, which sets WantToBeActive and leaves the base class to decide activation
 * from it and the disabler-driven CanBeActive. OnDestroy undoes the manager registration, the
 * event subscription and the disabler subscription. The other members swap icons, attach tooltips
 * and spawn a flash animation.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class UiBaseInteractiveObject : UiBaseObject
{
    /// <summary>
    /// Set by both Initialize overloads; the manager's LateUpdate reads its Transform every frame,
    /// so a registered widget needs a non-null value here.
    /// </summary>
    public IInteractiveObject InteractiveObject { get; private set; }

    public UiStickToObject StickToObject;
    public UiTextTooltip UiTextTooltip;
    public Button Button;
    public Image Glow;
    public Text Text;
    public Animator UiButtonFlashPrefab;

    private void OnDestroy()
    {
		// The null check lets destruction proceed when no manager is reachable through
		// StaticTagFinder at that moment.
		if (StaticTagFinder.UiBaseObjectManager != null)
			StaticTagFinder.UiBaseObjectManager.Unregister(this);

		if (InteractiveObject != null)
            InteractiveObject.OnInteractionVisibilityStateChange -= OnActivityStateChange;
        UnubsribeFromDisabler();
	}

    /// <summary>
    /// Reuses the assigned tooltip component if there is one, otherwise adds one and keeps the
    /// reference, so later calls only update the tag.
    /// </summary>
    public void SetTooltip(string tag)
    {
        if (UiTextTooltip != null)
        {
            UiTextTooltip.TooltipTranslationTag = tag;
        }
        else
        {
            UiTextTooltip = gameObject.AddComponent<UiTextTooltip>();
            UiTextTooltip.TooltipTranslationTag = tag;
        }
    }

	public void Initialize(UnityEngine.Events.UnityAction action, Transform objectToFollow, IInteractiveObject interactiveObject, string buttonName = null)
    {
        if (Text != null && buttonName != null)
            Text.text = buttonName;

        // Clearing listeners first makes Initialize repeatable: a second call replaces the action
        // instead of stacking it. The sound listener is added after the action, so on each click
        // it runs after the action.
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(action);
        Button.onClick.AddListener(TryPlayInteractionSound);

        StickToObject.ObjectToFollow = objectToFollow;
        if (InteractiveObject != null)
            InteractiveObject.OnInteractionVisibilityStateChange -= OnActivityStateChange;
        InteractiveObject = interactiveObject;
        // Paired with the unsubscribe in OnDestroy; any earlier object's subscription is removed first.
        interactiveObject.OnInteractionVisibilityStateChange += OnActivityStateChange;

        // Type has to be set before SubscribeToDisabler, whose switch on Type picks which disabler
        // flag becomes CanBeActive.
        Type = this.UiSelectableType;

        SubscribeToDisabler();
        StaticTagFinder.UiBaseObjectManager.Register(this);
    }

    void TryPlayInteractionSound()
    {
        // The sound plays only when the selected character action targets this widget's object,
        // compared by reference, and it reads that target after the click action has already run.
        if (StaticTagFinder.UnitsManager.SelectedCharacterAction.TargetInteractive == InteractiveObject)
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[2]);
	}

	/// <summary>
	/// Unlike the other overload, this one sets no follow target, does not subscribe to the
	/// object's visibility event and adds no interaction sound, so visibility changes only through
	/// Show, Hide or the disabler.
	/// </summary>
	public void Initialize(UnityEngine.Events.UnityAction action, IInteractiveObject interactiveObject, string buttonName = null)
    {
        if (Text != null && buttonName != null)
            Text.text = buttonName;

        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(action);
        InteractiveObject = interactiveObject;

        Type = this.UiSelectableType;

        SubscribeToDisabler();
        StaticTagFinder.UiBaseObjectManager.Register(this);
		Button.onClick.AddListener(() => 
		{
            if(SiegeInput.GetMouseState(SiegeMouse.RightMouseDown))
            {
                Debug.Log("XX");
            }
        });
	}

    public Vector3 GetPositionOfInteractiveObject()
    {
        return InteractiveObject.Transform.position;
    }

    /// <summary>
    /// Only WantToBeActive changes here; the base ChangeActivity combines it with CanBeActive
    /// according to Type.
    /// </summary>
    private void OnActivityStateChange(bool state)
    {
        WantToBeActive = state;
        ChangeActivity();
    }

    public void Hide()
    {
        OnActivityStateChange(false);
    }

    public void Show()
    {
        OnActivityStateChange(true);
    }

    public void SetIcon(SpriteState spriteState, Sprite defaultIcon)
    {
        Button.spriteState = spriteState;
        Button.image.sprite = defaultIcon;
    }

    /// <summary>
    /// _isFlashTriggered is never reset, so each instance spawns at most one flash.
    /// </summary>
    bool _isFlashTriggered = false;
    Animator _uiFlash;
    public void PlayFlashAnimation()
    {
        if (_isFlashTriggered == false && UiButtonFlashPrefab != null)
        {
            // The flash is parented under FlashHolder and destroyed after three seconds; the field
            // is cleared at once, so no reference to it is kept.
            _uiFlash = Instantiate(UiButtonFlashPrefab, FlashHolder);
            _isFlashTriggered = true;
            Destroy(_uiFlash.gameObject, 3.0f);
            _uiFlash = null;
        }
    }
    public Transform FlashHolder;

    public void InitComponentData(BuildingComponentDataBase componentData)
    {
        Debug.Log("InitComponentData");
        // The disabled state reuses the default icon path, so disabled and idle show the same
        // sprite.
        SpriteState spriteState = new SpriteState
        {
            highlightedSprite = StaticTagFinder.IODatabase.GetIconForPath(componentData.IconHighlightedPath),
            pressedSprite = StaticTagFinder.IODatabase.GetIconForPath(componentData.IconPressedPath),
            disabledSprite = StaticTagFinder.IODatabase.GetIconForPath(componentData.IconDefaultPath)
        };

        SetIcon(spriteState, StaticTagFinder.IODatabase.GetIconForPath(componentData.IconDefaultPath));
    }

    bool _tooltipInitialized = false;
    /// <summary>
    /// Adds a tooltip only on the first call; later calls are ignored and do not change the tag,
    /// unlike SetTooltip. The new component is not stored in UiTextTooltip.
    /// </summary>
    public void InitTooltip(string tooltipTag)
    {
        if (_tooltipInitialized == false)
        {
            UiTextTooltip uiTextTooltip = gameObject.AddComponent<UiTextTooltip>();
            uiTextTooltip.TooltipTranslationTag = tooltipTag;
            _tooltipInitialized = true;
        }
    }
}
