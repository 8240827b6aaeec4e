using System;

namespace Alvario.Modules.FormulaEvaluator.Items
{
    /// <summary>
    /// A parameter contained by a function.
    /// </summary>
    internal class Parameter : IValue
    {
        /// <summary>
        /// Creates a new instance of Parameter with a name and its order value (addresser, mathematical order).
        /// Content of this parameter can be set via Content.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="index"></param>
        public Parameter(string name, int index)
        {
            Name = name;
            Index = index;
        }

        /// <summary>
        /// Gets or sets the content of this parameter as value.
        /// </summary>
        public IValue Content { get; set; }
        #region IValue Members
        /// <summary>
        /// Gets the value of the assigned content; returns 0 if nothing is assigned.
        /// </summary>
        public double Value
        {
            get
            {
                // An unassigned parameter counts as 0 instead of throwing.
                if (Content == null)
                    return 0;
                return Content.Value;
            }
        }
        #endregion

        /// <summary>
        /// Gets the name of this parameter.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the index of this parameter (addresser, mathematical order).
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// Gets the content, or the name if no content is assigned, as string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Content != null ? Content.ToString() : Name ;
        }
    }
    /// <summary>
    /// Exception thrown when something goes wrong in the parameter instance.
    /// </summary>
    internal class ParameterException : Exception
    {
        /// <summary>
        /// Creates a new instance with a given message.
        /// </summary>
        public ParameterException(string message) : base(message) { }
    }
}
