/*
 * Wraps a Parameter as a tree leaf: ValueNode reads its value through Content, while the text
 * comes from the parameter directly.
 */
using Alvario.Modules.FormulaEvaluator.Items;

namespace Alvario.Modules.FormulaEvaluator.Nodes
{
    /// <summary>
    /// ValueNode with handling to IParameters
    /// </summary>
    class ParameterNode : ValueNode
    {
        public ParameterNode(Items.Parameter parameter) : base(parameter.Name, parameter) { }

        public Items.Parameter Parameter
        {
            get
            {
                return this.Content as Items.Parameter;
            }
        }

        public override string ToString()
        {
            // Unlike ValueNode.ToString, no brackets are added here, even when useBrackets is
            // true.
            return Parameter.ToString();
        }
    }
}
