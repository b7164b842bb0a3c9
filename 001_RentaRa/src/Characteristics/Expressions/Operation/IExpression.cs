using System;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// A node of a formula over variables. Truth is a value of exactly 1.
    /// </summary>
    public interface IExpression : ICloneable
    {
        bool IsValid { get; }

        double Value { get; }

        /// <summary>
        /// True when the variable is read somewhere in this expression.
        /// </summary>
        bool Contains(Variables.IVariable variable);
    }
}
