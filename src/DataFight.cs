/*
 * Holds enemy balancing for fights. Static getters turn a level into a formula call such as
 * "GetEnemyHealth(5)" and evaluate it. Each instance keeps a per-channel resistance list that
 * moves forward over time. InitializeConstants must run before the period durations and enemy
 * factor hold configured values; until then they are 1, 1 and 0. The resistance list is either
 * loaded from PlayerPrefs or generated twice and saved, and each later regeneration shifts next
 * weights into current ones and is written straight back.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.Core;

public class DataFight {
    // Members
    private static double enemyFactor;

    /// <summary>
    /// The defaults of 1 give ResistanceWeight a cycle of two levels until InitializeConstants
    /// replaces them.
    /// </summary>
    private static int periodDurationStable = 1;
    private static int periodDurationTransition = 1;

    /// <summary>
    /// This is resolved when the type is initialized; InitializeConstants looks the module up again
    /// and overwrites it.
    /// </summary>
    private static IFormulaEvaluatorModule formulaEvaluatorModule = ModuleManager.GetModule<IFormulaEvaluatorModule>();

    public DataFight() {
        EnemyResistances = new List<ResistanceWeight>();
    }
    
    // Properties
    public static double EnemyFactor {
        get {
            return enemyFactor;
        }
    }
    
    public static int PeriodDurationStable {
        get {
            return periodDurationStable;
        }
    }

    public static int PeriodDurationTransition {
        get {
            return periodDurationTransition;
        }
    }

    public List<ResistanceWeight> EnemyResistances { get; private set; }

    public static void InitializeConstants() {
        formulaEvaluatorModule = ModuleManager.GetModule<IFormulaEvaluatorModule>();
        enemyFactor = formulaEvaluatorModule.Evaluate("enemyFactor");
        // The casts truncate toward zero, so a formula result of 2.9 gives a period of 2.
        periodDurationStable = (int) formulaEvaluatorModule.Evaluate("periodDurationStable");
        periodDurationTransition = (int) formulaEvaluatorModule.Evaluate("periodDurationTransition");
    }

    /// <summary>
    /// Adds one zero-weighted entry per channel, then generates twice. The first pass fills
    /// WeightNext; the second shifts it into WeightCurrent and draws a fresh WeightNext, so both
    /// are filled before the list is saved.
    /// </summary>
    private void InitializeEnemyResistanceDistribution() {
        EnemyResistances.Clear();
        EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Fire));
        EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Ice));
        EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Poison));
        EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Thunder));
        EnemyResistances = GetNextResistanceDistribution(EnemyResistances);
        EnemyResistances = GetNextResistanceDistribution(EnemyResistances);
        SaveEnemyResistanceDistribution();
    }
    
    /// <summary>
    /// Shifts each entry's next weight into its current one, draws a new next weight and persists
    /// the list.
    /// </summary>
    public void RecalculateEnemyResistanceDistribution(int level) {
        EnemyResistances = GetNextResistanceDistribution(EnemyResistances);
        SaveEnemyResistanceDistribution();
    }

    public void LoadEnemyResistanceDistribution() {
        // SaveEnemyResistanceDistribution writes this marker key; without it a new distribution is
        // generated instead.
        if (PlayerPrefs.HasKey("SavedResistanceWeights")) {
            EnemyResistances.Clear();

            EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Fire));
            EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Ice));
            EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Poison));
            EnemyResistances.Add(new ResistanceWeight(Entity.DamageChannel.Thunder));

            foreach (ResistanceWeight resistance in EnemyResistances) {
                // A missing per-channel key falls back to the value just set, which is 0 from the
                // constructor.
                resistance.WeightCurrent = PlayerPrefs.GetFloat("Weight_" + resistance.Channel.ToString() + "_Current",
                    resistance.WeightCurrent);
                resistance.WeightNext = PlayerPrefs.GetFloat("Weight_" + resistance.Channel.ToString() + "_Next",
                    resistance.WeightNext);
            }
        }
        else {
            InitializeEnemyResistanceDistribution();
        }
        
        // Both branches end sorted by WeightCurrent in ascending order.
        EnemyResistances.Sort(new ResistanceWeight.WeightComparer());
    }

    public void SaveEnemyResistanceDistribution() {
        PlayerPrefs.SetInt("SavedResistanceWeights", 1);

        foreach (ResistanceWeight weight in EnemyResistances) {
            PlayerPrefs.SetFloat("Weight_" + weight.Channel.ToString() + "_Current", weight.WeightCurrent);
            PlayerPrefs.SetFloat("Weight_" + weight.Channel.ToString() + "_Next", weight.WeightNext);
        }
    }

    /// <summary>
    /// Produces a header with both weight sums to three decimals, then one line per entry with no
    /// trailing newline. After any regeneration SumNext is 1 up to rounding.
    /// </summary>
    public string EnemyResistanceDistributionToString() {
        string inner = string.Empty;
        float sumCurrent = 0.0f, sumNext = 0.0f;
        
        for (int i = 0; i < EnemyResistances.Count; i++) {
            inner += EnemyResistances[i].ToString() + (i < EnemyResistances.Count - 1 ? "\n" : string.Empty);
            sumCurrent += EnemyResistances[i].WeightCurrent;
            sumNext += EnemyResistances[i].WeightNext;
        }
        return string.Format("SumCurrent = {0:0.000}, SumNext = {1:0.000}", sumCurrent, sumNext) + "\n" + inner;
    }

    public static double GetEnemyDamagePerSecond(int level) {
        // The level is concatenated into the call text, so level 12 evaluates
        // "GetEnemyDamagePerSecond(12)". The getters below work the same way.
        return formulaEvaluatorModule.Evaluate("GetEnemyDamagePerSecond(" + level + ")");
    }

    public static double GetEnemyHealth(int level) {
        return formulaEvaluatorModule.Evaluate("GetEnemyHealth(" + level + ")");
    }

    public static double GetEnemyResistance(int level) {
        // The formula name differs from the method name here: it evaluates GetEnemyResistanceBase.
        return formulaEvaluatorModule.Evaluate("GetEnemyResistanceBase(" + level + ")");
    }

    public static double GetEnemyCriticalBonus(int level) {
        return formulaEvaluatorModule.Evaluate("GetEnemyCriticalBonus(" + level + ")");
    }

    public static double GetEnemyCriticalResistance(int level) {
        return formulaEvaluatorModule.Evaluate("GetEnemyCriticalResistance(" + level + ")");
    }

    public static double GetEnemyBonusValue(int level) {
        return formulaEvaluatorModule.Evaluate("GetEnemyBonusValue(" + level + ")");
    }

    /// <summary>
    /// Sorts the given list in place by WeightCurrent. It then builds a new list whose first entry
    /// is the chosen weakness, followed by the rest in sorted order.
    /// </summary>
    public static List<ResistanceWeight> GetNextResistanceDistribution(List<ResistanceWeight> currentOrder) {
        currentOrder.Sort(new ResistanceWeight.WeightComparer());
        List<ResistanceWeight> result = new List<ResistanceWeight>();
        // The int overload excludes the upper bound, so index runs from 1 to Count - 1. The entry
        // with the lowest WeightCurrent is therefore never picked, and the caller must pass at
        // least two entries.
        int index = Random.Range(1, currentOrder.Count);
        result.Add(currentOrder[index]); // get random weakness
        for (int i = 0; i < currentOrder.Count; i++) {
            if (i != index && !result.Contains(currentOrder[i]))
                result.Add(currentOrder[i]); // fill and skip weakness when iterating
        }
        int biggestFactor = 3; // as difference-to-biggest factor is bigger random range is reduced in %
        float[] distribution = new float[result.Count];
        float sum = 0.0f;
        distribution[0] = 10; // smallest value
        // Slot 0, the weakness, keeps 10, while every other slot draws an integer from 15 to 29,
        // so the weakness always gets the smallest share. For example, with four entries the
        // values 10, 20, 25 and 15 sum to 70 and normalize to about 0.143, 0.286, 0.357 and 0.214.
        for (int i = 0; i < distribution.Length; i++) {
            if (i >= 1) {
                distribution[i] = Random.Range(15, 10 * biggestFactor);
            }
            sum += distribution[i];
        }
        for (int i = 0; i < distribution.Length; i++) {
            distribution[i] /= sum;
        }
        // The old WeightNext becomes WeightCurrent before the new share is stored, so each call
        // moves the distribution one step forward.
        for (int i = 0; i < distribution.Length; i++) {
            result[i].WeightCurrent = result[i].WeightNext;
            result[i].WeightNext = distribution[i];
        }
        return result;
    }
}
