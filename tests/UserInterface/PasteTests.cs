using System;
using System.Data;
using System.Text;
using RalteTra.CSV;
using UserInterface.ViewModel;
using Xunit;

namespace Tests.UserInterface
{
    /// <summary>
    /// The paste loop that both panes hand the clipboard to: the book goes in from the start row
    /// and the first column given, skips read-only columns and is clipped to the table.
    /// </summary>
    public class PasteTests
    {
        private static CSVBook Book(string text)
        {
            return new CSVBook(Encoding.ASCII.GetBytes(text), ";");
        }

        [Fact]
        public void PasteStartsAtTheStartRowAndSkipsFixedAndReadOnlyColumns()
        {
            var data = new DataTable();
            for (int j = 0; j < 3; j++)
            {
                data.Columns.Add("c" + j, typeof(double));
            }
            data.Columns.Add("note", typeof(string));
            for (int i = 0; i < 3; i++)
            {
                data.Rows.Add(0.0, 0.0, 0.0, "");
            }
            data.Columns["c2"].ReadOnly = true;

            WeatherViewModel.Paste(data, 1, Book("9;2;7;a\n9;3;7;b\n9;4;7;c\n"), 1);

            Assert.Equal(new object[] { 0.0, 0.0, 0.0, "" }, data.Rows[0].ItemArray);
            Assert.Equal(new object[] { 0.0, 2.0, 0.0, "a" }, data.Rows[1].ItemArray);
            Assert.Equal(new object[] { 0.0, 3.0, 0.0, "b" }, data.Rows[2].ItemArray);
            Assert.Throws<FormatException>(() => WeatherViewModel.Paste(data, 0, Book("9;x\n"), 1));
        }
    }
}
