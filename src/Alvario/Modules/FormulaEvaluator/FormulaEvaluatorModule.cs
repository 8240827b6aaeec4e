using Alvario.Modules.FormulaEvaluator.Items;
using Alvario.Modules.FormulaEvaluator.Nodes;
using System;
using System.Globalization;
using System.Linq;
using Alvario.Modules.Core;

namespace Alvario.Modules.FormulaEvaluator
{
    /// <summary>
    /// Module to calculate the result of a mathematical function over double values.
    /// May contain variables/constants and functions.
    /// Math Syntax: x^(2 + 1)*y - (10.0594 - 1) or just 60 - 1.4 - sin(0)
    /// </summary>
    public class FormulaEvaluatorModule : IModule, IFormulaEvaluatorModule
    {
        TreeParser parser;
        ValueContainer<CompiledFunction> compiled;
        ValueContainer<ParsedFunction> parsed;
        ValueContainer<Constant> constants;
        CalculationResults results;

        /// <summary>
        /// Creates a new instance of the FormulaEvaluatorModule.
        /// </summary>
        public FormulaEvaluatorModule()
        {
            compiled = new ValueContainer<CompiledFunction>();
            parsed = new ValueContainer<ParsedFunction>();
            constants = new ValueContainer<Constant>();
            results = new CalculationResults();
        }
        /// <summary>
        /// Gets or sets a value indicating whether the default functions and constants are already in the containers.
        /// </summary>
        public bool InitializedDefault { get; private set; }

        /// <summary>
        /// Evaluates the given expression in a double; returns 0 when the expression is invalid.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public double Evaluate(string expression)
        {
            double value;
            // Results are cached by expression text; adding a constant or function clears the cache.
            if (results.Contains(expression))
                value = results.Get(expression);
            else
            {
                // The parser is created on first use and reused.
                if (parser == null)
                    parser = new TreeParser();
                value = parser.Parse(null, expression, parsed, compiled, constants).Value;
                // Bracket state is cleared after each parse so the next expression starts empty.
                parser.ClearBracketHeap();

                results.Add(expression, value);
            }
            return value;
        }
        /// <summary>
        /// Returns the parsed expression in string representation.
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public string GetParsedExpression(string expression)
        {
            if (parser == null)
                parser = new TreeParser();
            // Not cached, so this reparses on every call.
            Node parsed = parser.Parse(null, expression, this.parsed, compiled, constants);
            parser.ClearBracketHeap();
            return parsed.ToString();
        }
        /// <summary>
        /// Initializes the default functions and constants.
        /// </summary>
        public void InitializeDefaultFunctionsAndConstants()
        {
            // Guarded so repeated calls do not add the defaults again.
            if (!InitializedDefault)
            {
                InitializeConstants();
                InitializeCompiledFunctions();
                InitializedDefault = true;
            }
        }
        /// <summary>
        /// Initializes the compiled functions.
        /// </summary>
        private void InitializeCompiledFunctions()
        {
            // Parameter names only set arity and display; the delegates read their values by
            // position.
            compiled.Add("abs", new CompiledFunction("abs", Functions.Abs, "x"));
            compiled.Add("min", new CompiledFunction("min", Functions.Min, "x", "y"));
            compiled.Add("max", new CompiledFunction("max", Functions.Max, "x", "y"));

            compiled.Add("log", new CompiledFunction("log", Functions.Log, "a", "base"));
            compiled.Add("ln", new CompiledFunction("ln", Functions.Ln, "x"));
            compiled.Add("pow", new CompiledFunction("pow", Functions.Pow, "base", "exponent"));
            compiled.Add("exp", new CompiledFunction("exp", Functions.Exp, "x"));
            compiled.Add("sqrt", new CompiledFunction("sqrt", Functions.Sqrt, "x"));

            compiled.Add("ceil", new CompiledFunction("ceil", Functions.Ceil, "x"));
            compiled.Add("floor", new CompiledFunction("floor", Functions.Floor, "x"));
            compiled.Add("round", new CompiledFunction("round", Functions.Round, "x"));
            compiled.Add("roundDecimal", new CompiledFunction("roundDecimal", Functions.RoundDecimal, "x", "digits"));

            compiled.Add("sin", new CompiledFunction("sin", Functions.Sin, "x"));
            compiled.Add("cos", new CompiledFunction("cos", Functions.Cos, "x"));
            compiled.Add("tan", new CompiledFunction("tan", Functions.Tan, "x"));
            compiled.Add("asin", new CompiledFunction("asin", Functions.ArcSin, "x"));
            compiled.Add("acos", new CompiledFunction("acos", Functions.ArcCos, "x"));
            compiled.Add("atan", new CompiledFunction("atan", Functions.ArcTan, "x"));
        }
        /// <summary>
        /// Initializes the constants.
        /// </summary>
        private void InitializeConstants()
        {
            constants.Add("E", new Constant("E", Math.E));
            constants.Add("PI", new Constant("PI", Math.PI));
        }
        /// <summary>
        /// Adds a new function or overrides a existing one. The formula cannot be null and must have an identifier. The result is added to the cache formulas and constants automatically.
        /// </summary>
        /// <param name="name">The functions name.</param>
        /// <param name="functionBody">The formula containing the calculation instructions.</param>
        /// <param name="parameterNames">The names of the parameters in the function. Are case sensitive!</param>
        public void AddFunction(string name, string functionBody, params string[] parameterNames)
        {
            if (parser == null)
                parser = new TreeParser();

            ParsedFunction pf = new ParsedFunction(name, functionBody, parameterNames);
            results = new CalculationResults();
            // Registered before parsing the body, so the body can refer to the function by its own
            // name.
            parsed.Add(name, pf);
            // Parameter names are passed so the parser treats them as parameters and not as
            // constants.
            pf.ParsedBody = parser.Parse(null, pf.RawBody, parsed, this.compiled, constants, pf.Parameters.ToArray());
        }
        /// <summary>
        /// Adds a set of functions from the given file lines.
        /// </summary>
        /// <param name="lines">The lines to be evaluated.</param>
        /// <param name="cellSeparator">The char to seperate function name from formula and formula from parameters.</param>
        /// <param name="parameterSeparator">The char to seperate the functions parameter names.</param>
        public void AddFunctionsFromFile(string[] lines, char cellSeparator = ';', char parameterSeparator = ',')
        {
            foreach (string line in lines)
            {
                // Split the line.
                string[] split = line.Split(cellSeparator);
                // Protect us from invalid files or whatever.
                if (split.Length == 3)
                {
                    // Lines that do not split into exactly three cells, or that have an empty name
                    // or body, are skipped silently; spaces are removed from body and parameter
                    // names.
                    if (!split[0].Equals(string.Empty) && !split[1].Equals(string.Empty))
                        AddFunction(split[0], split[1].Replace(" ", string.Empty), split[2].Replace(" ", string.Empty).Split(parameterSeparator));
                }
            }
        }
        /// <summary>
        /// Determines whether a function with the specified name is stored.
        /// </summary>
        /// <param name="name">The functions name.</param>
        /// <returns></returns>
        public bool ContainsFunction(string name)
        {
            return compiled.Contains(name) || parsed.Contains(name);
        }
        /// <summary>
        /// Adds a new constant or overrides a existing one.
        /// </summary>
        /// <param name="name">The constants name.</param>
        /// <param name="value">The value of the constant.</param>
        public void AddConstant(string name, double value)
        {
            constants.Add(name, new Constant(name, value));
            results = new CalculationResults();
        }
        /// <summary>
        /// Adds a set of constants from the given file lines.
        /// </summary>
        /// <param name="lines">The lines to be evaluated.</param>
        /// <param name="cellSeparator">The char to seperate the constants.</param>
        public void AddConstantsFromFile(string[] lines, char cellSeparator = ';')
        {
            foreach (string line in lines)
            {
                // Split the line.
                string[] split = line.Split(cellSeparator);
                // Protect us from invalid files or whatever.
                if (split.Length == 2)
                {
                    // Parsed with the invariant culture so "1.5" reads the same on any device
                    // locale; an invalid number throws and stops the rest of the file.
                    if (!split[0].Equals(string.Empty) && !split[1].Equals(string.Empty))
                        AddConstant(split[0], double.Parse(split[1], CultureInfo.InvariantCulture));
                }
            }
        }
        /// <summary>
        /// Determines whether a constant with the specified name is stored.
        /// </summary>
        /// <param name="name">The constants name.</param>
        /// <returns></returns>
        public bool ContainsConstant(string name)
        {
            return constants.Contains(name);
        }

        #region IModule Members
        /// <summary>
        /// Called on registration: Do not use this to get other modules, because not all modules may be registered by now.
        /// </summary>
        public void OnRegister()
        {
        }
        /// <summary>
        /// Called after all modules are registered on game start.
        /// </summary>
        public void OnGameInitialized()
        {
        }

        /// <summary>
        /// Cleans up the containers and frees memory.
        /// </summary>
        public void Dispose()
        {
            // After Dispose the containers are null, so any later call into this module fails.
            compiled.RemoveAll();
            compiled = null;
            parsed.RemoveAll();
            parsed = null;
            constants.RemoveAll();
            constants = null;
            parser = null;
        }
        #endregion
    }
}
