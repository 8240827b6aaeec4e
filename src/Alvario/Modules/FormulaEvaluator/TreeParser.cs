using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alvario.Modules.FormulaEvaluator.Items;
using Alvario.Modules.FormulaEvaluator.Nodes;

namespace Alvario.Modules.FormulaEvaluator
{
    class TreeParser
    {
        /// <summary>
        /// Charater used for the opening bracket
        /// </summary>
        private const char openBracket = '(';
        /// <summary>
        /// Charater used for the closing bracket.
        /// </summary>
        private const char closeBracket = ')';
        
        /// <summary>
        /// On parsing, the content of brackets will be saved in this list and substituted 
        /// by the key id of the value of the list _Id_ in the input text.
        /// </summary>
        private List<string> bracketHeap = new List<string>();
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TreeParser() { }


        /// <summary>
        /// Parse the given input and generate your node tree with parent as root.
        /// Continue this method until you've reached the end of the tree.
        /// <para>
        /// With an input you can point on, you can create children nodes of the current point. Do this
        /// until you've resolved all brackets.
        /// </para>
        /// <para>
        /// Here is an example: you got an string "abc (xyz)" and start the parsing with "abc (xyz)" as input
        /// and null as parent. 
        /// 
        /// <list type="ORDERED">
        ///  <item>Substitute all brackets by unique substitution tokens by using SubsitudeBracket.</item>
        /// 
        ///  <item>Create the children nodes. Go on until all brackets are resolved. Here, create a ValueNode
        ///  with the parameter input as value. The node is 'abc'. Then input is now '(xyz)', which is
        ///  substituted by something like '&amp;0;' with brackets list holding 'xyz' in the 0 position.
        ///  Create an ValueNode as child for the recent created ValueNode 'abc'.</item>
        /// 
        ///  <item>All brackets are resolved, continue reaching the leaf nodes by using specific creator
        ///  methods. AddNode, SubtractNode, DivideNode and MultiplyNode are operator nodes. ParameterNode
        ///  and FunctionNode are created implicitly to the corresponding types of strings.</item>
        /// </list>
        /// </para>
        /// </summary>
        /// <param name="parent">This is the parent node the created children node will use to identifiy their
        /// parent.</param>
        /// <param name="input">Read the formula from here.</param>
        /// <param name="parsed">Reference to the ValueContainer to determine possible functions to use.
        /// A subclass of IFunction will be searched.</param>
        /// <param name="compiled">All subclasses of IFunction can be used in here as well.</param>
        /// <param name="constants">Constants to create and use while parsing.</param>
        /// <param name="parameters">Parameters (or even variables or static values) to use.</param>
        /// <returns>The root node after parsing.</returns>
        public Node Parse(Node parent, string input, ValueContainer<ParsedFunction> parsed, ValueContainer<CompiledFunction> compiled,
           ValueContainer<Constant> constants, params Parameter[] parameters)
        {
            // The untrimmed text is kept only for the error message.
            string backup_input = input;
            input = input.Trim();

            // determine operation point
            if (string.IsNullOrEmpty(input))
                return null;

            // we will substitude all brackets with a substitution token.
            for (int bracket = input.IndexOf(openBracket); bracket > -1; bracket = input.IndexOf(openBracket))
            {
                SubstitudeBracket(ref input, bracket);
            }

            //now look for remaining close brackets, that indicates errors in formula
            if (input.IndexOf(closeBracket) >= 0)
            {
                throw new TreeParseException("Unopened bracket! " + backup_input);
            }

            //we've created the list! Create the children nodes recursively
            //start with comma as a signal of parameter nodes, need to handle separatedly
            if (input.Contains(","))
            {
                return CreateParameterNode(parent, input, parsed, compiled, constants, parameters);
            }
            else if (SplitOperands(input, '+').Length > 1) // add node
            {
                return CreateAddNode(parent, input, parsed, compiled, constants, parameters);
            }
            else if (SplitOperands(input, '-').Length > 1) // subtract node
            {
                return CreateSubtractNode(parent, input, parsed, compiled, constants, parameters);
            }
            else if (input.Contains("*")) // multiply node
            {
                return CreateMultiplyNode(parent, input, parsed, compiled, constants, parameters);
            }
            else if (input.Contains("/")) // divide node
            {
                return CreateDivideNode(parent, input, parsed, compiled, constants, parameters);
            }

            // Reached only when no operator is left, so the text is one operand, possibly a name
            // followed by a token like "max&0;".
            int brIndex = input.IndexOf('&');
            if (brIndex != -1)
            {
                // starting with a &X; should only happens with a function because
                // of the preceeding bracket and it's subsitution token
                string id = input.Substring(0, brIndex);

                // An empty identifier means the text starts with a token; that is a plain bracket,
                // handled further down.
                if (!string.IsNullOrEmpty(id))
                {
                    if (parsed.Contains(id) || compiled.Contains(id)) //we found a function! Add the function node to the tree
                    {
                        Function fun = null;

                        // function exists
                        if (parsed.Contains(id))
                            fun = parsed.Get(id);
                        // When both containers hold the name, the compiled function wins because
                        // it is assigned last.
                        if (compiled.Contains(id))
                            fun = compiled.Get(id);

                        // What is left is the token only; parsing it brings back the bracket
                        // content as this node's children.
                        string newInput = input.Substring(id.Length); //selecting next bracket

                        FunctionNode node = new FunctionNode(fun) { Parent = parent };
                        this.Parse(node, newInput, parsed, compiled, constants, parameters);
                        // Checks the argument count right after parsing, so a wrong arity fails
                        // here and not later.
                        node.ApplyParameters(); //update the function's parameters after parsing
                        return node;
                    }
                    else
                    {
                        throw new TreeParseException("Unknown function identifier! " + id);
                    }
                }
            }

            // create a constant node
            if (constants.Contains(input))
                return new ValueNode(input, constants.Get(input)) { Parent = parent };

            // create a parameter node
            foreach (Parameter para in parameters)
                if (para.Name == input)
                    return new ParameterNode(para) { Parent = parent };

            // lets create a recently saved bracket
            int ampersandPos = input.IndexOf('&'); //search subsitution tokens for brackets
            int semicolonPos = input.IndexOf(';');
            // Tokens have the form "&n;", so the semicolon is at index 2 or later.
            if (0 <= ampersandPos && 2 <= semicolonPos)
            {
                // extract the index number
                string num = input.Substring(ampersandPos + 1, semicolonPos - ampersandPos - 1);

                int n;
                if (int.TryParse(num, out n)) // found the number
                {
                    // An index outside the heap falls through to number parsing and then to the
                    // error below.
                    if (0 <= n && n < bracketHeap.Count)
                    {
                        // Bracket content is parsed with the same parent, so the bracket adds no
                        // node of its own.
                        return Parse(parent, bracketHeap[n], parsed, compiled, constants, parameters);
                    }
                }
            }

            // actually a number
            double d;
            // Invariant culture makes the decimal point a '.' whatever the system locale.
            if (double.TryParse(input, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite |
                System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent |
                System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out d))
            {
                return new ValueNode(input, new Number(d)) { Parent = parent };
            }

            throw new TreeParseException("Reached unexpected end within the parsing tree! " + input);
        }
        private Node CreateParameterNode(Node parent, string input, ValueContainer<ParsedFunction> parsed, ValueContainer<CompiledFunction> compiled,
           ValueContainer<Constant> constants, params Parameter[] parameters)
        {
            // creating the ParameterListNode to store all parameters.
            ParameterListNode node = new ParameterListNode() { Parent = parent };
            // Commas have no nesting here because brackets are already tokens; "a, f&0;" splits
            // into two arguments only.
            string[] children = input.Split(',');

            // go over all children and parse their content
            for (int i = 0; i < children.Length; i++)
            {
                // Each part adds itself under the list node through Parent; the return value is
                // not needed.
                this.Parse(node, children[i], parsed, compiled, constants, parameters);
            }

            return node;
        }

        /// <summary>
        /// Create add nodes for all children and an add node as parent.
        /// </summary>
        /// <param name="parent">parent node of the create add node as root node of the returned node.</param>
        /// <param name="input">the (sub-)formula to read from, without brackets. '&amp;0;' substitution tokens can be
        /// in it where the idetifier is within and relates to the bracket with this id in the bracketHeap.</param>
        /// <param name="parsedFunctions">Reference to the ValueContainer to determine possible functions to use.
        /// A subclass of IFunction will be searched.</param>
        /// <param name="functions">All subclasses of IFunction can be used in here as well.</param>
        /// <param name="constants">Constants to create and use while parsing.</param>
        /// <param name="parameters">Parameters (or even variables or static values) to use.</param>
        /// <returns></returns>
        private Node CreateAddNode(Node parent, string input, ValueContainer<ParsedFunction> parsedFunctions, ValueContainer<CompiledFunction> functions,
           ValueContainer<Constant> constants, params Parameter[] parameters)
        {
            OperatorNode node = new OperatorNode(Operators.Add) { Parent = parent }; //new add node
            // Brackets inside an argument are already tokens, so this split only sees top-level
            // plus signs.
            string[] children = SplitOperands(input, '+'); //create children by + split

            //create children nodes by input formula part
            for (int i = 0; i < children.Length; i++)
            {
                this.Parse(node, children[i], parsedFunctions, functions, constants, parameters);
            }

            return node;
        }
        /// <summary>
        /// Create multiply nodes for all children and an multiply node as parent.
        /// </summary>
        /// <param name="parent">parent node of the create multiply node as root node of the returned node.</param>
        /// <param name="input">the (sub-)formula to read from, without brackets. '&amp;0;' substitution tokens can be
        /// in it where the idetifier is within and relates to the bracket with this id in the bracketHeap.</param>
        /// <param name="parsedFunctions">Reference to the ValueContainer to determine possible functions to use.
        /// A subclass of IFunction will be searched.</param>
        /// <param name="functions">All subclasses of IFunction can be used in here as well.</param>
        /// <param name="constants">Constants to create and use while parsing.</param>
        /// <param name="parameters">Parameters (or even variables or static values) to use.</param>
        /// <returns></returns>
        private Node CreateMultiplyNode(Node parent, string input, ValueContainer<ParsedFunction> parsedFunctions,
            ValueContainer<CompiledFunction> functions, ValueContainer<Constant> constants, params Parameter[] parameters)
        {
            OperatorNode node = new OperatorNode(Operators.Multiply) { Parent = parent }; // new multiply node
            string[] children = input.Split('*'); //create children by * split

            //create children nodes by input formula part
            for (int i = 0; i < children.Length; i++)
            {
                this.Parse(node, children[i], parsedFunctions, functions, constants, parameters);
            }

            return node;
        }
        /// <summary>
        /// Create subtract nodes for all children and an add node as parent. Subtract nodes are spezial because
        /// they can't hold more than one children value. Therefore all childtren of the create add node are under
        /// another subtract node. One child will not become a subtract but an value node.
        /// </summary>
        /// <param name="parent">parent node of the create add node as root node of the returned node.</param>
        /// <param name="input">the (sub-)formula to read from, without brackets. '&amp;0;' substitution tokens can be
        /// in it where the idetifier is within and relates to the bracket with this id in the bracketHeap.</param>
        /// <param name="parsedFunctions">Reference to the ValueContainer to determine possible functions to use.
        /// A subclass of IFunction will be searched.</param>
        /// <param name="functions">All subclasses of IFunction can be used in here as well.</param>
        /// <param name="constants">Constants to create and use while parsing.</param>
        /// <param name="parameters">Parameters (or even variables or static values) to use.</param>
        /// <returns></returns>
        private Node CreateSubtractNode(Node parent, string input, ValueContainer<ParsedFunction> parsedFunctions,
            ValueContainer<CompiledFunction> functions, ValueContainer<Constant> constants, params Parameter[] parameters)
        {
            // Subtraction becomes Add with negated operands: "a-b-c" becomes a + (-b) + (-c), so
            // it reads left to right.
            OperatorNode node = new OperatorNode(Operators.Add) { Parent = parent }; //create add node first
            string[] children = SplitOperands(input, '-'); //split children by - in input

            children[0] = children[0].Trim(); //remove whitespaces
            List<Node> children_nodes = new List<Node>(); //create children node list
            // Parsed without a parent and then wrapped; an empty first part such as in "-b" gives
            // null and only negated terms.
            Node first = Parse(null, children[0], parsedFunctions, functions, constants, parameters); //create first children node as recent node placeholder
            //if it is not null, store it as value node as child
            if (first != null)
            {
                Node first_place = new ValueNode(string.Empty, first) { Parent = node };
                children_nodes.Add(first_place);
            }

            //run other children if not null and without whitespace in it
            bool negated = false;
            for (int i = 1; i < children.Length; i++)
            {
                children[i] = children[i].Trim();
                // An empty piece from "a--b" negates the next piece, so "a--b" acts as a+b; a
                // trailing minus is skipped.
                if (string.IsNullOrEmpty(children[i]))
                    negated = !negated;
                else
                {
                    //parse the child
                    Node child = this.Parse(null, children[i], parsedFunctions, functions, constants, parameters);
                    //create subtract node with the child as operator node's parent; a negated piece is added as it is
                    ValueNode sub_node = negated ? new ValueNode(string.Empty, child) { Parent = node } : new OperatorNode(Operators.Subtract, child) { Parent = node };
                    negated = false;
                    //set the child's parent to the subtract node
                    child.Parent = sub_node;
                    //add tsubtract node to the children node list
                    children_nodes.Add(sub_node);
                }
            }

            //if there is no other operater, than return the first (middle) node. The add node
            //would embrace this node otherwise.
            if (children_nodes.Count == 1)
            {
                node.Parent = null;
                children_nodes[0].Parent = parent;
                return children_nodes[0];
            }

            //return the add node, so we keep seeing the operator
            return node;
        }
        /// <summary>
        /// Create divide nodes for all children and an multiply node as parent. Divide nodes are spezial
        /// because they can't hold more than one children value. Therefore all childtren of the create multiply node
        /// are under another divide node. One child will not become a divide but an value node.
        /// </summary>
        /// <param name="parent">parent node of the create multiply node as root node of the returned node.</param>
        /// <param name="input">the (sub-)formula to read from, without brackets. '&amp;0;' substitution tokens can be
        /// in it where the idetifier is within and relates to the bracket with this id in the bracketHeap.</param>
        /// <param name="parsedFunctions">Reference to the ValueContainer to determine possible functions to use.
        /// A subclass of IFunction will be searched.</param>
        /// <param name="functions">All subclasses of IFunction can be used in here as well.</param>
        /// <param name="constants">Constants to create and use while parsing.</param>
        /// <param name="parameters">Parameters (or even variables or static values) to use.</param>
        /// <returns></returns>
        private Node CreateDivideNode(Node parent, string input, ValueContainer<ParsedFunction> parsedFunctions,
            ValueContainer<CompiledFunction> functions, ValueContainer<Constant> constants, params Parameter[] parameters)
        {
            // Division becomes Multiply with reciprocals: "a/b/c" becomes a * (1/b) * (1/c).
            OperatorNode node = new OperatorNode(Operators.Multiply) { Parent = parent }; //create multiply node first
            string[] children = input.Split('/'); //split children by / in input

            children[0] = children[0].Trim(); //remove whitespaces
            List<Node> children_nodes = new List<Node>(); //create children node list
            // A text starting with '/' gives a null first part, so the result is only reciprocals.
            Node first = Parse(null, children[0], parsedFunctions, functions, constants, parameters); //create first children node as recent node placeholder
            //if it is not null, store it as value node as child
            if (first != null)
            {
                Node first_place = new ValueNode(string.Empty, first) { Parent = node };
                children_nodes.Add(first_place);
            }

            //run other children if not null and without whitespace in it
            for (int i = 1; i < children.Length; i++)
            {
                children[i] = children[i].Trim();
                if (!string.IsNullOrEmpty(children[i]))
                {
                    //parse the child
                    Node child = this.Parse(null, children[i], parsedFunctions, functions, constants, parameters);
                    //create divide node with the child as operator node's parent
                    OperatorNode sub_node = new OperatorNode(Operators.Divide, child) { Parent = node };
                    //set the child's parent to the divide node
                    child.Parent = sub_node;
                    //add the divide node to the children node list
                    children_nodes.Add(sub_node);
                }
            }

            //if there is no other operater, than return the first (middle) node. The multiply node
            //would embrace this node otherwise.
            if (children_nodes.Count == 1)
            {
                node.Parent = null;
                children_nodes[0].Parent = parent;
                return children_nodes[0];
            }

            //return the multiply node, so we keep seeing the operator
            return node;
        }
        /// <summary>
        /// Reset the bracket dictionary. No more substitutions without any hints. After that this instance
        /// will be in an undefined state, but no problem there because it's only private list.
        /// </summary>
        public void ClearBracketHeap()
        {
            // Tokens already in parsed text point into this list; clear it only between separate
            // formulas.
            bracketHeap.Clear();
        }
        /// <summary>
        /// Substitutue the brackets in the given text to avoid mismatching and handle internal brackets. 
        /// </summary>
        /// <param name="text">reference to modifiy the text. The brackets are already removed when return.</param>
        /// <param name="index">start index of the begin bracket.</param>
        /// <param name="open">open bracket char</param>
        /// <param name="close">close bracket char</param>
        private void SubstitudeBracket(ref string text, int index, char open = '(', char close = ')')
        {
            //close bracket
            int closepos = FindClosingBracket(ref text, index, open, close);
            // closepos is -1 when not closed and index+1 for "()", and both throw here.
            if (closepos > index + 1) //must be more than just a '()'
            {
                string bracketContent = text.Substring(index + 1, closepos - index - 1); //read the content of this bracket
                // The token number is the list index; the list only grows between clears, so
                // numbers stay unique.
                string substitution_token = "&" + bracketHeap.Count + ";"; //create the token
                bracketHeap.Add(bracketContent); //add the bracket content to the bracker heap
                // The text gets shorter, so the caller searches for the next open bracket again.
                text = text.Substring(0, index) + substitution_token + text.Substring(closepos + 1);
                //add and substitute bracket by token
            }
            else
                throw new TreeParseException("Unclosed bracket! " + text);
        }
        /// <summary>
        /// Split the text at the given operator, but not at the sign of a number's exponent as in "1e-5".
        /// </summary>
        /// <param name="text">the (sub-)formula to split.</param>
        /// <param name="op">the operator char to split at.</param>
        /// <returns></returns>
        private static string[] SplitOperands(string text, char op)
        {
            List<string> parts = new List<string>();
            foreach (string part in text.Split(op))
            {
                // A piece ending in a mantissa like "1e" or "2.5E" continues with its exponent.
                if (parts.Count > 0 && Regex.IsMatch(parts[parts.Count - 1], @"(^|[^\w.])(\d+\.?\d*|\.\d+)[eE]$"))
                    parts[parts.Count - 1] += op + part;
                else
                    parts.Add(part);
            }
            return parts.ToArray();
        }
        /// <summary>
        /// Return the index for the corrseponding close bracket of the given open bracket by going over the
        /// whole string with a counter. Returns -1 if there is no close bracket for this open one.
        /// </summary>
        /// <param name="text">text is used for the counter</param>
        /// <param name="start">here we can start within the text</param>
        /// <param name="open">open bracked char</param>
        /// <param name="close">close bracked char</param>
        /// <returns></returns>
        private static int FindClosingBracket(ref string text, int start, char open = '(', char close = ')')
        {
            int counter = 0;
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == open)
                    counter++;
                // Starts on the open bracket, so the count is 1 after the first character, and the
                // first return to zero is the match.
                if (text[i] == close)
                    counter--;
                if (counter == 0)
                    return i;
            }

            return -1; //bracket not closed
        }
    }

    internal class TreeParseException : Exception
    {
        public TreeParseException(string message) : base(message) { }
    }
}
