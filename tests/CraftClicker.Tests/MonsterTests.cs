using System;
using System.Collections.Generic;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class MonsterTests
    {
        static string Key(MonsterData m)
        {
            return string.Format("MonsterData_{0}|{1:00}", m.Type, m.Index);
        }

        /// <summary>
        /// The collection and traps as GameController's init list makes them (the item container first, as the
        /// player's catch rate reads its active items), with no monster caught, no boss pending and no traps stored;
        /// no fight runs (a boss announced in a fight needs the fight screen's announcement).
        /// </summary>
        static DataMonsterCollection Fresh()
        {
            FightController.Instance.AbortFight();
            SBonusItemDataContainer.Instance.Initialize();
            DataTraps.Instance.Initialize();
            DataMonsterCollection collection = DataMonsterCollection.Instance;
            collection.Initialize();
            foreach (MonsterData m in collection.Monsters)
            {
                PlayerPrefs.DeleteKey(Key(m));
                m.Load();
            }
            collection.ResetBoss();
            foreach (Trap trap in DataTraps.Instance.Traps)
            {
                PlayerPrefs.DeleteKey("Trap_" + trap.Percent);
                trap.Load();
            }
            return collection;
        }

        /// <summary>Stands in for a monster prefab of the fight panel: its animator, crosshairs, glow and icon button.</summary>
        static Monster StoodUp(bool elite)
        {
            return Game.Root<Monster>(m =>
            {
                m.IsElite = elite;
                m.gameObject.AddComponent<Animator>();
                m.crosshairVFX = new GameObject("crosshair");
                m.crosshairVFXGray = new GameObject("crosshairGray");
                m.crosshairGlow = new GameObject("glow").AddComponent<Image>();
                m.Icon = new GameObject("icon").AddComponent<Image>();
                m.Icon.gameObject.AddComponent<Button>();
            });
        }

        [Fact]
        public void MonstersAndTheirControllerHookOnAndRegisterOnce()
        {
            Fresh();
            MonsterController controller = MonsterController.Instance;
            // the City's fight panel is not in the stand-in's scene, so each Initialize is a retry
            int disabled = 0;
            MonsterController.ModeDelegate count = on => disabled++;
            controller.OnCatchDisabled += count;
            controller.Initialize();
            controller.Initialize();
            FightController.Instance.OnAbort();
            controller.OnCatchDisabled -= count;
            Assert.Equal(1, disabled);

            // an elite monster registered again while a normal fight runs is kept once
            bool eliteFight = FightController.Instance.IsEliteFight;
            Monster elite = StoodUp(true);
            FightController.Instance.IsEliteFight = true;
            int alive = controller.AliveMonsters;
            FightController.Instance.IsEliteFight = false;
            controller.AddMonster(elite);
            controller.AddMonster(elite);
            FightController.Instance.IsEliteFight = true;
            Assert.Equal(alive + 1, controller.AliveMonsters);
            FightController.Instance.IsEliteFight = eliteFight;

            // a monster enabled again and then destroyed leaves no handler on the bullet time
            Monster monster = StoodUp(false);
            monster.gameObject.SetActive(false);
            monster.gameObject.SetActive(true);
            Animator animator = monster.GetComponent<Animator>();
            UnityEngine.Object.DestroyImmediate(monster.gameObject);
            animator.speed = 0.5f;
            GameController.Instance.BulletTimeEnd();
            Assert.Equal(0.5f, animator.speed);
        }

        [Fact]
        public void TrapsCatchEveryMonsterOfAPageAndItsBossComes()
        {
            DataMonsterCollection collection = Fresh();
            DataTraps traps = DataTraps.Instance;
            List<MonsterData> page = collection.GetMonstersOnPage(0);
            traps.Traps[3].Buy(page.Count);

            // Monster.CatchMe's order: check the selected trap, use it, tell the collection
            foreach (MonsterData monster in page)
            {
                traps.Select(3);
                bool success = traps.CurrentlySelected.Check(monster.Type);
                traps.CurrentlySelected.Use();
                collection.Catch(monster, success);
                Assert.Equal(1, PlayerPrefs.GetInt(Key(monster), -1));
            }

            Assert.Equal(0, PlayerPrefs.GetInt("Trap_100", -1));
            Assert.True(collection.NextIsBoss);
            Assert.Equal(page[page.Count - 1].Type, collection.BossType);
            Assert.Equal("True", PlayerPrefs.GetString("MonsterCollection_NextIsBoss", null));
            Assert.Equal(0, PlayerPrefs.GetInt("MonsterCollection_BossPageIndex", -1));
        }

        [Fact]
        public void MonsterOrderGivesMonstersByLevelAndPagesOfThreeHoles()
        {
            DataMonsterCollection collection = Fresh();
            Assert.Throws<Exception>(() => collection.Get(MonsterTypes.Fire, 99));

            int last = 0;
            for (int level = 0; level <= 20; level++)
            {
                List<MonsterData> available = collection.GetAvailableMonsters(level);
                Assert.True(available.Count >= last);
                Assert.Equal(available.Count, collection.CountUnlocked(level));
                foreach (MonsterData m in collection.Monsters)
                {
                    Assert.Equal(m.MinimumLevel <= level && (m.MaximumLevel == 0 || level <= m.MaximumLevel), available.Contains(m));
                }
                last = available.Count;
            }
            Assert.True(last > collection.GetAvailableMonsters(0).Count);

            foreach (MonsterData m in collection.Monsters)
            {
                List<MonsterData> page = collection.GetMonstersOnPage(m.PageIndex);
                Assert.Equal(3, page.Count);
                Assert.Single(page, other => other.HoleIndex == m.HoleIndex);
                Assert.Same(m, collection.Get(m.Type, m.Index));
            }
        }

        [Fact]
        public void BossComesOnlyWhenAPageRoundCompletesAndIsRestoredOnLoad()
        {
            DataMonsterCollection collection = Fresh();
            List<MonsterData> page = collection.GetMonstersOnPage(1);

            collection.Catch(page[0], false);
            Assert.Equal(0, page[0].TimesCaught);
            collection.Catch(page[0], true);
            collection.Catch(page[0], true);
            collection.Catch(page[1], true);
            Assert.False(collection.NextIsBoss);

            MonsterTypes boss = MonsterTypes.Fire;
            collection.OnBossIsFreakingOut += type => boss = type;
            collection.Catch(page[2], true);
            Assert.True(collection.NextIsBoss);
            Assert.Equal(page[2].Type, boss);
            Assert.Equal(1, collection.BossPageIndex);

            // while the boss is pending catches count nothing
            collection.Catch(page[1], true);
            Assert.Equal(1, page[1].TimesCaught);

            // a new start: GameController's init loop clears the flag and initializes the collection again
            boss = MonsterTypes.Fire;
            collection.IsInitialized = false;
            collection.Initialize();
            Assert.True(collection.NextIsBoss);
            Assert.Equal(page[2].Type, boss);
            Assert.Equal(2, collection.Get(page[0].Type, page[0].Index).TimesCaught);

            collection.ResetBoss();
            Assert.Equal("False", PlayerPrefs.GetString("MonsterCollection_NextIsBoss", null));
        }

        [Fact]
        public void TrapsArePricedByFormulaKeptInStockAndSelectedByIndex()
        {
            Fresh();
            DataTraps traps = DataTraps.Instance;
            IFormulaEvaluatorModule evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
            Trap trap = traps.Traps[0];
            Assert.Equal((int)evaluator.Evaluate("priceTrap25"), trap.Price);

            trap.Use();
            trap.Buy(0);
            Assert.Equal(0, trap.Stored);
            trap.Buy(2);
            Assert.Equal(2, PlayerPrefs.GetInt("Trap_25", -1));
            Assert.Equal(2, traps.StoredTotal);
            PlayerPrefs.SetInt("Trap_25", 4);
            traps.Initialize();
            Assert.Equal(4, trap.Stored);

            traps.Select(0);
            Assert.Same(trap, traps.CurrentlySelected);
            Assert.Throws<Exception>(() => traps.Select(traps.Traps.Count));
            traps.Deselect();
            Assert.Null(traps.CurrentlySelected);
        }

        [Fact]
        public void TrapCheckRollsAgainstTheCatchRate()
        {
            Fresh();
            bool sureFailed = false, weakFailed = false;
            for (int roll = 0; roll < 200; roll++)
            {
                sureFailed |= !DataTraps.Instance.Traps[3].Check(MonsterTypes.Ice);
                weakFailed |= !DataTraps.Instance.Traps[0].Check(MonsterTypes.Ice);
            }
            Assert.False(sureFailed);
            Assert.True(weakFailed);
        }

        [Fact]
        public void CatchOverlayPlaysTheFirstCatchAsNewAndLaterOnesAsAgain()
        {
            DataMonsterCollection collection = Fresh();
            // The scene's asset controller holds the monster sprites set in the editor; none are needed here.
            if (AssetController.Instance == null) Game.Root<AssetController>();
            // Stands in for the catch overlay of the scene: its first child holds the cages, each with glow,
            // silhouette, monster and railing children.
            UIOverlayCatch overlay = Game.Root<UIOverlayCatch>(o =>
            {
                o.Identifier = Overlays.CatchMonster;
                var cages = new GameObject("cages");
                cages.transform.SetParent(o.transform);
                for (int i = 0; i < 3; i++)
                {
                    var cage = new GameObject("cage" + i);
                    cage.transform.SetParent(cages.transform);
                    foreach (string part in new[] { "glow", "silhouette", "monster", "railing" })
                    {
                        var child = new GameObject(part);
                        child.transform.SetParent(cage.transform);
                        if (part != "glow") child.AddComponent<Image>();
                        // the railing's own glow image
                        if (part == "railing") new GameObject("railing_glow").AddComponent<Image>().transform.SetParent(child.transform);
                    }
                    cage.AddComponent<UICage>();
                }
            });
            // the overlay hooks the monsters' catches on the next game tick
            Engine.RunFrame();

            MonsterData monster = collection.GetMonstersOnPage(2)[0];
            UICage caught = overlay.transform.GetChild(0).GetChild(monster.HoleIndex).GetComponent<UICage>();
            for (int times = 1; times <= 2; times++)
            {
                // Monster.CatchMe shows the overlay before telling the collection
                MenuController.Instance.ShowOverlay(Overlays.CatchMonster);
                collection.Catch(monster, true);
                Assert.Equal(times > 1, caught.CaughtAgain);
                Assert.Equal(times > 1, caught.Railing.activeSelf);
            }
            // a glowing cage shows the railing's glow image in place of the railing's own
            Image railing = caught.Railing.GetComponent<Image>(), glow = caught.Railing.transform.GetChild(0).GetComponent<Image>();
            Assert.True(caught.Glow);
            Assert.False(railing.enabled);
            Assert.True(glow.enabled);
            caught.Glow = false;
            Assert.True(railing.enabled);
            Assert.False(glow.enabled);
        }
    }
}
