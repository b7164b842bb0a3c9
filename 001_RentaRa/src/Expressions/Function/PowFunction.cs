using System;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Characteristics.Expressions.Operation;

namespace RentaRa.Expressions.Function
{
    /// <summary>
    /// Evaluates pow(base, power). Parameters beyond the second are ignored.
    /// </summary>
    class PowFunction: NaryOperation
    {
        public const string FunctionName = "pow";
        public const int NumberParameters = 2;
        #region Properties
        /// <summary>
        /// The base used to perform the power calculation.
        /// </summary>
        public IExpression Base
        {
            get
            {
                return this.Parameters[0];
            }
        } 
        /// <summary>
        /// The power parameter of the power calculus.
        /// </summary>
        public IExpression Power
        {
            get
            {
                return this.Parameters[1];
            }
        }

        /// <summary>
        /// The value of the power operation is calculated by performing
        /// the power operation using the variable and power values.
        /// The Math class is used with the pow method for this function.
        /// </summary>
        public override double Value
        {
            get
            {
                // Math.Pow rules apply here. For example, pow(0,0) is 1, and a negative base with
                // a fractional power, such as pow(-8, 0.5), gives NaN.
                return Math.Pow(this.Base.Value, this.Power.Value);
            }
        }
        #endregion
        /// <summary>
        /// Create the power function with the required parameters.
        /// The number of parameters is checked internally so you 
        /// can pass exactly the parameters returned by the parser.
        /// </summary>
        public PowFunction(List<IExpression> parameters)
            :base(FunctionName, parameters.Take(NumberParameters).ToList())
        {

        }

        public override object Clone()
        {
            // Each parameter is deep-cloned. Clone returns object, so the result is cast back to
            // IExpression.
            List<IExpression> parameters = Parameters.Select(x => x.Clone()).Cast<IExpression>().ToList();
            return new PowFunction(parameters);
        }
    }
}
