using System;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Characteristics.Expressions.Operation;

namespace RentaRa.Expressions.Function
{
    /// <summary>
    /// Evaluates round3(x). Only the first parameter is used.
    /// </summary>
    class Round3Function: NaryOperation
    {
        public const string FunctionName = "round3";
        public const int NumberParameters = 1;
        #region Properties

        /// <summary>
        /// The value to be rounded.
        /// </summary>
        public IExpression InputValue
        {
            get
            {
                return this.Parameters[0];
            }
        } 
        /// <summary>
        /// The input value rounded to three decimal places.
        /// </summary>
        public override double Value
        {
            get
            {
                // Math.Round uses MidpointRounding.ToEven by default. For example, 1.23456 becomes
                // 1.235, and the exact midpoint 0.0625 becomes 0.062, not 0.063.
                return Math.Round(this.InputValue.Value, 3);
            }
        }
        #endregion
        /// <summary>
        /// Create the round function with the required parameters.
        /// The number of parameters is checked internally so you 
        /// can pass exactly the parameters returned by the parser.
        /// </summary>
        public Round3Function(List<IExpression> parameters)
            :base(FunctionName, parameters.Take(NumberParameters).ToList())
        {
        }

        public override object Clone()
        {
            return new Round3Function(new List<IExpression>(NumberParameters) { 
                (IExpression)this.InputValue.Clone()
            });
        }
    }
}
