/*
 * Adds up bonus values from the active bonus items whose modifiers match the requested names, then
 * turns that sum into skill bonuses, percent values, probabilities, factors or reductions.
 * Calculate does the core work: each match adds its level-based bonus, either plainly or through
 * LimitedSum, which hands pairs to a "LimitedSum" formula in the formula evaluator module. The
 * public getters build the name list by appending mode, type or category suffixes to a base name;
 * asking for "x" with mode "A" matches modifiers named "x" and "xA". The evaluator is fetched on
 * the first limited sum.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;
using Alvario.Modules.FormulaEvaluator;
using Alvario.Modules.Core;

namespace CraftClicker.Bonus
{
	public class BonusCalculator
	{
		/// <summary>
		/// Held by reference, so changes to the caller's list show up in later results.
		/// </summary>
		List<BonusItemData> active;
		IFormulaEvaluatorModule evaluator;
		
		public BonusCalculator(List<BonusItemData> activeBoni)
		{
			active = activeBoni;
		}
		
		/// <summary>
		/// Limited modifiers fold into the running total, so results depend on item and modifier
		/// order. A name passed twice counts each match twice. Example: "a" with bonus 5 and "aX"
		/// with bonus 3, both unlimited, asked as ("a", "aX"), give 8.
		/// </summary>
		double Calculate(params string[] modifiers) 
		{
			double sum = 0;
			foreach (BonusItemData data in active) 
			{
				foreach (Modifier m in data.AvailableModifiers)
				{
					foreach (string modifier in modifiers) 
					{
						if (m.Name == modifier) 
						{
							if (m.IsLimited) {
								sum = LimitedSum(sum, m.GetBonus(data.Level));
							}
							else {
								sum = Sum(sum, m.GetBonus(data.Level));
							}
						}
					}
				}
			}
			return sum;
		}
		
		private void InitializeEvaluator() 
		{
			// Fetched once and cached; this throws if no evaluator module is registered.
			if (evaluator == null) {
				evaluator = ModuleManager.GetModule<IFormulaEvaluatorModule>();
				if (evaluator == null) {
					throw new BonusCalculatorException("Unable to find FormulaEvaluator!");
				}
			}
		}
		
		/***********************************
		 * Functions which ask for bonus values by name and type/mode in various ways
		 * 
		 * Skills use their own modifiers which do not share the usual mode types
		 */
		public double GetSkillBonus() 
		{
			return Calculate("bonusSkill");
		}
		
		public double GetSkillBonus(string category)
		{
			if (category != "Combat"
			    && category != "Prod") {
				throw new ModifierException("Invalid category! " + category);
			}
			// Example: "Prod" sums the modifiers "bonusSkill" and "bonusSkillProd".
			return Calculate("bonusSkill", "bonusSkill" + category);
		}
		
		public double GetSkillBonus(string category, string area)
		{
			if (category != "Combat"
			    && category != "Prod") {
				throw new ModifierException("Invalid category! " + category);
			}
			
			// A null or empty area falls back to the category-level sum.
			if (string.IsNullOrEmpty(area)) {
				return Calculate("bonusSkill", "bonusSkill" + category);
			}
			else {
				return Calculate("bonusSkill", "bonusSkill" + category, "bonusSkill" + category + area);
			}
		}
		
		public int GetTrapCatchRate(int baseRate, string type)
		{
			// The base rate is folded with the bonus through the limiting formula, and the int
			// cast then truncates toward zero.
			return (int) LimitedSum(baseRate, Calculate("catchRateBonus", "catchRateBonus" + type));
		}
		
		public double GetValue(string name) 
		{
			// Modifier sums are in percent points, so a sum of 25 returns 0.25.
			return 0.01 * Calculate(name);
		}

		public double GetValue(string name, string mode) 
		{
			return 0.01 * Calculate(name, name + mode);
		}

		public double GetValue(string name, string mode, string type)
		{
			// Four names are matched: base, base+mode, base+type and base+mode+type.
			return 0.01 * Calculate(name, name + mode, name + type, name + mode + type);
		}
		
		public int GetProbability(string name) 
		{
			// Keeps percent points as a whole number; 12.9 becomes 12.
			return (int) Calculate(name);
		}
		
		public int GetProbability(string name, string mode) 
		{
			return (int) Calculate(name, name + mode);
		}
		
		public int GetProbability(string name, string mode, string type) 
		{
			return (int) Calculate(name, name + mode, name + type, name + mode + type);
		}
		
		public int GetPropabilityForDamageTypes(string name, string mode)
		{
			List<string> names = new List<string>();
			names.Add(name);
			if (!string.IsNullOrEmpty(mode)) {
				names.Add(name + mode);
			}
			// Adds base+type for every DamageTypes value, plus base+mode+type when a mode is
			// given.
			foreach (DamageTypes type in Enum.GetValues(typeof(DamageTypes)))
			{
				names.Add(name + type);
				if (!string.IsNullOrEmpty(mode)) {
					names.Add(name + mode + type);
				}
			}
			return (int) Calculate(names.ToArray());
		}
		
		/* Skill Factors */
		public double GetFactor(string name) 
		{
			// A sum of 20 gives a multiplier of 1.2.
			return 1.0 + 0.01 * Calculate(name);
		}
		
		public double GetFactor(string name, string mode) 
		{
			return 1.0 + 0.01 * Calculate(name, name + mode);
		}
		
		public double GetFactor(string name, string mode, string type) 
		{
			return 1.0 + 0.01 * Calculate(name, name + mode, name + type, name + mode + type);
		}
		
		public double GetFactorForDamageTypes(string name, string mode = null) {
			List<string> names = new List<string>();
			names.Add(name);
			if (!string.IsNullOrEmpty(mode)) {
				names.Add(name + mode);
			}
			foreach (DamageTypes type in Enum.GetValues(typeof(DamageTypes)))
			{
				names.Add(name + type);
				if (!string.IsNullOrEmpty(mode)) {
					names.Add(name + mode + type);
				}
			}
			return 1.0 + 0.01 * Calculate(names.ToArray());
		}
		
		/* Skill Reductions */
		public double GetReduction(string name) 
		{
			// A sum of 20 gives 0.8; sums above 100 produce a negative multiplier.
			return 1.0 - 0.01 * Calculate(name);
		}
		
		public double GetReduction(string name, string mode) 
		{
			return 1.0 - 0.01 * Calculate(name, name + mode);
		}
		
		public double GetReduction(string name, string mode, string type) 
		{
			return 1.0 - 0.01 * Calculate(name, name + mode, name + type, name + mode + type);
		}
		
		public double Sum(params double[] values)
		{
			return values.Sum();
		}
		
		/// <summary>
		/// Scales the values from percent to fractions in place, folds them left in pairs, then
		/// scales back: (20, 30) evaluates "LimitedSum(0.2,0.3)" and multiplies by 100, and three
		/// values nest as LimitedSum(LimitedSum(a,b),c). An empty array makes Aggregate throw;
		/// Calculate always passes two values.
		/// </summary>
		public double LimitedSum(params double[] values)
		{
			for (int i = 0; i < values.Length; i++) 
			{
				values[i] *= 0.01;
			}
			
			InitializeEvaluator();
			// Numbers are turned into formula text with the invariant culture, as the evaluator reads them.
			double result = values.Aggregate((x, y) => evaluator.Evaluate("LimitedSum(" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + ")"));
			return result * 100;
		}
		
	}
	
	class BonusCalculatorException : Exception
	{
		/// <summary>
		/// Raised when the formula evaluator module cannot be found.
		/// </summary>
		public BonusCalculatorException(string message) : base(message) {
			
		}
	}
}
