/*
 * A combo-box variable whose value is the Value string of a TextComboItem chosen from ValueSource.
 * Writing Value selects the first item with an equal string, or clears the selection; reading
 * Value returns null when nothing is selected. The option list is stored as alternating value|text
 * parts next to the selected string, and the deserializing constructor loads the list before the
 * selection. IsValid is always true, so having no selection still counts as valid.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Input;

namespace RentaRa.Variables
{
    /// <summary>
    /// Interaction logic for TextComboVariable.xaml
    /// </summary>
    public partial class TextComboVariable
    {
        #region Variables
        /// <summary>
        /// Null means no selection, and Value then returns null.
        /// </summary>
        private TextComboItem _selectedValue;
        #endregion Variables

        #region Constructors
        public TextComboVariable()
        {
            InitializeComponent();
            InitializeValueSource();
        }

        public TextComboVariable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            InitializeComponent();
            InitializeValueSource();
            // The list must be loaded first, because the "value" step matches against it.
            SetObjectData("valuesource", info.GetString("valuesource"));
            SetObjectData("value", info.GetString("value"));
        }
        #endregion Constructors

        #region Properties
        public override bool IsAuto
        {
            get
            {
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// True even when nothing is selected.
        /// </summary>
        public override bool IsValid
        {
            get { return true; }
        }

        public TextComboItem SelectedValue
        {
            get
            {
                return _selectedValue;
            }

            set
            {
                _selectedValue = value;
                // Only "SelectedValue" is raised here, so a selection made directly, for example
                // by the combo box, does not raise "Value".
                OnPropertyChanged("SelectedValue");
            }
        }

        public override object Value
        {
            get
            {
                if(SelectedValue == null)
                { return null; }

                return SelectedValue.Value;
            }

            set
            {
                // Comparison is case-sensitive string equality and the first match wins; null and
                // values that are not strings clear the selection.
                if(value is string)
                {
                    var svalue = (string) value;
                    var sameValue = ValueSource.FirstOrDefault(x => x.Value == svalue);
                    if(sameValue != null)
                    { SelectedValue = sameValue; }
                    else
                    {
                        // not recognized option, leave it unselected
                        SelectedValue = null;
                    }
                }
                else
                {
                    SelectedValue = null;
                }

                // Raised in every branch, after the selection has been updated.
                OnPropertyChanged("Value");
            }
        }

        public ObservableCollection<TextComboItem> ValueSource { get; set; }

        public override Type ValueType
        {
            get { return typeof(string); }
        }
        #endregion Properties

        #region Methods
        public override object Clone()
        {
            return BaseVariable.Clone(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            if(ValueSource.Count > 0)
            {
                var sb = new StringBuilder();
                foreach(var item in ValueSource)
                { sb.AppendFormat("{0}|{1}|", item.Value, item.Text); }
                // Same format as the decimal combo: the trailing separator is dropped, and neither
                // string may contain '|'.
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
            case "valuesource":
                {
                    // Line breaks are removed so that a list entered over several lines parses as
                    // a single list.
                    string cleared = value.Replace("\n", string.Empty);
                    cleared = cleared.Replace("\r", string.Empty);
                    // Empty parts are kept, so an item with an empty value or text keeps its pair;
                    // an empty list gives no parts.
                    var multiparts = cleared.Length == 0 ? new string[0] : cleared.Split('|');

                    // Unlike the decimal variant, an existing selection is not matched again after
                    // the reload, so it keeps referring to the previous item object.
                    ValueSource.Clear();
                    // Needs an even number of parts; a value without its text makes the index i +
                    // 1 go out of range.
                    for(var i = 0; i < multiparts.Length; i += 2)
                    {
                        ValueSource.Add(new TextComboItem()
                        {
                            Value = multiparts[i],
                            Text = multiparts[i + 1],
                        });
                    }
                }

                break;
            case "value":
                // Goes through the Value setter, so an unknown string clears the selection, while
                // an empty string selects an item whose Value is empty, if there is one.
                Value = value;
                break;
            default:
                return base.SetObjectData(property, value);
            }

            return true;
        }
        #endregion Methods

        #region Event Handlers
        protected override void DescriptionSticker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the description dialog modally, with its limits hidden.
            var dialog = GetDescriptionDialog(sender);
            dialog.AreShowedLimits = false;
            dialog.ShowDialog();
        }
        #endregion Event Handlers

        private void InitializeValueSource()
        {
            // Bindings without an explicit source resolve against this instance's own properties.
            DataContext = this;
            ValueSource = new ObservableCollection<TextComboItem>();
            // Each add, remove or clear on the list raises a ValueSource notification; assigning a
            // new collection to the property raises none.
            ValueSource.CollectionChanged += (sender, e) =>
                { OnPropertyChanged("ValueSource"); };
        }
    }
}
