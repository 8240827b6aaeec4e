using System.Reflection;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using CraftClicker.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class TutorialTests
    {
        /// <summary>
        /// A new session resuming the saved step, as GameController.StartGame starts the tutorial with the scene's
        /// listener. The controller is a singleton that loads once and has no reset, so it is built again. A step
        /// the sheet lacks may be added; the controller then does not hear of its end.
        /// </summary>
        static TutorialController Resume(string saved, TutorialStep added = null)
        {
            typeof(TutorialController).GetField("unique", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            TutorialController tutorial = TutorialController.Instance;
            tutorial.Initialize();
            if (added != null) tutorial.Steps.Add(added.Name, added);
            PlayerPrefs.SetString("CurrentTutorialStep", saved);
            // The scene's listener has its continue button (with an Animator) and hand prefab set in the editor; with
            // no hand prefab no hand is shown.
            TutorialListener listener = Game.Root<TutorialListener>(l =>
            {
                l.continueButton = new GameObject("btn_Continue");
                l.continueButton.AddComponent<Animator>();
            });
            Engine.RunFrame();
            listener.Listen();
            tutorial.Load();
            return tutorial;
        }

        /// <summary>A step of one goal that falls back to itself, as a sheet row would make it.</summary>
        static TutorialStep Goal(string action, string name, double amount)
        {
            var step = new TutorialStep(1, 1, "test_" + name, "test_" + name, "test_" + name, 0, action, false, 0, false, false, false, 0, "normal", false);
            step.AddRequirement(name, amount, false, 0, "City", true);
            return step;
        }

        [Fact]
        public void ResumedTutorialFinishesAStepWhenTheListenerReportsItsGoalAndSavesIt()
        {
            TutorialController tutorial = Resume("clickingStoneIntro");
            TutorialStep stone = tutorial.Find("clickingStone");
            double goal = ModuleManager.GetModule<IFormulaEvaluatorModule>().Evaluate("unlockPriceWall");
            Assert.Equal(goal, stone.GetRequirement("Stone").Maximum);
            Assert.Equal("clickingStoneIntro", tutorial.Current.Name);

            // a tap before the step's tap block has run out does not count
            PlayerInputEvent.PerformClick(Vector3.zero);
            Assert.False(tutorial.Current.IsFinished);
            Engine.RunFrames(40);
            PlayerInputEvent.PerformClick(Vector3.zero);
            Assert.True(tutorial.Current.IsFinished);
            // the guide allows the next step once its text is shown
            tutorial.EnableActivation();
            Engine.RunFrames(2);
            Assert.Same(stone, tutorial.Current);

            GameResources.Add(goal - 1, GameCurrencies.Stone);
            Assert.False(stone.IsFinished);
            GameResources.Add(1, GameCurrencies.Stone);
            Assert.True(stone.IsFinished);
            Assert.Equal("clickingStone", PlayerPrefs.GetString("CurrentTutorialStep", null));
        }

        [Fact]
        public void GemGoalIsReachedByTheGemBalance()
        {
            GameResources.Set(0, GameCurrencies.Gems);
            TutorialStep gems = Goal("clicking", "Gems", 30);
            TutorialController tutorial = Resume(gems.Name, gems);
            Engine.RunFrame();
            Assert.Same(gems, tutorial.Current);

            GameResources.Add(30, GameCurrencies.Gems);
            Assert.True(gems.IsFinished);
            // the controller's notice of the step's end checks the listener out
            tutorial.OnStepFinished(gems);
        }

        [Fact]
        public void ResumeStartsNoStepForAnUnknownFallbackAndKeepsALastGoalAlreadyHeld()
        {
            var lost = new TutorialStep(1, 1, "test_lost", "test_gone", "test_lost", 0, "click", true, 1, false, false, false, 0, "normal", false);
            // a save whose fallback step the sheet lacks starts no step
            Assert.Null(Resume(lost.Name, lost).Current);

            // the tutorial's last step, with no next one, while the player already holds its goal
            GameResources.Set(30, GameCurrencies.Gems);
            var last = new TutorialStep(1, 1, "test_last", "test_last", "", 0, "clicking", false, 1, false, false, false, 0, "normal", false);
            last.AddRequirement("Gems", 30, false, 0, "City", true);
            TutorialController tutorial = Resume(last.Name, last);
            Assert.Same(last, tutorial.Current);
            Engine.RunFrames(40);
            // the balance held from the start counts once the tap block has run out
            Assert.True(last.IsFinished);
            tutorial.OnStepFinished(last);
        }

        [Fact]
        public void GoalPanelShowsTheProgressOfTheResourceGoalOfAStepWithTwo()
        {
            TutorialStep step = Goal("clicking", "Gold", 100);
            step.AddRequirement("Wood", 50, false, 0, "City", true);
            // the panel's fill bar, label and goal text as the scene holds them
            var bar = new GameObject("img_Fill");
            ((RectTransform)bar.transform).sizeDelta = new Vector2(200, 10);
            bar.AddComponent<TutorialQuestFillBar>();
            TutorialProgress panel = Game.Root<TutorialProgress>(p =>
            {
                p.gameObject.AddComponent<Animator>();
                new GameObject("txt_Info").AddComponent<Text>().transform.SetParent(p.transform);
                var goal = new GameObject("txt_Goal");
                goal.AddComponent<Text>();
                goal.AddComponent<Language>();
                goal.transform.SetParent(p.transform);
                bar.transform.SetParent(p.transform);
            });

            panel.SetContent(step);
            step.GetRequirement("Gold").Set(50);
            Assert.Equal(100, ((RectTransform)bar.transform).sizeDelta.x);
        }

        [Fact]
        public void FightStartClearsTheSecondsOfATimeGoal()
        {
            FightController.Instance.AbortFight();
            TutorialStep time = Goal("time", "seconds", 10);
            TutorialController tutorial = Resume(time.Name, time);
            Engine.RunFrame();

            // FightController raises OnTick while a fight runs and OnStartEnd when the next one begins
            FightController.Instance.OnTick(4f);
            Assert.Equal(4, time.GetRequirement("seconds").Value);
            FightController.Instance.OnStartEnd();
            Assert.Equal(0, time.GetRequirement("seconds").Value);

            ClickerController.Instance.FightClicker.DisableDrive();
            tutorial.OnStepFinished(time);
        }
    }
}
