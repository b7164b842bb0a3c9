using System;
using RentaRa.Variables;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// This class represents a single variable used by an expression,
    /// that can represent a characteristic or event.
    /// </summary>
    public class Identifier: IExpression
    {
        /// <summary>
        /// An identifier that is not yet bound to a variable counts as valid, and its value
        /// evaluates to 0.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.Variable == null || this.Variable.IsValid;
            }
        }

        /// <summary>
        /// The Id is the name written in the formula, and ToString returns it unchanged.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Returns the value of the variable.
        /// If no variable is set, the return value is 0; if the variable
        /// is invalid or of an unsupported type, the return value is NaN
        /// </summary>
        public double Value
        {
            get
            {
                if (this.Variable == null)
                    return 0;
                // Only bool, double and int variables are supported. A bool becomes 1.0 or 0.0,
                // which matches the 1.0 truth test used by the if, switch3 and not operations.
                if (this.Variable.ValueType == typeof(bool))
                {
                    bool b;
                    try
                    {
                        b = (bool)Variable.Value;
                    }
                    catch (InvalidVariableException)
                    {
                        // When reading the variable throws InvalidVariableException, the result is
                        // NaN instead of an exception, so the NaN propagates through the
                        // arithmetic.
                        return double.NaN;
                    }
                    return b ? 1.0d : 0.0d;
                }
                else if (this.Variable.ValueType == typeof(double))
                {
                    double d;
                    try
                    {
                        d = (double)Variable.Value;
                    }
                    catch (InvalidVariableException)
                    {
                        return double.NaN;
                    }
                    return d;
                }
                else if (this.Variable.ValueType == typeof(int))
                {
                    int i;
                    try
                    {
                        i = (int)Variable.Value;
                    }
                    catch (InvalidVariableException)
                    {
                        return double.NaN;
                    }
                    return i;
                }
                return double.NaN;
            }
        }
        /// <summary>
        /// The variable is bound after construction, and Value and Contains read it at call time.
        /// </summary>
        public IVariable Variable { get; set; }

        public Identifier(string name)
        {
            this.Id = name;
            this.Variable = null;
        }

        public object Clone()
        {
            // Only the name is copied. The clone starts unbound, so its Variable must be set again
            // before it can return real values.
            return new Identifier(this.Id);
        }
        public bool Contains(Variables.IVariable variable)
        {
            // An unbound identifier never contains any variable.
            return this.Variable != null && this.Variable.Equals(variable);
        }

        public override bool Equals(object obj)
        {
            if (obj is Identifier)
            {
                // Identifiers are compared by their names, not by their current values.
                return this.Id == (obj as Identifier).Id;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
