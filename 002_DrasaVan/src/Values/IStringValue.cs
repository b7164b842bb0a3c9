using System;

namespace DrasaVan.Values
{
    /// <summary>
    /// Value hides the IValue member with a string-typed one.
    /// </summary>
    public interface IStringValue : IValue, ICloneable
    {
        /// <summary>
        /// This method gives the string of the value
        /// </summary>
        new string Value { get; }
    }
}
