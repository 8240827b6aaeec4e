/*
 * Single shared holder of a bonus derived from the crystal count through a formula; AbsoluteBonus
 * is that bonus plus one. A static helper rolls a random crystal reward for a level, between two
 * formula bounds and scaled by a bonus.
 */
using System;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using UnityEngine;

class DataCrystal
{
    // -- fields

    private const float bonusFactor = 0.02f;
    private static DataCrystal instance;
    private IFormulaEvaluatorModule evaluator;

    // -- constructors

    private DataCrystal()
    {
        
    }

    // -- properties
    
    public static DataCrystal Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new DataCrystal();
            }

            return instance;
        }
    }

    public float AdditiveBonus
    {
        get; private set;
    }
    public float AbsoluteBonus
    {
        // An additive bonus of 0.25 gives a multiplier of 1.25.
        get { return 1f + AdditiveBonus; }
    }

    // -- methods

    private void TryToFindEvaluator()
    {
        if (evaluator == null)
        {
            evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
        }
    }

    public void CalculateAdditiveBonus(double crystalCount)
    {
        TryToFindEvaluator();
        // The double result is narrowed to float.
        AdditiveBonus = (float) evaluator.Evaluate("GetCrystalBonus(" + crystalCount + ")");
    }

    public void ResetAdditiveBonus(double value, GameCurrencies currency)
    {
        // Ignores value and recalculates only when the currency is crystal.
        if (currency == GameCurrencies.Crystal)
        {
            CalculateAdditiveBonus(GameResources.CrystalsCommitted); //reset data to previous instance
        }
    }

    public static double GetCrystalsForLevel(int level, double bonus)
    {
        IFormulaEvaluatorModule inst = ModuleManager.GetModule<IFormulaEvaluatorModule>();
        double lower = inst.Evaluate("CrystalRewardForLevelMin(" + level + ")");
        double upper = inst.Evaluate("CrystalRewardForLevelMax(" + level + ")");

        // Range(0f, 1f) picks a float between the bounds, both included. With a lower bound of 10,
        // an upper bound of 20, a roll of 0.5 and a bonus of 1.5, the reward is (10 + 5) × 1.5 =
        // 22.5, rounded up to 23.
        return Math.Ceiling((lower + (upper - lower) * UnityEngine.Random.Range(0f, 1f)) * bonus);
    }
}
