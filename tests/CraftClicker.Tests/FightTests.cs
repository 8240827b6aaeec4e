/*
 * Tests for the fight layer: enemy stats and level changes on a win or a loss, the pending boss
 * level, enemy resistance weights, pain, leech and slow bonuses as AttackPerformer computes them,
 * and the wall shake. The tests share singletons (FightController.Instance,
 * SBonusItemDataContainer.Instance, PlayerPrefs) with the other "Game" classes. Stage therefore
 * empties the bonus items first. Fight also resets the controller and clears any pending boss
 * before it starts a fight. Expected values come from the formula evaluator, or from fighters the
 * test builds itself with health 100.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so these tests never race on the
    /// shared game singletons.
    /// </summary>
    [Collection("Game")]
    public class FightTests
    {
        /// <summary>The village stood up (Game.Village) and no bonus items.</summary>
        internal static SBonusItemDataContainer Stage()
        {
            Game.Village();
            SBonusItemDataContainer items = SBonusItemDataContainer.Instance;
            // Active and stacked items are both removed. The list is copied first, because
            // removing items while enumerating the container's own lists would change them
            // mid-loop.
            foreach (BonusItemData item in items.ActiveItems.Concat(items.StackedItems).ToList())
            {
                items.Remove(item);
            }
            return items;
        }

        /// <summary>A restart's part for the container: it loads its lists again, and the player's mediator is built on them.</summary>
        internal static void Reload(SBonusItemDataContainer items)
        {
            // The flag is cleared before Initialize is called, so the container loads its lists
            // again rather than counting as ready.
            items.IsInitialized = false;
            items.Initialize();
            // Reflection sets the private static "player" field of ValueMediators to null, so the
            // player's mediator is built again on the reloaded lists.
            typeof(ValueMediators).GetField("player", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>A fighter of the test's own making, with the item bonuses of the given active items.</summary>
        class Duelist : IFighter
        {
            /// <summary>
            /// The given items feed a BonusCalculator, and that calculator is the only source of
            /// this fighter's health bonuses.
            /// </summary>
            public Duelist(Parties party, params BonusItemData[] items)
            {
                Party = party;
                // With a maximum of 100, a fraction f of the maximum is 100*f points, which the
                // pain and leech test relies on.
                Health.Value = Health.ValueMax = 100;
                Health.Setup(new ValueMediator(new BonusCalculator(items.ToList())), "Health", "PS");
            }

            public IFighterProperty Health { get; } = new FighterProperty();
            public IFighterProperty Shield { get; } = new FighterProperty();
            public Parties Party { get; }
            /// <summary>
            /// Every other combat value is fixed at zero or false, so an attack's result depends
            /// only on DamagePerSecond, Slowed and the item bonuses.
            /// </summary>
            public bool Reflected => false;
            public bool Slowed { get; set; }
            public bool Stunned => false;
            public double DamagePerSecond { get; set; }
            public double DamagePerClick => 0;
            public float BonusWoundsDamage => 0;
            public float BonusWoundsResistance => 0;
            public double CriticalBonus => 0;
            public double CriticalResistance => 0;
            public float DeathBlow => 0;
            public double GetChannelBonus(Entity.DamageChannel dc) => 0;
            public double GetChannelResistance(Entity.DamageChannel dc) => 0;
        }

        /// <summary>
        /// Starts a fight at the given level from a known state: no items, no overlays, no pending
        /// boss, and a reset controller.
        /// </summary>
        static FightController Fight(int level)
        {
            Stage();
            Actions.ShowOverlayWin = Actions.ShowOverlayLose = false; // as the tutorial's fights: no overlay screens here
            // -1 means no boss is pending, the same value Reset leaves behind.
            PlayerPrefs.SetInt("BossLevel", -1);
            FightController fight = FightController.Instance;
            fight.Reset();
            fight.LevelCurrent = level;
            fight.StartFight();
            return fight;
        }

        [Fact]
        public void EnemyAtLevelTakesDamageFromTheArchersAndWinAndLossMoveTheLevel()
        {
            Stage();
            IFormulaEvaluatorModule f = ModuleManager.GetModule<IFormulaEvaluatorModule>();
            // One past the highest level, so a win at this level must also raise the highest
            // level.
            int level = FightController.Instance.HighestLevelAchieved + 1;
            FightController fight = Fight(level);
            FightClicker clicker = ClickerController.Instance.FightClicker;
            Entity enemy = clicker.Enemy;
            // Enemy health and damage per second must equal the evaluator's formulas for this
            // level.
            Assert.Equal(f.Evaluate("GetEnemyHealth(" + level + ")"), enemy.Health.Value);
            Assert.Equal(f.Evaluate("GetEnemyDamagePerSecond(" + level + ")"), enemy.DamagePerSecond);
            // the weights of a level add up to 1: the channels share four times the base resistance
            double resistance = fight.DataFight.EnemyResistances.Sum(w => enemy.GetChannelResistance(w.Channel));
            Assert.Equal(4 * f.Evaluate("GetEnemyResistanceBase(" + level + ")"), resistance, 5);

            // a click's damage comes from the archers' academy of the scene (a Building that Stage stands up in place of
            // its prefab)
            double click = AttackPerformer.CalculateAttack(false, clicker.Player, enemy).HealthDamage;
            // Upgrading ArcherDPC by 5 on the archers' academy must raise a click's damage above
            // the value measured before.
            SBuildingsContainer.Instance.GetBuilding(BuildingTypes.ArchersAcademy).BuildingData.Upgrade(Data.UpgradeTypes.ArcherDPC, 5);
            Assert.True(AttackPerformer.CalculateAttack(false, clicker.Player, enemy).HealthDamage > click);

            // A loss keeps the level. A win moves both the current and the highest level up by one
            // and saves them under "FightLevel" and "HighestLevelAchieved". For example, level 3
            // becomes 4.
            fight.HasPlayerWon = false;
            fight.EndFight();
            Assert.Equal(level, fight.LevelCurrent);
            fight.HasPlayerWon = true;
            fight.EndFight();
            Assert.Equal(level + 1, fight.LevelCurrent);
            Assert.Equal(level + 1, fight.HighestLevelAchieved);
            Assert.Equal(level + 1, PlayerPrefs.GetInt("FightLevel", 0));
            Assert.Equal(level + 1, PlayerPrefs.GetInt("HighestLevelAchieved", 0));
        }

        [Fact]
        public void BossWaitsOneLevelAheadUntilResetAndALossKeepsIt()
        {
            // At level 3 a boss is stored for level 4, one ahead. Winning at 3 moves to 4 as a
            // boss fight, and losing there keeps level 4 and the boss.
            FightController fight = Fight(3);
            fight.TriggerBossFight(MonsterTypes.Ice);
            Assert.Equal(4, PlayerPrefs.GetInt("BossLevel", 0));
            fight.HasPlayerWon = true;
            fight.EndFight();
            Assert.True(fight.IsBossFight);
            Assert.Equal(4, fight.LevelCurrent);
            fight.HasPlayerWon = false;
            fight.EndFight();
            Assert.True(fight.IsBossFight);
            Assert.Equal(4, fight.LevelCurrent);

            // Reset drops the boss, stores -1 again and returns to LevelStart, so the next win is
            // an ordinary fight.
            fight.Reset();
            Assert.False(fight.IsBossFight);
            Assert.Equal(-1, PlayerPrefs.GetInt("BossLevel", 0));
            Assert.Equal(fight.LevelStart, fight.LevelCurrent);
            fight.HasPlayerWon = true;
            fight.EndFight();
            Assert.False(fight.IsBossFight);
        }

        [Fact]
        public void ResistanceWeightsAddUpToOneThroughAPeriodAndAreSaved()
        {
            // One weight per damage channel, each starting from its own constructor values.
            var weights = new List<ResistanceWeight>();
            foreach (Entity.DamageChannel channel in Enum.GetValues(typeof(Entity.DamageChannel)))
            {
                weights.Add(new ResistanceWeight(channel));
            }
            // The next distribution is taken twice, so the test starts from a distribution that
            // already followed an earlier one.
            weights = DataFight.GetNextResistanceDistribution(DataFight.GetNextResistanceDistribution(weights));
            int period = DataFight.PeriodDurationStable + DataFight.PeriodDurationTransition;
            // At every level of one period, stable plus transition, the weights must add up to 1
            // within five decimals.
            for (int level = 1; level <= period; level++)
            {
                Assert.Equal(1, weights.Sum(w => w.GetWeight(level)), 5);
            }
            // One level past the period, each weight must equal its WeightCurrent.
            Assert.All(weights, w => Assert.Equal(w.WeightCurrent, w.GetWeight(1 + period)));
            // the weakness comes first and gets the smallest share of the next distribution
            Assert.Equal(weights.Min(w => w.WeightNext), weights[0].WeightNext);

            // without saved weights a distribution is made and saved; the next load reads it
            PlayerPrefs.DeleteKey("SavedResistanceWeights");
            // With the key deleted, the first load must make and save a distribution, and the
            // second must read the same WeightNext for each channel.
            DataFight made = new DataFight(), loaded = new DataFight();
            made.LoadEnemyResistanceDistribution();
            loaded.LoadEnemyResistanceDistribution();
            Assert.All(made.EnemyResistances, w => Assert.Equal(w.WeightNext, loaded.EnemyResistances.Single(l => l.Channel == w.Channel).WeightNext));
        }

        [Fact]
        public void PainAndLeechTakeTheirPercentOnce()
        {
            // with a maximum of 100 a percent of it is as many points
            Stage();
            // The defender has no items.
            var defender = new Duelist(Parties.Enemy);
            var pain = new Duelist(Parties.Player, new BonusItemData(0, "fireRelic;1;painHealthChance;deathblow;deathblow"));
            AttackResult hurt = AttackPerformer.CalculateAttack(true, pain, defender);
            // Pain is a fraction of the maximum, so at a maximum of 100 it is as many points. It
            // must lie between 1 and 5.
            double percent = 100 * pain.Health.Pain;
            Assert.InRange(percent, 1, 5);
            // The pain hit costs the attacker those points (a positive HealthBonus) and deals the
            // same amount as damage.
            Assert.Equal(percent, hurt.HealthBonus, 5);
            Assert.Equal(percent, hurt.HealthDamage, 5);

            var leech = new Duelist(Parties.Player, new BonusItemData(0, "fireCrown;1;leechHealth;deathblow;deathblow"));
            percent = 100 * leech.Health.LeechBonus;
            Assert.InRange(percent, 1, 5);
            // With zero damage per second, the whole hit is the leech percent.
            Assert.Equal(percent, AttackPerformer.CalculateAttack(true, leech, defender).HealthDamage, 5);

            // a hit beyond the defender's health leeches a share of the health it had, not of the hit
            var wounded = new Duelist(Parties.Enemy, new BonusItemData(0, "fireCrown;1;leechHealth;deathblow;deathblow")) { DamagePerSecond = 1000 };
            // The attacker hits for 1000 with only 50 health against a full defender. With a
            // percent of 3 and a LeechDamageBonus of 0.1, it must heal 3 + 97 * 0.1 = 12.7. A
            // negative HealthBonus is healing, hence the sign flip.
            wounded.Health.Value = 50;
            double healed = -AttackPerformer.CalculateAttack(true, wounded, new Duelist(Parties.Player)).HealthBonus;
            Assert.Equal(percent + (100 - percent) * wounded.Health.LeechDamageBonus, healed, 3);
        }

        [Fact]
        public void SlowedAttackerDealsLessButNotNothing()
        {
            SBonusItemDataContainer items = Stage();
            // The same attacker is measured unslowed and then slowed.
            var attacker = new Duelist(Parties.Player) { DamagePerSecond = 10 };
            double full = AttackPerformer.CalculateAttack(true, attacker, new Duelist(Parties.Enemy)).HealthDamage;
            attacker.Slowed = true;
            // the enemy has no items, so it slows by nothing
            Assert.Equal(full, AttackPerformer.CalculateAttack(true, attacker, new Duelist(Parties.Enemy)).HealthDamage, 9);

            // The item is added to the player's container and made active. The player's active
            // items supply the slow that a slowed enemy suffers.
            var slow = new BonusItemData(0, "thunderAmulet;1;slowFactor;slowFactor;slowFactor");
            items.Add(slow);
            items.AddToActive(slow);
            var enemy = new Duelist(Parties.Enemy) { DamagePerSecond = 10, Slowed = true };
            double slowed = AttackPerformer.CalculateAttack(true, enemy, new Duelist(Parties.Player)).HealthDamage;
            enemy.Slowed = false;
            double unslowed = AttackPerformer.CalculateAttack(true, enemy, new Duelist(Parties.Player)).HealthDamage;
            // A slowed enemy must deal between half and 99% of its unslowed damage.
            Assert.InRange(slowed, unslowed * 0.5, unslowed * 0.99);
            items.Remove(slow);
        }

        [Fact]
        public void WallShakesUpToItsAmplitudeAndSettlesWhereItWasLaidOut()
        {
            Stage();
            // The running fight is aborted, so the loop below supplies the only fight ticks.
            FightController.Instance.AbortFight();
            var place = new Vector2(30, 40);
            // The wall is built with its anchored position set to (30, 40) as its laid-out place.
            WallShake wall = Game.Root<WallShake>(w => ((RectTransform)w.transform).anchoredPosition = place);
            RectTransform rect = (RectTransform)wall.transform;
            // Without a shake, a frame leaves the wall where it was laid out.
            Engine.RunFrame();
            Assert.Equal(place, rect.anchoredPosition);

            // a catapult bullet's hit; the wall moves on the fight's ticks and is placed every frame
            wall.TriggerShake();
            float highest = 0;
            // 600 ticks of 1/30 s are 20 seconds of fight time, each followed by a frame that
            // places the wall. The largest vertical offset seen is kept.
            for (int frame = 0; frame < 600; frame++)
            {
                FightController.Instance.OnTickInBetween(1f / 30f);
                Engine.RunFrame();
                highest = Math.Max(highest, Math.Abs(rect.anchoredPosition.y - place.y));
            }
            // The peak must fall between the minimum distance less ShakeFraction and the maximum
            // distance, and the wall must end back at its place.
            Assert.InRange(highest, wall.ShakeDistanceMin - wall.ShakeFraction, wall.ShakeDistanceMax);
            Assert.Equal(place, rect.anchoredPosition);
        }
    }
}
