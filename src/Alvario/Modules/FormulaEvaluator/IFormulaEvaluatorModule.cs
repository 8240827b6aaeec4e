namespace Alvario.Modules.FormulaEvaluator
{
    /// <summary>
    /// Calculator for functions.
    /// </summary>
    public interface IFormulaEvaluatorModule : Core.IModule
    {

        /// <summary>
        /// Evaluates the given expression in a double; returns 0 when the expression is invalid.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        double Evaluate(string expression);
        /// <summary>
        /// Returns the parsed expression as string.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        string GetParsedExpression(string expression);

        /// <summary>
        /// Gets or sets a value indicating whether the default functions and constants are loaded. Toggle this value, if functions are already loaded from preference string.
        /// </summary>
        bool InitializedDefault { get; }
        /// <summary>
        /// Initializes the default functions and constants.
        /// </summary>
        void InitializeDefaultFunctionsAndConstants();
        /// <summary>
        /// Adds a new function or overrides a existing one. The formula cannot be null and must have an identifier. The result is added to the cache formulas and constants automatically.
        /// </summary>
        /// <param name="name">The functions name.</param>
        /// <param name="functionBody">The formula containing the calculation instructions.</param>
        /// <param name="parameterNames">The names of the parameters in the function. Are case sensitive!</param>
        void AddFunction(string name, string functionBody, params string[] parameterNames);
        /// <summary>
        /// Adds a set of functions from the given file lines.
        /// </summary>
        /// <param name="lines">The lines to be evaluated.</param>
        /// <param name="cellSeparator">The char to seperate function name from formula and formula from parameters.</param>
        /// <param name="parameterSeparator">The char to seperate the functions parameter names.</param>
        void AddFunctionsFromFile(string[] lines, char cellSeparator = ';', char parameterSeparator = ',');
        /// <summary>
        /// Determines whether a function with the specified name is stored.
        /// </summary>
        /// <param name="name">The functions name.</param>
        /// <returns></returns>
        bool ContainsFunction(string name);
        
        /// <summary>
        /// Adds a new constant or overrides a existing one.
        /// </summary>
        /// <param name="name">The constants name.</param>
        /// <param name="value">The value of the constant.</param>
        void AddConstant(string name, double value);
        /// <summary>
        /// Adds a set of constants from the given file lines.
        /// </summary>
        /// <param name="lines">The lines to be evaluated.</param>
        /// <param name="cellSeparator">The char to seperate the constants.</param>
        void AddConstantsFromFile(string[] lines, char cellSeparator = ';');
        /// <summary>
        /// Determines whether a constant with the specified name is stored.
        /// </summary>
        /// <param name="name">The constants name.</param>
        /// <returns></returns>
        bool ContainsConstant(string name);
    }
}
