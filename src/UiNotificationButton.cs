/*
 * Drives one on-screen notification icon: Init fills its tooltip, icon and target, and hovering
 * scales it up and back down. A right click plays the dismiss animation and then asks the
 * notifications manager to delete it; a left click acts on the notification's location by opening
 * a panel or centring the camera. Scaling is polled through the load balancer, which calls
 * UpdateTick while the button is registered between Start and OnDestroy. PingButton is a coroutine
 * the caller starts to flash the icon darker and back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiNotificationButton : UiBaseObject, IPointerEnterHandler, IPointerExitHandler, ILoadBalancerTick, IPointerUpHandler, IPointerDownHandler
{
    public Image Image;
    public UiNotificationTooltip UiTooltip;
    public RectTransform ThisRect;
    public RectTransform ButtonHolderRect;
    public NotificationButtonAnimation NotificationAnimation;

    public Transform WhereEventHappenTransform;
    public Character Character;

    public NotificationType EventInfoType;

    public LayoutElement LayoutElement;

    public Image AlarmImage;

    public int Id { get; private set; }

    /// <summary>
    /// Hover scale grows toward AlarmScale at OnMouseScaleMultiplier per second of unscaled time,
    /// so going from 1.0 to 1.3 takes about 0.1 s.
    /// </summary>
    const float AlarmScale = 1.3f;

    const float NormalScale = 1f;

    const float OnMouseScaleMultiplier = 3f;

    bool _isPointerOnButton;

    /// <summary>
    /// Registration handle from the load balancer, returned by GetId and used again to unregister.
    /// </summary>
    int _loadBalancerId;

    bool _addedToLoadBalancer;

    /// <summary>
    /// Ping steps each colour channel by 0.051 every 0.01 s of real time.
    /// </summary>
    const float _pingColorTick = 0.051f;
    const float _pingTimeTick = 0.01f;

    bool _reachedPingColor;

    NotificationData _notificationData;

    /// <summary>
    /// Grey turning point of the ping; only its red channel is compared.
    /// </summary>
    Color _pingColor = new Color(0.7058824f, 0.7058824f, 0.7058824f);

    void Start()
    {
        AddLoadBalancerTick();
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    void OnDestroy()
    {
        RemoveLoadBalancerTick();
        UnubsribeFromDisabler();
    }

    //  Needed for animation
    void OnDestroyEvent()
    {
        // Runs only as the callback NotificationAnimation calls once its width shrink finishes.
        StaticTagFinder.UiNotificationsManager.DeleteUiNotificationButton(this);
    }

    /// <summary>
    /// Called by the load balancer instead of Update, while registered.
    /// </summary>
    public void UpdateTick()
    {
        CheckForPointerOverButton();
    }

    private void CheckForPointerOverButton()
    {
        if (_isPointerOnButton)
        {
            if (transform.localScale.x < AlarmScale)
            {
                // Unscaled time keeps hover scaling working while the game is paused; the result
                // is clamped so it stops exactly at AlarmScale.
                float scale = transform.localScale.x + Time.unscaledDeltaTime * OnMouseScaleMultiplier; ;

                if (scale > AlarmScale)
                {
                    scale = AlarmScale;
                }

                transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        else
        {
            if (transform.localScale.x > NormalScale)
            {
                // Mirrors the growth above, clamped at NormalScale so the button ends at its exact
                // size.
                float scale = transform.localScale.x - Time.unscaledDeltaTime * OnMouseScaleMultiplier; ;

                if (scale < NormalScale)
                {
                    scale = NormalScale;
                }

                transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release only acts if the pointer is still over the button, so dragging off cancels the
        // click.
        if (_isPointerOnButton == false) return;

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            StaticTagFinder.AudioController.PlayCloseButtonClickSoundEffect();

            NotificationAnimation.InitDestroyAnimation(OnDestroyEvent);
        }
        else
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                switch (_notificationData.Location)
                {
                    case NotificationLocation.Bastion:
                        {
                            // With a window open, only the bastion window itself counts as a valid
                            // click; otherwise the panel opens only in castle mode.
                            if (StaticTagFinder.WindowsManager.IsAnyWindowOpen())
                            {
                                if (!StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen())
                                {
                                    StaticTagFinder.AudioController.PlayErrorSound();
                                }
                                else
                                {
                                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                                }
                            }
                            else
                            {
                                if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
                                {
                                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                                    StaticTagFinder.BastionManager.OpenBastionPanel();
                                }
                                else
                                {
                                    StaticTagFinder.AudioController.PlayErrorSound();
                                }
                            }
                            break;
                        }
                    case NotificationLocation.Building:
                        {
                            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();

                            // Building and character targets are optional; without one only the
                            // click sound plays.
                            if (WhereEventHappenTransform != null)
                            {
                                StaticTagFinder.CameraSystem.CenterOnPosition(WhereEventHappenTransform.position);
                            }
                            break;
                        }
                    case NotificationLocation.Character:
                        {
                            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                            if (Character != null)
                            {
                                StaticTagFinder.CameraSystem.CenterOnPosition(Character.Transform.position);
                            }
                            break;
                        }
                    case NotificationLocation.Inventory:
                        {
                            // With a window open, only a window using the common inventory gives a
                            // click sound; with none open, the common inventory or the scavenger's
                            // backpack opens depending on the game mode.
                            if (StaticTagFinder.WindowsManager.IsAnyWindowOpen())
                            {
                                if (StaticTagFinder.WindowsManager.IsAnyWindowOpenedWithCommonInventory(null))
                                {
                                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                                }
                                else
                                {
                                    StaticTagFinder.AudioController.PlayErrorSound();
                                }
                            }
                            else
                            {
                                if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.COMMON_INVENTORY_USES))
                                {
                                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                                    StaticTagFinder.CommonInventory.OpenCommonInventory(false, false);
                                }
                                else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge))
                                {
                                    StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                                    StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.OpenBackpack();
                                }
                                else
                                {
                                    StaticTagFinder.AudioController.PlayErrorSound();
                                }
                            }
                            break;
                        }
                    case NotificationLocation.None:
                        StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                        break;
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isPointerOnButton = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerOnButton = false;
    }

    /// <summary>
    /// Character names and item names share the '#' placeholder: the character replaces only the
    /// first '#', then the item replaces every '#' left. With both given and a tooltip "# found #",
    /// the result is "&lt;character&gt; found &lt;item&gt;"; with a single '#', the item is not
    /// inserted.
    /// </summary>
    public void Init(NotificationData eventData, Transform whereEventHappened, Character character, Item item, int generatedId)
    {
        _notificationData = eventData;
        Id = generatedId;
        string tooltip = LanguageManager.Translate(eventData.TooltipTag);

        if (character != null)
        {
            int index = tooltip.IndexOf('#');
            if (index >= 0)
                tooltip = tooltip.Remove(index, 1).Insert(index, LanguageManager.Translate(character.NameTag));
        }

        if (item != null)
        {
            tooltip = tooltip.Replace("#", LanguageManager.Translate(item.Name));
        }

        EventInfoType = eventData.NotificationType;
        WhereEventHappenTransform = whereEventHappened;
        Image.sprite = eventData.Icon;
        Character = character;

        UiTooltip.Init(eventData, tooltip);

        WantToBeActive = true;
        ChangeActivity();
    }

    public void RemoveLoadBalancerTick()
    {
        // Unregisters only if AddLoadBalancerTick registered first.
        if (_addedToLoadBalancer)
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        if (!_addedToLoadBalancer)
        {
            _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
            _addedToLoadBalancer = true;
        }
    }

    /// <summary>
    /// Returns the load balancer handle, not the notification Id set in Init.
    /// </summary>
    public int GetId()
    {
        return _loadBalancerId;
    }

    /// <summary>
    /// Starting from white, six steps reach red 0.694, which is at or below 0.706, then six steps
    /// climb back to 1.0, so one ping takes at least twelve waits. Only red is tested, and each new
    /// Color has alpha 1.
    /// </summary>
    public IEnumerator PingButton()
    {
        _reachedPingColor = false;

        while (true)
        {
            if (_reachedPingColor == false)
            {
                Image.color = new Color(Image.color.r - _pingColorTick, Image.color.g - _pingColorTick, Image.color.b - _pingColorTick);
                if (Image.color.r <= _pingColor.r)
                {
                    _reachedPingColor = true;
                }
                yield return new WaitForSecondsRealtime(_pingTimeTick);
            }
            else
            {
                Image.color = new Color(Image.color.r + _pingColorTick, Image.color.g + _pingColorTick, Image.color.b + _pingColorTick);
                if (Image.color.r >= Color.white.r)
                {
                    break;
                }
                yield return new WaitForSecondsRealtime(_pingTimeTick);
            }
        }
    }
}
