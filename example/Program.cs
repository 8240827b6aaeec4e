// The start: does the Unity host's part and no more. In Unity the engine loads the game's scene and calls the
// behaviours on it; scenes and prefabs are not written here, so this creates the scene's root controllers that need
// no editor-set objects, runs frames on the engine stand-in's loop at a host's pace until the game's state stops changing (or a frame
// limit), and prints what the game logged and its state.
using System;
using System.Threading;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using CraftClicker.Bonus;
using UnityEngine;

static class Program
{
    static GameObject Root<T>(Action<T> fields = null) where T : MonoBehaviour
    {
        // Unity sets a scene object's fields before its Awake: add the component while inactive, then activate.
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        fields?.Invoke(component);
        go.SetActive(true);
        return go;
    }

    static string State() => string.Format("State = {0}, IsInitialized = {1}, Gold = {2}, Stone = {3}, Wood = {4}, Gems = {5}, Crystal = {6}, Premium = {7}",
        GameController.Instance.State, GameController.Instance.IsInitialized,
        GameResources.Get(GameCurrencies.Gold), GameResources.Get(GameCurrencies.Stone), GameResources.Get(GameCurrencies.Wood),
        GameResources.Get(GameCurrencies.Gems), GameResources.Get(GameCurrencies.Crystal), GameResources.Get(GameCurrencies.Premium));

    static void Main()
    {
        Root<GameController>();
        Root<MenuController>(menu => menu.ToInitialize = new PrefabHolder[0]);
        Root<AudioController>();
        Root<PaymentController>();
        Root<BuildingUnlockController>();

        string last = null;
        int unchanged = 0, frame = 0;
        for (; frame < 600 && unchanged < 60; frame++)
        {
            Engine.RunFrame();
            Thread.Sleep(33);
            string now = State();
            unchanged = now == last ? unchanged + 1 : 0;
            last = now;
        }
        Console.WriteLine("After " + frame + " frames: " + last);
        Console.WriteLine("Language: popup_Quit = " + LanguageLoader.Instance.GetTranslation("popup_Quit"));
        Console.WriteLine("Formula module registered: " + (ModuleManager.GetModule<IFormulaEvaluatorModule>() != null));
        Console.WriteLine("Item schemas: " + SItemSchemaContainer.Instance.Count + ", modifier critBonus: " + (SModifierContainer.Instance.Get("critBonus") != null));
        Console.WriteLine("Crystal bonus: " + DataCrystal.Instance.AbsoluteBonus);
    }
}
