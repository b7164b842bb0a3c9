namespace RentaRa.IO {
	using System;
	using System.Runtime.Serialization;
	using System.Globalization;

	public class UsFormatterConverter : IFormatterConverter {
		NumberFormatInfo NFormat;
		public UsFormatterConverter() {
			// Passing false ignores user overrides of the culture, so the decimal separator is
			// always "." and 2.5 is written "2.5", never "2,5".
			this.NFormat = new CultureInfo("en-US", false).NumberFormat;
		}

		#region IFormatterConverter Members
		public object Convert(object value, TypeCode typeCode) {
			throw new System.NotImplementedException();
		}

		public object Convert(object value, Type type) {
			throw new System.NotImplementedException();
		}

		public bool ToBoolean(object value) {
			if (value is bool) {
				return (bool)value;
			}
			if (value is string) {
				// bool.Parse ignores case, so the lowercase "true" that ToString writes parses
				// back. Any other text throws FormatException.
				return bool.Parse((string)value);
			}
			throw new NotSupportedException();
		}

		public byte ToByte(object value) {
			throw new System.NotImplementedException();
		}

		public char ToChar(object value) {
			throw new System.NotImplementedException();
		}

		public DateTime ToDateTime(object value) {
			if (value is DateTime) {
				return (DateTime)value;
			}
			if (value is long) {
				// A long is taken as a tick count.
				return new DateTime((long)value);
			}
			if (value is string) {
				// Dates are parsed in the invariant culture, the one ToString writes them in.
				return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
			}
			throw new NotSupportedException();
		}

		public decimal ToDecimal(object value) {
			throw new System.NotImplementedException();
		}

		public double ToDouble(object value) {
			if (value is double) {
				return (double)value;
			}
			// Any non-double is formatted with its own ToString and then parsed with en-US rules,
			// so the string "1.5" becomes 1.5.
			return double.Parse(value.ToString(), this.NFormat);
		}

		public short ToInt16(object value) {
			throw new System.NotImplementedException();
		}

		public int ToInt32(object value) {
			if (value is int) {
				return (int)value;
			}
			// int.Parse takes only integer text here, so "3.0" throws FormatException rather than
			// giving 3.
			return int.Parse(value.ToString(), this.NFormat);
		}

		public long ToInt64(object value) {
			throw new System.NotImplementedException();
		}

		public sbyte ToSByte(object value) {
			throw new System.NotImplementedException();
		}

		public float ToSingle(object value) {
			throw new System.NotImplementedException();
		}

		public string ToString(object value) {
			if (value is int) {
				return ((int)value).ToString(this.NFormat);
			}
			if (value is double) {
				return ((double)value).ToString(this.NFormat);
			}
			if (value is bool) {
				// bool.ToString gives "True" or "False", which is lowered to "true" or "false".
				return ((bool)value).ToString(this.NFormat).ToLower();
			}
			if (value is DateTime) {
				return ((DateTime)value).ToString(CultureInfo.InvariantCulture);
			}

			// A null value, such as an unset string, is written as an empty string.
			return System.Convert.ToString(value);
		}

		public ushort ToUInt16(object value) {
			throw new System.NotImplementedException();
		}

		public uint ToUInt32(object value) {
			throw new System.NotImplementedException();
		}

		public ulong ToUInt64(object value) {
			throw new System.NotImplementedException();
		}

		#endregion
	}
}
