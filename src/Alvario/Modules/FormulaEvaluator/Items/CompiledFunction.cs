using System.Linq;

namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// Function invoked as delegate.
    /// </summary>
    internal class CompiledFunction : Function
    {
        /// <summary>
        /// Delegate performing the operation invoked by the nodes containing this function.
        /// </summary>
        FunctionDelegate function;

        /// <summary>
        /// Creates a new instance of CompiledFunction with a given identifier, delegate and parameter names.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="function"></param>
        /// <param name="parameters"></param>
        public CompiledFunction(string identifier, FunctionDelegate function, params string[] parameters)
            : base(identifier, parameters)
        {
            this.function = function;
        }
        #region INode Members

        /// <summary>
        /// Gets the result of the function invoked.
        /// </summary>
        public override double Value
        {
            // The parameter values are read at call time, so the result depends on the current
            // parameter contents.
            get { return function(Parameters.Select((v)=>{return v.Value;}).ToArray()); }
        }
        /// <summary>
        /// Gets the function signature: Identifier(p, p, p).
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows each parameter's content, or its name when nothing is assigned, for example
            // "max(x, 3)".
            return Identifier+"("+string.Join(", ", Parameters.Select((v) => { return v.ToString(); }).ToArray())+")";
        }
        #endregion
    }
    /// <summary>
    /// Exception thrown when something goes wrong in the compiled function instance.
    /// </summary>
    internal class CompiledFunctionException : System.Exception
    {
        /// <summary>
        /// Creates a new instance with a given message.
        /// </summary>
        public CompiledFunctionException(string message) : base(message) { }
    }
}
