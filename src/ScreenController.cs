/*
 * A lazily created singleton registry that maps each Screens value to its UIScreen. Initialize
 * waits until all enum values are registered, then initializes every screen. It remains
 * uninitialized if any screen reports otherwise, which lets a later call retry them all.
 * ClearScreenEntries empties the map and resets the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Handles screens and screen initialization.
/// </summary>
public class ScreenController : IInitializable
{
    #region Initialization
    private ScreenController()
    {

    }
    private static ScreenController unique;
    public static ScreenController Instance
    {
        get
        {
            if (unique == null)
            {
                unique = new ScreenController();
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
            // The flag is set before the loop and and-ed with each screen's result, so one failed
            // screen leaves the controller uninitialized.
            IsInitialized = true;
            foreach (var screen in entries.Values)
            {
                screen.Initialize();
                IsInitialized &= screen.IsInitialized;
            }
        }
    }
    #endregion

    private readonly int count = Enum.GetValues(typeof(Screens)).Length;
    private readonly Dictionary<Screens, UIScreen> entries = new Dictionary<Screens, UIScreen>();

    public void Add(Screens type, UIScreen screen)
    {
        if (!entries.ContainsKey(type))
        {
            entries.Add(type, screen);
        }
        else
        {
            Debug.LogWarning(this.GetType() + " -> Screen is already added! " + type + " -> " + screen);
        }
    }

    public UIScreen Get(Screens screen)
    {
        if (entries.ContainsKey(screen))
        {
            return entries[screen];
        }
        // An unregistered screen throws rather than returning null.
        throw new Exception("Unable to find the screen! " + screen);
    }

    public void ClearScreenEntries()
    {
        entries.Clear();
        IsInitialized = false;
    }
}
