/*
 * Turns a table of timed result rows into one summary row per solar day. GetSummaryOfDailyResult
 * adds standard-time, sunrise and solar-day columns to a copy and fills them in a fixed order.
 * FillStandardTime and FillSunrise run first, then FillSolarDay, which reads both of their
 * columns. Sunrise comes from a chain of solar formulas (equation of time, declination, solar noon
 * and day length), worked out once per whole day of year. The rows are then walked in order, and
 * the sums are collected until the solar day changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace BaseModel.Handler
{
	public static class SunriseTableHelper
	{
		/// <summary>
		/// Builds one summary row per solar day, a day that runs from one sunrise to the next. The
		/// caller's table is left untouched because the work is done on a copy. A day's row is
		/// emitted when the next solar day starts, and the last day's after the last row. The row
		/// sums are divided by the constants below as they stand.
		/// </summary>
		public static DataTable GetSummaryOfDailyResult(this DataTable source) {
			var dt  = new DataTable();
			dt.Columns.Add(TableHelper.SolarDayColumnName,typeof(double));
			dt.Columns.Add(TableHelper.SunriseColumnName,typeof(double));
			dt.Columns.Add(TableHelper.DniColumnName,typeof(double));
			dt.Columns.Add(TableHelper.PNetColumnName,typeof(double));
			dt.Columns.Add(TableHelper.SfDumpedColumnName,typeof(double));
			// Row numbers start at 1 and rise by 1 with each summary row added, so they count the
			// solar days.
			var column = dt.Columns.Add(TableHelper.RowNumColumnName,typeof(int));
			column.AutoIncrement = true;
			column.AutoIncrementSeed = 1;
			column.AutoIncrementStep = 1;
			// The copy is disposed when the block ends; only dt is returned. The source must hold
			// an xtime column, because Columns.Remove throws for a missing name.
			using (var table = source.CopyTable()) {
				table.Columns.Remove(TableHelper.XTimeColumnName);
				table.Columns.Add(TableHelper.StandarTimeColumnName,typeof(double));
				table.Columns.Add(TableHelper.SunriseColumnName,typeof(double));
				table.Columns.Add(TableHelper.SolarDayColumnName,typeof(double));
				table.FillStandardTime();
				table.FillSunrise();
				table.FillSolarDay();

				// At least one row is needed, since Rows[0] throws on an empty table. Solar days
				// are whole numbers from Math.Floor, so the exact != test below is reliable.
				var lastday = (double)table.Rows[0][TableHelper.SolarDayColumnName];
				var solarDNI = 0D;
				var solarPNET = 0D;
				var solarSF = 0D;
				foreach(var row in table.Rows.Cast<DataRow>()) {
					var solarday = (double)row[TableHelper.SolarDayColumnName];
					if(solarday != lastday) {
						// The sunrise stored with the finished day is read from this row, which
						// already belongs to the new solar day.
						dt.AddSummaryRow(lastday,solarDNI,solarPNET,solarSF,row);
						solarDNI = 0;
						solarPNET = 0;
						solarSF = 0;
						lastday = solarday;
					}
					// The row counts for its own solar day, the first row of a new day included.
					solarDNI += (double)row[TableHelper.DniColumnName];
					// Only positive PNet values are added, while DNI and dumped values are summed
					// whatever their sign.
					if((double)row[TableHelper.PNetColumnName] > 0)
						solarPNET += (double)row[TableHelper.PNetColumnName];
					solarSF += (double)row[TableHelper.SfDumpedColumnName];
				}
				// The last solar day takes its sunrise from the last row.
				dt.AddSummaryRow(lastday,solarDNI,solarPNET,solarSF,table.Rows[table.Rows.Count - 1]);
			}
			return dt;
		}
		/// <summary>
		/// Each sum is divided by a fixed constant and rounded to 4 decimals: a DNI sum of 28800
		/// becomes 2.0, and a PNet sum of 10 becomes 2.5.
		/// </summary>
		private static void AddSummaryRow(this DataTable dt,double solarday,double solarDNI,double solarPNET,double solarSF,DataRow sunriseRow) {
			var newrow = dt.NewRow();
			newrow[TableHelper.SolarDayColumnName] = solarday;
			newrow[TableHelper.DniColumnName] = Math.Round(solarDNI / 14400,4);
			newrow[TableHelper.PNetColumnName] = Math.Round(solarPNET / 4,4);
			newrow[TableHelper.SfDumpedColumnName] = Math.Round(solarSF / 4,4);
			newrow[TableHelper.SunriseColumnName] = sunriseRow[TableHelper.SunriseColumnName];
			dt.Rows.Add(newrow);
		}
		private static void FillSolarDay(this DataTable table) {
			var index_doy = table.Columns.IndexOf(TableHelper.DayOfYearColumnName);
			var index_sunrise = table.Columns.IndexOf(TableHelper.SunriseColumnName);
			var index_time = table.Columns.IndexOf(TableHelper.StandarTimeColumnName);
			var index_solarday = table.Columns.IndexOf(TableHelper.SolarDayColumnName);
			foreach(var row in table.Rows.Cast<DataRow>()) {
				var doy = Math.Floor((double)row[index_doy]);
				var sunrise = (double)row[index_sunrise];
				var time = (double)row[index_time];
				// A row before its day's sunrise belongs to the previous solar day. Day of year
				// 45.3 at standard time 5.0 with sunrise 6.12 gets solar day 44, and a row of day
				// 1 before sunrise gets 0.
				if(time < sunrise) {
					row[index_solarday] = doy - 1;
				} else {
					row[index_solarday] = doy;
				}
			}
		}
		private static void FillSunrise(this DataTable table) {
			var index_doy = table.Columns.IndexOf(TableHelper.DayOfYearColumnName);
			var index_sunrise = table.Columns.IndexOf(TableHelper.SunriseColumnName);
			var latitude = Angle.GetDegrees(32.95);
			var longitude = Angle.GetDegrees(112.95);
			var standarLongitude = Angle.Zero;
			standarLongitude.Degrees = 120;
			// The cache is keyed by the floored day, so every row of the same day reuses one
			// sunrise calculation.
			var cache = new Dictionary<int,double>();
			foreach(var row in table.Rows.Cast<DataRow>()) {
				var dayOfYear = (double)row[index_doy];
				var day = Math.Floor(dayOfYear);
				double sunrise;
				if(!cache.TryGetValue((int)day,out sunrise)) {
					var eot = GetEOT(day);
					var declination = GetDeclination(day);
					var solarNoon = GetSolarNoon(standarLongitude,longitude,eot);
					var dshour = GetDayLightHours(latitude,declination);
					sunrise = Math.Round(GetSunrise(solarNoon,dshour),2);
					cache.Add((int)day,sunrise);
				}
				row[index_sunrise] = sunrise;
			}
			cache.Clear();
		}
		private static void FillStandardTime(this DataTable table) {
			var index_time = table.Columns.IndexOf(TableHelper.ResultTimeColumnName);
			var index_standarttime = table.Columns.IndexOf(TableHelper.StandarTimeColumnName);
			foreach(var row in table.Rows.Cast<DataRow>()) {
				var time = (double)row[index_time];
				// Keeps only the hour within the day, so a time of 30.5 becomes 6.5.
				row[index_standarttime] = time % 24;
			}
		}
		private static double GetB(double n) {
			// Maps day n to an angle in radians: n = 1 gives 0, and n = 366 gives 2π.
			return (n - 1) * 360 / 365 * Math.PI / 180;
		}
		private static double GetDayLightHours(Angle latitude,Angle declination) {
			// Gives the day length in hours from the sunrise hour angle. Math.Acos yields NaN when
			// the tangent product falls outside [-1, 1].
			return (2.0 / 15.0) * Math.Acos(-Math.Tan(latitude.Radians) * Math.Tan(declination.Radians)) * 180 / Math.PI;
		}
		private static Angle GetDeclination(double n) {
			var a = 23.45 * Math.Sin((360.0 * (284 + n) / 365.0) * Math.PI / 180.0);
			return Angle.GetDegrees(a);
		}
		private static double GetEOT(double n) {
			var b = GetB(n);
			return 229.2 * (0.000075 + 0.001868 * Math.Cos(b) - 0.032077 * Math.Sin(b) - 0.014615 * Math.Cos(b * 2) - 0.04089 * Math.Sin(b * 2));
		}
		private static double GetSolarNoon(Angle standarLongitude,Angle longitude,double eot) {
			// With the longitudes set in FillSunrise this is 12 - 0.47 - eot/60 hours, because
			// (120 - 112.95) / 15 = 0.47.
			return 12 - (standarLongitude.Degrees - longitude.Degrees) / 15 - eot / 60;
		}
		private static double GetSunrise(double solarNoon,double dayLightHours) {
			// Sunrise is half the daylight before solar noon: noon at 11.8 with 13 daylight hours
			// gives 5.3.
			return solarNoon - dayLightHours / 2;
		}
	}
}
