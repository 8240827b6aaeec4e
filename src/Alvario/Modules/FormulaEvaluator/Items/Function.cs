using System.Collections.Generic;

namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// Base class for functions.
    /// </summary>
    internal abstract class Function : IFunction
    {
        /// <summary>
        /// Creates a new instance with a given identifier and a predetermined 
        /// (mathematical order-addressable) order of parameters.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="parameters"></param>
        public Function(string identifier, params string[] parameters)
        {
            Identifier = identifier;

            // A parameter's index is its position in the given name list.
            Parameters = new List<Parameter>(parameters.Length);
            for (int i = 0; i < parameters.Length; ++i)
            {
                Parameters.Add(new Parameter(parameters[i], i));
            }
        }

        #region INode Members
        /// <summary>
        /// Gets the result of this function.
        /// </summary>
        public virtual double Value
        {
            // The base class has no body and yields 0; subclasses supply the real value.
            get { return 0; }
        }
        #endregion

        #region IFunction Members
        /// <summary>
        /// Gets the name of this function.
        /// </summary>
        public string Identifier { get; private set; }
        /// <summary>
        /// Gets the parameters of this function.
        /// </summary>
        public List<Parameter> Parameters { get; private set; }
        /// <summary>
        /// Applies the current parameter values.
        /// </summary>
        /// <param name="parameterValues"></param>
        public void ApplyParameters(params double[] parameterValues)
        {
            // The value count must match the parameter count exactly; otherwise nothing is
            // applied.
            if (Parameters.Count != parameterValues.Length)
                throw new FunctionException("Invalid count of values! "+parameterValues.Length+" / "+ Parameters.Count);
            for (int i = 0; i < Parameters.Count; ++i)
            {
                // Each call replaces the contents, so the values stay in the function until
                // applied again.
                Parameters[i].Content = new Number(parameterValues[i]);
            }
        }
        #endregion
    }
    /// <summary>
    /// Exception thrown when something goes wrong when working with a function instance.
    /// </summary>
    internal class FunctionException : System.Exception
    {
        /// <summary>
        /// Creates a new instance with a given message.
        /// </summary>
        public FunctionException(string message) : base(message) { }
    }
}
