/*
 * Holds one damage channel's resistance share now and at the next change, and blends between the
 * two by level using the period lengths configured in DataFight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResistanceWeight {
    public static float WeightMin = 0.1f;
    public static float WeightMax = 0.4f;

    public static float WeightMid {
        get {
            // Splits what the minimum and maximum weights leave over among the remaining channels.
            return (1.0f - WeightMin - WeightMax) / (System.Enum.GetValues(typeof(Entity.DamageChannel)).Length - 2);
        }
    }

    public ResistanceWeight(Entity.DamageChannel channel) {
        WeightCurrent = 0.0f;
        WeightNext = 0.0f;
        Channel = channel;
    }

    public Entity.DamageChannel Channel { get; private set; }

    public float WeightCurrent {
        get;
        set;
    }

    public float WeightNext {
        get;
        set;
    }

    public float GetWeight(int level) {
        int period = GetPeriod(level);
        // Within the stable part of a cycle the current weight is returned. Afterwards the two
        // weights are averaged with factors that always sum to PeriodDurationTransition + 1. With
        // stable and transition both set to 2, period 2 gives (2·current + next)/3 and period 3
        // gives (current + 2·next)/3.
        return period < DataFight.PeriodDurationStable ? WeightCurrent : (((WeightCurrent * (DataFight.PeriodDurationStable + DataFight.PeriodDurationTransition - period)) + WeightNext * (period - (DataFight.PeriodDurationStable - 1)))) / (DataFight.PeriodDurationTransition + 1);
    }

    public static int GetPeriod(int level) {
        // Level 1 starts a cycle at period 0. Level 0 yields -1 because C# remainders keep the
        // sign, and GetWeight treats that as stable.
        return (level - 1) % (DataFight.PeriodDurationStable + DataFight.PeriodDurationTransition);
    }

    public override string ToString() {
        return base.GetType().ToString() + string.Format("(WeightCurrent = {0,-4:0.000}, WeightNext = {1,-4:0.000}, Channel = {2})", this.WeightCurrent, this.WeightNext, this.Channel);
    }

    public class WeightComparer : IComparer<ResistanceWeight> {
        #region IComparer implementation
        /// <summary>
        /// Orders by WeightCurrent in ascending order, with nulls placed first.
        /// </summary>
        public int Compare(ResistanceWeight x, ResistanceWeight y) {
            if (x == null) {
                return -1;
            }

            if (y == null) {
                return 1;
            }

            if (x.WeightCurrent < y.WeightCurrent) {
                return -1;
            }

            if (x.WeightCurrent == y.WeightCurrent) {
                return 0;
            }

            return 1;
        }
        #endregion
    }
}
