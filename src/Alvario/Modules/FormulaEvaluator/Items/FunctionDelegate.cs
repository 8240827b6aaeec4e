namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// Operation of a compiled function.
    /// </summary>
    public delegate double FunctionDelegate(params double[] values);
}
