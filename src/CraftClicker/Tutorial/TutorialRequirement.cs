/*
 * Tracks one named tutorial goal: a current value that starts at zero, measured against a fixed
 * maximum. Set, Add and Reset each change the value and then raise OnChanged with the requirement
 * itself, which TutorialProgress uses to redraw its panel.
 */
namespace CraftClicker.Tutorial
{
    using System;

    internal class TutorialRequirement
    {
        #region Properties
        /// <summary>
        /// Holds both the goal's name and its target; Name and Maximum read through it.
        /// </summary>
        private TutorialArgument maximum { get; set; }
        public string Name { get { return maximum.Name; } }
        public double Value { get; private set; }
        internal double Maximum { get { return maximum.Value; } }
        /// <summary>
        /// Ready as soon as the value reaches the maximum; values past it still count.
        /// </summary>
        public bool Ready { get { return Value >= Maximum; } }
        public bool IsUI { get; private set; }
        public float MarkerRotation { get; private set; }
        public string ParentPanel { get; private set; }
        /// <summary>
        /// When deciding whether a step is finished, TutorialStep treats a requirement that is not
        /// necessary as already met.
        /// </summary>
        public bool IsNecessary { get; private set; }
        #endregion
        #region Methods
        public TutorialRequirement(String name, double maximum, bool isUI, float markerRotation, string parentPanel, bool isNecessary)
        {
            this.maximum = new TutorialArgument(name, maximum);
            Value = 0;
            IsUI = isUI;
            MarkerRotation = markerRotation;
            ParentPanel = parentPanel;
            IsNecessary = isNecessary;
        }
        public void Set(double value)
        {
            Value = value;
            if (OnChanged != null)
                OnChanged(this);
        }
        public void Add(double value)
        {
            Value += value;
            if (OnChanged != null)
                OnChanged(this);
        }
        public void Reset()
        {
            Value = 0;
            if (OnChanged != null)
                OnChanged(this);
        }

        #region Events
        public RequirementEvent OnChanged;
        internal delegate void RequirementEvent(TutorialRequirement trigger);
        #endregion

        public string GetProgress()
        {
            return GameUtility.GetFormattedGameResource(Value) + " / " + GameUtility.GetFormattedGameResource(maximum.Value);
        }

        public double GetProgressValue()
        {
            // A raw ratio that can exceed 1, e.g. 150 of 100 gives 1.5; TutorialQuestFillBar
            // clamps it.
            return Value / maximum.Value;
        }
        public override string ToString()
        {
            return String.Format("{0}({1}/{2})", maximum.Name, Value, maximum.Value);
        }
        #endregion
    }
}
