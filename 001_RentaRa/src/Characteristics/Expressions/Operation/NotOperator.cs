using System;
using System.Linq;
using RentaRa.Variables;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// This class is used to represent a NOT operator.
    /// </summary>
    public class NotOperator : IExpression
    {
        /// <summary>
        /// Represents the inner expression contained by the NOT operator
        /// ( !(content) ).
        /// </summary>
        public IExpression ContentExpression { get; private set; }

        /// <summary>
        /// Check the validity of the expression, by checking if the 
        /// expression inside is valid and the result is true or false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (this.ContentExpression.IsValid)
                {
                    double value = this.ContentExpression.Value;
                    // Validity requires the inner expression's value to be exactly 0 or 1.
                    return (value == 0.0d || value == 1.0d);
                }
                return false;
            }
        }

        /// <summary>
        /// Perform the NOT over the value of the inner expression.
        /// </summary>
        public double Value
        {
            get
            {
                double value = ContentExpression.Value;
                // Only an input of exactly 1.0 maps to 0. Every other input, including 0, 5 and
                // NaN, maps to 1.
                if (value == 1.0d)
                {
                    return 0.0d;
                }
                return 1.0d;
            }
        }
        public NotOperator(IExpression expression)
        {
            this.ContentExpression = expression;
        }

        public object Clone()
        {
            return new NotOperator((IExpression)ContentExpression.Clone());
        }
        public bool Contains(Variables.IVariable variable)
        {
            return this.ContentExpression.Contains(variable);
        }

        public override string ToString()
        {
            // The output has the form "(!(inner))".
            return String.Format("(!({0}))", this.ContentExpression.ToString());
        }    
    }
}
