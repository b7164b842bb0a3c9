/*
 * A variable holding a free double, stored in scaled units in DecimalValue and exposed through
 * Value divided by Scale. Both constructors add a DoubleValidationRule to InputBinding and make
 * DecimalValue the updating property, so IsValid checks the stored number against those rules.
 * Serialization writes DecimalValue and Scale as doubles. SetObjectData parses strings for the
 * same keys and treats "value" and "decimalvalue" alike.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using RentaRa.Validation;

namespace RentaRa.Variables
{
    /// <summary>
    /// Interaction logic for DoubleVariable.xaml
    /// </summary>
    [Serializable]
    public partial class DoubleVariable
    {
        #region Variables
        /// <summary>
        /// Held in scaled units, so Value equals this number divided by Scale.
        /// </summary>
        private double _decimalValue;
        private double _scale = 1.0;
        #endregion Variables

        #region Constructors
        public DoubleVariable()
        {
            InitializeComponent();
            InitializeInputBinding();
        }

        public DoubleVariable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            InitializeComponent();
            InitializeInputBinding();
            // Loading order does not matter here, because DecimalValue is read back raw and not
            // through Value.
            Scale = info.GetDouble("scale");
            DecimalValue = info.GetDouble("value");
        }
        #endregion Constructors

        #region Properties
        public double DecimalValue
        {
            get
            { return _decimalValue; }

            set
            {
                _decimalValue = value;
                OnPropertyChanged("DecimalValue");
            }
        }

        public override bool IsAuto
        {
            get
            { return false; }

            set { }
        }

        /// <summary>
        /// Runs every rule, including the one added in InitializeInputBinding, against the stored
        /// number; with no rules it is true.
        /// </summary>
        public override bool IsValid
        { get { return InputBinding.ValidationRules.ToList().TrueForAll(x => x.Validate(DecimalValue, CultureInfo.CurrentUICulture).IsValid); } }

        public double Scale
        {
            get
            { return _scale; }

            set
            {
                if(value == 0)
                { throw new ArgumentException("Scale can not be 0"); }

                _scale = value;
            }
        }

        public override object Value
        {
            // Example: a DecimalValue of 250 with Scale 100 reads as 2.5, and setting 2.5 stores
            // 250. The setter casts directly, so a value that is not a double, such as a boxed
            // int, throws InvalidCastException.
            get
            { return DecimalValue / Scale; }

            set
            { DecimalValue = (double) value * Scale; }
        }

        public override Type ValueType
        {
            get
            { return typeof(double); }
        }
        #endregion Properties

        #region Methods
        public override object Clone()
        {
            return Clone(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stores the scaled number, so reloading restores it unchanged.
            info.AddValue("value", DecimalValue);
            info.AddValue("scale", Scale);
        }

        public override bool SetObjectData(string property, string value)
        {
            switch(property)
            {
            case "value":
            case "decimalvalue":
                // Both keys set DecimalValue directly, so "value" here is not multiplied by Scale
                // the way the Value setter's input is.
                DecimalValue = Converter.ToDouble(value);
                break;
            case "scale":
                Scale = Converter.ToDouble(value);
                break;
            default:
                return base.SetObjectData(property, value);
            }

            return true;
        }
        #endregion Methods

        /// <summary>
        /// Called from both constructors, so deserialized instances are validated too.
        /// </summary>
        private void InitializeInputBinding()
        {
            InputBinding.ValidationRules.Add(new DoubleValidationRule(this));
            UpdatingPropertyName = "DecimalValue";
        }
    }
}
