/*
 * Tests the village economy: GameResources balances with their saving, culture handling and
 * crystal totals; offline earnings; pause and resume states; clicker setup; and the levels,
 * prices, unlocks and caps of building Data, plus two rows of the upgrade lists. Expected numbers
 * come from the same formula evaluator the game reads, so the tests follow the balancing sheet
 * rather than fixed values. Reflection reaches state the game only sets by itself. Tests that
 * change levels, crystals, rows or the culture set them back, so the shared Game collection stays
 * usable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UpgradeTypes = Data.UpgradeTypes;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class EconomyTests
    {
        /// <summary>
        /// The game's formula evaluator, fetched from ModuleManager on each use; most expected
        /// values below are formulas evaluated here.
        /// </summary>
        static IFormulaEvaluatorModule F => ModuleManager.GetModule<IFormulaEvaluatorModule>();

        /// <summary>
        /// Gives the upgrade Data of a building type as the building container holds it.
        /// </summary>
        static Data Of(BuildingTypes type) => SBuildingsContainer.Instance.GetBuilding(type).BuildingData;

        /// <summary>GameController's retry: it clears the flags of its list and initializes them again.</summary>
        static void InitializeClickers()
        {
            ClickerController.Instance.IsInitialized = false;
            ClickerController.Instance.Initialize();
        }

        /// <summary>State the game only reaches by itself at other times (set through its private setter).</summary>
        static void SetPrivate(object target, string property, object value) => target.GetType().GetProperty(property).SetValue(target, value);

        [Fact]
        public void CurrenciesAddCheckSetAndComeBackOnAFreshStart()
        {
            GameResources.Set(100, GameCurrencies.Gold);
            // 100 set plus 50 added gives 150; Check allows exactly the balance, so 150 passes and
            // 151 fails.
            GameResources.Add(50, GameCurrencies.Gold, true);
            Assert.Equal(150, GameResources.Get(GameCurrencies.Gold));
            Assert.True(GameResources.Check(150, GameCurrencies.Gold));
            Assert.False(GameResources.Check(151, GameCurrencies.Gold));

            // the boot subscribed DataCrystal to currency changes: committed crystals set the bonus
            GameResources.Set(2, GameCurrencies.Crystal);
            // The crystal bonus is 1 plus the sheet's GetCrystalBonus of the committed count, here
            // 2.
            Assert.Equal(1 + F.Evaluate("GetCrystalBonus(2)"), DataCrystal.Instance.AbsoluteBonus, 5);

            // a change only in memory, then a fresh start: PlayerPrefs read from the saved file, GameResources not loaded
            GameResources.Gold = 7;
            // Assigning Folder to itself triggers the reread. Clearing the private loaded field
            // makes the next getter load again, so the in-memory 7 is lost and the saved 150
            // returns; a renamed field would make GetField give null and this line throw.
            PlayerPrefs.Folder = PlayerPrefs.Folder;
            typeof(GameResources).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Assert.Equal(150, GameResources.Gold);
            Assert.Equal(2, GameResources.CrystalsCommitted);
        }

        [Fact]
        public void CurrenciesComeBackInAnotherCultureAndUncommittedCrystalsSetOnAFreshStartStay()
        {
            FieldInfo loaded = typeof(GameResources).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static);
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // saved where the decimal separator is a comma, read back where it is a point
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE, 2.5 prints as "2,5"; reading it back as 2.5 under en-US holds only
                // if the stored text does not follow the current culture.
                GameResources.Set(2.5, GameCurrencies.Gold);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                loaded.SetValue(null, false);
                Assert.Equal(2.5, GameResources.Gold);

                // set before any getter has loaded the saved values
                double uncommitted = GameResources.CrystalsUncommitted;
                // After this load is undone, the setter below is the first access; the getter
                // after it must give the value set, not the one a load reads.
                loaded.SetValue(null, false);
                GameResources.CrystalsUncommitted = uncommitted + 3;
                Assert.Equal(uncommitted + 3, GameResources.CrystalsUncommitted);
                // The old count is put back for the other tests.
                GameResources.CrystalsUncommitted = uncommitted;
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SpendingBeyondTheBalanceThrowsAndSpentCrystalsStayInThePermanentTotal()
        {
            GameResources.Set(10, GameCurrencies.Wood);
            // Going below zero, by Add or by Set, throws and leaves the balance at 10; spending
            // exactly 10 is allowed and reaches 0.
            Assert.ThrowsAny<Exception>(() => GameResources.Add(-11, GameCurrencies.Wood, true));
            Assert.ThrowsAny<Exception>(() => GameResources.Set(-11, GameCurrencies.Wood));
            Assert.Equal(10, GameResources.Wood);
            GameResources.Add(-10, GameCurrencies.Wood, true);
            Assert.Equal(0, GameResources.Wood);

            GameResources.Set(5, GameCurrencies.Crystal);
            // Adding 3 raises CrystalPermanent by 3, while spending all 8 committed crystals
            // leaves it there, and the bonus falls back to 1.
            double permanent = GameResources.CrystalPermanent;
            GameResources.Add(3, GameCurrencies.Crystal, true);
            GameResources.Add(-8, GameCurrencies.Crystal, true);
            Assert.Equal(0, GameResources.CrystalsCommitted);
            Assert.Equal(permanent + 3, GameResources.CrystalPermanent);
            Assert.Equal(1, DataCrystal.Instance.AbsoluteBonus, 5);
        }

        [Fact]
        public void AnAbsenceEarnsByProductionUpToTheOfflineLimit()
        {
            Game.Village();
            Data wood = Of(BuildingTypes.Lumberjack), premium = Of(BuildingTypes.PremiumShop);
            // With the offline limit at level 0 and no points per second, 600 s away earn nothing.
            premium.SetLevel(UpgradeTypes.PremiumPermanentOfflineLimit, 0);
            wood.SetLevel(UpgradeTypes.ClickerPPS, 0);
            Assert.Equal(0, GameResources.ResourcesEarned(GameCurrencies.Wood, 600, 1));

            wood.SetLevel(UpgradeTypes.ClickerPPS, 2);
            wood.SetLevel(UpgradeTypes.ClickerPPF, 1);
            // Wood per second is points per second divided by points per fill, times the reward
            // per fill; for example, 4 / 2 × 3 gives 6.
            double perSecond = F.Evaluate("ClickerPPS(2)") / F.Evaluate("ClickerPPF(1)") * F.Evaluate("ClickerReward(1)");
            // The result is rounded: with factor 0.5, 6 per second over 600 s gives 1800.
            Assert.Equal(Math.Round(0.5 * perSecond * 600), GameResources.ResourcesEarned(GameCurrencies.Wood, 600, 0.5));

            // the premium shop's offline limit caps the seconds
            premium.SetLevel(UpgradeTypes.PremiumPermanentOfflineLimit, 1);
            double limit = F.Evaluate("ValuePremiumPermanentOfflineLimit(1)");
            // Ten times the limit in seconds still earns only the limit's seconds.
            Assert.Equal(Math.Round(perSecond * limit), GameResources.ResourcesEarned(GameCurrencies.Wood, 10 * limit, 1));
            premium.SetLevel(UpgradeTypes.PremiumPermanentOfflineLimit, 0);
        }

        [Fact]
        public void QuittingBeforeTheWelcomeScreenGivesATimeSavesNone()
        {
            // GAPS 7.2: the game as started, no time from the welcome screen yet; it had saved 10 minutes ago
            GameController game = GameController.Instance;
            SetPrivate(game, "WorldTime", default(DateTime));
            PlayerPrefs.SetString("SavedTime", DateTime.UtcNow.AddSeconds(-600).ToString(CultureInfo.InvariantCulture));
            // Pausing with no world time must not write SavedTime, so the save from 600 s ago
            // stays for the next start.
            game.PauseGame();
            game.ResumeGame();

            // the next start (offline) counts the absence from the last real save
            game.SetTime(DateTime.UtcNow, false);
            // The 598 to 602 s window leaves room for the time between the two UtcNow reads; with
            // false, the offline absence factor applies.
            Assert.InRange(game.SecondsInBetween, 598, 602);
            Assert.Equal(F.Evaluate("absenceSimulationFactorOffline"), Data.ResourceRecieveFactor);
        }

        [Fact]
        public void ResumeReturnsToTheStatePausedIn()
        {
            // GAPS 7.3
            GameController game = GameController.Instance;
            game.ResumeGame();
            // The game goes into BulletTime; a pause, one frame, and a resume must give BulletTime
            // back, not Running.
            game.BulletTimeStart(0.5f, 0.5f);
            game.PauseGame();
            Engine.RunFrame();
            game.ResumeGame();
            Assert.Equal(GameController.States.BulletTime, game.State);
            // Frames run while BulletTime holds, at most 60; after that the state is Running and
            // the scale is back at 1.
            Engine.RunFrames(60, () => game.BulletTime);
            Assert.Equal(GameController.States.Running, game.State);
            Assert.Equal(1, game.BulletTimeScale);

            // Forcing Starting through the private setter checks the same for the start state; one
            // frame then takes it on to Running.
            SetPrivate(game, "State", GameController.States.Starting);
            game.PauseGame();
            game.ResumeGame();
            Assert.Equal(GameController.States.Starting, game.State);
            Engine.RunFrame();
            Assert.Equal(GameController.States.Running, game.State);
        }

        [Fact]
        public void ClickersInitializedAgainOnRetryTickOnce()
        {
            // GAPS 7.1
            Game.Village();
            GameController.Instance.ResumeGame();
            // Initializing twice, as a retry does, must still leave one tick per frame for the
            // clicker.
            InitializeClickers();
            InitializeClickers();
            ResourceClicker gold = ClickerController.Instance.GetResourceClicker(GameCurrencies.Gold);
            // Reset starts the points from zero, so after one frame PointsCurrent equals
            // PointsPerSecond × deltaTime.
            gold.Reset();
            gold.associatedData.SetLevel(UpgradeTypes.ClickerPPS, 1);
            Assert.True(gold.PointsPerSecond > 0);

            Engine.RunFrame();
            Assert.Equal(gold.PointsPerSecond * Time.deltaTime, gold.PointsCurrent, 5);
        }

        [Fact]
        public void UpgradeLevelsAreSavedAndPricedByTheFormulas()
        {
            Game.Village();
            Data archer = Of(BuildingTypes.ArchersAcademy), crystalShop = Of(BuildingTypes.CrystalShop);
            archer.SetLevel(UpgradeTypes.ArcherDPS, 2);
            // Upgrade raises level 2 to 3 and saves it under Upgrade_ plus the type name, which a
            // new DataArcher loads back.
            archer.Upgrade(UpgradeTypes.ArcherDPS);
            Assert.Equal(3, PlayerPrefs.GetInt("Upgrade_ArcherDPS", -1));
            Assert.Equal(3, new DataArcher().GetLevel(UpgradeTypes.ArcherDPS)); // as a fresh start loads it
            Assert.Equal(F.Evaluate("GetArcherDPS(3)"), archer.GetValue(UpgradeTypes.ArcherDPS));

            // the next two levels at their formula prices, less the crystal shop's cost reduction
            crystalShop.SetLevel(UpgradeTypes.CrystalShopReduceUpgradeCost, 2);
            // Buying two levels from level 3 costs the prices of levels 4 and 5 together, scaled
            // by the crystal shop's reduction and the player's wood price reduction.
            double factor = F.Evaluate("ValueCrystalShopReduceUpgradeCost(2)") * ValueMediators.Player.GetPriceReduction(GameCurrencies.Wood);
            double price = (F.Evaluate("GetArcherDPSUpgradePrice(4)") + F.Evaluate("GetArcherDPSUpgradePrice(5)")) * factor;
            Assert.Equal(price, Values.ResourcePrice(ValueMediators.Player, archer, UpgradeTypes.ArcherDPS, 2), 6);
            crystalShop.SetLevel(UpgradeTypes.CrystalShopReduceUpgradeCost, 0);

            // clickers keep their levels per currency and price by the building's currency
            Data gold = Of(BuildingTypes.GoldMine), wood = Of(BuildingTypes.Lumberjack);
            // Clicker levels are saved per currency, with its name appended to the key; gold uses
            // its own ClickerPPCGold formula, while wood uses the plain one.
            gold.SetLevel(UpgradeTypes.ClickerPPC, 4);
            wood.SetLevel(UpgradeTypes.ClickerPPC, 1);
            Assert.Equal(4, PlayerPrefs.GetInt("Upgrade_ClickerPPCGold", -1));
            Assert.Equal(1, PlayerPrefs.GetInt("Upgrade_ClickerPPCWood", -1));
            Assert.Equal(F.Evaluate("ClickerPPCGold(4)"), gold.GetValue(UpgradeTypes.ClickerPPC));
            Assert.Equal(F.Evaluate("ClickerPPC(1)"), wood.GetValue(UpgradeTypes.ClickerPPC));
            // The wood price for level 2, one step, comes from the wood-specific price formula.
            Assert.Equal(F.Evaluate("ResourceClickerPPCUpgradePriceWood(2)"), wood.GetUpgradePrice(UpgradeTypes.ClickerPPC, 2, 1, GameCurrencies.Wood));
        }

        [Fact]
        public void DestroyedBuildingsStopListeningToCurrencies()
        {
            Game.Village();
            // The number of currency listeners is taken before two buildings subscribe. Destroy
            // takes effect at the end of the frame, so after one frame the number must be back.
            int listeners = GameResources.OnValueChanged.GetInvocationList().Length;
            Building mine = Game.Root<Building>(b =>
            {
                b.BuildingType = BuildingTypes.GemMine;
                b.gameObject.AddComponent<BuildingButton>();
            });
            BuildingConstructed pit = Game.Root<BuildingConstructed>(b =>
            {
                b.BuildingType = BuildingTypes.StonePit;
                b.gameObject.AddComponent<BuildingButton>();
                b.ConstructionSite = new GameObject("ConstructionSite");
                b.Building = new GameObject("Building");
            });
            UnityEngine.Object.Destroy(mine.gameObject);
            UnityEngine.Object.Destroy(pit.gameObject);
            Engine.RunFrame();
            Assert.Equal(listeners, GameResources.OnValueChanged.GetInvocationList().Length);
        }

        [Fact]
        public void ClickerFillbarAndRewardShareOneLevel()
        {
            Game.Village();
            Data stone = Of(BuildingTypes.StonePit);
            PlayerPrefs.SetInt("Upgrade_ClickerPPFStone", 5);
            PlayerPrefs.SetInt("Upgrade_ClickerRewardStone", 2);
            // Load reads both keys, yet the reward follows the fillbar's level, so 5 wins over the
            // saved 2, and one upgrade writes 6 to both.
            stone.Load();
            Assert.Equal(5, stone.GetLevel(UpgradeTypes.ClickerReward));
            stone.Upgrade(UpgradeTypes.ClickerReward);
            Assert.Equal(6, PlayerPrefs.GetInt("Upgrade_ClickerPPFStone", -1));
            Assert.Equal(6, PlayerPrefs.GetInt("Upgrade_ClickerRewardStone", -1));

            // below level 1 nothing comes per second, and level 0 costs nothing
            Assert.Equal(0, stone.GetValue(UpgradeTypes.ClickerPPS, 0));
            Assert.Equal(0, stone.GetUpgradePrice(UpgradeTypes.ClickerPPS, 0, 1, GameCurrencies.Stone));
        }

        [Fact]
        public void CombatDataUseBaseValuesBelowLevelOneAndRejectForeignTypes()
        {
            Game.Village();
            Data archer = Of(BuildingTypes.ArchersAcademy), wall = Of(BuildingTypes.Wall);
            DataMage mage = (DataMage)Of(BuildingTypes.MagesAcademy);
            // At level 0, combat data fall back to base values: the base price, 1 damage per
            // click, the base health and no resistance.
            Assert.Equal(F.Evaluate("resourcePriceBase"), archer.GetUpgradePrice(UpgradeTypes.ArcherDPS, 0));
            Assert.Equal(1, archer.GetValue(UpgradeTypes.ArcherDPC, 0));
            Assert.Equal(F.Evaluate("healthValueBase"), wall.GetValue(UpgradeTypes.WallHealth, 0));
            Assert.True(wall.GetValue(UpgradeTypes.WallHealth, 2) > wall.GetValue(UpgradeTypes.WallHealth, 1));
            Assert.Equal(0, wall.GetValue(UpgradeTypes.WallResistance, 0));
            Assert.Equal(F.Evaluate("GetDarkRitualValue(2)"), mage.GetValue(UpgradeTypes.SpellDarkRitual, 2));
            Assert.Equal(F.Evaluate("GetPriceMeteor(3)"), mage.GetUpgradePrice(UpgradeTypes.SpellMeteor, 3));

            // Upgrade types of another building throw in GetLevel, SetLevel and GetUpgradePrice.
            Assert.ThrowsAny<Exception>(() => wall.GetLevel(UpgradeTypes.ArcherDPS));
            Assert.ThrowsAny<Exception>(() => archer.SetLevel(UpgradeTypes.WallHealth, 1));
            Assert.ThrowsAny<Exception>(() => mage.GetUpgradePrice(UpgradeTypes.ClickerPPC, 1));

            // a soft reset clears the levels and the separately saved ritual counter
            mage.SetLevel(UpgradeTypes.SpellDarkRitual, 2);
            mage.DarkRitualCounter = 4;
            // SoftReset writes zeros rather than deleting the keys, since the -1 defaults don't
            // come back.
            mage.SoftReset();
            Assert.Equal(0, PlayerPrefs.GetInt("Upgrade_SpellDarkRitual", -1));
            Assert.Equal(0, PlayerPrefs.GetInt("DarkRitualCounter", -1));
        }

        [Fact]
        public void UpgradesUnlockAtTheirMinimumLevel()
        {
            Game.Village();
            Data archer = Of(BuildingTypes.ArchersAcademy);
            // Fire unlocks above level 0 and ice above fire, so a highest level between the two
            // unlocks only fire.
            int fire = archer.GetUpgradeUnlockLevel(UpgradeTypes.ArcherBonusFire), ice = archer.GetUpgradeUnlockLevel(UpgradeTypes.ArcherBonusIce);
            Assert.Equal(0, archer.GetUpgradeUnlockLevel(UpgradeTypes.ArcherDPS));
            Assert.True(fire > 0 && ice > fire);

            // the highest level reached rises to the fire bonus's level, as a won fight raises it
            FightController fight = FightController.Instance;
            int current = fight.LevelCurrent;
            // Raising LevelCurrent to fire lifts HighestLevelAchieved, and setting the old level
            // back leaves the highest in place; for example, with current 3 and fire 10 the
            // highest becomes 10 and current returns to 3.
            if (fight.HighestLevelAchieved < fire) fight.LevelCurrent = fire;
            fight.LevelCurrent = current;
            Assert.InRange(fight.HighestLevelAchieved, fire, ice - 1);

            Assert.True(archer.IsUpgradeUnlocked(UpgradeTypes.ArcherDPS));
            Assert.True(archer.IsUpgradeUnlocked(UpgradeTypes.ArcherBonusFire));
            Assert.False(archer.IsUpgradeUnlocked(UpgradeTypes.ArcherBonusIce));
            // WallHealth, which belongs to another building, counts as locked for the archer.
            Assert.False(archer.IsUpgradeUnlocked(UpgradeTypes.WallHealth));
        }

        [Fact]
        public void ShopUpgradesStopAtTheirMaximum()
        {
            Game.Village();
            Data crystalShop = Of(BuildingTypes.CrystalShop);
            UpgradeTypes capped = UpgradeTypes.CrystalShopArcherCriticalBonus;
            int max = crystalShop.GetMaxLevel(capped);
            // The cap is the sheet entry named shopMaximum followed by the type name.
            Assert.Equal(F.Evaluate("shopMaximum" + capped), max);

            // with crystals to spare the purchase stops at the maximum
            crystalShop.SetLevel(capped, 0);
            // With an unlimited balance, buying from level 0 stops at the cap.
            Assert.Equal(max, Values.MaximumUpgrades(ValueMediators.Player, crystalShop, capped, 0, double.MaxValue));
            crystalShop.SetLevel(capped, max);
            // Above the cap both setting and pricing throw, and the level stays at the cap.
            Assert.ThrowsAny<Exception>(() => crystalShop.SetLevel(capped, max + 1));
            Assert.ThrowsAny<Exception>(() => crystalShop.GetUpgradePrice(capped, max + 1));
            Assert.Equal(max, crystalShop.GetLevel(capped));
            crystalShop.SetLevel(capped, 0);

            // -1 marks an upgrade with no cap, which is not reported as reached even at level
            // 1000.
            Assert.Equal(-1, crystalShop.GetMaxLevel(UpgradeTypes.CrystalShopIncreaseDamage));
            Assert.False(crystalShop.ReachedMaxLevel(UpgradeTypes.CrystalShopIncreaseDamage, 1000));
        }

        /// <summary>An upgrade row of a list screen in place of its prefab: texts, panels and its button.</summary>
        static T Row<T>(Action<T> fields = null) where T : UIListItemBig
        {
            return Game.Root<T>(r =>
            {
                r.Button = r.gameObject.AddComponent<LongClickButton>();
                // One Text serves as the level bonus, current value and difference fields; the
                // tests here read none of them.
                r.TextLevelBonus = r.CurrentValue = r.DifferenceToNextValue = r.gameObject.AddComponent<Text>();
                r.Upgrades = new GameObject("txt_Upgrades").AddComponent<Text>();
                r.PanelLevelBonus = new GameObject("panel_LevelBonus");
                r.PanelUnlocked = new GameObject("panel_Unlocked");
                r.PanelLocked = new GameObject("panel_Locked");
                // A subclass's extra fields are set in the same Root callback.
                fields?.Invoke(r);
            });
        }

        [Fact]
        public void TheMaxStepFollowsTheBalance()
        {
            Game.Village();
            Building gold = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.GoldMine);
            gold.BuildingData.SetLevel(UpgradeTypes.ClickerPPC, 0);
            // price(n) is the gold cost of going from level n − 1 to n.
            Func<int, double> price = level => Values.ResourcePrice(ValueMediators.Player, gold.BuildingData, UpgradeTypes.ClickerPPC, level - 1, level, GameCurrencies.Gold);
            // Here 0 selects what the comment below calls Max; the end of the test sets it back to
            // 1.
            UIScreen.UpgradeTimesCount = 0;
            UIListItemBig row = Row<UIListItemBig>();
            GameResources.Set(price(1) + price(2) + price(3) / 2, GameCurrencies.Gold);
            row.Setup(UpgradeTypes.ClickerPPC, gold);
            // The balance buys levels 1 and 2 and leaves half of level 3's price, so Max shows
            // two.
            Assert.Equal("x2", row.Upgrades.text);
            // the balance grows by the third level's price: Max now buys three
            GameResources.Add(price(3), GameCurrencies.Gold, false);
            // The label changed without another Setup, so the row follows balance changes by
            // itself.
            Assert.Equal("x3", row.Upgrades.text);
            UIScreen.UpgradeTimesCount = 1;
            UnityEngine.Object.Destroy(row.gameObject);
            GameResources.Set(0, GameCurrencies.Gold);
        }

        [Fact]
        public void QuickResetRowShowsItsTextsOnceCrystalsAreUncommitted()
        {
            Game.Village();
            Func<string, Language> text = name =>
            {
                var go = new GameObject(name);
                go.AddComponent<Text>();
                return go.AddComponent<Language>();
            };
            UIListItemBigShop row = Row<UIListItemBigShop>(r =>
            {
                r.Title = text("txt_Title");
                r.Description = text("txt_Description");
                r.PanelLockedNoUncommittedCrystals = new GameObject("panel_NoCrystals");
                r.PanelMaxLevelReached = new GameObject("panel_MaxLevel");
                r.PanelLevel = new GameObject("panel_Level");
            });
            Building premium = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.PremiumShop);
            double uncommitted = GameResources.CrystalsUncommitted;
            // With no uncommitted crystals, the row hides its texts behind the locked panel; after
            // three appear, Refresh must show them again.
            GameResources.CrystalsUncommitted = 0;
            row.Setup(UpgradeTypes.PremiumOnceQuickReset, premium);
            Assert.False(row.Title.gameObject.activeSelf);
            Assert.True(row.PanelLockedNoUncommittedCrystals.activeSelf);

            GameResources.CrystalsUncommitted = 3;
            row.Refresh();
            Assert.True(row.Title.gameObject.activeSelf);
            Assert.True(row.Description.gameObject.activeSelf);
            Assert.False(row.PanelLockedNoUncommittedCrystals.activeSelf);
            // The saved count is restored for the other tests.
            GameResources.CrystalsUncommitted = uncommitted;
            UnityEngine.Object.Destroy(row.gameObject);
        }

        [Fact]
        public void CommittedCrystalsRaiseGoldIncomeOnly()
        {
            Game.Village();
            InitializeClickers();
            Data gold = Of(BuildingTypes.GoldMine), stone = Of(BuildingTypes.StonePit);
            GameResources.Set(0, GameCurrencies.Crystal);
            // These are the per-click values before any crystal; five committed crystals must then
            // scale only gold, with or without the building's Data, while stone stays exactly the
            // same.
            double gold0 = Values.Upgrade(ValueMediators.Player, gold, UpgradeTypes.ClickerPPC, GameCurrencies.Gold);
            double stone0 = Values.Upgrade(ValueMediators.Player, stone, UpgradeTypes.ClickerPPC, GameCurrencies.Stone);

            GameResources.Set(5, GameCurrencies.Crystal);
            double bonus = 1 + F.Evaluate("GetCrystalBonus(5)");
            Assert.Equal(bonus, DataCrystal.Instance.AbsoluteBonus, 5);
            Assert.Equal(gold0 * bonus, Values.Upgrade(ValueMediators.Player, gold, UpgradeTypes.ClickerPPC, GameCurrencies.Gold), 5);
            Assert.Equal(gold0 * bonus, Values.Upgrade(ValueMediators.Player, UpgradeTypes.ClickerPPC, GameCurrencies.Gold), 5);
            Assert.Equal(stone0, Values.Upgrade(ValueMediators.Player, stone, UpgradeTypes.ClickerPPC, GameCurrencies.Stone));
            // the gold clicker takes the new bonus when crystals change
            Assert.Equal(gold0 * bonus, ClickerController.Instance.GetResourceClicker(GameCurrencies.Gold).PointsPerClick, 5);
            GameResources.Set(0, GameCurrencies.Crystal);
        }

        [Fact]
        public void CrystalsForALevelLieWithinItsBoundsTimesTheShopFactor()
        {
            Game.Village();
            Data crystalShop = Of(BuildingTypes.CrystalShop);
            crystalShop.SetLevel(UpgradeTypes.CrystalShopIncreaseCrystals, 2);
            // GAPS 7.7: the factor is the shop's "more crystals" value
            double factor = Values.Upgrade(ValueMediators.Player, UpgradeTypes.CrystalShopIncreaseCrystals, GameCurrencies.Default);
            Assert.Equal(F.Evaluate("ValueCrystalShopIncreaseCrystals(2)"), factor, 6);
            // The twenty calls cover a result that may differ per call; each must lie between the
            // level-40 minimum and maximum rewards times the factor, both rounded up.
            for (int i = 0; i < 20; i++)
            {
                Assert.InRange(DataCrystal.GetCrystalsForLevel(40, factor),
                    Math.Ceiling(F.Evaluate("CrystalRewardForLevelMin(40)") * factor), Math.Ceiling(F.Evaluate("CrystalRewardForLevelMax(40)") * factor));
            }
            crystalShop.SetLevel(UpgradeTypes.CrystalShopIncreaseCrystals, 0);
        }
    }
}
