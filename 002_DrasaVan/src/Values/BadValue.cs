namespace DrasaVan.Values
{
    /// <summary>
    /// A value that is not good; StateInfo says why. Reading Value throws SensorValueException.
    /// </summary>
    public class BadValue : IValue
    {
        public BadValue(string reason)
        {
            StateInfo = reason;
        }

        public string StateInfo { get; private set; }

        public object Tag { get; set; }

        public string Unit { get; set; }

        public object Value
        {
            get { throw new SensorValueException(StateInfo); }
        }

        public bool IsGood()
        {
            return false;
        }

        public virtual object Clone()
        {
            return new BadValue(StateInfo) { Unit = Unit, Tag = Tag };
        }

        public override bool Equals(object obj)
        {
            var other = obj as BadValue;
            return other != null && other.GetType() == GetType() && other.StateInfo == StateInfo;
        }

        public override int GetHashCode()
        {
            return StateInfo == null ? 0 : StateInfo.GetHashCode();
        }
    }

    /// <summary>
    /// An empty value, as an empty cell gives.
    /// </summary>
    public class NullValue : BadValue
    {
        public const string Reason = "Null value";

        public NullValue()
            : base(Reason)
        {
        }

        public override object Clone()
        {
            return new NullValue { Unit = Unit, Tag = Tag };
        }
    }

    /// <summary>
    /// Raised when the content of a value that is not good is read.
    /// </summary>
    public class SensorValueException : System.Exception
    {
        public SensorValueException(string reason)
            : base(reason)
        {
        }

        /// <summary>
        /// The bad value that stands for the failed sample.
        /// </summary>
        public IValue CreateBadValue()
        {
            return new BadValue(Message);
        }
    }

    /// <summary>
    /// Extra information that the application keeps in a value's Tag.
    /// </summary>
    public class ExtraInformation
    {
        /// <summary>
        /// True when the value was changed by hand.
        /// </summary>
        public bool Modified { get; set; }
    }
}
