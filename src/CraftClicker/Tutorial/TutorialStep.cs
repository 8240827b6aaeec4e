/*
 * Models one tutorial step in one of two modes. A tap-to-continue step has no requirement list and
 * counts taps through its text items. Any other step holds named TutorialRequirements, which Check
 * updates from action arguments. Check reacts only to the step's RequiredAction. When the step
 * becomes finished, Check calls Finish, which raises OnFinish and drops the fight-end subscription
 * made in the constructor. While that subscription lasts, a fight end resets the step's necessary
 * "seconds" requirements to zero if it is the current step. CanTutorialStepBeFinished predicts the
 * outcome of a Check without changing any state.
 */
namespace CraftClicker.Tutorial
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    public class TutorialStep
    {
        #region Attributes
        private static readonly string[] defaultClickable = new string[] { "null" };
        #endregion
        #region Properties
        public string Name { get; private set; }
        public string Next { get; private set; }
        public string Fallback { get; private set; }
        public float ActivationDelay { get; private set; }
        /// <summary>
        /// Gives one text key per tap, e.g. a step named "intro" gives "intro_2" after two taps;
        /// TutorialText prefixes it with "tut_".
        /// </summary>
        public string Text { get { return Name + "_" + tapIndex; } }
        public int TextItems { get { return tapIndexMax; } }
        public string RequiredAction { get; private set; }
        public bool TapToContinue { get; private set; }
        public double TapBlockDuration { get; private set; }
        /// <summary>
        /// Tap steps return the defaultClickable placeholder array; other steps return the names of
        /// their UI requirements.
        /// </summary>
        public string[] ClickableObjects { get { return requirements == null ? defaultClickable : requirements.Where(r => r.IsUI).Select(s => s.Name).ToArray(); } }
        public bool LockInteraction { get; private set; }
        public bool LockToScreen { get; private set; }
        public int PartIdentifier { get; private set; }

        public bool ShowGuide { get; private set; }
        public bool ShallHideGuide { get; private set; }

        public double GuideVerticalPosition { get; private set; }

        /// <summary>
        /// A tap step finishes once tapIndex reaches the text count. Any other step finishes when
        /// each requirement is Ready or not necessary, so an empty list counts as finished.
        /// </summary>
        public bool IsFinished { get { return TapToContinue ? tapIndex >= tapIndexMax : !requirements.Select(r => r.Ready || !r.IsNecessary).Contains(false); } }

        public string Pose { get; private set; }

        #endregion
        #region Methods
        internal TutorialStep(int partIdentifier, int textItems, string identifier,
            string fallback, string next, double activationDelay, string requiredAction,
            bool tapToContinue, double tapBlockDuration, bool lockEverything, bool hideGuide, bool showGuide, double guideVerticalPosition, string pose, bool lockToScreen)
        {
            PartIdentifier = partIdentifier;
            tapIndexMax = textItems;
            Name = identifier;
            Fallback = fallback;
            Next = next;
            ActivationDelay = (float)activationDelay;
            RequiredAction = requiredAction;
            TapToContinue = tapToContinue;
            TapBlockDuration = tapBlockDuration;
            LockInteraction = lockEverything;
            ShallHideGuide = hideGuide;
            ShowGuide = showGuide;
            GuideVerticalPosition = guideVerticalPosition;
            Pose = pose;
            LockToScreen = lockToScreen;
            // Only requirement steps get a list; tap steps keep it null, which HasRequirement and
            // MatchesRequirements check for.
            if (!TapToContinue)
            {
                requirements = new List<TutorialRequirement>();
            }
            // Each step subscribes when it is constructed; only Finish removes the handler.
            FightController.Instance.OnEndBegan += ResetTimeOnFightEnd;
        }
        private void Finish()
        {
            FightController.Instance.OnEndBegan -= ResetTimeOnFightEnd;//To avoid multiple subscription
            // Unsubscribing here keeps a finished step from reacting to later fight ends.
            if (OnFinish != null) OnFinish(this);
        }

        #region Events
        public TutorialEvent OnDescriptionChanged;
        public TutorialEvent OnFinish;
        internal TutorialRequirementEvent OnFinishedRequirement;
        public TutorialEvent OnHideGuide;
        #endregion
        internal void Check(string actionIdentifier, bool useAdd, params TutorialArgument[] parameters)
        {
            if (actionIdentifier == RequiredAction)
            {
                if (TapToContinue)
                {
                    // The tap is counted before the check, so with three text items the first two
                    // taps raise OnDescriptionChanged and the third finishes the step.
                    tapIndex++;
                    if (IsFinished)
                    {
                        Finish();
                        return;
                    }
                    if (OnDescriptionChanged != null) OnDescriptionChanged(this);
                }
                else
                {
                    var anyRequirementReady = false;
                    // Only unready requirements are updated. Each matching argument is added or
                    // set in argument order, and a requirement that becomes ready raises
                    // OnFinishedRequirement.
                    foreach (var requirement in requirements.Where(r => !r.Ready))
                    {
                        foreach (var parameter in parameters)
                        {
                            if (requirement.Name == parameter.Name)
                            {
                                if (useAdd) requirement.Add(parameter.Value);
                                else requirement.Set(parameter.Value);

                                if (requirement.Ready)
                                {
                                    anyRequirementReady = true;

                                    if (OnFinishedRequirement != null) OnFinishedRequirement(this, requirement);
                                }
                            }
                        }
                    }
                    // If the step is not yet finished, a requirement met during this call hides
                    // the guide, at most once per step.
                    if (IsFinished) Finish();
                    else if (anyRequirementReady)
                    {

                        HideGuide();
                    }
                }
            }
        }
        internal bool CanTutorialStepBeFinished(string actionIdentifier, bool useAdd, params TutorialArgument[] parameters)
        {
            if (actionIdentifier == RequiredAction)
            {
                if (TapToContinue)
                {
                    // Tests the current tap count without adding the pending tap.
                    return tapIndex >= tapIndexMax;
                }
                else
                {
                    bool isATutorialParameter = false;
                    bool areAllRequirementsFull = true;
                    // Only necessary requirements named by an argument are tested, e.g. Gold at 50
                    // of 100 with useAdd and an argument of Gold 60 gives 110, which is enough.
                    // Necessary requirements that no argument names are not checked, and no match
                    // at all returns false.
                    foreach (var requirement in requirements.Where(r => r.IsNecessary))
                    {
                        foreach (var parameter in parameters)
                        {
                            if (requirement.Name == parameter.Name)
                            {
                                isATutorialParameter = true;
                                if (useAdd) areAllRequirementsFull &= ((requirement.Value + parameter.Value) >= requirement.Maximum);
                                else areAllRequirementsFull &= (parameter.Value >= requirement.Maximum);
                            }
                        }
                    }
                    return areAllRequirementsFull && isATutorialParameter;
                }
            }
            return false;
        }
        internal void Reset(params string[] names)
        {
            // Resets the named requirements to zero. This needs a requirement step, since a
            // foreach over a tap step's null list throws.
            foreach (var requirement in requirements)
            {
                if (names.Contains(requirement.Name))
                    requirement.Reset();
            }
        }
        #region Requirements
        internal void AddRequirement(string name, double value, bool triggerIsUserinterface, float markerRotation, string parentPanel, bool isNecessary)
        {
            if (TapToContinue)
                throw new TutorialException("Invalid operation because the tutorial step is a 'tapToContinue'! " + this.Name);
            else if (!requirements.Select(r => r.Name).Contains(name))
            {
                requirements.Add(new TutorialRequirement(name, value, triggerIsUserinterface, markerRotation, parentPanel, isNecessary));
            }
        }
        internal List<TutorialRequirement> Requirements
        {
            get { return requirements; }
        }
        internal TutorialRequirement GetRequirement(string name)
        {
            // Both tap steps and unknown names end in TutorialException.
            if (!TapToContinue)
            {
                var requirement = requirements.Where(r => r.Name == name).FirstOrDefault();
                if (requirement != null) return requirement;
            }
            throw new TutorialException("Unable to find requirement '" + name + "' for step '" + Name + "'!");
        }
        internal bool HasRequirement(params string[] requirementNames)
        {
            if (requirements == null) return false;
            foreach (var requirement in requirements)
            {
                if (requirementNames.Contains(requirement.Name))
                    return true;
            }
            return false;
        }
        internal bool MatchesRequirements(params string[] requirementNames)
        {
            if (requirements == null) return false;
            // Order is ignored: the result is true when the counts are equal and each given name
            // is present.
            if (requirements.Count != requirementNames.Length) return false;

            var requirementNamesFromRequirement = requirements.Select(r => r.Name);
            foreach (var requirementName in requirementNames)
            {
                if (!requirementNamesFromRequirement.Contains(requirementName))
                    return false;
            }
            return true;
        }
        #endregion

        private void HideGuide()
        {
            // guideHidden makes OnHideGuide fire at most once, and only for steps marked to hide
            // the guide.
            if (!guideHidden && ShallHideGuide)
            {
                if (OnHideGuide != null) OnHideGuide(this);
                guideHidden = true;
            }
        }
        #endregion
        #region NonPublic
        /// <summary>
        /// tapIndex counts the taps handled by Check; tapIndexMax is the step's number of text
        /// items.
        /// </summary>
        private int tapIndex;
        private int tapIndexMax;
        private bool guideHidden = false;

        private List<TutorialRequirement> requirements;
        #endregion
        #region Debug
        public override string ToString()
        {
            return Name + "('" + RequiredAction + "')";
        }
        #endregion

        #region Callbacks


        private void ResetTimeOnFightEnd()
        {
            // Only the current step reacts, and tap steps are skipped because they have no
            // requirements.
            if (TutorialController.Instance.Current == this && requirements != null)
            {
                foreach (var requirement in requirements.Where(r => r.IsNecessary))
                {
                    // Set(0) raises OnChanged, so listeners see the reset.
                    if (requirement.Name == "seconds")
                        requirement.Set(0);
                }
            }
        }
        #endregion
    }
}
