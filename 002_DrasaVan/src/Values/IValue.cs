using System;

namespace DrasaVan.Values
{
    /// <summary>
    /// This interface is the most basic interface for all the interfaces or classes related with values from sensors.
    /// This interface implements the must basic information .
    /// In this case we have general and STATIC, this means
    /// that we can't change any variable.
    /// </summary>
    public interface IValue : ICloneable
    {
        /// <summary>
        /// This parameter contain extra information about the value. 
        /// If the value is good this param should be null. The string says the reason why
        /// this value is not ok. In all the cases, the PiReadValue will give back a OperartionSensorValueException
        /// </summary>
        string StateInfo
        {
            // Null when the value is good; otherwise it holds the reason the value is not good.
            get;
        }

        /// <summary>
        /// Extra information from the application.
        /// </summary>
        object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// This parameter contains the unit
        /// </summary>
        string Unit
        {
            get;
            set;
        }
		
		/// <summary>
		///  Method for getting the value of a decimal, bool or string
		/// </summary>
		object Value
        {
            // The actual object type depends on the value kind; callers cast it, and decimal
            // values are expected to box as double.
            get;
        }

        #region METHODS

        /// <summary>
        /// Method for knowing if value is good
        /// </summary>
        bool IsGood();

        #endregion METHODS
    }
}
