using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalteTra.CSV
{
    /// <summary>
    /// Rows of cells read from the bytes of CSV text (ASCII), split on a separator.
    /// </summary>
    public class CSVBook : IDisposable
    {
        private List<string[]> rows;

        public CSVBook(byte[] data, string separator)
        {
            var text = Encoding.ASCII.GetString(data);
            rows = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Select(line => line.Split(new[] { separator }, StringSplitOptions.None))
                .ToList();
            // The line break after the last row ends no new row.
            if (rows.Count > 0 && rows[rows.Count - 1].Length == 1 && rows[rows.Count - 1][0].Length == 0)
            {
                rows.RemoveAt(rows.Count - 1);
            }
        }

        /// <summary>
        /// Cells of the longest row.
        /// </summary>
        public int Columns
        {
            get { return rows.Count == 0 ? 0 : rows.Max(r => r.Length); }
        }

        public int Rows
        {
            get { return rows.Count; }
        }

        /// <summary>
        /// The cell at the 0-based row and column; empty past the end of a short row.
        /// </summary>
        public string this[int row, int column]
        {
            get { return column < rows[row].Length ? rows[row][column] : string.Empty; }
        }

        public void Dispose()
        {
            rows = new List<string[]>();
        }
    }
}
