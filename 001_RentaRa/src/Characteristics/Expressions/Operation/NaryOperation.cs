using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRa.Variables;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// An operation that has a variable number of parameters greater
    /// than 0. If there is more than one parameter, then parameters
    /// must be separated by commas
    /// </summary>
    public abstract class NaryOperation : IExpression
    {
        /// <summary>
        /// Each subclass computes its result from Parameters, so it never holds state that Clone
        /// would have to copy.
        /// </summary>
        public abstract double Value { get; }

        public abstract object Clone();
        public bool IsValid
        {
            get
            {
                // An empty parameter list counts as valid, because TrueForAll returns true when
                // there are no items.
                return this.Parameters.TrueForAll(x => x.IsValid);
            }
        }

        /// <summary>
        /// The name of the operation.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// A list of the parameters with the require number of operands.
        /// </summary>
        public List<IExpression> Parameters { get; private set; }
        /// <summary>
        /// Creates the operation with a copy of the given parameters.
        /// </summary>
        /// <param name="name"> The name of the operation.</param>
        /// <param name="elements"> The list of parameters found.</param>
        public NaryOperation(string name, List<IExpression> elements)
        {
            this.Name = name;
            // The list is copied, so later changes to the caller's list do not change this node.
            // The expressions inside it are shared, not cloned.
            this.Parameters = new List<IExpression>(elements);
        }
        /// <summary>
        /// Verifies if a variable is part of the expression. 
        /// This search is posssible recursive.
        /// </summary>
        public virtual bool Contains(Variables.IVariable variable)
        {
            // The check recurses through every parameter and stops at the first one that
            // references the variable.
            return this.Parameters.Exists(x => x.Contains(variable));
        }
        /// <summary>
        /// Returns the string representation of the node and its
        /// sub-nodes.
        /// </summary>
        /// <returns> The string representation.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The output has the form "(name(p1,p2))". Example: pow with 2 and x gives
            // "(pow(2,x))".
            sb.AppendFormat("({0}(",this.Name);
            foreach(IExpression param in this.Parameters)
            {
                sb.Append(param.ToString());
                sb.Append(",");
            }
            // This drops the trailing comma after the last parameter.
            sb.Remove(sb.Length-1,1);
            sb.Append("))");
            return sb.ToString();
        }
    }
}
