using System;
using System.Collections.Generic;

namespace Alvario.Modules.FormulaEvaluator
{
    /// <summary>
    /// A sophisticated container to modify content of type T. Works like a dictionary, but a bit optimized
    /// for the tasks in this plugin. T must implement IValue!
    /// </summary>
    /// <typeparam name="T">Type to store. Must implement IValue.</typeparam>
    class ValueContainer<T> where T : Items.IValue
    {
		/// <summary>
		/// Value&lt;string, T&gt; store. Init size is 2^16. if you need more, the Dictionary will realloc by itself.
		/// </summary>
        private readonly Dictionary<string, T> definitions = new Dictionary<string, T>(1 << 16);

        public ValueContainer() { }

        /// <summary>
        /// Returns all content of T of this container.
        /// </summary>
        public IEnumerable<T> Values { get { return definitions.Values; } }

        /// <summary>
        /// Add a definition to the ValueContainer. Replaces the definition, if the definition name
        /// is already set.
        /// </summary>
        /// <param name="name">Unique definition name.</param>
        /// <param name="definition">Storage content</param>
        public void Add(string name, T definition)
        {
            // A duplicate name overwrites the earlier definition; a null name throws from Dictionary.
            if (!Contains(name))
                definitions.Add(name, definition);
            else
                definitions[name] = definition;
        }
        /// <summary>
        /// True if there is a definition with the given name indentifier.
        /// </summary>
        /// <param name="name">Unique definition name.</param>
        /// <returns>True for within contained, otherwise False.</returns>
        public bool Contains(string name)
        {
            return definitions.ContainsKey(name);
        }
        /// <summary>
        /// True if the definition is already within the container, otherwise False..
        /// </summary>
        /// <param name="definition">Content to compare.</param>
        /// <returns>True for within contained, otherwise False.</returns>
        public bool Contains(T definition)
        {
            // ContainsValue scans every entry and compares with the default equality for T.
            return definitions.ContainsValue(definition);
        }
        /// <summary>
        /// Return the definition with the given name. Throws an exception if the name is not known.
        /// </summary>
        /// <param name="name">Unique definition name.</param>
        /// <returns>Content at the given name.</returns>
        public T Get(string name)
        {
            // Unknown names throw instead of returning default(T).
            if (Contains(name))
                return definitions[name];
            else
                throw new ValueContainerException("Definition " + name + " doesn't exist!");
        }
        /// <summary>
        /// Remove all definitions and reset the container.
        /// </summary>
        public void RemoveAll()
        {
            this.definitions.Clear();
        }
    }

    /// <summary>
    /// Helper exception for the Value container.
    /// </summary>
    internal class ValueContainerException : Exception
    {
        public ValueContainerException(string message) : base(message) { }
    }
}
