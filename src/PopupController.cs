/*
 * A lazily created singleton registry that maps each Popups value to its UIPopup. Initialize runs
 * only once every enum value is registered. It initializes each popup and is left uninitialized if
 * any popup reports failure, so a later call tries them all again. ClearPopupEntries empties the
 * map and allows re-registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Handles popups and initialization of them.
/// </summary>
public class PopupController : IInitializable
{
    #region Initialization
    private PopupController()
    {

    }
    private static PopupController unique;
    public static PopupController Instance
    {
        get
        {
            if (unique == null)
            {
                unique = new PopupController();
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
            foreach (var popup in entries.Values)
            {
                popup.Initialize();
                IsInitialized &= popup.IsInitialized;
            }
        }
    }
    #endregion

    /// <summary>
    /// The number of enum values; Initialize compares the entry count against it.
    /// </summary>
    private readonly int count = Enum.GetValues(typeof(Popups)).Length;
    private readonly Dictionary<Popups, UIPopup> entries = new Dictionary<Popups, UIPopup>();

    public void Add(Popups type, UIPopup popup)
    {
        // A repeated type keeps the first popup and logs a warning.
        if (!entries.ContainsKey(type))
        {
            entries.Add(type, popup);
        }
        else
        {
            Debug.LogWarning(this.GetType() + " -> Popup already exists! " + type);
        }
    }

    public UIPopup Get(Popups type)
    {
        if (entries.ContainsKey(type))
        {
            return entries[type];
        }
        throw new Exception("Unable to find the popup! " + type);
    }

    public void ClearPopupEntries()
    {
        entries.Clear();
        IsInitialized = false;
    }
}
