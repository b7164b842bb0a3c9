using System;
using System.Linq;
using RentaRa.Variables;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// Abstract class that represents a binary operation.
    /// A binary operator has two branches, wich can represent
    /// another operatorsor operands.
    /// </summary>
    public abstract class BinaryOperation: IExpression
    {
        public abstract bool IsValid { get; }
        public abstract double Value { get; }

        public abstract object Clone();

        /// <summary>
        /// Index 0 holds the left operand and index 1 holds the right one.
        /// </summary>
        private IExpression[] Parts = new IExpression[2];

        /// <summary>
        /// The expression on the left side of binary operation.
        /// </summary>
        public IExpression Left
        {
            get
            {
                return this.Parts[0];
            }
        }
        /// <summary>
        /// The expression on the right side of binary operation.
        /// </summary>
        public IExpression Right
        {
            get
            {
                return this.Parts[1];
            }
        }

        protected BinaryOperation(IExpression left, IExpression right)
        {
            this.Parts[0] = left;
            this.Parts[1] = right;
        }

        /// <summary>
        /// The left side is checked first. The right side is only searched when the left side does
        /// not contain the variable.
        /// </summary>
        public virtual bool Contains(Variables.IVariable variable)
        {
            return this.Left.Contains(variable) || this.Right.Contains(variable);
        }


        /// <summary>
        /// Only the operands are compared, not the operation type. Both sides are compared with
        /// their own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BinaryOperation)
            {
                return this.Left.Equals((obj as BinaryOperation).Left) && this.Right.Equals((obj as BinaryOperation).Right);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
