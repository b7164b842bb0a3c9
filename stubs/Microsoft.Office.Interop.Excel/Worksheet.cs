// Stand-in for Excel's sheet and ranges (see Application.cs).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Stand-in for a sheet: its cell values by 1-based row and column.
    /// </summary>
    public class Worksheet
    {
        private readonly Sheets sheets;

        internal Worksheet(Sheets sheets, string name)
        {
            this.sheets = sheets;
            Name = name;
            Visible = XlSheetVisibility.xlSheetVisible;
            CellValues = new Dictionary<Tuple<int, int>, object>();
        }

        /// <summary>
        /// The whole sheet as a range; its indexer gives one cell.
        /// </summary>
        public Range Cells
        {
            get { return new Range(this, 1, 1, int.MaxValue, int.MaxValue); }
        }

        public string Name { get; set; }

        public XlSheetVisibility Visible { get; set; }

        internal Dictionary<Tuple<int, int>, object> CellValues { get; private set; }

        /// <summary>
        /// The range from the first cell to the last one, each given by an address such as "B3".
        /// </summary>
        public Range this[object first, object last]
        {
            get
            {
                var from = ParseAddress(first.ToString());
                var to = ParseAddress(last.ToString());
                return new Range(this, Math.Min(from.Item1, to.Item1), Math.Min(from.Item2, to.Item2),
                    Math.Max(from.Item1, to.Item1), Math.Max(from.Item2, to.Item2));
            }
        }

        public void Delete()
        {
            sheets.Remove(this);
        }

        /// <summary>
        /// Removes the columns and moves the cells on their right to the left.
        /// </summary>
        internal void DeleteColumns(int first, int last)
        {
            Shift(CellValues, first, last, false);
        }

        /// <summary>
        /// Removes the rows and moves the cells below them up.
        /// </summary>
        internal void DeleteRows(int first, int last)
        {
            Shift(CellValues, first, last, true);
        }

        private static Tuple<int, int> ParseAddress(string address)
        {
            var text = address.Replace("$", string.Empty).ToUpperInvariant();
            int i = 0, column = 0;
            while (i < text.Length && char.IsLetter(text[i]))
            {
                column = column * 26 + (text[i] - 'A' + 1);
                i++;
            }
            int row;
            if (column == 0 || i == text.Length || !int.TryParse(text.Substring(i), out row) || row < 1)
            {
                throw new COMException(string.Format("Exception from HRESULT: 0x800A03EC ({0})", address));
            }
            return Tuple.Create(row, column);
        }

        private static void Shift(Dictionary<Tuple<int, int>, object> cells, int first, int last, bool rows)
        {
            int count = last - first + 1;
            var moved = new Dictionary<Tuple<int, int>, object>();
            foreach (var cell in cells)
            {
                int position = rows ? cell.Key.Item1 : cell.Key.Item2;
                if (position >= first && position <= last)
                {
                    continue;
                }
                int shifted = position > last ? position - count : position;
                moved[rows ? Tuple.Create(shifted, cell.Key.Item2) : Tuple.Create(cell.Key.Item1, shifted)] = cell.Value;
            }
            cells.Clear();
            foreach (var cell in moved)
            {
                cells[cell.Key] = cell.Value;
            }
        }
    }

    /// <summary>
    /// Stand-in for a rectangle of cells of a sheet.
    /// </summary>
    public class Range
    {
        private readonly Worksheet sheet;

        private readonly int row1, column1, row2, column2;

        internal Range(Worksheet sheet, int row1, int column1, int row2, int column2)
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.column1 = column1;
            this.row2 = row2;
            this.column2 = column2;
        }

        /// <summary>
        /// The whole columns of this range.
        /// </summary>
        public Range EntireColumn
        {
            get { return new Range(sheet, 1, column1, int.MaxValue, column2); }
        }

        /// <summary>
        /// The whole rows of this range.
        /// </summary>
        public Range EntireRow
        {
            get { return new Range(sheet, row1, 1, row2, int.MaxValue); }
        }

        /// <summary>
        /// The cells' number format; the stand-in keeps none, as it shows no cell.
        /// </summary>
        public object NumberFormat
        {
            set { }
        }

        /// <summary>
        /// One cell's value, or a 1-based object[,] for several cells; null is an empty cell.
        /// Numbers are kept as double, as Excel keeps them. Setting an array fills the cells
        /// from the first one; setting a single value fills every cell.
        /// </summary>
        public object Value
        {
            get
            {
                if (row1 == row2 && column1 == column2)
                {
                    return Get(row1, column1);
                }
                var values = (object[,])Array.CreateInstance(typeof(object),
                    new[] { row2 - row1 + 1, column2 - column1 + 1 }, new[] { 1, 1 });
                ForEachCell((row, column) => values[row - row1 + 1, column - column1 + 1] = Get(row, column));
                return values;
            }
            set
            {
                var values = value as object[,];
                if (values == null)
                {
                    ForEachCell((row, column) => Set(row, column, value));
                    return;
                }
                int rowBase = values.GetLowerBound(0), columnBase = values.GetLowerBound(1);
                for (int i = 0; i < values.GetLength(0) && row1 + i <= row2; i++)
                {
                    for (int j = 0; j < values.GetLength(1) && column1 + j <= column2; j++)
                    {
                        Set(row1 + i, column1 + j, values[rowBase + i, columnBase + j]);
                    }
                }
            }
        }

        /// <summary>
        /// One cell, by 1-based row and column from this range's first cell.
        /// </summary>
        public Range this[int row, int column]
        {
            get
            {
                int r = row1 + row - 1, c = column1 + column - 1;
                return new Range(sheet, r, c, r, c);
            }
        }

        public void Delete()
        {
            if (row1 == 1 && row2 == int.MaxValue)
            {
                sheet.DeleteColumns(column1, column2);
            }
            else if (column1 == 1 && column2 == int.MaxValue)
            {
                sheet.DeleteRows(row1, row2);
            }
            else
            {
                throw new COMException("The stand-in deletes only whole rows or columns.");
            }
        }

        /// <summary>
        /// The range of rows x columns cells from this range's first cell.
        /// </summary>
        public Range get_Resize(int rows, int columns)
        {
            return new Range(sheet, row1, column1, row1 + rows - 1, column1 + columns - 1);
        }

        private void ForEachCell(Action<int, int> action)
        {
            for (int row = row1; row <= row2; row++)
            {
                for (int column = column1; column <= column2; column++)
                {
                    action(row, column);
                }
            }
        }

        private object Get(int row, int column)
        {
            object value;
            return sheet.CellValues.TryGetValue(Tuple.Create(row, column), out value) ? value : null;
        }

        private void Set(int row, int column, object value)
        {
            var key = Tuple.Create(row, column);
            if (value == null || (value is string && ((string)value).Length == 0))
            {
                sheet.CellValues.Remove(key);
            }
            else if (value is string || value is bool || value is DateTime)
            {
                sheet.CellValues[key] = value;
            }
            else
            {
                sheet.CellValues[key] = Convert.ToDouble(value);
            }
        }
    }
}
