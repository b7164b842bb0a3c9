/*
 * A combo-box variable whose value is a double chosen from a fixed list of DecimalComboItem
 * options. Reading Value divides the selected item's Number by Scale. Writing Value multiplies the
 * incoming double by Scale and selects the item with exactly that Number, or clears the selection.
 * GetObjectData stores the list as alternating value|text parts, together with the selected item's
 * Value string. SetObjectData, which the deserializing constructor also uses, parses these back,
 * and it must fill the list before the selection because the selection is looked up in
 * ValueSource.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Input;

namespace RentaRa.Variables
{
    /// <summary>
    /// Interaction logic for DecimalComboVariable.xaml
    /// </summary>
    [Serializable]
    public partial class DecimalComboVariable
    {
        #region Variables
        /// <summary>
        /// Either an item held in ValueSource or null; null makes IsValid false and Value NaN.
        /// </summary>
        private DecimalComboItem _selectedValue;
        /// <summary>
        /// Divisor between the stored item numbers and the exposed Value; the Scale setter keeps it
        /// from being 0.
        /// </summary>
        private double _scale = 1.0;
        #endregion Variables

        #region Constructors
        public DecimalComboVariable()
        {
            InitializeComponent();
            InitializeValueSource();
            UpdatingPropertyName = "SelectedValue";
        }

        public DecimalComboVariable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            InitializeComponent();
            InitializeValueSource();
            UpdatingPropertyName = "SelectedValue";

            // The list is loaded before the selection, because the "value" step searches
            // ValueSource for a matching Number.
            Scale = info.GetDouble("scale");
            SetObjectData("valuesource", info.GetString("valuesource"));
            SetObjectData("value", info.GetString("value"));
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Always false, and assignments are ignored.
        /// </summary>
        public override bool IsAuto
        {
            get
            { return false; }

            set
            { }
        }

        public override bool IsValid
        {
            get
            { return SelectedValue != null; }
        }

        public double Scale
        {
            get
            { return _scale; }

            set
            {
                // Zero is rejected because Value divides by Scale.
                if(value == 0)
                { throw new ArgumentException("Scale can not be 0"); }

                _scale = value;
            }
        }

        public DecimalComboItem SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                // Both notifications are raised because Value is derived from the selection.
                _selectedValue = value;
                OnPropertyChanged("SelectedValue");
                OnPropertyChanged("Value");
            }
        }


        public override object Value
        {
            // Example: a selected Number of 50 with Scale 100 gives 0.5; with no selection the
            // result is NaN.
            get
            { return SelectedValue != null ? (SelectedValue.Number / Scale) : double.NaN; }

            set
            {
                if(value is double)
                {
                    // Example: setting 0.5 with Scale 100 looks for Number 50 using exact ==
                    // comparison, so a product such as 49.9999 matches nothing. Values that are
                    // not doubles, including boxed ints, also clear the selection.
                    var dvalue = (double) value * Scale;
                    var sameDValue =
                        ValueSource.FirstOrDefault(
                            x => x.Number == dvalue);
                    if(sameDValue != null)
                    {
                        SelectedValue = sameDValue;
                        return;
                    }
                }

                // not recognized option, leave it unselected
                SelectedValue = null;
            }
        }

        public ObservableCollection<DecimalComboItem> ValueSource { get; set; }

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
            info.AddValue("scale", Scale);
            if(ValueSource.Count > 0)
            {
                var sb = new StringBuilder();
                foreach(var item in ValueSource)
                { sb.AppendFormat("{0}|{1}|", item.Value, item.Text); }
                // Dropping the final character removes the trailing separator, so two items give
                // "1|One|2|Two". Value and Text must not contain '|', since the parser splits on
                // it.
                info.AddValue("valuesource", sb.ToString(0, sb.Length - 1));
            }
            else
            { info.AddValue("valuesource", string.Empty); }

            if(SelectedValue != null)
            { info.AddValue("value", SelectedValue.Value.ToString()); }
            else
            { info.AddValue("value", string.Empty); }
        }

        public override bool SetObjectData(string property, string value)
        {
            switch(property)
            {
            case "scale":
                // Goes through the Scale setter, so "0" throws ArgumentException.
                Scale = Converter.ToDouble(value);
                break;
            case "value":
            {
                // Matches numerically through the same conversion that Number uses, unlike the
                // string match made when the list is reloaded; if nothing matches, the selection
                // becomes null.
                var number = ParseNumber(value);
                SelectedValue = ValueSource.FirstOrDefault(x => x.Number == number);
                break;
            }
            case "valuesource":
            {
                // Line breaks are removed so that a list entered over several lines parses as a
                // single list.
                string cleared = value.Replace("\n", string.Empty);
                cleared = cleared.Replace("\r", string.Empty);
                // Parts pair up as value|text, empty ones included; an empty list gives no parts.
                var multiparts = cleared.Length == 0 ? new string[0] : cleared.Split('|');
                // Only logs; the empty list still clears ValueSource below.
                if(multiparts.Length == 0)
                { Trace.WriteLine("The variable " + ToString() + " is a " + typeof(DecimalComboVariable).Name + " and does not have valuesource."); }

                ValueSource.Clear();
                // Needs an even number of parts; a value without its text makes the index i + 1 go
                // out of range.
                for(var i = 0; i < multiparts.Length; i += 2)
                {
                    ValueSource.Add(new DecimalComboItem()
                    {
                        Value = multiparts[i],
                        Text = multiparts[i + 1]
                    });
                }

                // The old selection refers to an item that has just been removed; finding it again
                // by its Value string keeps the same option selected, or sets null if that option
                // is gone.
                if(SelectedValue != null)
                {
                    // Updates the SelectedValue reference.
                    var oldSelectedValue = SelectedValue.Value;
                    SelectedValue = ValueSource.FirstOrDefault(x => x.Value == oldSelectedValue);
                }
            }
                break;
            default:
                // Unknown names are handled by the base class, whose result is passed back; the
                // names handled here return true.
                return base.SetObjectData(property, value);
            }

            return true;
        }
        #endregion Methods

        #region Event Handlers
        public override bool Update()
        {
            return false;
        }
        #endregion Event Handlers

        #region Auxilliar Methods
        /// <summary>
        /// Uses a temporary item so the string is parsed exactly as item Numbers are.
        /// </summary>
        private static double ParseNumber(string value)
        {
            return new DecimalComboItem() { Value = value }.Number;
        }

        /// <summary>
        /// Shows the description dialog modally, with its limits hidden.
        /// </summary>
        protected override void DescriptionSticker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dialog = GetDescriptionDialog(sender);
            dialog.AreShowedLimits = false;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Each add, remove or clear on the list raises a ValueSource notification; assigning a new
        /// collection to the property raises none.
        /// </summary>
        private void InitializeValueSource()
        {
            ValueSource = new ObservableCollection<DecimalComboItem>();
            ValueSource.CollectionChanged +=
                (sender, e) =>
                    {
                        OnPropertyChanged("ValueSource");
                    };
        }
        #endregion Auxilliar Methods
    }
}
