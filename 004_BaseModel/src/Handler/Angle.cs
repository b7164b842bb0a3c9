using System;

namespace BaseModel.Handler
{
	/// <summary>
	/// An angle, kept in degrees. A value type, so a copy of Zero can be changed on its own.
	/// </summary>
	public struct Angle
	{
		public static Angle Zero {
			get { return new Angle(); }
		}

		public double Degrees { get; set; }

		public double Radians {
			get { return Degrees * Math.PI / 180; }
		}

		public static Angle GetDegrees(double degrees) {
			return new Angle { Degrees = degrees };
		}
	}
}
