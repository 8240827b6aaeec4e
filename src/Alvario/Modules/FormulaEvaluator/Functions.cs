/*
 * Implements the built-in math functions that FormulaEvaluatorModule registers as compiled
 * functions under names such as "abs" or "roundDecimal". Each method reads its arguments by
 * position from the params array and passes them to System.Math. A missing argument becomes 0
 * through FirstOrDefault or ElementAtOrDefault, so a short array never throws an index error.
 */
using System;
using System.Linq;

namespace Alvario.Modules.FormulaEvaluator
{
    /// <summary>
    /// Implementation of the default compiled functions.
    /// </summary>
    static internal class Functions
    {
        public static double Abs(params double[] values)
        {
            return Math.Abs(values.FirstOrDefault());
        }

        public static double Floor(params double[] values)
        {
            return Math.Floor(values.FirstOrDefault());
        }
        public static double Ceil(params double[] values)
        {
            return Math.Ceiling(values.FirstOrDefault());
        }
        /// <summary>
        /// Reads two positions, so min(5) compares 5 with a defaulted 0 and returns 0.
        /// </summary>
        public static double Min(params double[] values)
        {
            return Math.Min(values.ElementAtOrDefault(0), values.ElementAtOrDefault(1));
        }
        public static double Max(params double[] values)
        {
            return Math.Max(values.ElementAtOrDefault(0), values.ElementAtOrDefault(1));
        }
        public static double Sqrt(params double[] values)
        {
            return Math.Sqrt(values.ElementAtOrDefault(0));
        }
        public static double Log(params double[] values)
        {
            return Math.Log(values.ElementAtOrDefault(0), values.ElementAtOrDefault(1));
        }
        public static double Ln(params double[] values)
        {
            return Math.Log(values.ElementAtOrDefault(0));
        }
        public static double Pow(params double[] values)
        {
            return Math.Pow(values.ElementAtOrDefault(0), values.ElementAtOrDefault(1));
        }
        public static double Exp(params double[] values)
        {
            return Math.Exp(values.ElementAtOrDefault(0));
        }
        /// <summary>
        /// Math.Round rounds midpoints to the nearest even number, so round(2.5) gives 2 and
        /// round(3.5) gives 4.
        /// </summary>
        public static double Round(params double[] values)
        {
            return Math.Round(values.ElementAtOrDefault(0));
        }

        /// <summary>
        /// The digits argument is cast to int, which truncates, so roundDecimal(3.14159, 2.9)
        /// rounds to 2 digits and gives 3.14. Math.Round throws when the digit count is outside 0
        /// to 15.
        /// </summary>
        public static double RoundDecimal(params double[] values)
        {
            return Math.Round(values.ElementAtOrDefault(0), (int)values.ElementAtOrDefault(1));
        }
        /// <summary>
        /// The trigonometric functions work in radians, so sin(PI/2) gives 1.
        /// </summary>
        public static double Sin(params double[] values)
        {
            return Math.Sin(values.ElementAtOrDefault(0));
        }
        public static double Cos(params double[] values)
        {
            return Math.Cos(values.ElementAtOrDefault(0));
        }
        public static double Tan(params double[] values)
        {
            return Math.Tan(values.ElementAtOrDefault(0));
        }
        /// <summary>
        /// ArcSin and ArcCos return NaN for inputs outside -1 to 1.
        /// </summary>
        public static double ArcSin(params double[] values)
        {
            return Math.Asin(values.ElementAtOrDefault(0));
        }
        public static double ArcCos(params double[] values)
        {
            return Math.Acos(values.ElementAtOrDefault(0));
        }
        public static double ArcTan(params double[] values)
        {
            return Math.Atan(values.ElementAtOrDefault(0));
        }
    }
}
