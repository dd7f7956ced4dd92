/*
 * Drives one action button on an interaction panel. It picks icon and background sprites from the
 * icon database and swaps them by hand on pointer enter, exit, down and up. When clicked, it sends
 * the selected character to work on its interactive object. Initialize wires the click to
 * SendToWork and, when given component data, loads sprites and a tooltip tag through
 * InitComponentDataForButton; the state methods then overwrite the cached sprites, and
 * RefreshSprites reapplies them through OnPointerExit. A coroutine spins a progress image while
 * work runs, and an optional glow object marks the button until StopButtonGlow removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiInteractionButton : MonoBehaviour
{
	public GameObject InteractionPanelBackground;
	public Image BackgroundImage;
	public Image IconImage;
	public Button Button;

	public UiInteractionButtonListener UiInteractionButtonListener;

	public Image ProgressAnimationImage;

	public Transform ButtonGlowHolder;
	public GameObject UiButtonGlow;

	/// <summary>
	/// Degrees per second the progress image turns in WorkInProgress; the default turns it half a
	/// circle each second about the z axis.
	/// </summary>
	public Vector3 _rotationVector = new Vector3(0f, 0f, 180f);

	/// <summary>
	/// Glow instance made by SetButtonGlowUntilFirstInteraction; _isGlowTriggered stays true after
	/// the first one, so a non-forced call never makes a second.
	/// </summary>
	private GameObject _uiGlow;
	private bool _isGlowTriggered;

	protected UiInteractionPanel _controller;
	protected bool _isMainButton;
	protected BuildingComponentDataBase _componentData;
	protected UiTextTooltip _uiTooltip;
	private bool _tooltipInitialized;
	public IInteractiveObject InteractiveObject { get; protected set; }
	/// <summary>
	/// Handle of the running WorkInProgress coroutine, kept so StopProgressAnimation can stop it
	/// and OnEnable can tell whether to restart it.
	/// </summary>
	private Coroutine _progressCoroutine;
	private bool _isProgressAnimationOn;

	/// <summary>
	/// Cached sprites: the default ones are shown at rest, and the sprite states hold the
	/// highlighted, pressed and disabled ones; the pointer handlers copy them into the images by
	/// hand.
	/// </summary>
	protected Sprite _iconDefaultSprite;
	protected Sprite _backgroundDefaultSprite;

	protected SpriteState _backgroundSpriteState;
	protected SpriteState _iconSpriteState;

	protected UnityEngine.Events.UnityAction _actionBeforeSendToWork =  null;

	/// <summary>
	/// Pointer on this button?
	/// </summary>
	public bool _pointerOnButton = false;

	/// <summary>
	/// Translation tag of the tooltip shown for this button.
	/// </summary>
	public string TooltipTag { get; private set; }

	/// <summary>
	/// Char will be do action n for n Action by button.
	/// </summary>
	private bool _setActionNumber;
	/// <summary>
	/// Used only when _setActionNumber is true; the flag is never cleared here, so the number
	/// applies to every later click.
	/// </summary>
	private int _actionNumber;

	public AudioClip GetCorrectAudioClip { get; private set; }

	/// <summary>
	/// -1 marks that there was no earlier click; SendToWork compares the gap between clicks, in
	/// seconds, with _sprintingCheckTime.
	/// </summary>
	private float _lastClickTime = -1f;
	private float _sprintingCheckTime = 0.5f;

	public UiTextTooltip TooltipComponent
	{
		get
		{
			// Adds the tooltip component to the button's object the first time this is read, and
			// returns the stored one afterwards.
			return _uiTooltip ?? (_uiTooltip = Button.gameObject.AddComponent<UiTextTooltip>());
		}
	}

	public bool FlashAtFirstAppearance { get; private set; }

	public bool IsHiddenForExpanding { get; set; } = false; //помечаем главную кнопку скрытой для конкретного объекта

	private void OnEnable()
	{	// дублирование корутины, если выключить во время анимации
		// Unity stops a behaviour's coroutines when its object is deactivated, and OnDisable drops
		// the handle, so the spin restarts here if the animation was still meant to run.
		if (_isProgressAnimationOn && _progressCoroutine == null)
		{
			_progressCoroutine = StartCoroutine(WorkInProgress());
		}
	}

	private void OnDisable()
	{
		_pointerOnButton = false;
		_progressCoroutine = null;
	}

	public void SetActionBeforeSendToWork(UnityEngine.Events.UnityAction action)
	{
		_actionBeforeSendToWork = action;
	}

	/// <summary>
	/// Replaces every click listener, SendToWork included, with the given action; a later
	/// Initialize puts SendToWork back.
	/// </summary>
	public void OverrideButtonAction(UnityEngine.Events.UnityAction action)
	{
		Button.onClick.RemoveAllListeners();
		Button.onClick.AddListener(action);
	}

	/// <summary>
	/// Main component initialization.
	/// Is true and main initializing needed when object is created.
	/// Set controller that use given button and component we want to use.
	/// </summary>
	public virtual void Initialize(IInteractiveObject interactiveObject, UiInteractionPanel controller, bool isMainButton, BuildingComponentDataBase component = null)
	{
		_isMainButton = isMainButton;
		_controller = controller;
		InteractiveObject = interactiveObject;

		// Clearing first keeps repeated calls, such as ReInitialize, from stacking several
		// SendToWork listeners on one click.
		Button.onClick.RemoveAllListeners();
		Button.onClick.AddListener(SendToWork);

		if (component != null)
		{
			// Under PetsManager.IsPtaki the data is copied, so setting IsDisabled on it leaves the
			// shared component data unchanged.
			var comp = PetsManager.IsPtaki ? new BuildingComponentDataBase(component) : component;
			if (PetsManager.IsPtaki)
			{
				RandomS50PtakiCheck(comp);
			}

			InitComponentDataForButton(comp);
			// A disabled component leaves the button non-interactable and stores the error clip as
			// its click sound.
			if (comp.IsDisabled)
			{
				SetButtonInteractable(false); // без глобальных изменений в присылке таким образом программно отключать кнопки нельзя, т.к. все выключаются
				GetCorrectAudioClip = StaticTagFinder.GlobalSoundList.ErrorClip; // воспроизводить звук error вместо звука интерфейсной кнопки, когда такая есть
			}
			// tooltip
			if (PetsManager.IsPtaki && comp.IsDisabled)
			{
				InitTooltip(PetsManager.GetTooltipTag());
			}
		}
	}

	/// <summary>
	/// Marks the data disabled for upgrade and rummage objects, and for an animal building or
	/// repair object with the ids tested below; other objects are left as they are.
	/// </summary>
	private void RandomS50PtakiCheck(BuildingComponentDataBase component)
	{
		if (InteractiveObject is UpgradeObject || InteractiveObject is RummageObject)
		{
			component.IsDisabled = true;
			return;
		}

		var _animalBuilding = (InteractiveObject as AnimalBuildingObject);
		if( _animalBuilding != null && _animalBuilding.AnimalBuildingData.Id == 2) // хижина вусатого cock - кормить
		{
			component.IsDisabled = true;
			return;
		}

		var _repObj = (InteractiveObject as RepairObject);
		if (_repObj != null && _repObj.Building.BuildingId == 55) // хижина вусатого cock - починка
		{
			component.IsDisabled = true;
			return;
		}
	}

	/// <summary>
	/// Reinit click action with ptaki stuffs
	/// </summary>
	public void ReInitialize()
	{
		// Repeats Initialize with the stored data, so the PetsManager.IsPtaki checks run again
		// against the current mode.
		Initialize(InteractiveObject, _controller, _isMainButton, _componentData);
	}

	/// <summary>
	/// Character will make action N after click on this button
	/// </summary>
	/// <param name="actionNumber"></param>
	public void SetActionNumberOnSendToWork(int actionNumber)
	{
		_setActionNumber = true;
		_actionNumber = actionNumber;
	}

	/// <summary>
	/// Giving it green background.
	/// </summary>
	public void SetGreenBackground(BuildingComponentDataBase compBase)
	{
		InteractiveButtonIconPaths currentIconPaths = new InteractiveButtonIconPaths()
		{
			BackgroundPath = StaticTagFinder.IODatabase.CollectButtonIcon.BackgroundPath,
			IconDefaultPath = compBase.IconDefaultPath,
			IconHighlightedPath = compBase.IconHighlightedPath,
			IconPressedPath = compBase.IconPressedPath
		};

		SetButtonSprites(currentIconPaths);

	}

	/// <summary>
	/// When no disabled icon is given, the default icon stands in, so a disabled button keeps its
	/// normal icon; the background's fallback is handled in SetBackgroundSprites.
	/// </summary>
	public virtual void SetButtonSprites(InteractiveButtonIconPaths iconPaths, Sprite disabledButtonSprite = null, Sprite disabledBackgroundSprite = null)
	{
		_iconDefaultSprite = StaticTagFinder.IODatabase.GetIconForPath(iconPaths.IconDefaultPath);
		_iconSpriteState = new SpriteState()
		{
			highlightedSprite = StaticTagFinder.IODatabase.GetIconForPath(iconPaths.IconHighlightedPath),
			pressedSprite = StaticTagFinder.IODatabase.GetIconForPath(iconPaths.IconPressedPath),
			disabledSprite = (disabledButtonSprite == null) ? StaticTagFinder.IODatabase.GetIconForPath(iconPaths.IconDefaultPath) : disabledButtonSprite,
		};

		SetBackgroundSprites(iconPaths.BackgroundPath, disabledBackgroundSprite);
		RefreshSprites();
	}

	/// <summary>
	/// Only the default path is passed in; the database derives the highlighted and pressed
	/// background paths from it.
	/// </summary>
	protected void SetBackgroundSprites(string backgroundPath, Sprite disabledBackgroundSprite = null)
	{
		var iodb = StaticTagFinder.IODatabase;
		_backgroundDefaultSprite = iodb.GetIconForPath(backgroundPath);
		_backgroundSpriteState = new SpriteState()
		{
			highlightedSprite = iodb.GetIconForPath(iodb.GetHighlightedIconPath(backgroundPath)),
			pressedSprite = iodb.GetIconForPath(iodb.GetPressedIconPath(backgroundPath)),
			disabledSprite = (disabledBackgroundSprite == null) ? iodb.DisabledBackgroundSprite : disabledBackgroundSprite,
		};
	}

	/// <summary>
	/// Initialize button with given component data.
	/// </summary>
	public void InitComponentDataForButton(BuildingComponentDataBase componentData)
	{
		var iodb = StaticTagFinder.IODatabase;
		_componentData = PetsManager.IsPtaki ? new BuildingComponentDataBase(componentData) : componentData;
		if (_componentData != null)
		{
			_iconDefaultSprite = iodb.GetIconForPath(componentData.IconDefaultPath);
			_iconSpriteState = new SpriteState()
			{
				highlightedSprite = iodb.GetIconForPath(componentData.IconHighlightedPath),
				pressedSprite = iodb.GetIconForPath(componentData.IconPressedPath),
				disabledSprite = iodb.GetIconForPath(componentData.IconDefaultPath),
			};
			_backgroundDefaultSprite = iodb.GetIconForPath(componentData.BackgroundDefaultPath);
			_backgroundSpriteState = new SpriteState()
			{
				highlightedSprite = iodb.GetIconForPath(componentData.BackgroundHighlightedPath),
				pressedSprite = iodb.GetIconForPath(componentData.BackgroundPressedPath),
				disabledSprite = iodb.DisabledBackgroundSprite,
			};

			// Only secondary buttons get a tooltip here; hovering the main button expands the
			// panel instead (see OnPointerEnter).
			if (!_isMainButton)
			{
				if (_componentData.BuildingType == BuildingType.Upgrade)
				{
					if (componentData is UpgradeComponentData upgradeComponentData)
					{
						// Upgrades to the listed level-two buildings get their own tooltip tags;
						// any other upgrade uses the database tag for its building type.
						if (upgradeComponentData.NextBuildingId == InteractiveConstants.StumpLevelTwoId || upgradeComponentData.NextBuildingId == InteractiveConstants.ButchersTableLevelTwoId)
						{
							InitTooltip("TooltipUpgradeBetterCraft");
						}
						else if (upgradeComponentData.NextBuildingId == InteractiveConstants.WaterCollectorLevelTwoId)
						{
							InitTooltip("TooltipUpgrade");
						}
						else
						{
							InitTooltip(iodb.TooltipTags[_componentData.BuildingType]);
						}
					}						
				}
				else if (iodb.TooltipTags.ContainsKey(_componentData.BuildingType))
				{
					InitTooltip(iodb.TooltipTags[_componentData.BuildingType]);
				}
			}
		}
		// Runs even when the data is null, so the images are reset to whatever sprites are cached.
		RefreshSprites();
	}

	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		_pointerOnButton = true;
		// A disabled button shows its disabled background and plain icon instead of the highlight,
		// so hovering it gives no sign that it can be clicked.
		if (Button.interactable)
		{
			BackgroundImage.sprite = _backgroundSpriteState.highlightedSprite;
			IconImage.sprite = _iconSpriteState.highlightedSprite;
		}
		else
		{
			IconImage.sprite = _iconDefaultSprite; // иконка в стадии выключенности
			BackgroundImage.sprite = GetDisabledSprite();
		}

		if (ProgressAnimationImage != null)
		{
			ProgressAnimationImage.sprite = StaticTagFinder.IODatabase.IconProgressHighlighted;
		}

		if (_controller != null && _isMainButton)
		{
			_controller.ExpandButtons();
		}
		
	}

	private Sprite GetDisabledSprite()
	{
		if (_backgroundSpriteState.disabledSprite != null)
		{
			return _backgroundSpriteState.disabledSprite;
		}
		return StaticTagFinder.IODatabase.DisabledBackgroundSprite;
	}


	/// <summary>
	/// Also serves as the reset used by RefreshSprites, which passes a null event; the event is not
	/// read here.
	/// </summary>
	public virtual void OnPointerExit(PointerEventData eventData)
	{
		_pointerOnButton = false;
		IconImage.sprite = _iconDefaultSprite;
		if (Button.interactable)
		{
			BackgroundImage.sprite = _backgroundDefaultSprite;
		}
		else
		{
			BackgroundImage.sprite = GetDisabledSprite();
		}

		if (ProgressAnimationImage != null)
		{
			ProgressAnimationImage.sprite = StaticTagFinder.IODatabase.IconProgressDefault;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// The icon is set to default first, so a disabled button ends with its plain icon;
		// interactable buttons then show highlighted or default sprites depending on whether the
		// pointer is still over them.
		IconImage.sprite = _iconDefaultSprite;
		if (Button.interactable)
		{
			if (_pointerOnButton)
			{
				IconImage.sprite = _iconSpriteState.highlightedSprite;
				BackgroundImage.sprite = _backgroundSpriteState.highlightedSprite;
			}
			else
			{
				IconImage.sprite = _iconDefaultSprite;
				BackgroundImage.sprite = _backgroundDefaultSprite;
			}
		}
		else
		{
			BackgroundImage.sprite = GetDisabledSprite();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Only the left mouse button shows the pressed sprites.
		if (Button.interactable && eventData.button == PointerEventData.InputButton.Left)
		{
			BackgroundImage.sprite = _backgroundSpriteState.pressedSprite;
			IconImage.sprite = _iconSpriteState.pressedSprite;
		}
	}

	#region button states

	public void SetGateDefenseInteraction()
	{
		SetButtonSprites(StaticTagFinder.IODatabase.GateDefenseReadyIcon);
		RefreshSprites();
	}

	public void StopGateDefenseInteraction()
	{
		InitComponentDataForButton(_componentData);
	}

	/// <summary>
	/// Start progress bar animation. Need for manual object progress animation.
	/// </summary>
	public void StartProgressAnimation()
	{
		// Shows the blank red sprites under the spinning progress image until
		// StopProgressAnimation runs.
		SetButtonSprites(StaticTagFinder.IODatabase.BlankRedButtonIcon);
		ProgressAnimationImage.gameObject.SetActive(true);
		_progressCoroutine = StartCoroutine(WorkInProgress());
		RefreshSprites();
	}

	/// <summary>
	/// Use if resume work is possible.
	/// </summary>
	public void SetResumeWorkInteraction()
	{
		SetButtonSprites(StaticTagFinder.IODatabase.ResumeWorkIcon);
	}

	public void StopProgressAnimation()
	{
		// The flag is cleared first so OnEnable will not restart the spin; the component's own
		// sprites are then restored before the spinner is hidden.
		_isProgressAnimationOn = false;
		InitComponentDataForButton(_componentData);
		ProgressAnimationImage.gameObject.SetActive(false);
		if (_progressCoroutine != null)
		{
			StopCoroutine(_progressCoroutine);
			_progressCoroutine = null;
		}
	}

	/// <summary>
	/// Use this if manual interaction.
	/// </summary>
	public void SetCollectInteraction(bool itemsRotted = false)
	{
		var itemIcon = itemsRotted ? StaticTagFinder.IODatabase.CollectItemsRottedButtonIcon : StaticTagFinder.IODatabase.CollectButtonIcon;
		SetButtonSprites(itemIcon);
	}

	public void SetButtonBasedOnComponentData()
	{
		InitComponentDataForButton(_componentData);
	}

	#endregion

	private IEnumerator WorkInProgress()
	{
		// The flag becomes true only once the coroutine runs; the loop never ends by itself and
		// stops only through the stored handle or by deactivation.
		_isProgressAnimationOn = true;
		while (true)
		{
			ProgressAnimationImage.transform.Rotate(_rotationVector * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Default action on button press.
	/// </summary>
	protected void SendToWork()
	{
		if (_actionBeforeSendToWork != null)
		{
			_actionBeforeSendToWork();
		}

		// The chosen action number is written before SendSelectedCharacterToWork so the character
		// uses it for this job.
		var curChar = StaticTagFinder.UnitsManager.SelectedCharacter;
		if (curChar != null && _setActionNumber)
		{
			curChar.Action.ActionNumberChoosen = _actionNumber;
		}

		// True when the character could be sent; this decides both the sprint and the click sound
		// below.
		var isAvailable = InteractiveObject.SendSelectedCharacterToWork();

		// Two quick clicks make the character sprint: a click at 10.0 s stores 10.0, and a second
		// at 10.3 s gives 0.3, within 0.5, so ForceSprint runs if the job was available.
		float clickTime = Time.time - _lastClickTime;
		if (isAvailable && _lastClickTime != -1f && clickTime <= _sprintingCheckTime)
		{
			StaticTagFinder.UnitsManager.SelectedCharacterAction.ForceSprint();
		}

		// Stored after every click, available or not, so the next click is measured from this one.
		_lastClickTime = Time.time;

		//choose sound played on click
		if (isAvailable)
		{
			GetCorrectAudioClip = StaticTagFinder.GlobalSoundList.AdditionalSounds[2]; //defualt button_click sound!!
		}
		else
		{
			GetCorrectAudioClip = StaticTagFinder.GlobalSoundList.ErrorClip;
			// A failed send resets the chosen action number to 0 so the number set above does not
			// carry over.
			if (curChar != null)
			{
				curChar.Action.ActionNumberChoosen = 0;
			}
		}

	}

	public virtual void RefreshSprites()
	{
		OnPointerExit(null); //refresh to base state
	}

	public void SetInteractionPanelBackgroundActive(bool state)
	{
		if (InteractionPanelBackground != null)
		{
			InteractionPanelBackground.SetActive(state);
		}
	}

	public void SetButtonInteractable(bool state, bool resetBackgroundSpriteToGray = false)
	{
		Button.interactable = state;

		// this button is actually disabled, change the background sprite
		if (resetBackgroundSpriteToGray)
		{
			var iconDatabase = StaticTagFinder.IODatabase;
			_backgroundDefaultSprite = StaticTagFinder.IODatabase.DisabledBackgroundSprite;

			_backgroundSpriteState = new SpriteState()
			{
				highlightedSprite = iconDatabase.GetIconForPath(_componentData.BackgroundHighlightedPath),
				pressedSprite = iconDatabase.GetIconForPath(_componentData.BackgroundPressedPath),
				disabledSprite = iconDatabase.DisabledBackgroundSprite,
			};
		}

		// Disabling sets the images directly; enabling goes through RefreshSprites, which
		// subclasses can extend.
		if (!state)
		{
			BackgroundImage.sprite = _backgroundSpriteState.disabledSprite;
			IconImage.sprite = _iconDefaultSprite;
		}
		else
		{
			RefreshSprites();
		}
	}

	public void InitTooltip(string tooltipTag)
	{
		// While the component data is disabled, the PetsManager tag replaces the tag passed in.
		TooltipTag = _componentData != null && _componentData.IsDisabled ? PetsManager.GetTooltipTag() : tooltipTag;
		// The tooltip component is added only once; later calls only change its translation tag.
		if (!_tooltipInitialized)
		{
			_uiTooltip = Button.gameObject.AddComponent<UiTextTooltip>();
			_tooltipInitialized = true;
		}
		_uiTooltip.TooltipTranslationTag = TooltipTag;
	}

	public BuildingType GetBuildingType()
	{
		if (_componentData == null)
		{
			return BuildingType.None;
		}
		return _componentData.BuildingType;
	}

	public BuildingComponentDataBase GetComponentData()
	{
		return _componentData;
	}


	public string GetCurrentTooltipTag()
	{
		if (_tooltipInitialized && _uiTooltip != null)
		{
			return _uiTooltip.TooltipTranslationTag;
		}
		return string.Empty;
	}

	public void SetTooltipActive(bool state)
	{
		if (_tooltipInitialized)
		{
			_uiTooltip.enabled = state;
		}
	}

	/// <param name="forceGlow"> true means that glow will appear right away, false means that glow will appear on first Up </param>
	public void SetButtonGlowUntilFirstInteraction(bool forceGlow = false)
	{
		// A forced glow appears if none exists yet; a non-forced one appears only while
		// FlashAtFirstAppearance is set and no glow has ever been made.
		if (forceGlow)
		{
			if (_uiGlow == null)
			{
				_uiGlow = Instantiate(UiButtonGlow, ButtonGlowHolder == null ? this.transform : ButtonGlowHolder);
				// First among its siblings, the glow is drawn before, and so behind, the rest of
				// the button.
				_uiGlow.transform.SetAsFirstSibling();
				_isGlowTriggered = true;
			}
		}
		else
		{
			if (FlashAtFirstAppearance && !_isGlowTriggered)
			{
				_uiGlow = Instantiate(UiButtonGlow, ButtonGlowHolder == null ? this.transform : ButtonGlowHolder);
				_uiGlow.transform.SetAsFirstSibling();
				_isGlowTriggered = true;
			}
		}
	}

	public void StopButtonGlow()
	{
		if (_isGlowTriggered)
		{
			if (_uiGlow != null)
			{
				Destroy(_uiGlow);
				_uiGlow = null;
			}
		}
		// Clearing the flag stops later non-forced calls from showing the glow again.
		FlashAtFirstAppearance = false;
	}

	public void SetFlashAtFirstAppearance(bool state)
	{
		FlashAtFirstAppearance = state;
	}
}
