using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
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
            Engine.RunFrames(300, () => GameController.Instance.State == GameController.States.Starting);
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
