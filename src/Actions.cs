/*
 * Holds the game's UI actions as shared static delegates, so that buttons and fight events can run
 * them without holding their own references. Each delegate goes straight to the singleton
 * controllers (menus, fight, buildings and resources) through their Instance properties. The win
 * and lose handlers read the two static overlay flags to choose between a blocking overlay, a
 * notification, or skipping the fight timer. Crystals won in fights are first added to an
 * uncommitted counter, and Reset later moves that counter into the Crystal balance.
 */
using CraftClicker.Bonus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
///     This class encapsulates the available actions that can be triggered by certain events,
///     like pressing an UI-Button.
/// </summary>
public static class Actions
{
    /// <summary>
    /// When false, FightWin and FightLose show nothing and skip the fight timer instead. When true,
    /// they show an overlay or a notification, depending on the current screen.
    /// </summary>
    public static bool ShowOverlayWin = true;
    public static bool ShowOverlayLose = true;

    /// <summary>
    ///     Quits the current game
    /// </summary>
    public static readonly UnityAction GameQuit = () => GameController.Instance.EndGame();

    /// <summary>
    ///     Resets the game back to the beginning
    /// </summary>
    public static readonly UnityAction Reset = () =>
                                               {
                                                   // Buildings and the clicker are reset before the
                                                   // crystal step and the resource reset that follow.
                                                   SBuildingsContainer.Instance.SoftReset();
                                                   ClickerController.Instance.Reset();

                                                   // Crystals earned from fights but not yet committed
                                                   // go into the Crystal balance here. The counter is
                                                   // then zeroed so that the same amount cannot be
                                                   // committed a second time.
                                                   GameResources.Add(GameResources.CrystalsUncommitted, GameCurrencies.Crystal, false);
                                                   GameResources.CrystalsUncommitted = 0;

                                                   GameResources.Reset();
                                                   FightController.Instance.Reset();
                                                   BuildingUnlockController.Instance.ResetPerformed();
                                                   SBuildingsContainer.Instance.InitialUpgradeStarRefresh(0);
                                               };

    /// <summary>
    ///     Changes the screen to the dungeon screen
    /// </summary>
    public static readonly UnityAction OpenDungeon = () => MenuController.Instance.SwitchScreen(Screens.City, Screens.Dungeon);

    /// <summary>
    ///     Opens the trap shop screen
    /// </summary>
    public static readonly UnityAction OpenTrapShop = () => MenuController.Instance.OpenScreen(Screens.TrapShop);

    /// <summary>
    ///     Starts a battle
    /// </summary>
    public static readonly UnityAction FightStart =
        () =>
        {
            // The starting level comes from the Crystal Shop building's upgrade value and is cast
            // to int, which drops any fraction: an upgrade value of 3.7 starts the fight at level
            // 3.
            var d = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.CrystalShop).BuildingData;
            FightController.Instance.StartFight((int) Values.Upgrade(ValueMediators.Player, d, Data.UpgradeTypes.CrystalShopStartAtLaterLevel));
        };

    /// <summary>
    ///     Aborts the current battle
    /// </summary>
    public static readonly UnityAction FightAbort = () => FightController.Instance.AbortFight();

    /// <summary>
    ///     Calculates the Crystals that can be obtained for winning and adds them to the player's balance
    /// </summary>
    public static readonly UnityAction FightWin = () =>
                                                  {
                                                      // A current screen of 0 or Fight gets the Win
                                                      // overlay, and crystals are not added on that path.
                                                      // Any other screen gets a notification and the
                                                      // crystals at once. With the overlay turned off,
                                                      // crystals are added and the timer is skipped.
                                                      if (ShowOverlayWin)
                                                      {
                                                          if (MenuController.Instance.CurrentScreen == 0 || MenuController.Instance.CurrentScreen == Screens.Fight)
                                                          {
                                                              MenuController.Instance.ShowOverlay(Overlays.Win);
                                                          }
                                                          else
                                                          {
                                                              MenuController.Instance.ShowNotification(Notifications.Win);
                                                              AddCrystalsFromFight();
                                                          }
                                                      }
                                                      else
                                                      {
                                                          AddCrystalsFromFight();
                                                          FightController.Instance.SkipTimer();
                                                      }
                                                  };

    /// <summary>
    ///     Returns to the city and shows the boss win overlay with the won item.
    /// </summary>
    public static readonly UnityAction<BonusItemData> FightBossWin =
        item =>
        {
            // The current screen is closed and the city is opened before the boss overlay is
            // shown, so the overlay appears on the city screen. The boss is reset only after its
            // item icon has been set.
            BackToFight.Invoke();
            MenuController.Instance.ShowOverlay(Overlays.WinBoss);
            ((UIOverlayWinBoss) OverlayController.Instance.Get(Overlays.WinBoss)).SetItemIcon(item);
            DataMonsterCollection.Instance.ResetBoss();
        };

    /// <summary>
    ///     Shows a notification that the player has lost
    /// </summary>
    public static readonly UnityAction FightLose = () =>
                                                   {
                                                       // Uses the same screen test as FightWin. Losing
                                                       // grants nothing, so the only difference between the
                                                       // paths is which UI appears or whether the timer is
                                                       // skipped.
                                                       if (ShowOverlayLose)
                                                       {
                                                           if (MenuController.Instance.CurrentScreen == 0 || MenuController.Instance.CurrentScreen == Screens.Fight)
                                                           {
                                                               MenuController.Instance.ShowOverlay(Overlays.Repeat);
                                                           }
                                                           else
                                                           {
                                                               MenuController.Instance.ShowNotification(Notifications.Lose);
                                                           }
                                                       }
                                                       else
                                                       {
                                                           FightController.Instance.SkipTimer();
                                                       }
                                                   };

    public static readonly UnityAction SkipTimer = () => FightController.Instance.SkipTimer();

    public static readonly UnityAction BackToFight = () =>
                                                     {
                                                         // Whatever screen is open gets closed before the
                                                         // city opens. If the scene has no Scroller, the
                                                         // scroll step is skipped.
                                                         MenuController.Instance.CloseScreen(MenuController.Instance.CurrentScreen);
                                                         MenuController.Instance.OpenScreen(Screens.City);
                                                         var scroller = Object.FindObjectOfType<Scroller>();
                                                         if (scroller != null)
                                                             scroller.ScrollToTop(0.5f);
                                                     };

    private static void AddCrystalsFromFight()
    {
        // Crystals are computed for one level below the current one: with LevelCurrent at 5, level
        // 4's crystals go into the uncommitted counter, together with the player's crystal bonus.
        var crystals = DataCrystal.GetCrystalsForLevel(FightController.Instance.LevelCurrent - 1, ValueMediators.Player.GetBonusCrystals());
        GameResources.CrystalsUncommitted += crystals;
    }
}
