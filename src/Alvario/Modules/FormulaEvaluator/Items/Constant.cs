namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// A (named) constant value.
    /// </summary>
    internal class Constant : IValue
    {
        /// <summary>
        /// Creates a new constant with a given name and value.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="value"></param>
        public Constant(string identifier, double value)
        {
            // Identifier and value are fixed; replacing a constant means adding a new instance
            // under the same name.
            Identifier = identifier;
            Value = value;
        }

        /// <summary>
        /// Gets the value of this constant.
        /// </summary>
        public double Value { get; private set; }
        /// <summary>
        /// Gets the name of this constant.
        /// </summary>
        public string Identifier { get; private set; }
        /// <summary>
        /// Returns the value of this constant as sting.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Concatenation formats the value with the current culture, so a decimal comma can
            // appear.
            return string.Empty + Value;
        }
    }
}
