/*
 * Asset that maps each notification type to its text or tooltip tag, icon, audio and display
 * options, in separate lists for general and bastion notifications. Both lookups scan their list
 * in order and return the first entry with the requested type, or log the miss and return null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BastionNotificationData
{
    public BastionNotificationType NotificationType;
    public string TextTag;
    public Sprite Icon;
    public AudioClip AudioClip;
}

/// <summary>
/// Runtime record, not marked serializable, of a notification's type, where it happened and the
/// character and item involved.
/// </summary>
public class DelayedNotificationData
{
    public NotificationType NotificationType;
    public Transform WhereEventHappened;
    public Character Character;
    public Item Item;
}

[Serializable]
public class NotificationData
{
    public NotificationType NotificationType;
    public NotificationLocation Location;
    public string TooltipTag;
    public Sprite Icon;
    public AudioClip AudioClip;
    public bool Alert;
    public bool OnlyOneNotificationAtTime;
}

[CreateAssetMenu(fileName = "NotificationsDatabase", menuName = "NotificationsDatabase")]
public class NotificationsDatabase : ScriptableObject
{
    public AudioClip DefaultClip;
    public List<NotificationData> NotificationsData;
    public List<BastionNotificationData> BastionNotificationsData;

    /// <summary>
    /// Duplicate types are allowed in the list, but only the first one is ever returned; callers
    /// must handle null.
    /// </summary>
    public NotificationData GetNotificationData(NotificationType eventType)
    {
        for (int i = 0; i < NotificationsData.Count; i++)
        {
            if (NotificationsData[i].NotificationType == eventType)
            {
                return NotificationsData[i];
            }
        }
        Debug.LogFormat("Can't find notification with type {0}", eventType);
        return null;
    }
    public BastionNotificationData GetNotificationData(BastionNotificationType eventType)
    {
        for (int i = 0; i < BastionNotificationsData.Count; i++)
        {
            if (BastionNotificationsData[i].NotificationType == eventType)
            {
                return BastionNotificationsData[i];
            }
        }
        Debug.LogFormat("Can't find notification with type {0}", eventType);
        return null;
    }
}
