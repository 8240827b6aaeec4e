using Alvario.Modules.FormulaEvaluator.Nodes;

namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// A FunctionBody defined function.
    /// </summary>
    internal class ParsedFunction : Function
    {
        /// <summary>
        /// Creates a new instance from a calculated body string, their given name and parameter names.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="body"> </param>
        /// <param name="parameters"></param>
        public ParsedFunction(string identifier, string body, params string[] parameters)
            : base(identifier, parameters)
        {
            // The body is stored raw; ParsedBody stays null until the module has parsed it.
            RawBody = body;
        }

        /// <summary>
        /// Gets the value of this function.
        /// </summary>
        public override double Value
        {
            // Reading Value or ToString before ParsedBody is set throws a NullReferenceException.
            get { return ParsedBody.Value; }
        }
        /// <summary>
        /// Gets the raw string of this formula; in other words not yet parsed.
        /// </summary>
        public string RawBody { get; private set; }
        /// <summary>
        /// Gets or sets the parsed body of this function as node.
        /// </summary>
        public Node ParsedBody { get; set; }
        /// <summary>
        /// Gets the parsed function as string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ParsedBody.ToString();
        }
    }
}
