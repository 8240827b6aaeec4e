namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// Anything that has a value.
    /// </summary>
    public interface IValue
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        double Value { get; }
    }
}
