/*
 * A lazily created singleton registry that maps each Overlays value to its UIOverlay. Initialize
 * waits until every enum value has an entry, then initializes all of them. It ends up initialized
 * only if each overlay reports success; otherwise a later call retries them. ClearOverlayEntries
 * resets the registry for new registrations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Handles overlays and initialization of them.
/// </summary>
public class OverlayController : IInitializable
{
    #region Initialization
    private OverlayController()
    {

    }
    private static OverlayController unique;
    public static OverlayController Instance
    {
        get
        {
            if (unique == null)
            {
                unique = new OverlayController();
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
            // Starting from Count != 0 means an empty registry, which is possible when Overlays
            // has no values, never counts as initialized.
            IsInitialized = entries.Count != 0;
            foreach (var overlay in entries.Values)
            {
                overlay.Initialize();
                IsInitialized &= overlay.IsInitialized;
            }
        }
    }
    #endregion

    private readonly int count = Enum.GetValues(typeof(Overlays)).Length;
    private readonly Dictionary<Overlays, UIOverlay> entries = new Dictionary<Overlays, UIOverlay>();

    public void Add(Overlays type, UIOverlay overlay)
    {
        // Duplicates keep the first overlay and are only logged.
        if (!entries.ContainsKey(type))
        {
            entries.Add(type, overlay);
        }
        else
        {
            Debug.LogWarning(this.GetType() + " -> Overlay already exists! " + type + " -> " + overlay);
        }
    }

    public UIOverlay Get(Overlays type)
    {
        if (entries.ContainsKey(type))
        {
            return entries[type];
        }
        throw new Exception("Unable to find the overlay! " + type);
    }

    public void ClearOverlayEntries()
    {
        entries.Clear();
        IsInitialized = false;
    }
}
