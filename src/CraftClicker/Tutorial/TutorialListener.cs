/*
 * Reports player input, fight results, currency balances, elapsed time and popup closes for the
 * active tutorial step to TutorialController.CheckAction. It also locks the UI down to the step's
 * clickable objects and places the hand marker. Listen subscribes to controller events: activation
 * restarts the tap block, locks the UI and, through CheckIn, attaches handlers for the step's
 * RequiredAction. CheckOut removes those handlers when the step finishes, and OnEnd re-enables
 * every lockable behaviour. Tick counts the tap block down on game and bullet ticks. Each
 * reporting handler except TimeReset drops events while the tap block runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CraftClicker.NavigationButtons;
using UnityEngine;
using Button = UnityEngine.UI.Button;

namespace CraftClicker.Tutorial {
    public class TutorialListener : MonoBehaviour {
        public bool IsListening { get; private set; }
        /// <summary>
        /// True while the tap-block timer is positive; the timer is counted down by the deltaTime
        /// passed to Tick.
        /// </summary>
        private bool clickPrevention => clickPreventionTimer > 0;
        /// <summary>
        /// Assigned in Start, so it is null before the first Start runs.
        /// </summary>
        public static TutorialListener Instance;
        public RectTransform TutorialHandPrefab;
        private double clickPreventionTimer;

        public GameObject continueButton;
        private Animator continueButtonAnimator;

        /// <summary>
        /// The step's clickable behaviours; LockUi disables them and Tick re-enables them when the
        /// tap block ends.
        /// </summary>
        private Behaviour[] toEnable;


        public void Start() {
            Instance = this;

            continueButtonAnimator = continueButton.GetComponent<Animator>();

            if (continueButtonAnimator == null) {
                throw new TutorialException("Unable to find animator for! " + continueButton);
            }
        }

        /// <summary>
        /// The activation handlers run in the order added, so the timer is set before the UI is
        /// locked and before CheckIn attaches handlers. IsListening is set only after every
        /// subscription succeeds.
        /// </summary>
        public void Listen() {
            if (!IsListening) {
                try {
                    TutorialController.Instance.OnStepActivated += ResetClickPrevention;
                    TutorialController.Instance.OnStepChanged += ResetClickPrevention;
                    TutorialController.Instance.OnStepActivated += LockUi;
                    TutorialController.Instance.OnStepActivated += CheckIn;
                    TutorialController.Instance.OnStepFinished += CheckOut;
                    TutorialController.Instance.OnEnd += ReEnableUI;
                    IsListening = true;
                } catch (Exception) {
                    
                }
            }
        }


        public void OnDestroy() {
            TutorialController.Instance.OnStepChanged -= ResetClickPrevention;
        }

        /// <summary>
        /// Example with TapBlockDuration 1.5 and ticks of 0.5: the third tick brings the timer to
        /// 0, re-enables the kept behaviours, unsubscribes, and fires "Open" because the block just
        /// ended. With a duration of 0, the first tick unlocks without firing "Open", since no
        /// block was active.
        /// </summary>
        private void Tick(float deltaTime) {
            if (toEnable == null) {
                return;
            }
            var wasClickPrevented = clickPrevention;
            clickPreventionTimer -= deltaTime;
            // Destroyed behaviours compare equal to null in Unity and are dropped before
            // re-enabling.
            var remaining = toEnable.ToList();
            remaining.RemoveAll(i => i == null);
            toEnable = remaining.ToArray();


            if (!clickPrevention) {
                foreach (var behaviour in toEnable) {
                    behaviour.enabled = true;
                }

                GameController.Instance.OnGameTick -= Tick;
                GameController.Instance.OnBulletTick -= Tick;

                TutorialController.Instance.MayPerformCheck = true;
                // The balances sent on CheckIn were held back by the block, so they are sent
                // again now that they count.
                CurrenciesAll();
            }

            // Fires only on the tick where the tap block ends.
            if (clickPrevention != wasClickPrevented) {
                continueButtonAnimator.SetTrigger("Open");
            }
        }

        /// <summary>
        /// Runs on step activation and on step change, restarting the block from the step's
        /// TapBlockDuration.
        /// </summary>
        private void ResetClickPrevention(TutorialStep tutorialStep) {
            clickPreventionTimer = tutorialStep.TapBlockDuration;
            GameController.Instance.OnGameTick += Tick;
            GameController.Instance.OnBulletTick += Tick;
        }

        /// <summary>
        /// Unknown actions attach nothing. For "buttonPress" the button listeners stay attached
        /// across steps; the clickable list stops them being added twice, and ButtonPress reports
        /// only while a step is current.
        /// </summary>
        private void CheckIn(TutorialStep step) {
            switch (step.RequiredAction) {
                case "click":
                    PlayerInputEvent.Click += Click;
                    break;
                case "buttonPress":
                    ListenToAllButtons();
                    break;
                case "clicking":
                    PlayerInputEvent.Click += Clicking;

                    // Only one kind is attached, checked in order: winFight, then loseFight, then
                    // currencies. CheckOut tests each kind separately.
                    if (step.HasRequirement("winFight")) {
                        FightController.Instance.OnNext += WinFight;
                    } else if (step.HasRequirement("loseFight")) {
                        FightController.Instance.OnRepeat += LoseFight;
                    } else if (step.HasRequirement(new[] {"Gold", "Stone", "Wood", "Gems", "Crystal"})) {
                        GameResources.OnValueChanged += Currency;

                        // Sends the current balances at once so amounts already held count; if the
                        // tap block is running they are dropped and Tick sends them again.
                        CurrenciesAll();
                    }

                    break;
                case "time":
                    PlayerInputEvent.Click += TimeClick;
                    FightController.Instance.OnTick += TimeAdd;
                    FightController.Instance.OnStartEnd += TimeReset;
                    break;
                case "popupClose":
                    UIPopup.OnClose += PopupClose;
                    break;
            }
        }

        private void CheckOut(TutorialStep step) {
            // Re-enabled for every finished step, whatever its action.
            InputControl.Current.IsListening = true;

            switch (step.RequiredAction) {
                case "click":
                    PlayerInputEvent.Click -= Click;
                    break;
                case "clicking":
                    PlayerInputEvent.Click -= Clicking;
                    if (step.HasRequirement("winFight")) {
                        FightController.Instance.OnNext -= WinFight;
                    }
                    if (step.HasRequirement("loseFight")) {
                        FightController.Instance.OnRepeat -= LoseFight;
                    }
                    if (step.HasRequirement(new[] {"Gold", "Stone", "Wood", "Gems", "Crystal"})) {
                        GameResources.OnValueChanged -= Currency;
                    }
                    break;
                case "time":
                    PlayerInputEvent.Click -= TimeClick;
                    FightController.Instance.OnTick -= TimeAdd;
                    FightController.Instance.OnStartEnd -= TimeReset;
                    break;
                case "popupClose":
                    UIPopup.OnClose -= PopupClose;
                    break;
            }
        }

        /// <summary>
        /// The click handlers report one mouse click under their own action name; they differ only
        /// in the action they report.
        /// </summary>
        private void Click(Vector3 clickedPosition) {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("click", true, new TutorialArgument("mouse", 1));
        }

        private void TimeClick(Vector3 clickedPosition) {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("time", true, new TutorialArgument("mouse", 1));
        }

        private void Clicking(Vector3 clickedPosition) {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("clicking", true, new TutorialArgument("mouse", 1));
        }

        /// <summary>
        /// Reports the button's name. If the current step has a requirement by that name and it is
        /// Ready after the check, the button is disabled.
        /// </summary>
        private void ButtonPress(Behaviour button) {
            if (TutorialController.Instance.Current != null) {
                if (clickPrevention) {
                    return;
                }
                //also generated a click
                TutorialController.Instance.CheckAction("buttonPress", true, new TutorialArgument(button.name, 1));
                //disable if required by step

                if (TutorialController.Instance.Current.HasRequirement(button.name)) {
                    if (TutorialController.Instance.Current.GetRequirement(button.name).Ready) {
                        button.enabled = false;
                    }
                }
            }
        }

        private void WinFight() {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("clicking", true, new TutorialArgument("winFight", 1));
        }

        private void LoseFight() {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("clicking", true, new TutorialArgument("loseFight", 1));
        }

        /// <summary>
        /// Unlike the other handlers, it passes false and the whole balance instead of a count of
        /// 1.
        /// </summary>
        private void Currency(double value, GameCurrencies currency) {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("clicking", false, new TutorialArgument(currency.ToString(), value));
        }

        /// <summary>
        /// Reports the tick's deltaTime as seconds. TimeReset clears that progress when the fight
        /// raises OnStartEnd, even during the tap block.
        /// </summary>
        private void TimeAdd(float deltaTime) {
            if (clickPrevention) {
                return;
            }

            TutorialController.Instance.CheckAction("time", true, new TutorialArgument("seconds", deltaTime));
        }

        private void TimeReset() {
            TutorialController.Instance.Current.Reset("seconds");
        }

        private void PopupClose(UIPopup trigger) {
            if (clickPrevention) {
                return;
            }
            TutorialController.Instance.CheckAction("popupClose", true, new TutorialArgument(trigger.name, 1));
        }

        #region UI control

        /// <summary>
        /// SetUIObjectLocked enables only the step's allowed behaviours; disabling those here
        /// leaves no lockable behaviour usable until Tick ends the tap block.
        /// </summary>
        private void LockUi(TutorialStep trigger) {
            //DEACTIVATE EVERYTHING
            toEnable = SetUIObjectLocked(trigger);

            foreach (var behaviour in toEnable) {
                behaviour.enabled = false;
            }
        }

        /// <summary>
        /// Gathers every Behaviour under every root object. When LockInteraction is false, every
        /// lockable behaviour is enabled and returned.
        /// </summary>
        private Behaviour[] SetUIObjectLocked(TutorialStep trigger) {
            var enabledBehaviours = new List<Behaviour>();

            var excludeInteraction = trigger.LockInteraction;
            var excludedObjects = trigger.ClickableObjects;

            var behaviours = new List<Behaviour>();
            foreach (var go in FindObjectsOfType<GameObject>()
                .Where(g => g.transform.parent == null)) {
                behaviours.AddRange(
                    go.transform.GetComponentsRecursively<Behaviour>(true)
                        .OfType<Behaviour>());
            }
            behaviours.RemoveAll(b => b == null);

            // Only the first behaviour whose name is in ClickableObjects gets a hand, and none is
            // made for tap-to-continue steps.
            if (!trigger.TapToContinue) {
                foreach (var b in
                    behaviours.Where(
                        b => excludedObjects.Contains(b.name))) {
                    GenerateHand(b.transform, trigger);
                    break;
                }
            }

            var lockableBehaviours = behaviours.Select(s => s)

                //disable
                .Where(ShallBeLocked);

            foreach (var behaviour in lockableBehaviours) {
                behaviour.enabled = !excludeInteraction || excludedObjects.Contains(behaviour.name);
                if (behaviour.enabled) {
                    enabledBehaviours.Add(behaviour);
                }
            }

            var first = excludedObjects.FirstOrDefault();

            // The enabled count must equal the list length. For example, ClickableObjects
            // {"A","B"} with only A found gives 1 against 2 and throws, naming B as missing. A
            // first entry spelled "null" skips the check.
            if (first != "null" && excludeInteraction && enabledBehaviours.Count != excludedObjects.Length) {
                throw new TutorialException("Unable to find all required objects! Missing: " + String.Join(", ",
                                                (excludedObjects.Where(s =>
                                                    !behaviours.Where(ShallBeLocked)
                                                        .Select(b => b.name)
                                                        .Contains(s)))
                                                .ToArray()));
            }


            return enabledBehaviours.ToArray();
        }

        /// <summary>
        /// The hand is made the last sibling so it draws above the target. Its Requirement setter
        /// then moves it onto the panel's overlay.
        /// </summary>
        private void GenerateHand(Transform parent, TutorialStep step) {
            if (TutorialHandPrefab != null) {
                var hand = Instantiate(TutorialHandPrefab);
                hand.SetParent(parent, false);
                hand.localScale = Vector3.one;
                hand.SetAsLastSibling();
                hand.GetComponent<TutorialHand>().Step = step;
                hand.GetComponent<TutorialHand>().Requirement = step.GetRequirement(parent.name);
            }
        }

        /// <summary>
        /// Pointer or drag handlers and the game's own button types count as lockable; the
        /// EventSystem and sliders are never locked.
        /// </summary>
        private static bool ShallBeLocked(object o) {
            return
                (o is UnityEngine.EventSystems.IPointerClickHandler ||
                 o is UnityEngine.EventSystems.IPointerDownHandler ||
                 o is UnityEngine.EventSystems.IPointerUpHandler ||
                 o is UnityEngine.EventSystems.IDragHandler ||
                 o is UIQuickNavigationButton || o is BuildingButton || o is LongClickButton) &&
                !(o is UnityEngine.EventSystems.EventSystem || o is UnityEngine.UI.Slider);
        }

        /// <summary>
        /// Click handlers already hooked by ListenToAllButtons, so each is hooked only once.
        /// </summary>
        private readonly List<UnityEngine.EventSystems.IPointerClickHandler> clickable =
            new List<UnityEngine.EventSystems.IPointerClickHandler>();

        /// <summary>
        /// Hooks only Button, BuildingButton and LongClickButton. Long-click is switched off on the
        /// latter two, and EnableLongClickButtons switches it back on.
        /// </summary>
        private void ListenToAllButtons() {
            clickable.RemoveAll(click => click == null);

            foreach (var c in
                ComponentExtension.GetComponentsInScene<Component>(true)
                    .Distinct()
                    .OfType<UnityEngine.EventSystems.IPointerClickHandler>().Where(c => !clickable.Contains(c))) {
                //only LongClickButton and BuildingButton and default button are valid buttons in this game
                if (!(c is UnityEngine.UI.Button) && !(c is LongClickButton) && !(c is BuildingButton)) {
                    continue;
                }



                if (c is UnityEngine.UI.Button) {
                    Button btn = c as Button;
                    btn.onClick.AddListener(() => { ButtonPress(btn); });
                } else if (c is BuildingButton) {
                    BuildingButton btn = c as BuildingButton;
                    btn.onClick.AddListener(() => { ButtonPress(btn); });
                    btn.IsLongClickEnabled = false;
                } else {
                    LongClickButton btn = c as LongClickButton;
                    btn.Clicked.AddListener(() => { ButtonPress(btn); });
                    btn.IsLongClickEnabled = false;
                }

                clickable.Add(c);
            }
        }

        public void EnableLongClickButtons() {
            foreach (
                var c in
                    ComponentExtension.GetComponentsInScene<Component>(true)
                        .Distinct()
                        .OfType<UnityEngine.EventSystems.IPointerClickHandler>()) {
                if (c is BuildingButton) {
                    var btn = c as BuildingButton;
                    btn.IsLongClickEnabled = true;
                } else if (c is LongClickButton) {
                    var btn = c as LongClickButton;
                    btn.IsLongClickEnabled = true;
                }
            }
        }

        /// <summary>
        /// Sends each balance through Currency, so the tap-block check applies to each one.
        /// </summary>
        private void CurrenciesAll() {
            foreach (GameCurrencies currency in new[]
                {
                    GameCurrencies.Wood, GameCurrencies.Gold, GameCurrencies.Gems, GameCurrencies.Stone,
                    GameCurrencies.Crystal
                }) {
                Currency(GameResources.Get(currency), currency);
            }
        }


        //enable the rest
        private void ReEnableUI(TutorialStep step) {
            // Enables every lockable behaviour in the scene, including ones that were disabled
            // before LockUi ran.
            var behaviours = new List<Behaviour>();
            foreach (var go in FindObjectsOfType<GameObject>()
                .Where(g => g.transform.parent == null)) {
                behaviours.AddRange(go.transform.GetComponentsRecursively<Behaviour>(true));
            }

            var lockableBehaviours = behaviours.Select(s => s)

                //disable
                .Where(ShallBeLocked);

            foreach (var behaviour in lockableBehaviours) {
                behaviour.enabled = true;
            }
        }

        #endregion
    }
}
