using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvario.Modules.FormulaEvaluator.Nodes
{
    /// <summary>
    /// A node in an unsorted tree. Base class for all node types.
    /// </summary>
    internal abstract class Node : Items.IValue
    {
        /// <summary>
        /// UNDER TESTING! Set this variable to true if the module extension output shall be enclosed in '[' and ']'
        /// instead of '(' and ')'. Could be useful if the all values are summed up and the result is NaN. The '(' and
        /// ')' would hide errors. Default is false.
        /// </summary>
		protected static bool useBrackets = false;
        /// <summary>
        /// Only the Parent setter changes this field, which keeps the parent link and the children
        /// list of the parent in step.
        /// </summary>
        private Node parent;
        /// <summary>
        /// Order of insertion is the operand order used by operators and function parameters.
        /// </summary>
        protected readonly List<Node> children = new List<Node>();

        /// <summary>
        /// Default constructor. Only used for the super constructors.
        /// </summary>
        protected Node() { }

        /// <summary>
        /// The nodeValue dependent value of this node, only implemented in subclasses.
        /// </summary>
        public virtual double Value { get { return 0; } }

        /// <summary>
        /// True if this node has no parent. Then this node is the root node.
        /// </summary>
        public bool IsRoot { get { return this.parent == null; } }

        /// <summary>
        /// True if this node has no children. Then this node is a leaf node.
        /// </summary>
        public bool IsLeaf { get { return this.children.Count == 0; } }

        /// <summary>
        /// If this node is no root, return the root node, while iterating all parents. If this node is itself the root
        /// node, return this.
        /// </summary>
        public Node Root
        {
            get
            {
                // Walks up one parent at a time; a cycle in parent links would never end.
                if (this.parent == null) return this;

                Node r = this.parent;
                while (r.parent != null)
                {
                    r = r.parent;
                }
                return r;
            }
        }

        /// <summary>
        /// Returns the parent node. Set it to change the root node.
        /// </summary>
        public Node Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                // Detach from the old parent before attaching, so a node is never listed under two
                // parents.
                if (this.parent != null)
                {
                    this.parent.RemoveChild(this);
                }
                // The field is set before AddChild; setting null leaves the node as a root.
                this.parent = value;
                if (this.parent != null)
                {
                    this.Parent.AddChild(this);
                }
            }
        }

        /// <summary>
        /// Returns the count of children of this node.
        /// </summary>
        public int ChildCount { get { return this.children.Count; } }

        /// <summary>
        /// Returns the nodes children as an array.
        /// </summary>
        public Node[] Children { get { return this.children.ToArray(); } }

        /// <summary>
        /// Removes the given node from the children node list and sets the node's parent to null if the given
        /// node is a real child of this node instance.
        /// </summary>
        /// <param name="n">Child value to be removed</param>
        private void RemoveChild(Node n)
        {
            // Removing a node that is not a child does nothing.
            if (this.children.Contains(n))
            {
                this.children.Remove(n);
            }
        }

        /// <summary>
        /// Adds the given node to the children list and sets the node's parent to this after checking if the child
        /// node is not added twice.
        /// </summary>
        /// <param name="n">Child value to be added</param>
        private void AddChild(Node n)
        {
            // Adding the same node twice keeps one entry, so reassigning the same parent does not
            // duplicate it.
            if (!this.children.Contains(n))
            {
                this.children.Add(n);
            }
        }

        /// <summary>
        /// Returns all nodes of the tree with this node as root node in an linear list with breadth first search (BFS).
        /// </summary>
        /// <returns></returns>
        protected List<Node> LinearizeBFS()
        {
            List<Node> nodes = new List<Node>();
            // The starting node comes first, followed by each level left to right.
            nodes.Add(this);

            Queue<Node> queue = new Queue<Node>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                Node n = queue.Dequeue();
                for (int i = 0; i < n.children.Count; i++)
                {
                    // Children are queued and listed together, so every node appears exactly once
                    // in a tree.
                    queue.Enqueue(n.children[i]);
                    nodes.Add(n.children[i]);
                }
            }

            return nodes;
        }
    }
}
