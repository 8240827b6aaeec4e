using System;
using System.Linq;

namespace Alvario.Modules.FormulaEvaluator.Nodes
{
    /// <summary>
    /// A FunctionNode is a ValueNode, which has a Function as value. Double check the funciton's operands before processing it.
    /// All operands need to be under this node (normal leaf nodes or operator nodes).
    /// </summary>
    class FunctionNode : ValueNode
    {
        public FunctionNode(Items.IFunction function)
            : base(function.Identifier, function)
        {
            this.Function = function;
        }
        /// <summary>
        /// Set once in the constructor; Value, ParameterValues and ToString all read through this
        /// reference.
        /// </summary>
        public Items.IFunction Function { get; private set; }

        /// <summary>
        /// Call the function to get it's value. Many node's call this value and evaluate their own results based
        /// on the function's result value.
        /// </summary>
        public override double Value
        {
            get
            {
                // Parameters are pushed into the function on every read, so a changed child value
                // shows up in the next result.
                ApplyParameters();
                return Function.Value;
            }
        }

        /// <summary>
        /// Returns all children's values as an list. Children can be of type ParameterListNode (and only this one),
        /// then the values return these childs values.
        /// </summary>
        public double[] ParameterValues
        {
            get
            {
                // One child can be a ParameterListNode holding the comma-separated arguments, or a
                // single plain argument.
                if (ChildCount == 1)
                {
                    Node child = children[0];
                    // Anything that is not a ValueNode is treated as a ParameterListNode; another
                    // Node subclass here would make the cast yield null and throw.
                    if (!(child is ValueNode))
                        return (child as ParameterListNode).Values;
                    return new double[] { child.Value };
                }
                // Zero children gives an empty array, which only passes ApplyParameters for a
                // function with no parameters.
                return children.Select(n => n.Value).ToArray();
            }
        }

        /// <summary>
        /// Apply the parameters to the function if there is the correct ammount. Throws an exception otherwise.
        /// </summary>
        public void ApplyParameters()
        {
            double[] parameterValues = ParameterValues;
            // Arity is checked on every call, so a wrong count fails at evaluation and string
            // output, not only at parse.
            if (parameterValues.Length != Function.Parameters.Count)
                throw new FunctionNodeException("Parameter count for " + Function.Identifier + " is not correct! " + parameterValues.Length + " / " + Function.Parameters.Count);

            Function.ApplyParameters(parameterValues);
        }
        public override string ToString()
        {
            try
            {
                // Applying first lets the root print the function's own text with current values;
                // a parameter count error falls back to identifier plus arguments.
                ApplyParameters();
                if (IsRoot)
                    return Function.ToString();
                else
                    return Function.Identifier + "(" + string.Join(", ", Children.Select(v => v.ToString()).ToArray()) + ")";
            }
            catch (FunctionNodeException)
            {
                return Function.Identifier + "(" + string.Join(", ", Children.Select(v => v.ToString()).ToArray()) + ")";
            }
        }
    }

    /// <summary>
    /// Helper class for the FunctionNode. 
    /// </summary>
    internal class FunctionNodeException : Exception
    {
        public FunctionNodeException(string message) : base(message) { }
    }
}
