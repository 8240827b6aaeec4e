/*
 * Drives a tutorial goal panel that shows resource progress for the current step. It listens to
 * TutorialController. When a step with a Gold, Wood, Stone or Gems requirement activates, it shows
 * and extends the panel, subscribes to that requirement's changes and fills in the progress text
 * and bar. When the step finishes, it unsubscribes. Any other step collapses the panel, and a
 * later EndOfCollapse call hides it. The panel's buttons toggle it by hand without hiding it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace CraftClicker.Tutorial
{
    public class TutorialProgress : MonoBehaviour
    {
        private bool extended = false;
        private bool hideAfterCollapse = false;
        private Language description;
        private Text progress;
        private TutorialQuestFillBar tutorialQuestFillBar;
        private void Awake()
        {
            // These subscriptions are made before the object is deactivated below, so the panel
            // still receives step events while hidden.
            TutorialController.Instance.OnStepActivated += SetContent;
            TutorialController.Instance.OnStepFinished += RemoveListener;
            foreach (Button button in this.GetComponentsRecursively<Button>())
            {
                button.onClick.AddListener(ExtendOrCollapseWithButton);
            }
            // The progress label is the first found Text whose object name contains "Info"; a
            // missing label or Language component throws TutorialException.
            progress = this.GetComponentsRecursively<Text>().Where(c => c.name.Contains("Info")).FirstOrDefault();
            if (progress == null)
                throw new TutorialException("Unable to find progress! " + this);
            description = this.GetComponentRecursively<Language>();
            if (description == null)
                throw new TutorialException("Unable to find description! " + this);
            gameObject.SetActive(false);
            var fillBars = GetComponentsInChildren<TutorialQuestFillBar>(true);
            tutorialQuestFillBar = fillBars.FirstOrDefault();
        }
        private void ExtendOrCollapseWithButton()
        {
            // A manual toggle clears hideAfterCollapse, so a collapse started by the player keeps
            // the panel active.
            hideAfterCollapse = false;
            extended = !extended;
            GetComponent<Animator>().SetTrigger(extended ? "Extend" : "Collapse");
        }
        public void SetContent(TutorialStep step)
        {
            bool hasResourceRequirement = step.HasRequirement("Gold", "Wood", "Stone", "Gems");
            if (gameObject.activeSelf && !hasResourceRequirement)
            {
                // Collapse returns false when the panel is already collapsed, so the panel is
                // hidden at once; otherwise EndOfCollapse hides it.
                if (!Collapse())
                    gameObject.SetActive(false);
            }
            else if (hasResourceRequirement)
            {
                gameObject.SetActive(true);
                Extend();
                TutorialRequirement requirement = GetCorrectRequirementFromStep(step);
                // RemoveListener picks the same requirement by the same rule, so this handler is
                // detached when the step finishes.
                requirement.OnChanged += RefreshProgress;
                RefreshProgress(requirement);
                description.SetIdentifier("tut_goal_" + requirement.Name);
                description.Format(GameUtility.GetFormattedGameResource(requirement.Maximum));
            }
        }
        private void RemoveListener(TutorialStep step)
        {
            if (!step.HasRequirement("Gold", "Wood", "Stone", "Gems"))
                return;
            TutorialRequirement requirement = GetCorrectRequirementFromStep(step);
            requirement.OnChanged -= RefreshProgress;
        }
        private void RefreshProgress(TutorialRequirement requirement)
        {
            // Wraps GetProgress's "value / maximum" text in parentheses and passes the raw ratio
            // to the bar, which clamps it to 0..1.
            progress.text = "(" + requirement.GetProgress() + ")";
            tutorialQuestFillBar.SetProgress((float)requirement.GetProgressValue());
        }
        #region Animation
        public bool Extend()
        {
            if (!extended)
            {
                hideAfterCollapse = false;
                extended = true;
                GetComponent<Animator>().SetTrigger("Extend");
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns whether a collapse was triggered; on true the panel is marked to hide when
        /// EndOfCollapse runs.
        /// </summary>
        public bool Collapse()
        {
            if (extended)
            {
                hideAfterCollapse = true;
                extended = false;
                GetComponent<Animator>().SetTrigger("Collapse");
                return true;
            }
            return false;
        }
        public void EndOfCollapse()
        {
            gameObject.SetActive(!hideAfterCollapse);
        }
        #endregion
        /// <summary>
        /// Provides a workaround for situations, in which more than requirement describes the tutorials goal and the actual goal has 
        /// a lower value than another requirement
        /// </summary>
        private static TutorialRequirement GetCorrectRequirementFromStep(TutorialStep step)
        {
            // Throws only when the count is neither one nor two and the step has no "mouse"
            // requirement.
            if ((step.Requirements.Count != 1) && (step.Requirements.Count != 2) && !step.HasRequirement("mouse"))
                throw new TutorialException("Invalid requirement count (" + step.Requirements.Count + ") for " + typeof(TutorialProgress).Name + "!");
            else
                return step.GetRequirement(GetRequirementGoalIdentifier(step));
        }

        private static string GetRequirementGoalIdentifier(TutorialStep step)
        {
            // With several requirements, the first one in list order with a resource name wins,
            // e.g. [seconds, Gold] gives Gold. A single requirement is returned whatever its name.
            if (step.Requirements.Count > 1)
            {
                foreach (TutorialRequirement requirement in step.Requirements)
                {
                    if (requirement.Name == "Gold" || requirement.Name == "Stone"
                        || requirement.Name == "Wood" || requirement.Name == "Gems" || requirement.Name == "Crystal")
                        return requirement.Name;
                }
                throw new TutorialException("Unable to find correct goal identifier for " + step.Name + "!");
            }
            return step.Requirements[0].Name;
        }
    }
}
