using System;
using RentaRa.Variables;
using RentaRa.Expressions;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// This class represents a number used inside an expression.
    /// </summary>
    public class Number : IExpression
    {
        /// <summary>
        /// A literal is always valid and never references a variable.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The value of the number.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Create a new number instance with the required value.
        /// </summary>
        public Number(double value)
        {
            this.Value = value;
        }

        public object Clone()
        {
            return new Number(this.Value);
        }
        public bool Contains(Variables.IVariable variable)
        {
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj is Number)
            {
                // Two numbers are equal when their stored values are equal. Under double.Equals,
                // NaN counts as equal to NaN.
                return this.Value.Equals((obj as Number).Value);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The number is formatted with the parser's shared NumberFormat, so that the printed
            // text can be parsed again the same way.
            return this.Value.ToString(PExpressionParser.NumberFormat);
        }
    }
}
