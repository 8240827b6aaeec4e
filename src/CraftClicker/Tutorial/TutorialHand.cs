/*
 * Marks the object a tutorial step asks the player to use with a hand graphic, which destroys
 * itself when that step finishes. Setting Requirement rotates the hand and moves it under the
 * TutorialOverlay beneath the requirement's ParentPanel, keeping its world position. The former
 * parent is kept as a proxy, and Update copies the proxy's movement onto the hand except for the
 * "City" panel.
 */
using UnityEngine;

namespace CraftClicker.Tutorial {
    public class TutorialHand : MonoBehaviour {
        private Transform proxyParent;

        private bool updatePosition;
        internal TutorialStep Step { get; set; }

        internal TutorialRequirement Requirement {
            get { return requirement; }
            set {
                requirement = value;

                if (requirement != null) {
                    transform.rotation = Quaternion.Euler(0, 0, requirement.MarkerRotation);
                    // ParentPanel is looked up by GameObject name across the scene; a missing
                    // panel or overlay throws TutorialException.
                    var parentPanel = GameObject.Find(requirement.ParentPanel);

                    if (parentPanel == null) {
                        throw new TutorialException("Unknown parentPanel for requirement! " + requirement.Name);
                    }

                    var overlay = parentPanel.transform.GetComponentRecursively<TutorialOverlay>(false);

                    if (overlay == null) {
                        throw new TutorialException("Unable to find TutorialOverlay for requirement! " + requirement.Name + " in " + parentPanel.name);
                    }

                    // The proxy is the object the hand was first attached to; its position is
                    // recorded so Update can follow later movement.
                    proxyParent = transform.parent;
                    lastProxyPosition = proxyParent.transform.position;
                    updatePosition = requirement.ParentPanel != "City";
                    
                    var cachedPosition = overlay.transform.position;
                    // World position is kept, so the hand stays over its target while being drawn
                    // on the overlay.
                    transform.SetParent(overlay.transform, true);
                    overlay.transform.position = cachedPosition;
                }
            }
        }

        private TutorialRequirement requirement;

        private void Awake() {
            TutorialController.Instance.OnStepRequirementFinished += OnStepRequirementFinished;

            TutorialController.Instance.OnStepFinished += OnStepFinished;
        }



        /// <summary>
        /// Unsubscribes before Destroy so the controller's events never call a destroyed hand.
        /// Only the end of the hand's own step removes it.
        /// </summary>
        private void OnStepFinished(TutorialStep step) {
            // Compared by reference, so hands belonging to other steps ignore the event.
            if (step != Step) {
                return;
            }
            TutorialController.Instance.OnStepRequirementFinished -= OnStepRequirementFinished;
            TutorialController.Instance.OnStepFinished -= OnStepFinished;
            Destroy(gameObject);
        }

        private Vector3 lastProxyPosition = Vector3.zero;

        private void Update() {
            if (proxyParent != null && updatePosition) {
                // Moves the hand by the proxy's displacement since the last frame: a proxy moving
                // from x = 10 to x = 14 gives a difference of -4, and subtracting it moves the
                // hand +4.
                transform.position -= (lastProxyPosition - proxyParent.transform.position);
                lastProxyPosition = proxyParent.transform.position;
            }
        }

        /// <summary>
        /// Removal goes through OnStepFinished, so the step passed must also equal Step for the
        /// hand to be destroyed.
        /// </summary>
        private void OnStepRequirementFinished(TutorialStep step, TutorialRequirement requirement) {
            if (Requirement == requirement) {
                OnStepFinished(step);
            }
        }


    }
}
