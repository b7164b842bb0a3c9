/*
 * An exception that carries a ValidType describing a variable's validation outcome, saved under
 * the "Valid" key when serialized.
 */
using System;
using System.Runtime.Serialization;

namespace RentaRa.Variables {
	[Serializable]
	public class InvalidVariableException : Exception {
		public ValidType Valid { get; private set; }

		public InvalidVariableException(ValidType valid) {
			this.Valid = valid;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null)
				throw new ArgumentNullException("info");
			info.AddValue("Valid", this.Valid);
			base.GetObjectData(info, context);
		}
	}
}
