/*
 * Evaluates a six-argument "switch3" node that compares one switch expression against two
 * candidates and returns the value paired with the first match, or a fallback. The constructor
 * trims the parser's list to six, rejects any other count, and builds two EqOperation nodes once.
 * Value then reads those nodes on each evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Characteristics.Expressions.Operation;

namespace RentaRa.Expressions.Function
{
    class Switch3Function: NaryOperation
    {
        public const string FunctionName = "switch3";
        public const int NumberParameters = 6;

        /// <summary>
        /// Set once by the constructor, pairing the switch expression with the candidate at index 1
        /// and at index 3 respectively.
        /// </summary>
        private EqOperation comparation1 = null;
        private EqOperation comparation2 = null;

        #region Properties
        public IExpression Conditional1
        {
            get
            {
                return this.Parameters[1];
            }
        }

        public IExpression Conditional2
        {
            get
            {
                return this.Parameters[3];
            }
        }

        public IExpression ElseValue
        {
            get
            {
                return this.Parameters[5];
            }
        }

        public IExpression SwitchVariable
        {
            get
            {
                return this.Parameters[0];
            }
        }

        public IExpression Value1
        {
            get
            {
                return this.Parameters[2];
            }
        }

        public IExpression Value2
        {
            get
            {
                return this.Parameters[4];
            }
        }

        public override double Value
        {
            get
            {
                // Comparisons are checked in order, so if both match, Value1 wins. For example,
                // switch3(x, 1, 10, 2, 20, 0) gives 10 when the first comparison yields 1.0, else
                // 20 when the second does, else 0.
                if (this.comparation1.Value == 1.0d)
                {
                    return this.Value1.Value;
                }
                if (this.comparation2.Value == 1.0d)
                {
                    return this.Value2.Value;
                }
                return this.ElseValue.Value;
            }
        }
        #endregion

        public Switch3Function(List<IExpression> parameters)
            : base(FunctionName, parameters.Take(NumberParameters).ToList())
        {
            // Fewer than six parsed parameters leave a shorter list, which is rejected here before
            // the indexed properties are used.
            if (this.Parameters.Count != NumberParameters)
                throw new Exception("Error loading function switch3");
            this.comparation1 = new EqOperation(this.SwitchVariable, this.Conditional1);
            this.comparation2 = new EqOperation(this.SwitchVariable, this.Conditional2);
        }

        public override object Clone()
        {
            // Each parameter is cloned and passed through the constructor, which builds fresh
            // comparisons over the copies.
            List<IExpression> parameters = new List<IExpression>(NumberParameters);
            for (int i = 0; i < NumberParameters; i++)
            {
                parameters.Add((IExpression)this.Parameters[i].Clone());
            }
            return new Switch3Function(parameters);
        }
    }
}
