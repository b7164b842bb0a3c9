/*
 * Stores an integer and exposes it as a double through a scale factor. Value divides IntValue by
 * Scale, and setting Value multiplies by Scale and truncates. Both constructors attach an
 * Int32ValidationRule and route input-binding updates to IntValue. IsValid runs every rule against
 * IntValue. Serialization stores the raw int and the scale.
 */
namespace RentaRa.Variables {
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Globalization;
	using System.Runtime.Serialization;
	using RentaRa.Validation;

	[Serializable]
	public partial class Int32Variable : BaseVariable {
		private int _intValue;
		public int IntValue {
			get {
				return this._intValue;
			}
			set {
				this._intValue = value;
				this.OnPropertyChanged("IntValue");
			}
		}
		public override bool IsAuto {
			get { return false; }
			set { }
		}

		public override bool IsValid {
			get {
				// The rules receive the raw IntValue, not the scaled Value.
				return this.InputBinding.ValidationRules.ToList().
					TrueForAll(x => x.Validate(this.IntValue, CultureInfo.CurrentUICulture).IsValid);
			}
		}

		private double _scale = 1;
		public double Scale {
			get {
				return this._scale;
			}
			set {
				// Blocks a zero scale, which would make the Value getter divide by zero.
				if (value == 0)
					throw new ArgumentException("Scale can not be 0");
				this._scale = value;
			}
		}

		public override object Value {
			get { return IntValue / Scale; }
			// The cast truncates toward zero: with Scale 100, setting 1.239 stores 123 and reading
			// gives 1.23. A boxed int here throws InvalidCastException.
			set { IntValue = (int)((double)value * Scale); }
		}

		public override Type ValueType {
			get {
				return typeof(double);
			}
		}

		public Int32Variable() {
			this.InitializeComponent();
			this.InitializeInputBinding();

			// Defaults to the full int range.
			Min = int.MinValue;
			Max = int.MaxValue;
		}
		public Int32Variable(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			this.InitializeComponent();
			this.InitializeInputBinding();

			this.Scale = info.GetDouble("scale");
			this.IntValue = info.GetInt32("value");
		}

		public override object Clone() {
			return Clone(this);
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("value", IntValue);
			info.AddValue("scale", Scale);
		}
		public override bool SetObjectData(string property, string value) {
			switch (property) {
				case "value":
				// Both keys set the raw integer without scaling: "250" with Scale 100 gives
				// IntValue 250 and Value 2.5.
				case "intvalue":
					this.IntValue = Converter.ToInt32(value);
					break;

				case "scale":
					this.Scale = Converter.ToDouble(value);
					break;

				default:
					return base.SetObjectData(property, value);
			}
			return true;
		}
		private void InitializeInputBinding() {
			InputBinding.ValidationRules.Add(new Int32ValidationRule(this));
			// Binding updates are written to IntValue.
			UpdatingPropertyName = "IntValue";
		}
	}
}
