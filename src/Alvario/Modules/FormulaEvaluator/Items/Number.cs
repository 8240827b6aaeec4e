namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// A number.
    /// </summary>
    internal class Number : IValue
    {
        /// <summary>
        /// Creates a new instance of Number as double.
        /// </summary>
        /// <param name="value"></param>
        public Number(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value of this number.
        /// </summary>
        public double Value { get; private set; }
        /// <summary>
        /// Returns a string representing this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the current culture, so output can differ between devices.
            return Value.ToString();
        }
    }
}
