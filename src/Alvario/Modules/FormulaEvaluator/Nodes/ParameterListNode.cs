using System;
using System.Linq;

namespace Alvario.Modules.FormulaEvaluator.Nodes
{
    /// <summary>
    /// A node to handle multiple parameters of an function. Holds multiple children nodes which will return
    /// their evaluated (or not evaluated) result values in a double array asked by the function node.
    /// </summary>
    class ParameterListNode : Node
    {
        public ParameterListNode() { }

        /// <summary>
        /// Hmm, this method shouldnt be called. Never. But someone could debug into something like this.
        /// Throws an exception.
        /// </summary>
        public override double Value
        {
            get
            {
                // Values must be read through the Values array; only FunctionNode does this.
                throw new ParameterListNodeException("Parameter nodes can't be evaluated!");
            }
        }
        /// <summary>
        /// Return an evaluated array of all children values. Children should be correct.
        /// </summary>
        public double[] Values
        {
            get
            {
                // Children are evaluated in insertion order, which matches parameter order.
                return children.Select(node => node.Value).ToArray();
            }
        }

        public override string ToString()
        {
            // No brackets by default, since the enclosing function already adds them.
            return (useBrackets ? "[" : string.Empty) + string.Join(", ", children.Select(v => v.ToString()).ToArray()) +
               (useBrackets ? "]" : string.Empty);
        }
    }
    internal class ParameterListNodeException : Exception
    {
        public ParameterListNodeException(string message) : base(message) { }
    }
}
