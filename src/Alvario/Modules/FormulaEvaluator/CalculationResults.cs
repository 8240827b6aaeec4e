using System.Collections.Generic;

namespace Alvario.Modules.FormulaEvaluator
{
    /// <summary>
    /// Easy evaluator to save results for a certain formula to improve performance e.g. in Update-methods.
    /// </summary>
    internal class CalculationResults
    {
        /// <summary>
        /// The results storage.
        /// </summary>
        readonly Dictionary<string, double> results = new Dictionary<string, double>();
        /// <summary>
        /// Creates a new instance for holding results.
        /// </summary>
        public CalculationResults()
        {
        }
        /// <summary>
        /// Adds a special formula and its result; only the first added will be returned, if multiple added.
        /// </summary>
        /// <param name="formula">The formula. Spaces will be removed and everything else will be distinctive.</param>
        /// <param name="value">The value this formula resolves to.</param>
        public void Add(string formula, double value)
        {
            // Key normalisation removes all spaces, so "a + b" and "a+b" share one entry; other
            // differences such as case still make separate entries.
            formula = formula.Replace(" ", string.Empty).Trim();
            // An existing entry is kept, so the first stored result wins.
            if (!results.ContainsKey(formula))
                results.Add(formula, value);
        }
        /// <summary>
        /// Determines whether the formula is saved.
        /// </summary>
        /// <param name="formula">The formula. Space will be removed.</param>
        /// <returns></returns>
        public bool Contains(string formula)
        {
            return results.ContainsKey(formula.Replace(" ", string.Empty).Trim());
        }
        /// <summary>
        /// Gets the specified result for a given formula.
        /// </summary>
        /// <param name="formula">The formula. Space will be removed.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">If the formula is not saved.</exception>
        public double Get(string formula)
        {
            formula = formula.Replace(" ", string.Empty).Trim();
            if(results.ContainsKey(formula))
                return results[formula];
            // Callers are expected to check Contains first; a missing formula throws with an empty
            // message.
            throw new FormulaEvaluatorException(string.Empty);
        }

        /// <summary>
        /// Calculates the size for caching.
        /// </summary>
        /// <returns></returns>
        private int CalculateSize()
        {
            // Estimated bytes: two per character plus one delimiter character, plus eight per
            // double; the key "x+1" counts 2·4 + 8 = 16.
            var size = 0;
            foreach (KeyValuePair<string, double> kvp in results)
            {
                // 2 for each char and 1 for delimiter:
                size += (2 * (kvp.Key.Length + 1));
                // 8 for size of double.
                size += 8;
            }
            return size;
        }
    }
}
