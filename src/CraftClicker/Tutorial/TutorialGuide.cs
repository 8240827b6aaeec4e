/*
 * Moves the tutorial guide panel in and out through animator triggers, in response to
 * TutorialController step events. Step activation moves it in, a step change refreshes its text, a
 * finished step moves it out, and a guide-hide event hides it. Each transition sets a trigger on
 * the guide, closes the continue button and clears PerformedState. An animation event then sets
 * PerformedState again and raises OnFinished. A request that arrives while an animation is still
 * running is stored and replayed on game and bullet ticks once the guide is idle. Moving in pauses
 * the fight, and the "Start" event at the end of moving out may resume it.
 */
using System.Linq;
using CraftClicker.NavigationButtons;
using UnityEngine;
using UnityEngine.UI;

namespace CraftClicker.Tutorial {
    public class TutorialGuide : MonoBehaviour {
        /// <summary>
        /// Animation phases. MovingOut and Hiding both play the "Out" trigger, and the MovingOut
        /// property counts both of them.
        /// </summary>
        private enum States {
            MovingIn,
            MovingOut,
            Hiding,
            RefreshingText
        }

        /// <summary>
        /// Raised when a transition completes or is skipped; Awake subscribes the controller's
        /// EnableCheck and EnableActivation.
        /// </summary>
        public TutorialGuideEvent OnFinished;


        /// <summary>
        /// Keeps Tick from being added to the game and bullet tick events more than once at a time.
        /// </summary>
        private bool isListeningToTick;

        private States currentState = States.Hiding;
        /// <summary>
        /// The desired fields hold the request made while an animation was running; a later request
        /// overwrites an earlier one, so only the newest is replayed.
        /// </summary>
        private States desiredState = States.Hiding;
        /// <summary>
        /// The step whose text SetText shows.
        /// </summary>
        private TutorialStep currentTrigger;
        private TutorialStep desiredTrigger;
        /// <summary>
        /// The pose whose sprite is loaded, so SetImage reloads only when the pose changes.
        /// </summary>
        private string image = string.Empty;

        private TutorialText text;

        private Animator animator;
        public GameObject continueButton;
        private Animator continueButtonAnimator;


        /// <summary>
        /// True while hidden as well, so MoveOut and Hide both treat an already hidden guide as
        /// done.
        /// </summary>
        public bool MovingOut {
            get { return currentState == States.MovingOut || currentState == States.Hiding; }
        }

        public bool MovingIn {
            get { return currentState == States.MovingIn; }
        }

        public bool Hiding {
            get { return currentState == States.Hiding; }
        }

        //avoids using currentState for other purposes as well
        public bool PerformedState { get; private set; }

        #region Behaviour

        /// <summary>
        /// Throws TutorialException if the guide animator, the continue button animator or the
        /// TutorialText child is missing. The subscriptions use TutorialController.Instance, so the
        /// controller must be reachable when the guide wakes.
        /// </summary>
        private void Awake() {
            animator = GetComponent<Animator>();

            if (animator == null) {
                throw new TutorialException("Unable to find animator for! " + this);
            }

            continueButtonAnimator = continueButton.GetComponent<Animator>();

            if (continueButtonAnimator == null) {
                throw new TutorialException("Unable to find animator for! " + continueButton);
            }

            text = this.GetComponentRecursively<TutorialText>(true);

            if (text == null) {
                throw new TutorialException("Unable to find text for! " + this);
            }

            // Starting idle in MovingOut lets the first MoveIn play "In" at once instead of
            // queueing.
            PerformedState = true;

            currentState = States.MovingOut;


            TutorialController.Instance.OnStepActivated += MoveIn;
            TutorialController.Instance.OnStepChanged += RefreshText;
            TutorialController.Instance.OnStepFinished += MoveOut;
            TutorialController.Instance.OnGuideHide += Hide;

            OnFinished += TutorialController.Instance.EnableCheck;
            OnFinished += TutorialController.Instance.EnableActivation;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Fight states in which the "Start" event resumes the fight; in any other state the fight
        /// stays paused.
        /// </summary>
        private static readonly FightStates[] triggeringStates = new[]
            {FightStates.Empty, FightStates.Starting, FightStates.Aborting, FightStates.Ending, FightStates.Running};



        /// <summary>
        /// Replays the queued request once the running animation has signalled completion; the
        /// replayed method unsubscribes from ticks when it starts its animation.
        /// </summary>
        private void Tick(float deltaTime) {
            //wait for the last animation to finish
            if (PerformedState) {
                switch (desiredState) {
                    case States.MovingIn:
                        MoveIn(desiredTrigger);
                        break;
                    case States.MovingOut:
                        MoveOut(desiredTrigger);
                        break;
                    case States.Hiding:
                        Hide(desiredTrigger);
                        break;

                    case States.RefreshingText:
                        RefreshText(desiredTrigger);
                        break;
                    default:
                        break;
                }
            } else {
                ListenToTick(true);
            }
        }

        private void ListenToTick(bool listen) {
            if (listen && !isListeningToTick) {
                GameController.Instance.OnGameTick += Tick;
                GameController.Instance.OnBulletTick += Tick;
                isListeningToTick = true;
            } else if (!listen && isListeningToTick) {
                GameController.Instance.OnGameTick -= Tick;
                GameController.Instance.OnBulletTick -= Tick;
                isListeningToTick = false;
            }
        }

        /// <summary>
        /// A refresh completes through the "EnableTutorialController" event, which sets the state
        /// to MovingIn, so a MoveIn that follows only reports finished. A second refresh while one
        /// is running is queued rather than restarted.
        /// </summary>
        private void RefreshText(TutorialStep step) {
            if (currentState == States.RefreshingText) {
                if (PerformedState) {
                    Finished();
                }
            } else {
                if (PerformedState) {
                    currentState = States.RefreshingText;

                    currentTrigger = step;
                    PerformedState = false;
                    animator.SetTrigger("Refresh");
                    continueButtonAnimator.SetTrigger("Close");

                    ListenToTick(false);
                } else {
                    desiredState = States.RefreshingText;
                    desiredTrigger = step;
                    ListenToTick(true);
                }
            }
        }

        private void MoveIn(TutorialStep step) {
            // Runs before the ShowGuide check, so the pose changes even for steps that keep the
            // guide hidden.
            SetImage(step.Pose);

            // Steps without the guide skip the animation and report finished at once.
            if (!step.ShowGuide) {
                PerformedState = true;
                Finished();
                return;
            }

            //not this step but previous, does not matter because MoveIn and MoveOut are neighbours!
            SetFight(false);

            // Already in: report finished only if idle; otherwise the running animation's "End"
            // event will report it.
            if (MovingIn) {
                if (PerformedState) {
                    Finished();
                }
                return;
            }
            if (PerformedState) {

                currentState = States.MovingIn;

                currentTrigger = step;
                PerformedState = false;
                animator.SetTrigger("In");
                continueButtonAnimator.SetTrigger("Close");

                ListenToTick(false);

                // Negated before use; see SetNormalizedPosition for the resulting offsets.
                SetNormalizedPosition((float)-step.GuideVerticalPosition);

                // Text is set as the guide enters; a refresh instead sets it midway via the
                // "RefreshTutorialText" event.
                SetText();
            } else {
                //wait
                desiredState = States.MovingIn;
                desiredTrigger = step;
                ListenToTick(true);
            }
        }

        /// <summary>
        /// Same pattern as MoveIn without image, fight or position changes; completion comes from
        /// the "Start" animation event.
        /// </summary>
        private void MoveOut(TutorialStep step) {
            if (!step.ShowGuide) {
                PerformedState = true;
                Finished();
                return;
            }

            if (MovingOut) {
                if (PerformedState) {
                    Finished();
                }
                return;
            }

            if (PerformedState) {
                currentState = States.MovingOut;

                currentTrigger = step;
                PerformedState = false;
                animator.SetTrigger("Out");
                continueButtonAnimator.SetTrigger("Close");
                ListenToTick(false);
            } else {
                //wait
                desiredState = States.MovingOut;
                desiredTrigger = step;
                ListenToTick(true);
            }
        }

        /// <summary>
        /// Plays the same "Out" trigger as MoveOut but leaves the state as Hiding.
        /// </summary>
        private void Hide(TutorialStep step) {
            if (!step.ShowGuide) {
                PerformedState = true;
                Finished();
                return;
            }

            if (MovingOut) {
                if (PerformedState) {
                    Finished();
                }
                return;
            }

            if (PerformedState) {
                currentState = States.Hiding;
                currentTrigger = step;
                PerformedState = false;
                animator.SetTrigger("Out");
                continueButtonAnimator.SetTrigger("Close");

                ListenToTick(false);
            } else {
                //wait
                desiredState = States.Hiding;
                desiredTrigger = step;
                ListenToTick(true);
            }
        }


        /// <summary>
        /// Loads the sprite "Tutorial/tutorialGuide_" plus the pose from Resources into the
        /// descendant Image named img_Guide.
        /// </summary>
        private void SetImage(string pose) {
            if (image != pose) {
                this.GetComponentInDescendantsByName<Image>("img_Guide").sprite = Resources.Load<Sprite>("Tutorial/tutorialGuide_" + pose);
                image = pose;
            }
        }

        /// <summary>
        /// Receives events from the guide's animation clips. Events arriving while the guide is
        /// idle are ignored, so they cannot raise OnFinished twice.
        /// </summary>
        public void AnimationEvent(string identifier) {
            if (PerformedState) {
            } else {
                switch (identifier) {
                    case "RefreshTutorialText":
                        if (currentState == States.RefreshingText) {
                            SetText();
                        }
                        break;
                    case "EnableTutorialController":
                        if (currentState == States.RefreshingText) {
                            currentState = States.MovingIn;
                            PerformedState = true;
                            Finished();
                        }
                        break;
                    case "Start":
                        if (MovingOut) {
                            SetFight(true);
                            PerformedState = true;
                            Finished();
                        }
                        break;
                    case "End":
                        // "End" closes a move-in, "Start" above closes a move-out or hide.
                        if (MovingIn) {
                            PerformedState = true;
                            Finished();
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Pausing does not depend on the fight state; resuming requires the current fight state to
        /// be in triggeringStates.
        /// </summary>
        private void SetFight(bool enabled) {
            if (triggeringStates.Contains(FightController.Instance.CurrentState) && enabled) {
                FightController.Instance.Resume();
            } else if (!enabled) {
                FightController.Instance.Pause();
            }
        }

        private void Finished() {
            if (OnFinished != null) {
                OnFinished();
            }
        }

        #endregion

        #region Setters

        private void SetText() {
            text.SetText(currentTrigger);
        }

        /// <summary>
        /// The y coordinate is height * p + height / 2. With a height of 200, a
        /// GuideVerticalPosition of 0.5 gives p = -0.5 and y = -100 + 100 = 0. A
        /// GuideVerticalPosition of 0 gives y = 100.
        /// </summary>
        private void SetNormalizedPosition(float normalizedVerticalPosition) {
            var rectTransform = (RectTransform)transform;

            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x,
                rectTransform.rect.height * normalizedVerticalPosition + rectTransform.rect.height * .5f);
        }

        #endregion
    }
}
