/*
 * Tests TableHelper's daily summary and its unit and date conversions on small in-memory tables.
 * The main-outputs helper builds rows whose dayofyear follows from time, so the summary's day
 * grouping can be traced from the hours alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BaseModel.Handler;
using Xunit;

namespace Tests.BaseModel
{
    public class TableHelperTests
    {
        /// <summary>
        /// Each row is time, dni, pnet and sf_dumped; dayofyear is 131 + time / 24 (time 26 →
        /// 132.083), and xtime is 0.
        /// </summary>
        private static DataTable MainOutputs(params double[][] rows)
        {
            var table = new DataTable();
            foreach (var name in new[] { "time", "dayofyear", "dni", "pnet", "sf_dumped", "xtime" })
            {
                table.Columns.Add(name, typeof(double));
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row[0], 131 + row[0] / 24, row[1], row[2], row[3], 0.0);
            }
            return table;
        }

        [Fact]
        public void DailySummaryRunsFromSunriseToSunrise()
        {
            // time [h], dni, pnet, sf_dumped: day 131 at noon and evening, night rows before the
            // sunrise of day 132 still belong to day 131, then day 132, then the last day, 133.
            var table = MainOutputs(
                new[] { 12.0, 14400, 40, 4 },
                new[] { 18.0, 14400, -8, 0 },
                new[] { 26.0, 0, 0, 0 },
                new[] { 30.0, 28800, 80, 8 },
                new[] { 36.0, 14400, 20, 0 },
                new[] { 54.0, 7200, 4, 4 });

            var summary = table.GetSummaryOfDailyResult();

            Assert.Equal(new[] { "solarday", "sunrise", "dni", "pnet", "sf_dumped", "rownum" },
                summary.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { 131.0, 132.0, 133.0 }, summary.Rows.Cast<DataRow>().Select(r => (double)r["solarday"]));
            // Day 132 sums dni 28800 + 14400 to 3.0 and pnet 80 + 20 to 25.0; on day 131 the
            // evening's −8 doesn't lower the 10.0 that the noon row's 40 gives on its own.
            Assert.Equal(new[] { 2.0, 3.0, 0.5 }, summary.Rows.Cast<DataRow>().Select(r => (double)r["dni"]));
            Assert.Equal(new[] { 10.0, 25.0, 1.0 }, summary.Rows.Cast<DataRow>().Select(r => (double)r["pnet"]));
            Assert.Equal(new[] { 1.0, 2.0, 1.0 }, summary.Rows.Cast<DataRow>().Select(r => (double)r["sf_dumped"]));
            // Each day's sunrise is expected between 4 and 5.5 hours.
            Assert.All(summary.Rows.Cast<DataRow>(), r => Assert.InRange((double)r["sunrise"], 4.0, 5.5));
            Assert.Equal(new[] { 1, 2, 3 }, summary.Rows.Cast<DataRow>().Select(r => (int)r["rownum"]));
            // The summary has no xtime column, but the source table keeps its own.
            Assert.True(table.Columns.Contains("xtime"));
        }

        [Fact]
        public void UnitConversionsGoBothWays()
        {
            var table = new DataTable();
            table.Columns.Add("dni", typeof(double));
            table.Columns.Add("tes_thermal_load", typeof(double));
            table.Columns.Add("sf_dumped", typeof(double));
            table.Rows.Add(10.0, 0.5, 7200000.0);

            // On screen, dni stays the same, tes_thermal_load becomes percent (0.5 → 50) and
            // sf_dumped is divided by 3.6e6 (7200000 → 2); ConvertMainOutputsToFile restores the
            // file values exactly.
            table.ConvertMainOutputsToScreen();
            Assert.Equal(new object[] { 10.0, 50.0, 2.0 }, table.Rows[0].ItemArray);
            table.ConvertMainOutputsToFile();
            Assert.Equal(new object[] { 10.0, 0.5, 7200000.0 }, table.Rows[0].ItemArray);
            // dni in MWth times 3.6 gives kJ/hm2 (10 → 36), and the way back divides by 3.6,
            // checked to 9 decimal places.
            table.ConvertDniToKJ_hm2();
            Assert.Equal(36.0, (double)table.Rows[0]["dni"], 9);
            table.ConvertDniToMWth();
            Assert.Equal(10.0, (double)table.Rows[0]["dni"], 9);

            // Day-of-year 131.5 is noon of the 131st day of year 1, and the Excel date moves by
            // half a day for the half day.
            Assert.Equal(new DateTime(1, 5, 11, 12, 0, 0), TableHelper.ConvertToDateTime(131.5));
            Assert.Equal(TableHelper.ConvertToXLDate(131) + 0.5, TableHelper.ConvertToXLDate(131.5), 9);
            // Asking for a column the table lacks throws IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => table.GetColumn("pnet"));
        }
    }
}
