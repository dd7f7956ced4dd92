/*
 * Shows notification buttons in a horizontal holder and reuses an existing button by pinging it,
 * rather than adding a duplicate. Notifications can be added now, after a delay through a
 * coroutine, or queued and added when a new day starts. Game mode changes move the holder's left
 * edge, and during night choices the whole holder is hidden. After every add, delete or
 * reposition, the layout spacing is recomputed, shrinking gaps when the buttons no longer fit.
 * Buttons are tracked in a dictionary keyed by an increasing id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class UiNotificationsManager : MonoBehaviour, ILoadBalancerTick {
    public UiNotificationButton UiNotificationButtonPrefab;
    public RectTransform NotificationsHolder;
    public HorizontalLayoutGroup HorizontalLayoutGroup;
    public NotificationsDatabase NotificationsDB;

    /// <summary>
    /// Only incremented, so ids are never reused within one manager.
    /// </summary>
    private int _idGenerator;
    private readonly Dictionary<int, UiNotificationButton> _uiButtons = new Dictionary<int, UiNotificationButton>();
    private readonly List<DelayedNotificationData> _delayedNotifications = new List<DelayedNotificationData>();
    private int _loadBalancerId;
    private const float _baseSpacing = 23.5f;
    private const float _dayHolderOffsetX = 610f;
    private const float _dayHolderOffsetXPerCharacterCard = 70f;
    private const float _scavengeHolderOffsetX = 800f;

    /// <summary>
    /// Registers with the load balancer here and unregisters in OnDestroy.
    /// </summary>
    private void Start() {
        AddLoadBalancerTick();
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, true, SetHolderAtNight);
        // Leaving scavenge mode goes back to the day position, which depends on the number of
        // character cards.
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, false, TrySetDayHolder);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, ()=> { NotificationsSetActive(false); });
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, false, ()=> { NotificationsSetActive(true); });
        // Queued day-start notifications are flushed by this low-priority new-day action.
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Low, AddNotificationsOnDayStart);
    }

    private void AddNotificationsOnDayStart() {
        // Each queued entry is added with no delay, and the queue is cleared after the loop.
        for (int i = 0; i < _delayedNotifications.Count; i++) {
            DelayedNotificationData data = _delayedNotifications[i];
            TryAddNewNotification(data.NotificationType, data.WhereEventHappened, data.Character, data.Item);
        }
        _delayedNotifications.Clear();
    }

    private void OnDestroy() {
        RemoveLoadBalancerTick();
    }

    private void SetHolderAtNight() {
        NotificationsHolder.offsetMin = new Vector2(_scavengeHolderOffsetX, NotificationsHolder.offsetMin.y);
        SetNotificationsSpacing();
    }

    public void ClearAllNotifications() {
        // Copied to a list first because each delete removes its entry from the dictionary being
        // walked.
        List<UiNotificationButton> buttons = _uiButtons.Values.ToList();
        for (int i = 0; i < buttons.Count; i++) {
            DeleteUiNotificationButton(buttons[i]);
        }
    }

    public void OnCharacterCardsChanged() {
        TrySetDayHolder();
    }

    /// <summary>
    /// Moves the holder only in CASTLE mode, but always respaces. Example: 3 character cards give
    /// (3 - 1) * 70 = 140, so the left offset is 610 + 140 = 750.
    /// </summary>
    private void TrySetDayHolder() {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE)) {
            int count = UiManager.Instance.UiCharacterPanel.GetCharacterCardsCount();
            float offsetX = (count - 1) * _dayHolderOffsetXPerCharacterCard;
            NotificationsHolder.offsetMin = new Vector2(_dayHolderOffsetX + offsetX, NotificationsHolder.offsetMin.y);
        }
        SetNotificationsSpacing();
    }

    private void NotificationsSetActive(bool state) {
        NotificationsHolder.gameObject.SetActive(state);
    }

    public void UpdateTick() {
    }

    private void FindProperParent(bool isAlarm, out Transform uiParent, ref int transformChildIndex) {
        uiParent = NotificationsHolder;
    }

    private void SpawnInfoButton(out UiNotificationButton uiEventInfoButton, Transform uiEventInfoButtonParent) {
        uiEventInfoButton = Instantiate(UiNotificationButtonPrefab, uiEventInfoButtonParent);
        // Placed first among the holder's children, so the newest button comes first in the
        // layout.
        uiEventInfoButton.ThisRect.SetAsFirstSibling();
    }

    private IEnumerator AddNotificationWithDelay(NotificationType notificationType, Transform whereEventHappened = null, Character character = null, Item item = null, float delay = 0) {
        // After the wait the add is called with no delay, so it runs at once instead of scheduling
        // again.
        yield return new WaitForSeconds(delay);
        TryAddNewNotification(notificationType, whereEventHappened, character, item);
    }

    /// <summary>
    /// prevent notifications from jumping out of the card
    /// because we want them to be shown on the same spot (being visible from the start of the day)
    /// we delay them after updating on day start
    /// </summary>
    /// <param name="notificationType"></param>
    /// <param name="whereEventHappened"></param>
    /// <param name="character"></param>
    /// <param name="item"></param>
    public void TryAddNotificationOnStartNewDay(NotificationType notificationType, Transform whereEventHappened = null, Character character = null, Item item = null) {
        // Only queued here; nothing is shown until the next new-day action runs
        // AddNotificationsOnDayStart.
        DelayedNotificationData delayedNotification = new DelayedNotificationData {
            NotificationType = notificationType,
            WhereEventHappened = whereEventHappened,
            Character = character,
            Item = item
        };
        _delayedNotifications.Add(delayedNotification);
    }

    public UiNotificationButton TryAddNewNotification(NotificationType notificationType, Transform whereEventHappened = null, Character character = null, Item item = null, float delay = 0) {
        // A delayed add returns null because the button does not exist yet.
        if (delay > 0) {
            StartCoroutine(AddNotificationWithDelay(notificationType, whereEventHappened, character, item, delay));
            return null;
        }
        NotificationData notificationData = NotificationsDB.GetNotificationData(notificationType);
        UiNotificationButton uiAlreadyExist = null;

        // For one-at-a-time types that are already visible, any button of the same type is reused.
        // Otherwise a match also needs the same transform and character; the item is not compared.
        if (notificationData.OnlyOneNotificationAtTime && IsNotificationVisibile(notificationData.NotificationType))
            uiAlreadyExist = _uiButtons.Where(x => x.Value.EventInfoType == notificationType).Select(x => x.Value).FirstOrDefault();
        else
            uiAlreadyExist = _uiButtons.Where(x => x.Value.EventInfoType == notificationType && x.Value.WhereEventHappenTransform == whereEventHappened && x.Value.Character == character).Select(x => x.Value).FirstOrDefault();

        if (uiAlreadyExist != null) {
            Debug.LogFormat("[Notifications] pinging current event: {0}", notificationType);
            // A matching button is pinged again and returned instead of adding another.
            uiAlreadyExist.StopCoroutine(uiAlreadyExist.PingButton());
            uiAlreadyExist.StartCoroutine(uiAlreadyExist.PingButton());

            return uiAlreadyExist;
        } else {
            Debug.LogFormat("[Notifications] new event: {0}", notificationType);

            UiNotificationButton uiButton = null;
            // Bastion notifications are dropped, and null returned, while the bastion is locked.
            if (notificationData.Location == NotificationLocation.Bastion && !BastionManager.IsBastionUnlocked)
                return uiButton;

          
            int newId = _idGenerator++;

            SpawnInfoButton(out uiButton, NotificationsHolder);
            uiButton.Init(notificationData, whereEventHappened, character, item, newId);
            _uiButtons.Add(newId, uiButton);
            if (notificationData.AudioClip != null) {
                StaticTagFinder.AudioController.PlayInterfaceSound(notificationData.AudioClip);
            }
            SetNotificationsSpacing();
            return uiButton;
        }
    }

    private bool IsNotificationVisibile(NotificationType type) {
        foreach (KeyValuePair<int, UiNotificationButton> pair in _uiButtons) {
            // Skips destroyed buttons, which compare equal to null in Unity.
            if (pair.Value != null && pair.Value.EventInfoType == type) {
                return true;
            }
        }
        return false;
    }

    public void DeleteUiNotificationButton(UiNotificationButton uiButton) {
        if (uiButton != null) {
            // The dictionary entry is removed at once, so the respacing below no longer counts
            // this button even though the object is destroyed later.
            Destroy(uiButton.gameObject);
            _uiButtons.Remove(uiButton.Id);
            SetNotificationsSpacing();
        }
    }

    private void SetNotificationsSpacing() {
        int notifications = _uiButtons.Count;

        float singleWidth = UiNotificationButtonPrefab.ThisRect.GetWidth();
        // Example: 3 buttons of width 100 need 300 + 23.5 * 2 = 347. With none, the result is
        // -23.5.
        float widthNeeded = singleWidth * notifications +  _baseSpacing * (notifications - 1);
        float currentWidth = NotificationsHolder.GetWidth();
        // When the buttons do not fit, the layout overlaps them with negative spacing and lets it
        // size their widths. Otherwise it keeps the base gap and their own widths.
        if (widthNeeded > currentWidth) {
            HorizontalLayoutGroup.spacing = -20;
            HorizontalLayoutGroup.childForceExpandWidth = true;
            HorizontalLayoutGroup.childControlWidth = true;
        } else {
            HorizontalLayoutGroup.spacing = _baseSpacing;
            HorizontalLayoutGroup.childForceExpandWidth = false;
            HorizontalLayoutGroup.childControlWidth = false;
        }
    }

    public void RemoveLoadBalancerTick() {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick() {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId() {
        return _loadBalancerId;
    }

}
