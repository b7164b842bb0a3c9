/*
 * Good values entered by hand, each a number, a text or a truth value. Each carries its content, a
 * unit and the application's tag. IsGood is always true and StateInfo is always null. Equality
 * needs the same concrete class, content and unit, and Clone builds a new value of the same class.
 */
using System;

namespace DrasaVan.Values
{
    /// <summary>
    /// A good value given by hand: its content, its unit and the application's tag.
    /// </summary>
    public abstract class ManualValue<T> : IValue
    {
        protected ManualValue(T value, string unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// Good values have no reason to give, so StateInfo is always null.
        /// </summary>
        public string StateInfo
        {
            get { return null; }
        }

        public object Tag { get; set; }

        public string Unit { get; set; }

        public T Value { get; private set; }

        /// <summary>
        /// Callers that hold only an IValue get the typed content boxed as object.
        /// </summary>
        object IValue.Value
        {
            get { return Value; }
        }

        public bool IsGood()
        {
            return true;
        }

        public abstract object Clone();

        /// <summary>
        /// Equal when the other is a value of the same kind with the same content and unit.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The GetType check keeps two subclasses of ManualValue with the same T from comparing
            // equal.
            var other = obj as ManualValue<T>;
            // The static object.Equals handles null contents, such as a null string. For doubles,
            // two NaN contents count as equal.
            return other != null && other.GetType() == GetType()
                && Equals(other.Value, Value) && other.Unit == Unit;
        }

        public override int GetHashCode()
        {
            // The unit is left out of the hash. Equal values share content, so they still share a
            // hash code.
            return Value == null ? 0 : Value.GetHashCode();
        }

        public override string ToString()
        {
            // Convert.ToString formats with the current culture. Use ToString(provider) where a
            // fixed format is needed.
            return Convert.ToString(Value);
        }
    }

    /// <summary>
    /// A good number.
    /// </summary>
    public class DecimalManualValue : ManualValue<double>, IDecimalValue
    {
        /// <summary>
        /// A number given without a unit gets an empty unit.
        /// </summary>
        public DecimalManualValue(double value)
            : this(value, string.Empty)
        {
        }

        public DecimalManualValue(double value, string unit)
            : base(value, unit)
        {
        }

        public override object Clone()
        {
            // The clone keeps the content, the unit and the tag.
            return new DecimalManualValue(Value, Unit) { Tag = Tag };
        }

        public string ToString(IFormatProvider provider)
        {
            return Value.ToString(provider);
        }
    }

    /// <summary>
    /// A good text.
    /// </summary>
    public class StringManualValue : ManualValue<string>, IStringValue
    {
        /// <summary>
        /// The unit starts empty but can be set afterwards through Unit, which Clone copies.
        /// </summary>
        public StringManualValue(string value)
            : base(value, string.Empty)
        {
        }

        public override object Clone()
        {
            return new StringManualValue(Value) { Unit = Unit, Tag = Tag };
        }
    }

    /// <summary>
    /// A good truth value.
    /// </summary>
    public class BoolManualValue : ManualValue<bool>, IBoolValue
    {
        public BoolManualValue(bool value)
            : base(value, string.Empty)
        {
        }

        public override object Clone()
        {
            return new BoolManualValue(Value) { Unit = Unit, Tag = Tag };
        }

        public string ToString(IFormatProvider provider)
        {
            return Value.ToString(provider);
        }
    }
}
