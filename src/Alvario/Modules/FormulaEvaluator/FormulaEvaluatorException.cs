using System;
namespace Alvario.Modules.FormulaEvaluator
{
    /// <summary>
    /// General exceptions of the FormulaEvaluator library.
    /// </summary>
    internal class FormulaEvaluatorException : Exception
    {
        /// <summary>
        /// Creates a new instance with the given message.
        /// </summary>
        /// <param name="message"></param>
        internal FormulaEvaluatorException(string message)
            : base(message)
        {

        }
    }
}
