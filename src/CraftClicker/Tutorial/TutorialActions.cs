/*
 * Maps tutorial step names to the game-state changes each step needs. TutorialController runs an
 * Activate entry when it activates a step of that name. When it loads a save, it maps the saved
 * step to its fallback step and runs that step's Fallback entry before activating it. Entries
 * reset or grant currencies, set building upgrade levels, enable or disable fight damage, start,
 * pause or abort fights, switch screens and scroll the view. A step without an entry gets no extra
 * action, and private helpers hold the shared screen, scroll, resource and building logic.
 */
namespace CraftClicker.Tutorial {
    using System.Collections.Generic;
    using Alvario.Modules.Core;
    using UnityEngine;
    using UnityEngine.Events;

    static class TutorialActions {

        /// <summary>
        /// Both tables are filled once in this static constructor, so they are complete by the time
        /// the controller first reads either field.
        /// </summary>
        static TutorialActions() {
            Activate = new Dictionary<string, UnityAction>() {
                {
                    "helloUser",
                    delegate {
                        // The opening step sets resources, fight level and buildings back to their
                        // start and then scrolls to the middle of the view.
                        GameResources.Reset();
                        FightController.Instance.LevelCurrent = 1;
                        SBuildingsContainer.Instance.SoftReset();
                        ScrollTo(0.5f);
                    }
                }, {
                    "showMonsters",
                    delegate {
                        ScrollTo(1);
                    }
                }, {
                // Fight 1
                    "firstFight",
                    delegate {
                        // In the first fight only the player has damage enabled and both end
                        // overlays are switched off. The later fight steps enable damage on both
                        // sides.
                        Actions.ShowOverlayWin = false;
                        Actions.ShowOverlayLose = false;
                        ResetHealth();
                        ClickerController.Instance.FightClicker.SetClickingEnabled(true);
                        ClickerController.Instance.FightClicker.Player.EnableDamage();
                        ClickerController.Instance.FightClicker.Enemy.DisableDamage();
                    }
                }, {
                // Show first level congratulations
                    "firstCongrats",
                    delegate {
                        // Pausing keeps the fight frozen while the congratulation text is shown.
                        FightController.Instance.Pause();
                    }
                }, {
                // Proceed fightning until a reward is desireable
                    "nextFights",
                    delegate {
                        // Unlike firstFight, the enemy can deal damage here too, and level 1 is
                        // started explicitly. The win overlay is shown but the lose overlay stays
                        // suppressed.
                        ResetHealth();
                        ClickerController.Instance.FightClicker.SetClickingEnabled(true);
                        ClickerController.Instance.FightClicker.Player.EnableDamage();
                        ClickerController.Instance.FightClicker.Enemy.EnableDamage();
                        FightController.Instance.StartFight(1);
                        Actions.ShowOverlayWin = true;
                        Actions.ShowOverlayLose = false;
                    }
                }, {
                // Abort the fight and comfort the player
                    "comfortUser",
                    delegate {
                        // The lose overlay is switched on before the fight is aborted and the view
                        // returns to position 0.
                        Actions.ShowOverlayLose = true;
                        FightController.Instance.AbortFight();
                        ScrollTo(0);
                    }
                }, {
                // Show the gold mine within the city
                    "showGoldMine",
                    delegate {
                        OpenCity();
                        ScrollTo(0);
                    }
                }, {
                // Offer the stone pit unlock
                    "unlockStonePitArrow",
                    delegate {
                        // Each buy step sets UpgradeTimesCount to 1, as buyWall, buyLumberjack and
                        // buyArchers do as well.
                        UIScreen.UpgradeTimesCount = 1;
                        var building = SBuildingsContainer.Instance.GetBuildingAssociatedToScreen(Screens.ClickerStone);
                        // The result of ShowPopup is cast with 'as', so a popup of another type
                        // becomes null and Setup throws. The controller catches that and retries
                        // the step on later ticks.
                        var popup = (MenuController.Instance.ShowPopup(Popups.Pay) as UIPopupPay);
                        // Confirming the popup buys the stone pit unlock, then switches from
                        // whatever screen is current to the stone clicker.
                        popup.Setup(building.Unlock, () => {
                            building.Unlock.Buy();
                            MenuController.Instance.SwitchScreen(MenuController.Instance.CurrentScreen, Screens.ClickerStone);
                        }, true);
                        popup.SetTitle("popup_UnlockBuildingTitle");
                    }
                }, {
                // Show wall
                    "showWall",
                    delegate {
                        ScrollTo(0.75f);
                    }
                }, {
                // Buy wall
                    "buyWall",
                    delegate {
                        UIScreen.UpgradeTimesCount = 1;
                        // This sets the player's currencies to the wall's unlock price, but only
                        // when the wall cannot already be bought.
                        AddRequiredResources(BuildingTypes.Wall);
                    }
                }, {
                // Fight level 1 again
                    "fightsAfterWallUpgrade",
                    delegate {
                        ResetHealth();
                        ClickerController.Instance.FightClicker.SetClickingEnabled(true);
                        // FightClicker.Reset is called in addition to the steps done in
                        // nextFights.
                        ClickerController.Instance.FightClicker.Reset();
                        ClickerController.Instance.FightClicker.Player.EnableDamage();
                        ClickerController.Instance.FightClicker.Enemy.EnableDamage();
                        FightController.Instance.StartFight(1);
                        Actions.ShowOverlayWin = true;
                        Actions.ShowOverlayLose = false;
                    }
                }, {
                // Wait for the player until good resources are collected
                    "desireBetterAttack",
                    delegate {
                        FightController.Instance.AbortFight();
                    }
                }, {
                // Lumberjack intro
                    "tryToOpenLumberjack",
                    delegate {
                        OpenCity();
                        ScrollTo(0);
                    }
                }, {
                // Buy lumberjack
                    "buyLumberjack",
                    delegate {
                        UIScreen.UpgradeTimesCount = 1;
                        AddRequiredResources(BuildingTypes.Lumberjack);
                    }
                }, {
                // Explain lumberjack
                    "closeLumberjack",
                    delegate {
                        OpenClicker(Screens.ClickerWood);
                    }
                }, {
                // Show archers academy
                    "showArchers",
                    delegate {
                        ScrollTo(0.25f);
                    }
                }, {
                // Buy archers academy
                    "buyArchers",
                    delegate {
                        UIScreen.UpgradeTimesCount = 1;
                        AddRequiredResources(BuildingTypes.ArchersAcademy);
                    }
                }, {
                    // Small guide to show attack bar
                    "showFightAfterArchersUpgrade",
                    delegate {
                        // The fight level is capped at 6, so level 8 drops to 6 while level 3
                        // stays at 3.
                        FightController.Instance.LevelCurrent = Mathf.Min(FightController.Instance.LevelCurrent, 6);
                        Actions.ShowOverlayLose = false;
                        ScrollTo(1);
                    }
                }, {
                // Fight last level
                    "fightsAfterArchersUpgrades",
                    delegate {
                        // Health and damage are prepared here, but no fight is started, unlike the
                        // earlier fight steps.
                        ResetHealth();
                        ClickerController.Instance.FightClicker.SetClickingEnabled(true);
                        ClickerController.Instance.FightClicker.Reset();
                        ClickerController.Instance.FightClicker.Player.EnableDamage();
                        ClickerController.Instance.FightClicker.Enemy.EnableDamage();
                    }
                }, {
                // End of base tutorial: Show overlay to proceed or pause
                    "baseTutorialEnd",
                    delegate {
                        // Both overlays are enabled while the fight is paused, so either result
                        // can be offered.
                        Actions.ShowOverlayWin = true;
                        Actions.ShowOverlayLose = true;
                        FightController.Instance.Pause();
                    }
                }, {
                // Collect crystals: restart the fight and set the tutorial reset price
                    "collectCrystals",
                    delegate {
                        // The entities are reinitialized before their health is reset, and the
                        // fight restarts at the current level instead of level 1.
                        ClickerController.Instance.FightClicker.InitializeEntities();
                        ResetHealth();
                        ClickerController.Instance.FightClicker.SetClickingEnabled(true);
                        ClickerController.Instance.FightClicker.Reset();
                        ClickerController.Instance.FightClicker.Player.EnableDamage();
                        ClickerController.Instance.FightClicker.Enemy.EnableDamage();
                        FightController.Instance.StartFight(FightController.Instance.LevelCurrent);
                        var evaluator = ModuleManager.GetModule<Alvario.Modules.FormulaEvaluator.IFormulaEvaluatorModule>();
                        var crystals = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Crystal);
                        // The crystal building's unlock is replaced with a single gold price taken
                        // from the tutorial formula. endAfterFirstReset swaps it back to the
                        // regular formula.
                        crystals.Unlock = new UnlockInformation(crystals.BuildingType.ToString(), new PriceInformation[] { new PriceInformation(GameCurrencies.Gold, evaluator.Evaluate("gameResetPriceGoldTutorial")) });
                    }
                }, {
                    // Show some gold for reset
                    "goldForReset",
                    delegate {
                        ScrollTo(1);
                        FightController.Instance.AbortFight();
                    }
                }, {
                    // Click crystals
                    "clickCrystal",
                    delegate {
                        OpenCity();
                        FightController.Instance.AbortFight();
                        ScrollTo(.35f);
                    }
                }, {
                    // Restore the regular reset price
                    "endAfterFirstReset",
                    delegate {
                        var evaluator = ModuleManager.GetModule<Alvario.Modules.FormulaEvaluator.IFormulaEvaluatorModule>();
                        var crystals = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Crystal);
                        crystals.Unlock = new UnlockInformation(crystals.BuildingType.ToString(), new PriceInformation[] { new PriceInformation(GameCurrencies.Gold, evaluator.Evaluate("gameResetPriceGold")) });
                    }
                }
            };
            // Fallback entries rebuild the state a resumed step expects. After one runs, the
            // controller calls Activate for that step, or for a later one if currency requirements
            // are already met. Any Activate entry for that name then runs as well.
            Fallback = new Dictionary<string, UnityAction>() {
                {
                    "helloUser",
                    delegate {
                        FightController.Instance.LevelCurrent = 1;
                        OpenCity();
                    }
                }, {
                    // Restore city screen
                    "comfortUser",
                    delegate {
                        OpenCity();
                    }
                }, {
                    // Restore clicker 1
                    "clickingGold",
                    delegate {
                        // Gold is zeroed and every gold mine upgrade is put back to level 0 before
                        // the gold clicker is reopened.
                        GameResources.Set(0, GameCurrencies.Gold);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerPPS, 0);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerPPC, 0);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerReward, 0);
                        OpenClicker(Screens.ClickerGold);
                    }
                }, {
                    // Restore clicker 2
                    "wallIntro",
                    delegate {
                        OpenClicker(Screens.ClickerGold);
                        GameResources.Set(0, GameCurrencies.Gold);
                        // This is the same as clickingGold except that the ClickerPPS level is 1.
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerPPS, 1);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerPPC, 0);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerReward, 0);
                        OpenClicker(Screens.ClickerGold);
                    }
                }, {
                    // Restore clicker 3
                    "unlockStonePit",
                    delegate {
                        // Gold is zeroed first so the two grants below define the total. If the
                        // stone pit cost only 50 gold and the goldForStonePit gold maximum were
                        // 20, the player would end with 70 gold.
                        GameResources.Set(0, GameCurrencies.Gold);
                        // The unlock is reset before AddRequiredResources checks CanBeBought, so
                        // that check runs against the reset unlock.
                        ResetUnlock(BuildingTypes.StonePit);
                        AddRequiredResources(BuildingTypes.StonePit);
                        AddRequiredResources("goldForStonePit", GameCurrencies.Gold);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerPPS, 2);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerPPC, 2);
                        SetUpgradeLevel(BuildingTypes.GoldMine, Data.UpgradeTypes.ClickerReward, 2);
                        OpenClicker(Screens.ClickerGold);
                    }
                }, {
                    // Restore stone clicker
                    "clickingStoneIntro",
                    delegate {
                        // Stone is zeroed and every stone pit upgrade is set to level 2.
                        GameResources.Set(0, GameCurrencies.Stone);
                        SetUpgradeLevel(BuildingTypes.StonePit, Data.UpgradeTypes.ClickerPPS, 2);
                        SetUpgradeLevel(BuildingTypes.StonePit, Data.UpgradeTypes.ClickerPPC, 2);
                        SetUpgradeLevel(BuildingTypes.StonePit, Data.UpgradeTypes.ClickerReward, 2);
                        OpenClicker(Screens.ClickerStone);
                    }
                }, {
                    // Restore wall panel
                    "showWall",
                    delegate {
                        // The unlock is reset and stone zeroed first. Then stone is set to the
                        // wall price, and the clickingStone maximum is added on top.
                        ResetUnlock(BuildingTypes.Wall);
                        GameResources.Set(0, GameCurrencies.Stone);
                        AddRequiredResources(BuildingTypes.Wall);
                        AddRequiredResources("clickingStone", GameCurrencies.Stone);
                        OpenCity();
                    }
                }, {
                    // Restore wall panel
                    "showFightAfterWallUpgrade",
                    delegate {
                        OpenCity();
                        // Wall health is set to level 2 and the view is scrolled near the wall
                        // position.
                        SetUpgradeLevel(BuildingTypes.Wall, Data.UpgradeTypes.WallHealth, 2);
                        ScrollTo(.8f);
                    }
                }, {
                    // Restore lumberjack panel
                    "desireBetterAttack",
                    delegate {
                        ResetUnlock(BuildingTypes.Lumberjack);
                    }
                }, {
                    // Restore archers panel
                    "showArchers",
                    delegate {
                        // Wood is zeroed, then set to the academy price, and then the clickingWood
                        // maximum is added. The academy unlock and both archer upgrades are reset
                        // after that.
                        GameResources.Set(0, GameCurrencies.Wood);
                        AddRequiredResources(BuildingTypes.ArchersAcademy);
                        AddRequiredResources("clickingWood", GameCurrencies.Wood);
                        ResetUnlock(BuildingTypes.ArchersAcademy);
                        SetUpgradeLevel(BuildingTypes.ArchersAcademy, Data.UpgradeTypes.ArcherDPS, 0);
                        SetUpgradeLevel(BuildingTypes.ArchersAcademy, Data.UpgradeTypes.ArcherDPC, 0);
                    }
                }, {
                    // Restore fights
                    "motivateForFightAfterArchers",
                    delegate {
                        OpenCity();
                        // Both the owned crystals and the uncommitted crystal count are cleared.
                        GameResources.Set(0, GameCurrencies.Crystal);
						GameResources.CrystalsUncommitted = 0;
                    }
                }
            };
        }

        /// <summary>
        /// Dictionary containing unity action for each new tutorial step
        /// </summary>
        public readonly static Dictionary<string, UnityAction> Activate;
        
        /// <summary>
        /// Dictionary containing unity action for each tutorial step after player did load data
        /// </summary>
        public readonly static Dictionary<string, UnityAction> Fallback;

        /// <summary>
        /// Opens the city screen.
        /// </summary>
        private static void OpenCity() {
            // When the city is already open nothing happens, so the current screen is not closed
            // and reopened.
            if (MenuController.Instance.CurrentScreen != Screens.City) {
                MenuController.Instance.CloseScreen(MenuController.Instance.CurrentScreen);
                MenuController.Instance.OpenScreen(Screens.City);
            }
        }

        /// <summary>
        /// Opens the given clicker screen.
        /// </summary>
        /// <param name="screen">The screen to open.</param>
        private static void OpenClicker(Screens screen) {
            // The city screen is never closed here, so a clicker opens over it. Any other current
            // screen is closed first.
            if (MenuController.Instance.CurrentScreen != screen) {
                if (MenuController.Instance.CurrentScreen != Screens.City) {
                    MenuController.Instance.CloseScreen(MenuController.Instance.CurrentScreen);
                }
                MenuController.Instance.OpenScreen(screen);
            }
        }

        /// <summary>
        /// Adds the required currencies to unlock an item to the
        /// currencies owned by the player.
        /// </summary>
        /// <param name="type"></param>
        private static void AddRequiredResources(BuildingTypes type) {
            // Each price currency is overwritten with the exact price, not added to it: with a
            // cost of 100 stone and 30 owned, the player ends with 100. If the unlock is already
            // affordable, nothing changes.
            var unlock = SBuildingsContainer.Instance.GetBuilding(type).Unlock;
            if (unlock.CanBeBought() == false) {
                foreach (var price in unlock.Prices) {
                    GameResources.Set(price.Price, price.Currency);
                }
            }
        }

        /// <summary>
        /// Adds the given currency to the player based on the
        /// configured maximum of the given step requirement.
        /// </summary>
        /// <param name="stepIdentifier"></param>
        /// <param name="currency"></param>
        private static void AddRequiredResources(string stepIdentifier, GameCurrencies currency) {
            // This adds the Maximum of the named step's requirement for the currency, looked up by
            // the currency's name. An unknown step name makes Find return null, and this call then
            // throws.
            GameResources.Add(TutorialController.Instance.Find(stepIdentifier).GetRequirement(currency.ToString()).Maximum, currency, false);
        }

        /// <summary>
        /// Scrolls to the nearest normalized position.
        /// </summary>
        private static void ScrollTo(float pos) {
            // FindObjectOfType returns null when no active Scroller exists, and the next call then
            // throws inside the calling step's action.
            var scroller = Object.FindObjectOfType<Scroller>();
            // The view moves to the normalized position (from 0 to 1) over 0.15, and is then
            // locked at its end.
            scroller.ScrollToNormalized(pos, 0.15f);
            scroller.LockAtEnd(true);
        }

        /// <summary>
        /// This throws a TutorialException naming the building type when the building or its data
        /// is missing. The controller catches it in Activate and retries on later ticks.
        /// </summary>
        private static void SetUpgradeLevel(BuildingTypes buildingType, Data.UpgradeTypes type, int level) {
            var building = SBuildingsContainer.Instance.GetBuilding(buildingType);
            if (building == null) {
                throw new TutorialException("Unable to find building for type! " + buildingType);
            }
            var data = building.BuildingData;
            if (data == null ) {
                throw new TutorialException("Unable to find data for type! " + buildingType);
            }
            data.SetLevel(type, level);
        }

        private static void ResetUnlock(BuildingTypes buildingType) {
            // Unlike SetUpgradeLevel, there is no null check here, so an unknown building type
            // throws a plain null reference exception.
            SBuildingsContainer.Instance.GetBuilding(buildingType).Unlock.Reset();
        }

        /// <summary>
        /// Initializes health for all entities.
        /// </summary>
        private static void ResetHealth() {
            // The player and the enemy are both reset, so every fight step starts with both sides
            // at full health.
            ClickerController.Instance.FightClicker.Player.ResetHealth();
            ClickerController.Instance.FightClicker.Enemy.ResetHealth();
        }
        
    }
}
