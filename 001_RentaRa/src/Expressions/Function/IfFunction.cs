/*
 * Evaluates the three-argument "if" function as an expression node. The parser's parameter list is
 * trimmed to three and read as condition, true branch and false branch, and Value picks one branch
 * from the condition.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRa.Characteristics.Expressions.Operation;

namespace RentaRa.Expressions.Function
{
    class IfFunction: NaryOperation
    {
        public const string FunctionName = "if";
        public const int NumberParameters = 3;

        #region Properties
        public IExpression Conditional
        {
            get 
            {
                return this.Parameters[0];
            }
        }

        public IExpression FalseValue
        {
            get 
            {
                return this.Parameters[2];
            }
        }

        public IExpression TrueValue
        {
            get
            {
                return this.Parameters[1];
            }
        }

        public override double Value
        {
            get 
            {
                // Only a condition value of exactly 1.0 selects the true branch, so 0, 2 or NaN
                // all fall to the false branch, and only the chosen branch is evaluated.
                if (this.Conditional.Value == 1.0)
                    return this.TrueValue.Value;
                return this.FalseValue.Value;
            }
        }
        #endregion

        public IfFunction(List<IExpression> parameters)
            : base(FunctionName, parameters.Take(NumberParameters).ToList())
        { 
        }

        public override object Clone()
        {
            // The clones keep the order condition, true, false, which matches indices 0, 1 and 2
            // read by the properties.
            return new IfFunction(new List<IExpression>(NumberParameters){
                (IExpression)this.Conditional.Clone(),
                (IExpression)this.TrueValue.Clone(),
                (IExpression)this.FalseValue.Clone()});
        }
    }
}
