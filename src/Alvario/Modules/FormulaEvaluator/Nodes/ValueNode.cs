using System;
using Alvario.Modules.FormulaEvaluator.Items;

namespace Alvario.Modules.FormulaEvaluator.Nodes
{
    /// <summary>
    /// The most simple node, which represents values or operators. Holds an IValue as value.
    /// If value is null, it can be an child of an operator node.
    /// In general the value is a subclass of IValue. It is better to create and use a subclass of this class
    /// to determine the content. This ValueNode is used mainly for number nodes.
    /// </summary>
    class ValueNode : Node, IValue
    {
        public ValueNode(string identifier, IValue content)
        {
            this.Identifier = identifier;
            this.Content = content;
        }

        public IValue Content { get; private set; }
        public string Identifier { get; private set; }

        /// <summary>
        /// Content value or zero if content is null.
        /// </summary>
        public override double Value
        {
            get
            {
                // Null content evaluates to 0, so a bare node does not change a sum.
                return this.Content != null ? this.Content.Value : 0;
            }
        }
        public override string ToString()
        {
            // Null content prints as nothing, so the surrounding operator text carries no
            // placeholder.
            if (this.Content == null) return string.Empty;
            return (useBrackets ? "[" : string.Empty) + this.Content.ToString() + (useBrackets ? "]" : string.Empty);
        }
    }
    internal class ValueNodeException : Exception
    {
        public ValueNodeException(string message) : base(message) { }
    }
}
