using System;

namespace DrasaVan.Values
{
    /// <summary>
    /// This interface add to IValue a return value and a member to know if the value is valid.
    /// </summary>
    public interface IBoolValue : IValue, ICloneable
    {
        /// <summary>
        ///  Method for getting the bool of the value
        /// </summary>
        new bool Value { get; }
        
        /// <summary>
        ///  Method for getting a string representation of this value
        /// </summary>
        new string ToString(IFormatProvider provider);
    }
}
