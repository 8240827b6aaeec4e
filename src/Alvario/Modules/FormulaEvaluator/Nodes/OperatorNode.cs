using System;
using System.Linq;

namespace Alvario.Modules.FormulaEvaluator.Nodes
{
    /// <summary>
    /// A OperatorNode is a ValueNode as well and holds one of the four basic operations (+, -, *, /) 
    /// in it's Value string. Minus uses one child as even the divide operation with it's only one child. 
    /// </summary>
    class OperatorNode : ValueNode
    {
        public OperatorNode(Operators op) : base(op.ToString(), null)
        {
            this.Operator = op;
            // Subtract and Divide take their single operand from Content and cannot be built
            // without one.
            if (this.Content == null && RequiredContent)
                throw new OperatorNodeException("Operator requires a IValue! " + this.Operator);
        }
        public OperatorNode(Operators op, Items.IValue value) : base(op.ToString(), value)
        {
            this.Operator = op;
            if (this.Content == null && RequiredContent)
                throw new OperatorNodeException("Operator requires a IValue! " + this.Operator);
        }
        public Operators Operator { get; private set; }
        /// <summary>
        /// Return a boolean value represanting whether the operator needs content. If it does and no content
        /// is given, the constructor throws an exception.
        /// </summary>
        public bool RequiredContent
        {
            get
            {
                // Add and Multiply use their children instead, so they need no content.
                return Operator == Operators.Divide || Operator == Operators.Subtract;
            }
        }
        /// <summary>
        /// Calculate the value of the children by using the childrens values (and operation). The result will bew calculated
        /// recursively. Minus and Divide operator need only the value of one child. Other operatiors can have multiple child
        /// values.
        /// </summary>
        public override double Value
        {
            get
            {
                switch (this.Operator)
                {
                    case Operators.Add:
                        // Sum of an empty child list is 0.
                        return children.Select(v => v.Value).Sum();
                    case Operators.Subtract:
                        // Subtract is unary negation; a-b is built as Add(a, Subtract(b)), e.g.
                        // 5-2 gives 5 + (-2) = 3.
                        return -1.0 * this.Content.Value;
                    case Operators.Multiply:
                        // Aggregate without a seed throws on a Multiply node with no children.
                        return children.Select(v => v.Value).Aggregate((v1, v2) => v1 * v2);
                    case Operators.Divide:
                        // Divide is the reciprocal; a/b is Multiply(a, Divide(b)), e.g. 6/3 gives
                        // 6 * 0.333 = 2. Content of 0 gives infinity, not an exception.
                        return 1.0 / this.Content.Value;
                    default:
                        throw new OperatorNodeException("Invalid operator! " + this.Operator);
                }
            }
        }
        public override string ToString()
        {
            switch (this.Operator)
            {
                case Operators.Add:
                    // Every operator is wrapped in its own brackets, so the text reparses with the
                    // same grouping.
                    return (useBrackets ? "[" : "(") + string.Join("+", children.Select(v => v.ToString()).ToArray()) + (useBrackets ? "]" : ")");
                case Operators.Subtract:
                    return (useBrackets ? "[" : "(") + "-" + this.Content.ToString() + (useBrackets ? "]" : ")");
                case Operators.Multiply:
                    return (useBrackets ? "[" : "(") + string.Join("*", children.Select(v => v.ToString()).ToArray()) + (useBrackets ? "]" : ")");
                case Operators.Divide:
                    return (useBrackets ? "[" : "(") + "1 / " + this.Content.ToString() + (useBrackets ? "]" : ")");
                default:
                    throw new OperatorNodeException("Invalid operator! " + this.Operator);
            }
        }
    }

    internal class OperatorNodeException : Exception
    {
        public OperatorNodeException(string message) : base(message) { }
    }
    enum Operators
    {
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
