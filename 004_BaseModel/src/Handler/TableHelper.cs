/*
 * Holds the column names shared by the table helpers, plus extension methods. These rescale
 * columns in place, turn a day-of-year value into dates, copy a table and read a column as
 * doubles. The conversion methods come in inverse pairs and change the caller's table directly.
 * Running the same one twice scales the values twice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZedGraph;

namespace BaseModel.Handler
{
	/// <summary>
	/// Helper methods to manipulate the <c>datatable</c>.
	/// </summary>
	public static class TableHelper {
		/// <summary>
		/// Every helper looks columns up by these strings, so input tables must use the same
		/// spelling.
		/// </summary>
		public const string CommentColumnName = "comment";
		public const string DateTimeColumnName = "datetime";
		public const string DayOfYearColumnName = "dayofyear";
		public const string DesiredPNetColumnName = "pnet_desired";
		public const string DniColumnName = "dni";
		public const string HourOfDayColumnName = "hourday";
		public const string JulianDayColumnName = "jd";
		public const string OpModeColumnName = "opmode";
		public const string PNetColumnName = "pnet";
		public const string ResultTimeColumnName = "time";
		public const string RowNumColumnName = "rownum";
		public const string SfDumpedColumnName = "sf_dumped";
		public const string SolarDayColumnName = "solarday";
		public const string StandarTimeColumnName = "standardtime";
		public const string SunriseColumnName = "sunrise";
		public const string TesThermalLoadColumnName = "tes_thermal_load";
		public const string XTimeColumnName = "xtime";
		/// <summary>
		/// Converts the dni column by multiplying each value by 3.6.
		/// </summary>
		public static void ConvertDniToKJ_hm2(this DataTable dataTable)
		{
			var ind_dni = dataTable.Columns.IndexOf(DniColumnName);
			foreach(var row in dataTable.Rows.Cast<DataRow>()) {
				// Each cell is cast to double, so a DBNull or non-double value throws. A value of
				// 100 becomes 360.
				row[ind_dni] = (double)row[ind_dni] * 3.6;
			}
		}
		/// <summary>
		/// Undoes ConvertDniToKJ_hm2, so 360 becomes 100 again.
		/// </summary>
		public static void ConvertDniToMWth(this DataTable dataTable) {
			var ind_dni = dataTable.Columns.IndexOf(DniColumnName);
			foreach(var row in dataTable.Rows.Cast<DataRow>()) {
				row[ind_dni] = (double)row[ind_dni] / 3.6;
			}
		}
		/// <summary>
		/// Undoes ConvertMainOutputsToScreen: tes load 50 becomes 0.5, and sf_dumped 1 becomes
		/// 3600000.
		/// </summary>
		public static void ConvertMainOutputsToFile(this DataTable dataTable) {
			var ind_tesload = dataTable.Columns.IndexOf(TesThermalLoadColumnName);
			var ind_sfdump = dataTable.Columns.IndexOf(SfDumpedColumnName);
			foreach(var row in dataTable.Rows.Cast<DataRow>()) {
				row[ind_tesload] = (double)row[ind_tesload] / 100;
				row[ind_sfdump] = (double)row[ind_sfdump] * 3.6e6;
			}
		}
		public static void ConvertMainOutputsToScreen(this DataTable dataTable) {
			var ind_tesload = dataTable.Columns.IndexOf(TesThermalLoadColumnName);
			var ind_sfdump = dataTable.Columns.IndexOf(SfDumpedColumnName);
			foreach(var row in dataTable.Rows.Cast<DataRow>()) {
				row[ind_tesload] = (double)row[ind_tesload] * 100;
				row[ind_sfdump] = (double)row[ind_sfdump] / 3.6e6;
			}
		}
		public static DateTime ConvertToDateTime(double dayOfYear) {
			// Day 1 maps to 1 January of year 1, and the fraction becomes the time of day: 32.5
			// gives 1 February at 12:00.
			var baseTime = new DateTime(1, 1, 1);
			return baseTime.AddDays(dayOfYear - 1);
		}
		public static double ConvertToXLDate(double dayOfYear) {
			return new XDate(ConvertToDateTime(dayOfYear)).XLDate;
		}
		/// <summary>
		/// Copies the table row by row, cloning values that are cloneable.
		/// </summary>
		/// <param name="table">
		/// The table.
		/// </param>
		/// <returns>
		/// A DataTable.
		/// </returns>
		public static DataTable CopyTable(this DataTable table) {
			// Clone copies the schema only, and the rows are added below. Values that implement
			// ICloneable go through Clone(), and others are assigned as they are.
			var clone = table.Clone();
			var columncount = table.Columns.Count;
			foreach(var r in table.Rows.Cast<DataRow>()) {
				DataRow row = clone.NewRow();
				object[] items = r.ItemArray;
				for(int i = 0;i < columncount;i++) {
					if(items[i] is ICloneable) {
						row[i] = ((ICloneable)items[i]).Clone();
					} else {
						row[i] = items[i];
					}
				}
				clone.Rows.Add(row);
			}
			return clone;
		}
		public static List<double> GetColumn(this DataTable table, string columnName) {
			var index = table.Columns.IndexOf(columnName);
			// A missing column raises IndexOutOfRangeException with its name, and every cell must
			// hold a double or the cast throws.
			if(index < 0) {
				throw new IndexOutOfRangeException(columnName);
			}
			return table.Rows
				.OfType<DataRow>()
				.Select(row => (double)row[index])
				.ToList();
		}
	}
}
