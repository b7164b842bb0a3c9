/*
 * Represents one option of a numeric combo box: Text is what the list shows, and the number is
 * kept only as the string in Value. Number converts between that string and a double through a
 * UsFormatterConverter, so setting Number rewrites Value. Clone copies both strings into a new
 * item.
 */
using System;
using RentaRa.IO;

namespace RentaRa.Variables
{
    public class DecimalComboItem : IComboItem, ICloneable
    {
        #region Variables
        private readonly UsFormatterConverter converter = new UsFormatterConverter();
        #endregion Variables

        #region Properties
        public double Number
        {
            get
            {
                return converter.ToDouble(Value);
            }

            set
            {
                Value = converter.ToString(value);
            }
        }

        public string Text { get; set; }

        public string Value { get; set; }
        #endregion Properties

        #region Methods
        #region ICloneable Members
        /// <summary>
        /// Text must be non-null here, because its Clone method is called.
        /// </summary>
        public object Clone()
        {
            return new DecimalComboItem()
            {
                Text = (string) Text.Clone(),
                Value = Value
            };
        }
        #endregion ICloneable Members

        public override string ToString()
        {
            return Text;
        }
        #endregion Methods
    }
}
