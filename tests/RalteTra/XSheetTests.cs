/*
 * Tests XSheet writing and reading through a layout string that places named cells, arrays and a
 * matrix on sheet Data. The arrays and the matrix overlap on purpose: "row" starts at the block's
 * corner, so writes to one show in the other. Each test opens the book through OpenData and
 * records the sheet, so Dispose can suppress its finalizer and delete the book file. The tests
 * cover single values of each type, lists and matrices, IValue runs with bad samples, header
 * detection, deleting rows and columns, and unknown keys; one CSVBook test checks a ragged row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DrasaVan.Values;
using RalteTra.CSV;
using RalteTra.Excel;
using Xunit;

namespace Tests.RalteTra
{
    /// <summary>
    /// XSheet through the Excel stand-in. XSheet's Dispose needs Excel's COM objects, so the
    /// sheets' finalizers are suppressed instead.
    /// </summary>
    public class XSheetTests : IDisposable
    {
        /// <summary>
        /// Each line is sheet;kind;name;row;column with an optional orientation; row and column
        /// count from 1, so the cells of row 1 fill columns 1 to 7.
        /// </summary>
        private const string Configuration =
@"# sheet;kind;name;row;column[;orientation]
Data;cell;count;1;1
Data;cell;flag;1;2
Data;cell;ratio;1;3
Data;cell;name;1;4
Data;cell;date;1;5
Data;cell;value;1;6
Data;cell;bad;1;7
Data;array;column;3;1;Vertical
Data;array;row;3;3;Horizontal
Data;array;runs;3;8;Vertical
Data;matrix;block;3;3
Data;array;header;10;1;Horizontal
Data;array;right;3;10;Vertical";

        /// <summary>
        /// A new GUID per test instance keeps each test's book file apart.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xbook");

        private readonly List<IXSheet> sheets = new List<IXSheet>();

        public void Dispose()
        {
            sheets.ForEach(GC.SuppressFinalize);
            File.Delete(path);
        }

        /// <summary>
        /// Each call opens a new XBook on the same path, so after SaveClose a second call reads
        /// what was saved.
        /// </summary>
        private IXSheet OpenData()
        {
            var book = new XBook(path);
            book.LoadConfiguration(Configuration);
            sheets.Add(book["Data"]);
            return book["Data"];
        }

        [Fact]
        public void SingleValuesOfEachTypeReadBackAfterSaving()
        {
            var sheet = OpenData();
            var date = new DateTime(2010, 5, 11, 12, 30, 0);
            sheet.Write("count", 7);
            sheet.Write("flag", true);
            sheet.Write("ratio", 0.25);
            sheet.Write("name", "Solana");
            sheet.Write("date", date);
            sheet.Write("value", (IValue)new DecimalManualValue(3.5));
            sheet.Write("bad", (IValue)new BadValue("sensor off"));
            sheet.Book.SaveClose();

            var again = OpenData();
            Assert.Equal(7, again.ReadInt("count"));
            // A bool comes back as a value whose StateInfo is "True".
            Assert.Equal("True", again.ReadValue("flag").StateInfo);
            Assert.Equal(0.25, again.ReadDouble("ratio"));
            Assert.Equal("Solana", again.ReadString("name"));
            Assert.Equal(date, again.ReadDateTime("date"));
            Assert.Equal(new DecimalManualValue(3.5), again.ReadValue("value"));
            // A bad value is written as its reason, so the cell reads back as that text.
            Assert.Equal("sensor off", again.ReadString("bad"));
            // Row 2, column 1 was never written, so it reads as a NullValue.
            Assert.IsType<NullValue>(again.ReadValue(2, 1));
        }

        [Fact]
        public void ListsAndMatricesReadBack()
        {
            var sheet = OpenData();
            sheet.Write("column", new List<double> { 1, 2, 3 });
            sheet.Write("row", new List<string> { "a", "b" });
            Assert.Equal(new[] { 1.0, 2, 3 }, sheet.ReadListDouble("column", 3));
            Assert.Equal(new[] { 1, 2 }, sheet.ReadListInt("column", 2));
            Assert.Equal(new[] { "a", "b" }, sheet.ReadListString("row", 2));
            // Count gives the number of filled cells of the list: 3 down "column", 2 across "row".
            Assert.Equal(3, sheet.Count("column"));
            Assert.Equal(2, sheet.Count("row"));

            sheet.Write("row", new List<double> { 5, 6 });
            // The block's first row is the "row" array (5, 6); its second row, at row 4 and column
            // 3, is empty and reads as "Empty value".
            var block = sheet.ReadMatrixIValue("block", 2, 2);
            Assert.Equal(new DecimalManualValue(6), block[0][1]);
            Assert.Equal("Empty value", block[1][0].StateInfo);
            Assert.Equal(new List<double> { 5, 6 }, sheet.ReadMatrixDouble("block", 1, 2).Single());
            Assert.Equal(new List<int> { 5, 6 }, sheet.ReadMatrixInt("block", 1, 2).Single());

            sheet.Write("row", new List<string> { "x" });
            // Writing one string over "row" replaces only the first cell; 6 stays, and the third
            // cell was never written.
            Assert.Equal(new[] { "x", "6", "" }, sheet.ReadListString("row", 3));
            Assert.Equal(new[] { "x", "6", "", "" }, sheet.ReadMatrixString("block", 2, 2).SelectMany(r => r));
        }

        [Fact]
        public void IValueRunsWriteGoodValuesAndTheReasonOfBadOnes()
        {
            var sheet = OpenData();
            sheet.Write("runs", new List<IValue> { new DecimalManualValue(1), new DecimalManualValue(2), new BadValue("off"), new DecimalManualValue(4) });
            // Reading 5 cells with unit MW gives the four written values, the reason "off" in
            // place of the bad one, and a NullValue for the empty fifth cell, all in MW.
            var read = sheet.ReadListIValue("runs", 5, "MW");
            Assert.Equal(new object[] { 1.0, 2.0, "off", 4.0 }, read.Take(4).Select(v => v.Value));
            Assert.IsType<NullValue>(read[4]);
            Assert.All(read, v => Assert.Equal("MW", v.Unit));

            sheet.Write("runs", new List<IValue> { new DecimalManualValue(1), new StringManualValue("x"), new DecimalManualValue(3) });
            Assert.Equal(new object[] { 1.0, "x", 3.0 }, sheet.ReadListIValue("runs", 3).Select(v => v.Value));
        }

        [Fact]
        public void HeaderCellsBecomeListsUnderThem()
        {
            var sheet = OpenData();
            sheet.Write("header", new List<string> { "dni", "pnet" });
            // Each header cell in row 10 becomes a vertical list named after it, starting at row
            // 11 under it, so "pnet" gets column 2.
            sheet.AutodetectHorizontalHeader("header", 11, 2);
            sheet.Write("pnet", new List<double> { 9, 8 });
            var pnet = (XArrayInfo)sheet.Info.Single(i => i.Name == "pnet");
            Assert.Equal(XOrientation.Vertical, pnet.Orientation);
            Assert.Equal(2, pnet.Column);
            Assert.Equal(new[] { 9.0, 8 }, sheet.ReadListDouble("pnet", 2));
        }

        [Fact]
        public void DeleteColumnShiftsTheLaterLists()
        {
            var sheet = OpenData();
            sheet.Write("right", new List<double> { 4, 5 });
            sheet.Write("name", "Solana");
            sheet.Write("block", new List<double> { 7, 8 });
            // Deleting column 1 moves the later columns one to the left: "right" goes from 10 to
            // 9, and its values, the "name" cell and the block still read back.
            sheet.DeleteColumn("column");
            Assert.False(sheet.Contains("column"));
            Assert.Equal(9, sheet.Info.Single(i => i.Name == "right").Column);
            Assert.Equal(new[] { 4.0, 5 }, sheet.ReadListDouble("right", 2));
            Assert.Equal("Solana", sheet.ReadString("name"));
            Assert.Equal(new[] { 7.0, 8 }, sheet.ReadMatrixDouble("block", 2, 1).SelectMany(r => r));
        }

        [Fact]
        public void DeleteRowShiftsTheCellsBelow()
        {
            var sheet = OpenData();
            sheet.Write("block", new List<double> { 7, 8 });
            // Deleting the row of "count", row 1, moves the block up, and its values still read
            // back under its name.
            sheet.DeleteRow("count");
            Assert.Equal(new[] { 7.0, 8 }, sheet.ReadMatrixDouble("block", 2, 1).SelectMany(r => r));
        }

        [Fact]
        public void UnknownKeysWriteNothingAndReadNull()
        {
            var sheet = OpenData();
            // Unknown keys write nothing, a list read of one gives null, and a sheet name the book
            // lacks throws KeyNotFoundException.
            sheet.Write("unknown", 1.5);
            sheet.Write("unknown", new List<double> { 1 });
            Assert.False(sheet.Contains("unknown"));
            Assert.Null(sheet.ReadListIValue("unknown", 2));
            Assert.Throws<KeyNotFoundException>(() => sheet.Book["Missing"]);
        }
    }

    public class CSVBookTests
    {
        [Fact]
        public void RowsAndColumnsWithARaggedRow()
        {
            // A ragged row: the column count is that of the longest row, and cells missing from
            // the shorter row read as empty strings.
            var book = new CSVBook(Encoding.ASCII.GetBytes("1;2;3\r\n4;5\r\n"), ";");
            Assert.Equal(2, book.Rows);
            Assert.Equal(3, book.Columns);
            Assert.Equal("3", book[0, 2]);
            Assert.Equal("5", book[1, 1]);
            Assert.Equal(string.Empty, book[1, 2]);
        }
    }
}
