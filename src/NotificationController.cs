/*
 * A lazily created singleton registry that maps each Notifications value to its UINotification.
 * Initialize does nothing until every enum value has an entry. It then initializes all entries and
 * stays uninitialized if any of them reports that it is not, so a later call retries them all.
 * ClearNotificationEntries empties the registry so registration can start over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Handles notifications and initialization of them.
/// </summary>
public class NotificationController : IInitializable
{
    #region Initialization
    private NotificationController()
    {

    }
    private static NotificationController unique;
    public static NotificationController Instance
    {
        get
        {
            if (unique == null)
            {
                unique = new NotificationController();
            }
            return unique;
        }
    }

    public bool IsInitialized
    {
        get;
        set;
    }

    public void Initialize()
    {
        if (!IsInitialized && entries.Count == count)
        {
            IsInitialized = true;
            foreach (var notification in entries.Values)
            {
                notification.Initialize();
                IsInitialized &= notification.IsInitialized;
            }
        }
    }
    #endregion

    private readonly int count = Enum.GetValues(typeof(Notifications)).Length;
    private readonly Dictionary<Notifications, UINotification> entries = new Dictionary<Notifications, UINotification>();

    public void Add(Notifications type, UINotification notification)
    {
        // A duplicate type keeps the first notification and only logs a warning.
        if (!entries.ContainsKey(type))
        {
            entries.Add(type, notification);
        }
        else
        {
            Debug.LogWarning(this.GetType() + " -> Notification already exists! " + type);
        }
    }

    public UINotification Get(Notifications type)
    {
        if (entries.ContainsKey(type))
        {
            return entries[type];
        }
        // Asking for an unregistered type throws instead of returning null.
        throw new Exception("Unable to find the Notification! " + type);
    }

    public void ClearNotificationEntries()
    {
        entries.Clear();
        IsInitialized = false;
    }
}
