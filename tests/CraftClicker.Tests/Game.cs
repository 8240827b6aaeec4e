using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CraftClicker.Tests
{
    /// <summary>
    /// One boot of the game for the tests that share it: the scene's root controllers created as the example creates
    /// them, on the engine stand-in's frame loop, with the PlayerPrefs of a fresh install in a folder of their own.
    /// </summary>
    public static class Game
    {
        public static readonly List<string> Log = new List<string>();
        static bool booted;

        public static void Boot()
        {
            if (booted) return;
            booted = true;
            PlayerPrefs.Folder = Path.Combine(Path.GetTempPath(), "CraftClicker.Tests." + Guid.NewGuid().ToString("N"));
            PlayerPrefs.DeleteAll();
            Application.logMessageReceived += (message, stackTrace, type) => Log.Add(type + ": " + message);

            Root<GameController>();
            Root<MenuController>(menu => menu.ToInitialize = new PrefabHolder[0]);
            Root<AudioController>();
            Root<PaymentController>();
            Root<BuildingUnlockController>();
            // Frames at a host's pace: the file share probe (WWW) ends on its own thread.
            for (int frame = 0; frame < 300 && GameController.Instance.State == GameController.States.Starting; frame++)
            {
                Engine.RunFrame();
                Thread.Sleep(10);
            }
        }

        static bool village;

        /// <summary>
        /// What GameController's init list and the village would have made, with plain scene objects in place of the
        /// prefabs VillageInitializer cannot load here: one Building of each type, the fight screen's HUD (player's
        /// health bar, trap bar, boss fog) and details panel. Then the containers GameController initializes around the
        /// village, in its order: the item container first, as the player's values read its active items.
        /// </summary>
        public static void Village()
        {
            SBonusItemDataContainer.Instance.Initialize();
            if (!village)
            {
                village = true;
                foreach (BuildingTypes type in Enum.GetValues(typeof(BuildingTypes)))
                {
                    if (type == BuildingTypes.Default) continue;
                    SBuildingsContainer.Instance.AddBuilding(Root<Building>(b =>
                    {
                        b.BuildingType = type;
                        b.gameObject.AddComponent<BuildingButton>();
                    }));
                }
                BuildingUnlockController.Instance.Initialize();

                var bar = new GameObject("healthbar_Player");
                bar.SetActive(false);
                UIHealthBar health = bar.AddComponent<UIHealthBar>();
                health.RectShieldbar = (RectTransform)bar.transform;
                health.ImageHealthbar = bar.AddComponent<Image>();
                Root<UIFightHUD>(hud =>
                {
                    hud.Player = health;
                    hud.TextHealthBarPlayer = bar.AddComponent<Text>();
                    hud.BossFogImage = new GameObject("img_BossFog");
                    hud.TrapBar = new GameObject("panel_TrapBar");
                    hud.TrapButtonCounter = hud.TrapBar.AddComponent<Text>();
                    hud.TrapButton = hud.TrapBar.AddComponent<Button>();
                    hud.TrapLock = new GameObject("img_TrapLock");
                    hud.Counter = new GameObject("img_Counter");
                });
                Root<FightDetails>(details =>
                {
                    details.EnemyDamageText = details.gameObject.AddComponent<Text>();
                    details.PlayerDamageText = details.EnemyDamageText;
                    details.PlayerDamageClickText = details.EnemyDamageText;
                    details.FlashDamageText = details.EnemyDamageText;
                });
            }
            ClickerController.Instance.Initialize();
        }

        /// <summary>A scene object: its fields are set before its Awake, as Unity loads them.</summary>
        public static T Root<T>(Action<T> fields = null) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            fields?.Invoke(component);
            go.SetActive(true);
            return component;
        }
    }

    public class GameFixture
    {
        public GameFixture()
        {
            Game.Boot();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
