/*
 * Exercises the bonus items on a staged fight, whose container FightTests.Stage gives back. Items
 * are generated, split between the active list and the stack, saved under PlayerPrefs keys,
 * reloaded, merged, and turned into factors by BonusCalculator. Other tests cover schema lookup by
 * page, modifier growth by level, slots opened by level, and limited bonuses combined by the
 * formula evaluator, also under a comma culture. They also cover the icon and tooltip built from
 * bare GameObjects and the stack upgrade paid through the Pay popup from two entry points. Each
 * test starts from Stage, and those that leave items behind call it again at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using CraftClicker.Bonus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class BonusItemTests
    {
        /// <summary>
        /// The invariant culture always writes a point as decimal separator, so numbers spliced
        /// into formula text parse whatever CurrentCulture is.
        /// </summary>
        static string Invariant(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ContainerStacksLoadsMergesAndSavesItemsThatTurnIntoFactors()
        {
            SBonusItemDataContainer items = FightTests.Stage();
            BonusItemData left = items.GenerateAndAdd(MonsterTypes.Ice, Ranks.Two);
            BonusItemData right = items.GenerateAndAdd(MonsterTypes.Ice, Ranks.Two);
            Assert.True(left.IsActive && right.IsActive);
            right.IsActive = false; // dragged to the storage, as DragAndDrop does
            // With IsActive false the container files the item under the stack, as the two saved
            // ID lists below show.
            items.MoveItem(right);
            // The entry is the item's save string; the container must have written the same text
            // under BonusItem_ plus the ID.
            string entry = left.GetSaveEntry();
            Assert.Equal(entry, PlayerPrefs.GetString("BonusItem_" + left.ID, null));
            // Each list is saved as a string of IDs; with one item in each list, it is just that
            // item's ID.
            Assert.Equal(left.ID.ToString(), PlayerPrefs.GetString("BonusItemsActive", null));
            Assert.Equal(right.ID.ToString(), PlayerPrefs.GetString("BonusItemsStacked", null));

            // Reload rebuilds the container from PlayerPrefs, so both lists now hold new objects
            // loaded from the saved entries, and the active one must write back the same string.
            FightTests.Reload(items);
            left = Assert.Single(items.ActiveItems);
            right = Assert.Single(items.StackedItems);
            Assert.Equal(entry, left.GetSaveEntry());

            // the Items screen's merge keeping the left item's modifiers (UIScreenItems.PerformMerge)
            var merged = new BonusItemData(left, right, 0f, 0, UIScreenItems.ModifierChoosingMethod.Left);
            // Both sources are removed before the merged item is saved and added; removing deletes
            // their BonusItem_ keys, as the HasKey check below shows.
            items.Remove(left);
            items.Remove(right);
            merged.Save();
            items.Add(merged);
            items.AddToActive(merged);
            // Keeping the left modifiers, the merged entry differs from the left entry only in the
            // level field, which goes from 1 to 2.
            Assert.Equal(entry.Replace(";1;", ";2;"), PlayerPrefs.GetString("BonusItem_" + merged.ID, null));
            Assert.Equal(merged.ID.ToString(), PlayerPrefs.GetString("BonusItemsActive", null));
            // An emptied stack is saved as an empty string rather than a deleted key, since a
            // missing key would give the null default here.
            Assert.Equal("", PlayerPrefs.GetString("BonusItemsStacked", null));
            Assert.False(PlayerPrefs.HasKey("BonusItem_" + left.ID));

            // the player's calculator turns the active item's modifier into a factor
            Modifier modifier = merged.AvailableModifiers[0];
            // The factor is 1 + 0.01 × the modifier's bonus at the merged level 2; for example, a
            // bonus of 15 gives 1.15.
            Assert.Equal(1 + 0.01 * modifier.GetBonus(2), ValueMediators.Player.Boni.GetFactor(modifier.Name), 9);
            // Staging again drops this test's saved items before the next test.
            FightTests.Stage();
        }

        [Fact]
        public void SchemasComeByPageAndModifiersGrowByLevel()
        {
            FightTests.Stage();
            SItemSchemaContainer schemas = SItemSchemaContainer.Instance;
            // four pages to a rank
            Assert.Equal(Ranks.Two, schemas.Get((int)MonsterTypes.Fire, 5).Rank);
            Assert.Equal(Ranks.Five, schemas.Get((int)MonsterTypes.Fire, 19).Rank);
            // With four pages to a rank, page 5 lies in the second rank and page 19, the last, in
            // the fifth; page 20 would begin a sixth and throws, as do unknown schema and modifier
            // names.
            Assert.ThrowsAny<Exception>(() => schemas.Get((int)MonsterTypes.Fire, 20));
            Assert.ThrowsAny<Exception>(() => schemas.Get("unknownCharm"));
            Assert.ThrowsAny<Exception>(() => SModifierContainer.Instance.Get("unknownBonus"));

            Modifier plain = SModifierContainer.Instance.Get("critBonus"), limited = SModifierContainer.Instance.Get("critChance");
            // A plain modifier at level 3 is its base plus two steps.
            Assert.Equal(plain.BaseValue + 2 * plain.StepValue, plain.GetBonus(3), 5);
            IFormulaEvaluatorModule f = ModuleManager.GetModule<IFormulaEvaluatorModule>();
            // A limited modifier combines instead through the sheet's LimitedSum and LimitedMult
            // on fractions: base/100 plus step/100 taken twice, scaled back by 100.
            string sheet = "100*LimitedSum(" + Invariant(limited.BaseValue / 100.0) + ",LimitedMult(" + Invariant(limited.StepValue / 100.0) + ",2))";
            Assert.Equal(f.Evaluate(sheet), limited.GetBonus(3), 5);
        }

        [Fact]
        public void LevelOpensSlotsAndLimitedBonusesCombineAlsoUnderADecimalComma()
        {
            FightTests.Stage();
            // The level field opens slots: at level 3 one of the three modifiers is available, at
            // level 6 two, and at level 7 all three count.
            Assert.Single(new BonusItemData(0, "fireRelic;3;critBonus;critBonus;critBonus").AvailableModifiers);
            Assert.Equal(2, new BonusItemData(0, "fireRelic;6;critBonus;critBonus;critBonus").AvailableModifiers.Length);
            var plain = new List<BonusItemData> { new BonusItemData(0, "fireRelic;7;critBonus;critBonus;critBonus") };
            // Three open critBonus modifiers add up before the conversion: 1 + 3 × 0.01 × bonus,
            // so a bonus of 10 gives 1.3.
            Assert.Equal(1 + 0.03 * plain[0].Modifiers[0].GetBonus(7), new BonusCalculator(plain).GetFactor("critBonus"), 9);

            var limited = new List<BonusItemData> { new BonusItemData(0, "fireRelic;7;critChance;critChance;critChance") };
            string one = Invariant(limited[0].Modifiers[0].GetBonus(7) / 100);
            // Limited modifiers don't add up: the expected value chains LimitedSum over the three
            // fractions two at a time.
            double expected = ModuleManager.GetModule<IFormulaEvaluatorModule>().Evaluate("LimitedSum(LimitedSum(" + one + "," + one + ")," + one + ")");
            Assert.Equal(expected, new BonusCalculator(limited).GetValue("critChance"), 9);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the decimal separator is a comma, yet the same value is expected.
            // CurrentCulture belongs to the thread that also runs the other tests, so finally
            // restores it.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(expected, new BonusCalculator(limited).GetValue("critChance"), 9);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DamageTypeChanceWithoutAModeCountsEachModifierOnce()
        {
            FightTests.Stage();
            var calculator = new BonusCalculator(new List<BonusItemData> { new BonusItemData(0, "fireRelic;7;reflectChance;critBonus;critBonus") });
            // With an empty mode string, the damage-type chance must equal the plain probability
            // of the single reflectChance modifier.
            Assert.Equal(calculator.GetProbability("reflectChance"), calculator.GetPropabilityForDamageTypes("reflectChance", ""));
        }

        [Fact]
        public void ItemIconAndTooltipShowOnlyTheItemNowGiven()
        {
            FightTests.Stage();
            // These lambdas build bare Text and Language components on new GameObjects in place of
            // the prefab's children. Each Language shares its object with a Text, which the
            // tooltip setup below fetches with GetComponent.
            Func<string, Text> text = name => new GameObject(name).AddComponent<Text>();
            Func<Language> language = () => text("txt_Language").gameObject.AddComponent<Language>();
            // an item icon as the Items screen's prefab holds it
            var go = new GameObject("panel_BonusItem");
            go.AddComponent<DragAndDrop>();
            UIBonusItem icon = go.AddComponent<UIBonusItem>();
            icon.Icon = new GameObject("img_Icon").AddComponent<Image>();
            icon.Level = text("txt_Level");
            icon.FrameActive = new GameObject("img_FrameActive");
            icon.FrameInactive = new GameObject("img_FrameInactive");
            var low = new BonusItemData(0, "fireCrown;1;critBonus;critBonus;critBonus");
            icon.Data = low;
            // A real item is set first, so the null that follows checks that clearing hides an
            // icon that has already shown something.
            icon.Data = null;
            Assert.Null(icon.Data);
            Assert.False(go.activeSelf);

            // the tooltip: a locked modifier's value is greyed, an unlocked one is not
            UIBonusItemTooltip tooltip = Game.Root<UIBonusItemTooltip>(t =>
            {
                // Game.Root fills the new tooltip's fields through this callback: three modifier
                // rows with name and value texts, and two locked-slot texts.
                t.icon = icon.Icon;
                t.languageName = language();
                t.languageLevel = language();
                t.textLevel = t.languageLevel.GetComponent<Text>();
                t.languageDescription = language();
                t.languageModifierTexts = new[] { language(), language(), language() };
                t.textModifierTexts = t.languageModifierTexts.Select(l => l.GetComponent<Text>()).ToArray();
                t.textModifierValues = new[] { text("txt_Value"), text("txt_Value"), text("txt_Value") };
                t.languageModifierLockedTexts = new[] { language(), language() };
            });
            icon.Data = low;
            tooltip.Setup(icon, false);
            // At level 1 the third slot is locked, so its value is greyed and its colour differs
            // from the first one's; at level 7 all three are open and share one colour.
            Assert.NotEqual(tooltip.textModifierValues[0].color, tooltip.textModifierValues[2].color);
            icon.Data = new BonusItemData(0, "fireCrown;7;critBonus;critBonus;critBonus");
            tooltip.Setup(icon, false);
            Assert.Equal(tooltip.textModifierValues[0].color, tooltip.textModifierValues[2].color);
        }

        [Fact]
        public void MergeLiftsAModifierToTheNextRankUpToFive()
        {
            FightTests.Stage();
            // The modifier names are ordered by rank. The expected rank after the merge is
            // (Ranks)(2 << min(i, 3)): i = 0 gives 2, i = 3 gives 16, and i = 4 also gives 16, so
            // the top rank does not rise further.
            string[] byRank = { "critBonus", "critChance", "reduceDamage", "leechHealth", "deathblow" };
            for (int i = 0; i < byRank.Length; i++)
            {
                var item = new BonusItemData(0, "fireCrown;1;" + byRank[i] + ";" + byRank[i] + ";critBonus");
                var merged = new BonusItemData(item, item, 0f, 100, UIScreenItems.ModifierChoosingMethod.Random);
                Assert.Contains((Ranks)(2 << Math.Min(i, 3)), merged.Modifiers.Select(m => m.Rank));
            }
        }

        [Fact]
        public void FullContainerParksTheNextItemAndAnUnsavedItemDoesNotLoad()
        {
            SBonusItemDataContainer items = FightTests.Stage();
            // The loop ends only once both the active list and the stack report full.
            while (!items.IsActiveFull || !items.IsStackFull)
            {
                items.GenerateAndAdd(MonsterTypes.Poison, Ranks.One);
            }
            BonusItemData extra = items.GenerateAndAdd(MonsterTypes.Poison, Ranks.One);
            // The item made beyond capacity is parked as Temporary, kept out of both lists, and
            // refused by the active list.
            Assert.Same(extra, items.Temporary);
            Assert.DoesNotContain(extra, items.ActiveItems.Concat(items.StackedItems));
            Assert.ThrowsAny<Exception>(() => items.AddToActive(extra));
            // An ID with no saved entry cannot be loaded and gives BonusItemException.
            Assert.Throws<BonusItemException>(() => new BonusItemData(extra.ID + 1000));
            FightTests.Stage();
        }

        [Fact]
        public void StackUpgradeCostsTheSameFromTheShopRowAndTheItemsScreen()
        {
            SBonusItemDataContainer items = FightTests.Stage();
            // the Pay popup in place of its prefab: pay and cancel buttons, an animator and an inactive statusbar below it
            Game.Root<UIPopupPay>(popup =>
            {
                popup.Type = Popups.Pay;
                popup.UnlockPrices = new UIUnlockItem[0];
                popup.Unlock = popup.gameObject.AddComponent<Button>();
                popup.Cancel = popup.gameObject.AddComponent<Button>();
                popup.gameObject.AddComponent<Animator>();
                var bar = new GameObject("panel_Statusbar");
                bar.SetActive(false);
                bar.AddComponent<UIStatusbar>();
                bar.transform.SetParent(popup.transform);
            });
            // PopupController finds the popup by the Type set in the callback; Initialize prepares
            // it before the offers use it.
            var pay = (UIPopupPay)PopupController.Instance.Get(Popups.Pay);
            pay.Initialize();
            // the Items screen and a premium shop row, never opened (their Awake wants the scene's layout)
            var rows = new GameObject("panel_Shop");
            rows.SetActive(false);
            UIScreenItems screen = rows.AddComponent<UIScreenItems>();
            UIListItemBig row = rows.AddComponent<UIListItemBig>();
            // These are the two ways to buy the stack upgrade. The shop row's method is private
            // and reached by reflection, so renaming it would fail only at run time.
            Action[] offers =
            {
                screen.PerformStackUpgrade,
                // what a click on the random item row offers when both storages are full
                () => typeof(UIListItemBig).GetMethod("PerformStackUpgrade", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row, null)
            };
            IFormulaEvaluatorModule f = ModuleManager.GetModule<IFormulaEvaluatorModule>();
            foreach (Action offer in offers)
            {
                // The price is read before paying, for the next step MaximumStack / 3 + 1 in
                // integer division; for example, a stack of 6 gives step 3.
                double price = f.Evaluate("PriceItemStorageUpgradeInactive(" + (items.MaximumStack / 3 + 1) + ")");
                int stack = items.MaximumStack;
                // Each round starts from the same premium balance and no active popup, so the two
                // offers are measured alike.
                GameResources.Set(1000000, GameCurrencies.Premium);
                MenuController.Instance.ActivePopup = null;
                offer();
                // Clicking Unlock pays, and PerformClose ends the popup as the animation would.
                pay.Unlock.onClick.Invoke();
                pay.PerformClose(); // the Close animation's event
                Assert.Equal(1000000 - price, GameResources.Get(GameCurrencies.Premium), 6);
                // Each paid upgrade adds three slots to the stack.
                Assert.Equal(stack + 3, items.MaximumStack);
            }
        }
    }
}
