/*
 * Lazily created singleton that owns a fixed static list of clickers: resource clickers for gold,
 * gems, wood and stone, plus one fight clicker. It passes initialize, reset and click-disable
 * calls to each of them in turn. Initialize reports success only when every clicker initialized,
 * and it starts the drive only on resource clickers that did. Lookups scan the list by type or by
 * currency.
 */
using System;
using System.Collections.Generic;
using CraftClicker.Monster;
using UnityEngine;

public class ClickerController : IInitializable
{
    public bool IsInitialized { get; set; }

    #region Singleton

    /// <summary>
    /// Gets the single instance of the controller
    /// </summary>
    public static ClickerController Instance
    {
        get
        {
            if (unique == null)
            {
                unique = new ClickerController();
            }

            return unique;
        }
    }

    #endregion

    private static ClickerController unique;

    /// <summary>
    /// Built once, when the class is first used, and shared across all access to the singleton.
    /// </summary>
    private static readonly List<Clicker> clickers = new List<Clicker>()
    {
        new ResourceClicker(GameCurrencies.Gold),
        new ResourceClicker(GameCurrencies.Gems),
        new ResourceClicker(GameCurrencies.Wood),
        new ResourceClicker(GameCurrencies.Stone),
        new FightClicker()
    };

    private FightClicker fightClicker;
    /// <summary>
    /// Scans the list on first access and caches the match; it stays null and rescans on each call
    /// if the list has no FightClicker.
    /// </summary>
    public FightClicker FightClicker
    {
        get
        {
            if (fightClicker == null)
            {
                foreach (Clicker c in clickers)
                {
                    if (c is FightClicker)
                    {
                        fightClicker = (FightClicker) c;
                    }
                }
            }
            return fightClicker;
        }
    }

    public void Initialize()
    {
        if (!IsInitialized)
        {
            try
            {
                // Starts at true and is ANDed with each clicker's result, so one failure leaves it
                // false and a later call reruns Initialize on every clicker, including those that
                // already succeeded.
                IsInitialized = true;

                foreach (Clicker c in clickers)
                {
                    c.Initialize();
                    IsInitialized &= c.IsInitialized;

                    if (c.IsInitialized && c is ResourceClicker)
                    {
                        c.EnableDrive();
                    }
                }
            }
            catch (Exception)
            {
                // An exception from any clicker skips the remaining ones and marks the whole
                // controller uninitialized.
                IsInitialized = false;
            }
        }
    }

    public ResourceClicker GetResourceClicker(GameCurrencies currency)
    {
        foreach (Clicker c in clickers)
        {
            if (c is ResourceClicker
                && ((ResourceClicker) c).ProducedCurrency == currency)
            {
                return c as ResourceClicker;
            }
        }
        // Any currency without its own resource clicker in the list ends here.
        throw new Exception("Unable to find associated clicker for given currency! " + currency);
    }

    public void Reset()
    {
        foreach (Clicker c in clickers)
        {
            c.Reset();
        }
    }

    public void DisableClickingForAll()
    {
        foreach (Clicker c in clickers)
        {
            c.SetClickingEnabled(false);
        }
    }
}
