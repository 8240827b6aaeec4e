using System.Collections.Generic;

namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// A named function with parameters.
    /// </summary>
    internal interface IFunction : IValue
    {
        /// <summary>
        /// Gets the name of this function.
        /// </summary>
        string Identifier { get; }
        /// <summary>
        /// Gets the parameters of this function.
        /// </summary>
        List<Parameter> Parameters { get; }
        /// <summary>
        /// Applies the current parameter values.
        /// </summary>
        void ApplyParameters(params double[] parameterValues);
    }
}
