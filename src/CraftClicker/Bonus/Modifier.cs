/*
 * Defines one modifier with a rank, a type bitmask and a base value plus a per-level step value.
 * It computes its bonus for an item level either linearly or through a formula evaluator module
 * shared by all modifiers.
 */
using System;
using System.Globalization;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;

namespace CraftClicker.Bonus
{
	public class Modifier
	{
		public bool IsReduction;
		public string Unit;
	
		public Modifier (string name, int rank, int type, bool limited, float baseValue, float stepValue, bool isReduction, string unit)
		{
			Name = name;
			Rank = GetRank (rank);
			Type = type;
			IsLimited = limited;
			BaseValue = baseValue;
			StepValue = stepValue;
			IsReduction = isReduction;
			Unit = unit;
		}

		public string Name { get; private set; }

		public Ranks Rank { get; private set; }

		public int Type { get; private set; }

		public bool IsLimited { get; private set; }

		public float BaseValue { get; private set; }

		public float StepValue { get; private set; }
	
		private static Ranks GetRank (int value)
		{
			foreach (Ranks rank in Enum.GetValues (typeof(Ranks))) {
				if ((int)rank == value) {
					return rank;
				}
			}
		
			throw new ItemSchemaException ("Unable to find a rank with value " + value + "!");
		}

		/// <summary>
		/// True when the given type shares at least one bit with this modifier's type mask.
		/// </summary>
		public bool MatchesType (int type)
		{
			return ((type & this.Type) != 0);
		}

		/// <summary>
		/// Unlimited case: base 10, step 2 and level 4 give 10 + 3*2 = 16. Limited case: the values
		/// are scaled to fractions and passed to the evaluator's LimitedSum and LimitedMult
		/// formulas with invariant-culture decimals, and the result is scaled back up by 100.
		/// </summary>
		public double GetBonus (int level)
		{
			InitializeEvaluator ();
		
			if (IsLimited) {
				return evaluator.Evaluate ("LimitedSum(" + (BaseValue * 0.01).ToString (CultureInfo.InvariantCulture) + ", LimitedMult(" + (StepValue * 0.01).ToString (CultureInfo.InvariantCulture) + "," + (level - 1) + "))") * 100.0;
			} else {
				return BaseValue + (level - 1) * StepValue;
			}
		}

		/// <summary>
		/// Fetched once and shared by all modifiers; InitializeEvaluator throws ModifierException
		/// if the module is not registered.
		/// </summary>
		private static IFormulaEvaluatorModule evaluator;

		private static void InitializeEvaluator ()
		{
			if (evaluator == null) {
				evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule> ();
			
				if (evaluator == null) {
					throw new ModifierException ("Unable to find the formula evaluator!");
				}
			}
		}

		public override string ToString ()
		{
			return "[" + this.GetType ().Name + "] " + Name + " (Rank = " + Rank + ")";
		}
	}
}
