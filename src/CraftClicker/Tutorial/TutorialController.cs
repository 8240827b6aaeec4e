namespace CraftClicker.Tutorial {
    using System.Collections.Generic;
    using System.Linq;
    using Alvario.Modules.Core;
    using Alvario.Modules.FormulaEvaluator;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using System;

    /// <summary>
    /// Manager class for displaying the tutorial during the first phase of the game.
    /// </summary>
    public class TutorialController : IInitializable {

        /// <summary>
        /// Key of the saved tutorial step.
        /// </summary>
        private const string SaveFileKey = "CurrentTutorialStep";

        /// <summary>
        /// Saved value when the tutorial has not been started yet.
        /// </summary>
        private const string TutorialNotStarted = "TutorialHasNotStarted";

        /// <summary>
        /// Saved value when the tutorial has been finished.
        /// </summary>
        private const string TutorialFinished = "TutorialFinished";

        /// <summary>
        /// The single instance of this class.
        /// </summary>
        private static TutorialController unique;

        /// <summary>
        /// Indicates whether the saved tutorial state has already been loaded.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// The step waiting to be activated, if any.
        /// </summary>
        private TutorialStep waitingToBePerformed;

        /// <summary>
        /// Remaining time in seconds before the waiting step may be activated.
        /// </summary>
        private float delayTimer;

        /// <summary>
        /// Private so that the only instance comes from Instance; Load and the step events all
        /// refer to that one object.
        /// </summary>
        private TutorialController() {
        }

        /// <summary>
        /// Provides an instance of this class.
        /// </summary>
        public static TutorialController Instance {
            // Created lazily on first access and never cleared, so steps, timers and the loaded
            // flag live for the whole process.
            get {
                if (unique == null) {
                    unique = new TutorialController();
                }
                return unique;
            }
        }

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Identifies steps by name.
        /// </summary>
        public readonly Dictionary<string, TutorialStep> Steps = new Dictionary<string, TutorialStep>();
        
        /// <summary>
        /// Notifies about a newly activated tutorial step.
        /// </summary>
        public TutorialEvent OnStepActivated;
        
        /// <summary>
        /// Notifies about a change inside the currently active step requirement.
        /// </summary>
        public TutorialEvent OnStepChanged;

        /// <summary>
        /// Notifies about a completed tutorial step requirement.
        /// </summary>
        internal TutorialRequirementEvent OnStepRequirementFinished;
        
        /// <summary>
        /// Notifies about a completed tutorial step.
        /// </summary>
        public TutorialEvent OnStepFinished;
        
        /// <summary>
        /// Notifies about a new hide guide.
        /// </summary>
        public TutorialEvent OnGuideHide;

        /// <summary>
        /// Notifies about the end of the tutorial.
        /// </summary>
        public TutorialEvent OnEnd;

        /// <summary>
        /// Static and fetched only once; if the module is missing, Initialize throws before any
        /// step is read and leaves IsInitialized false.
        /// </summary>
        private static IFormulaEvaluatorModule evaluator;

        /// <summary>
        /// Indicates whether the current tutorial has been finished.
        /// </summary>
        public bool Finished {
            get {
                // A missing key reads as not started, so Finished is false on a fresh install and
                // true only once Save has written the finished marker.
                string lastStep = PlayerPrefs.GetString(SaveFileKey, TutorialNotStarted);
                return lastStep.Equals(TutorialFinished);
            }
        }
        
        /// <summary>
        /// Provides the current tutorial step for displaying on the guide, if any.
        /// </summary>
        public TutorialStep Current { get; private set; }

        /// <summary>
        /// Indicates whether the next step is still waiting to be activated.
        /// </summary>
        private bool stepActivationWaiting {
            get {
                return (waitingToBePerformed != null);
            }
        }

        /// <summary>
        /// Indicates whether the current tutorial process was last activated.
        /// </summary>
        public bool MayPerformActivation { get; set; }

        /// <summary>
        /// Indicates whether the current tutorial process may be checked.
        /// </summary>
        private bool performCheck;

        /// <summary>
        /// Indicates whether user actions and trigger values may be checked.
        /// </summary>
        public bool MayPerformCheck {
            get {
                return performCheck;
            }
            set {
                if ((performCheck != value)) {
                    performCheck = value;
                }
            }
        }

        /// <summary>
        /// Initializes the tutorial from the according data file 'TutorialSteps'.
        /// </summary>
        public void Initialize() {
            // Guards against a second load of the sheet, which would add every requirement row to
            // the existing steps again.
            if ((IsInitialized == false)) {
                try {
                    if (evaluator == null) {
                        evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
                        if ((evaluator == null)) {
                            throw new TutorialException(("Unable to locate " + typeof(IFormulaEvaluatorModule).Name));
                        }
                    }
                    // Carriage returns are stripped and the text trimmed so rows split cleanly on
                    // line feeds and no empty trailing row is produced.
                    var content = Resources.Load<TextAsset>("Config/TutorialSteps").text.Trim().Replace("\r", string.Empty);
                    var sheet = new CSVSheet(false, content, ';', '\n');
                    TutorialStep step;
                    var currentKey = string.Empty;
                    // One step may span several rows: its first row builds the step, and every
                    // row, including the first, adds one requirement to it.
                    for (int i = 0; (i < sheet.Rows); i++) {
                        currentKey = sheet.GetString("stepID", i);
                        // Only the first row of a step is read for its step columns; those columns
                        // on later rows with the same stepID are ignored.
                        if ((Steps.TryGetValue(currentKey, out step) == false)) {
                            step = new TutorialStep(sheet.GetInt("partIndex", i), sheet.GetInt("textItems", i), currentKey, sheet.GetString("fallbackStepID", i), sheet.GetString("nextStepID", i), sheet.GetDouble("activationDelay", i), sheet.GetString("requiredAction", i), sheet.GetBool("tapToContinue", i), sheet.GetDouble("tapBlockDuration", i), sheet.GetBool("lockEverything", i), sheet.GetBool("hideGuide", i), sheet.GetBool("showGuide", i), sheet.GetDouble("guideVerticalPosition", i), sheet.GetString("pose", i), sheet.GetBool("lockToScreen", i));
                            step.OnFinish += Finish;
                            step.OnDescriptionChanged += Changed;
                            step.OnHideGuide += HideGuide;
                            step.OnFinishedRequirement += FinishedRequirement;
                            Steps.Add(currentKey, step);
                        }
                        // Tap to continue steps get no requirements, so their trigger columns are
                        // never evaluated.
                        if ((step.TapToContinue == false)) {
                            step.AddRequirement(sheet.GetString("requiredTriggerName", i), evaluator.Evaluate(sheet.GetString("requiredTriggerAmount", i)), sheet.GetBool("triggerIsUserInterface", i), ((float)(sheet.GetDouble("markerRotation", i))), sheet.GetString("parentPanel", i), sheet.GetBool("isNecessary", i));
                        }
                    }
                    // Any change inside a step stops checks until EnableCheck is called again, so
                    // one user action cannot complete several requirements in a row.
                    OnStepChanged += (changedStep) => {
                        MayPerformCheck = false;
                    };
                    IsInitialized = true;
                    // Runs after IsInitialized is set; a missing text throws into the catch below,
                    // which sets the flag back to false.
                    CheckTranslations();
                } catch (System.Exception exception) {
                    // The exception is only logged, so callers must read IsInitialized to learn
                    // whether the tutorial is usable.
                    IsInitialized = false;
                    Debug.LogWarning(exception);
                }
            }
        }

        /// <summary>
        /// Checks whether all tutorial steps have translation entries.
        /// </summary>
        /// <exception cref="TutorialException"></exception>
        private void CheckTranslations() {
            var missing = new List<string>();
            string current;
            foreach (var step in Steps.Values) {
                // Only steps that show the guide need texts; keys run from tut_<name>_0 to
                // tut_<name>_<TextItems-1>, so three items need _0, _1 and _2.
                if (step.ShowGuide) {
                    for (int textIndex = 0; (textIndex < step.TextItems); textIndex++) {
                        current = ("tut_" 
                                    + (step.Name + ("_" + textIndex)));
                        if (LanguageLoader.Instance.Contains(current) == false) {
                            missing.Add(current);
                        }
                    }
                }
            }
            // All missing keys are collected first so one exception lists every gap instead of
            // stopping at the first.
            if ((missing.Count != 0)) {
                throw new TutorialException(("Missing language entries:\n" + string.Join("\n", missing.ToArray())));
            }
        }

        /// <summary>
        /// Enables checking of user actions and currency values to finish the current tutorial step.
        /// </summary>
        public void EnableCheck() {
            MayPerformCheck = true;
        }

        /// <summary>
        /// Enables activation of the next tutorial steps requirements.
        /// </summary>
        public void EnableActivation() {
            MayPerformActivation = true;
        }

        /// <summary>
        /// Checks whether the given section of the tutorial step has already been solved.
        /// </summary>
        /// <param name="index">Index number of the section within the current tutorial step file.</param>
        /// <returns></returns>
        public bool SolvedPart(int index) {
            return false;
        }
        
        /// <summary>
        /// Checks whether the next step may be activated updates all timers.
        /// </summary>
        /// <param name="deltaTime"></param>
        private void CheckStepActivation(float deltaTime) {
            // The timer keeps counting down while activation is blocked, so a delay that has
            // already run out activates the step on the first allowed tick.
            delayTimer = (delayTimer - deltaTime);
            if (((delayTimer <= 0) 
                        && (stepActivationWaiting && MayPerformActivation))) {
                // Unsubscribes before Activate, because Activate subscribes again if it has to
                // wait, and a handler must not be registered twice.
                GameController.Instance.OnGameTick -= CheckStepActivation;
                Activate(waitingToBePerformed);
            }
        }

        /// <summary>
        /// Identifies the step with the given name from the Dictionary.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TutorialStep Find(string name) {
            if (Steps.ContainsKey(name)) {
                return Steps[name];
            }
            return null;
        }
        
        /// <summary>
        /// Activates the given step if allowed or waits until
        /// the deactivation of the previous step.
        /// If the step could not be performed, allow to
        /// run performed again until it succeeds.
        /// </summary>
        private void Activate(TutorialStep step) {
            // Checks stay off until the new step's listener enables them, so a leftover action
            // cannot count toward the new step.
            MayPerformCheck = false;
            // May skip ahead past steps whose currency goal the player already meets; the
            // resulting step is the one stored and activated.
            step = FindStepAfterCurrencySkip(step);
            if ((MayPerformActivation == false)) {
                // Activation is blocked, so the step is parked and retried each game tick by
                // CheckStepActivation.
                GameController.Instance.OnGameTick += CheckStepActivation;
                waitingToBePerformed = step;
                return;
            }
            try {
                Current = step;
                UnityAction action;
                // Steps without an entry in TutorialActions.Activate just become current, with no
                // game state set up for them.
                if (TutorialActions.Activate.TryGetValue(Current.Name, out action)) {
                    action();
                }
                Debug.Log(("Activate: " + Current));
                if (OnStepActivated != null) {
                    OnStepActivated(Current);
                }
                // Cleared only on success, so the waiting flag stays true while a failed
                // activation is retried.
                waitingToBePerformed = null;
            } catch (System.Exception exception) {
                // A failed setup action retries on every game tick until it succeeds; Current has
                // already been switched to the step.
                GameController.Instance.OnGameTick += CheckStepActivation;
                waitingToBePerformed = step;
                // If it is a language exception, it cannot be resolved easily...
                if ((exception is LanguageLoader.LanguageException)) {
                    // Missing texts cannot fix themselves on a retry, so they are passed up
                    // instead of only logged.
                    throw exception;
                }
                Debug.Log(exception);
            }
        }

        /// <summary>
        /// Informs the tutorial listener about a refresh of either
        /// the current steps requirement or the current text.
        /// </summary>
        /// <param name="step">The step that is still active.</param>
        private void Changed(TutorialStep step) {
            if (OnStepChanged != null) {
                OnStepChanged(step);
            }
        }

        /// <summary>
        /// Informs the tutorial listener about a hide update.
        /// </summary>
        /// <param name="step">The step that shall be hidden or shown.</param>
        private void HideGuide(TutorialStep step) {
            Debug.Log("TutorialController: Hide!");
            if (OnGuideHide != null) {
                OnGuideHide(step);
            }
        }

        /// <summary>
        /// Informs the tutorial listener about a fulfilled requirement.
        /// </summary>
        /// <param name="step">The step that is still active.</param>
        /// <param name="requirement">The requirement that was fulfilled.</param>
        private void FinishedRequirement(TutorialStep step, TutorialRequirement requirement) {
            if (OnStepRequirementFinished != null) {
                OnStepRequirementFinished(step, requirement);
            }
        }

        /// <summary>
        /// Finishes the given tutorial step and proceeds to the next one.
        /// If the given step cannot be finished, an exception is thrown.
        /// </summary>
        private void Finish(TutorialStep step) {
            // Finish is wired to every step's OnFinish, so a step that is not current must not
            // move the tutorial forward.
            if ((Current != step)) {
                throw new TutorialException(("Unable to finish the given step! Doesn't match current step! " + step.Name));
            }
            // A step that shows the guide blocks the next one until EnableActivation is called,
            // which is why the next step waits on the tick.
            MayPerformActivation = (Current.ShowGuide == false);
            Debug.Log(("Deactivate: " + Current));
            if (OnStepFinished != null) {
                OnStepFinished(Current);
            }
            // Next names the following step; a name missing from Steps ends the tutorial, the same
            // as an empty one.
            waitingToBePerformed = Find(Current.Next);
            if ((waitingToBePerformed != null)) {
                // ActivationDelay is a double from the sheet, narrowed to seconds on the float
                // timer.
                delayTimer = waitingToBePerformed.ActivationDelay;
                GameController.Instance.OnGameTick += CheckStepActivation;
            } else {
                Debug.Log("Tutorial is over!");
                Current = null;
                if(OnEnd != null) {
                    OnEnd(null);
                }
                TutorialListener.Instance.EnableLongClickButtons();
            }
            // Written after Current is updated, so the finished marker is saved only when no next
            // step was found.
            Save();
        }
        
        /// <summary>
        /// Finds a step in the future where the step to activate enables
        /// the player to solve part of the current tutorial.
        /// </summary>
        /// <param name="shallBeActivated"></param>
        private TutorialStep FindStepAfterCurrencySkip(TutorialStep shallBeActivated) {
            // Only these five currencies lead to a skip; a step with any other requirement is
            // returned as it is.
            var required = new List<GameCurrencies>{ GameCurrencies.Gold, GameCurrencies.Gems, GameCurrencies.Wood, GameCurrencies.Stone, GameCurrencies.Crystal};
            var actionIdentifier = "clicking";
            if (shallBeActivated.HasRequirement(required.Select(c => c.ToString()).ToArray())) {
                Debug.Log(("In: " + shallBeActivated));
                var success = false;
                foreach(var currency in required) {
                    // Checked with the player's current amount of each currency; the first
                    // currency that would finish the step stops the loop.
                    success |= shallBeActivated.CanTutorialStepBeFinished(actionIdentifier, false, new TutorialArgument(currency.ToString(), GameResources.Get(currency)));
                    if (success) {
                        Debug.Log((shallBeActivated + (" can be finished! " + currency)));
                        break;
                    }
                }
                if (success && (Find(shallBeActivated.Next) != null)) {
                    // Recursive, so several steps already met in a row are all skipped. The last
                    // step has no next one to skip to, so it is returned and activated itself.
                    var possiblyFinished = FindStepAfterCurrencySkip(Find(shallBeActivated.Next));
                    Debug.Log("Out: " + shallBeActivated);
                    return possiblyFinished;
                }
                Debug.Log("Out: " + shallBeActivated);
                return shallBeActivated;
            }
            return shallBeActivated;
        }

        /// <summary>
        /// Identifies the given fallback step from the Dictionary.
        /// </summary>
        /// <param name="currentStep"></param>
        /// <returns></returns>
        private TutorialStep Fallback(string currentStep) {
            // Throws if the saved name is not a loaded step; returns null if that step's fallback
            // name is unknown.
            return Find(Find(currentStep).Fallback);
        }

        /// <summary>
        /// Sets the identifed action to perform after an event was triggered.
        /// </summary>
        internal void CheckAction(string requiredAction, bool useAdd, params TutorialArgument[] values) {
            // Actions that arrive with no current step, or while checks are turned off, are
            // dropped and never queued.
            if (((Current != null) 
                        && MayPerformCheck)) {
                Current.Check(requiredAction, useAdd, values);
            }
        }

        /// <summary>
        /// Loads the current tutorial step from the current save file.
        /// </summary>
        public void Load() {
            if ((loaded == false)) {
                // A saved step name is not resumed directly; play restarts at that step's
                // configured fallback step.
                string fallback = PlayerPrefs.GetString(SaveFileKey, TutorialNotStarted);
                // Activation is allowed on load, so the first step starts right away instead of
                // waiting for EnableActivation.
                MayPerformActivation = true;
                if ((fallback == TutorialNotStarted)) {
                    // A fresh game always starts at this step name; it has to exist in the sheet.
                    fallback = "helloUser";
                    waitingToBePerformed = Find(fallback);
                    Activate(waitingToBePerformed);
                } else if ((fallback == TutorialFinished)) {
                    Current = null;
                } else {
                    waitingToBePerformed = Fallback(fallback);
                    if ((waitingToBePerformed != null)) {
                        Debug.Log(("Fallback after load from '" + (fallback + ("' to '" + (waitingToBePerformed.Name + "'!")))));
                        try {
                            UnityAction action;
                            // The fallback action restores the game state the fallback step
                            // expects, and it runs before that step's own Activate action.
                            if (TutorialActions.Fallback.TryGetValue(waitingToBePerformed.Name, out action)) {
                                action();
                            }
                        } catch (System.Exception exception) {
                            // On failure the tick handler is subscribed even though Activate below
                            // still runs; it retries whatever step is waiting.
                            GameController.Instance.OnGameTick += CheckStepActivation;
                            if ((exception is LanguageLoader.LanguageException)) {
                                throw exception;
                            }
                            Debug.Log(exception);
                        }
                    } else {
                        Debug.LogWarning(("Unable to find fallback step for " + fallback));
                    }
                    // Skipped when no fallback step was found; the tutorial then has no current
                    // step.
                    if ((waitingToBePerformed != null)) {
                        Activate(waitingToBePerformed);
                    }
                }
                // Set in every branch, so Load does its work only once per process.
                loaded = true;
            }
        }

        /// <summary>
        /// Saves the current tutorial step to be accessed on Load().
        /// </summary>
        private void Save() {
            // No current step is saved as the finished marker, so this must not be called between
            // steps while Current is null.
            PlayerPrefs.SetString(SaveFileKey, ((Current != null) ? Current.Name : TutorialFinished));
        }
    }

    /// <summary>
    /// Represents a break within tutorial formulas and assertions.
    /// </summary>
    class TutorialException : System.Exception {
        /// <summary>
        /// Used for configuration and state errors in the tutorial; Initialize logs these instead
        /// of passing them on.
        /// </summary>
        public TutorialException(string message) : base(message) { }
    }
}
