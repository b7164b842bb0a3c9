/*
 * Tests ValuesCollection arithmetic, zeroing, unit finding, validity, tables, deep cloning and
 * MATLAB export, and TimeInterval's steps and time-of-day checks. Collections are built from
 * DecimalManualValue in MW, so unit handling and bad samples can be traced through each operation.
 */
using System;
using System.Linq;
using CSMatIO.Types;
using DrasaVan.Collections;
using DrasaVan.Values;
using Xunit;

namespace Tests.DrasaVan
{
    public class ValuesCollectionTests
    {
        private static ValuesCollection Numbers(params double[] values)
        {
            return new ValuesCollection(values.Select(v => (IValue)new DecimalManualValue(v, "MW")));
        }

        [Fact]
        public void AverageAndSumGoValueByValueAndKeepBadSamplesBad()
        {
            var first = Numbers(2, 4, 6);
            first[1] = new BadValue("sensor off");
            var second = Numbers(4, 8);

            // Collections of unequal length combine up to the shorter one's count (3 and 2 give
            // 2). A bad sample makes that position bad and keeps its reason.
            var sum = first + second;
            Assert.Equal(2, sum.Count);
            Assert.Equal(6.0, sum[0].Value);
            Assert.Equal("MW", sum[0].Unit);
            Assert.False(sum[1].IsGood());
            Assert.Equal("sensor off", sum[1].StateInfo);

            var average = ValuesCollection.Average(Numbers(3, 5), Numbers(5, 7));
            Assert.Equal(new[] { 4.0, 6.0 }, average.ToDoubleList());
            // Average also stops at the shorter collection: (1 + 3) / 2 gives the single value 2.
            Assert.Equal(new[] { 2.0 }, ValuesCollection.Average(Numbers(1, 2), Numbers(3)).ToDoubleList());
        }

        [Fact]
        public void CopyKeepsTheIntervalAndZeroesTheRest()
        {
            // Indices 1 to 3 keep only 2 and 3, so the end index is not kept; every other position
            // becomes 0.
            var copy = Numbers(1, 2, 3, 4, 5).CopyAndSetZeroOutsideInterval(1, 3);
            Assert.Equal(Numbers(0, 2, 3, 0, 0), copy);
            // Equality needs the same count as well as the same values, and a collection is never
            // equal to another type.
            Assert.NotEqual(Numbers(0, 2, 3, 0), copy);
            Assert.False(copy.Equals("not a collection"));
        }

        [Fact]
        public void UnitValidityAndTables()
        {
            var values = new ValuesCollection { new NullValue(), new DecimalManualValue(7, "kW"), new StringManualValue("x") };
            // FindUnit passes over the NullValue to the first unit it finds, kW; with only a bad
            // value it gives an empty string.
            Assert.Equal("kW", values.FindUnit());
            Assert.False(values.IsValid());
            Assert.True(Numbers(1).IsValid());
            Assert.Equal(string.Empty, new ValuesCollection { new BadValue("off") }.FindUnit());

            var table = values.ToDataTable();
            // ToDataTable writes the NullValue and the string as 0.0 in the named column.
            Assert.Equal(new object[] { 0.0, 7.0, 0.0 }, table.Rows.Cast<System.Data.DataRow>().Select(r => r[ValuesCollection.DataTableColumnName]));
            Assert.IsType<SensorValueException>(Assert.Throws<AggregateException>(() => new ValuesCollection { new BadValue("off") }.ToDoubleList()).InnerException);
        }

        [Fact]
        public void CloneIsDeep()
        {
            var original = Numbers(1, 2);
            var clone = (ValuesCollection)original.Clone();
            Assert.Equal(original, clone);
            // Changing the clone's unit leaves the original in MW, so the clone holds copies of
            // the values, not the same objects.
            clone[0].Unit = "kW";
            Assert.Equal("MW", original[0].Unit);
            Assert.NotEqual(original, clone);
        }

        [Fact]
        public void ToMatlabSplitsValuesGoodAndModified()
        {
            var modified = new DecimalManualValue(3) { Tag = new ExtraInformation { Modified = true } };
            var values = new ValuesCollection { new DecimalManualValue(1.5), new BadValue("off"), modified };
            MLStructure structure = values.ToMatlab();
            // The structure has value, good and modified arrays: the bad value gets 0 and good 0,
            // and modified is 1 only where the Tag's ExtraInformation says so.
            Assert.Equal(new[] { 1.5, 0, 3 }, ((MLDouble)structure["value", 0]).Array);
            Assert.Equal(new byte[] { 1, 0, 1 }, ((MLUInt8)structure["good", 0]).Array);
            Assert.Equal(new byte[] { 0, 0, 1 }, ((MLUInt8)structure["modified", 0]).Array);
        }
    }

    public class TimeIntervalTests
    {
        [Fact]
        public void IntervalListsStepsAndTestsTimesOfDay()
        {
            var interval = new TimeInterval(new DateTime(2010, 5, 11, 8, 0, 0), new DateTime(2010, 5, 11, 8, 2, 0));
            // Two minutes in 60-second steps list 3 times, both ends included.
            Assert.Equal(3, interval.CreateTimeList(60).Count);
            Assert.Equal(TimeSpan.FromMinutes(2), interval.Span());
            // IsInInterval compares times of day only, so a time inside 08:00–08:02 on another day
            // and year still counts.
            Assert.True(interval.IsInInterval(new DateTime(2011, 1, 1, 8, 1, 0)));
            Assert.False(interval.IsInInterval(new DateTime(2010, 5, 11, 9, 0, 0)));
            // Start and end print day before month, with seconds.
            Assert.Equal("11/05/2010 08:00:00", interval.StartToString());
            Assert.Equal("11/05/2010 08:02:00", interval.EndToString());
            // An interval whose end precedes its start is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new TimeInterval(interval.End, interval.Start));
        }
    }
}
