// Stand-in for Excel's workbook and its sheets (see Application.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Stand-in for a workbook. Its file is plain text: a line "[sheet name]" opens each sheet,
    /// then one line a cell: row, column, kind (d number, s text, b truth, t date as ticks) and
    /// value, separated by tabs; text escapes backslash, tab and line breaks.
    /// </summary>
    public class Workbook
    {
        private readonly Application application;

        internal Workbook(Application application, string fullName)
        {
            this.application = application;
            FullName = fullName;
            Worksheets = new Sheets(this);
        }

        public string FullName { get; private set; }

        public Sheets Worksheets { get; private set; }

        public void Close()
        {
            // Only drops the workbook from the open list; unlike Excel, nothing is saved or asked
            // about, even when cells have changed.
            application.Workbooks.Remove(this);
        }

        /// <summary>
        /// Writes the plain text form described above, never an Excel file format, whatever
        /// extension the file name has.
        /// </summary>
        public void SaveAs(string fileName)
        {
            var text = new StringBuilder();
            foreach (var sheet in Worksheets)
            {
                text.AppendLine("[" + sheet.Name + "]");
                foreach (var cell in sheet.CellValues.OrderBy(c => c.Key.Item1).ThenBy(c => c.Key.Item2))
                {
                    text.AppendLine(string.Join("\t", cell.Key.Item1, cell.Key.Item2, ToText(cell.Value)));
                }
            }
            File.WriteAllText(fileName, text.ToString());
            FullName = fileName;
        }

        internal void Load()
        {
            Worksheet sheet = null;
            foreach (var line in File.ReadAllLines(FullName))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    sheet = Worksheets.Add();
                    sheet.Name = line.Substring(1, line.Length - 2);
                }
                else if (line.Length > 0)
                {
                    var parts = line.Split(new[] { '\t' }, 4);
                    sheet.CellValues[Tuple.Create(int.Parse(parts[0]), int.Parse(parts[1]))] = FromText(parts[2], parts[3]);
                }
            }
        }

        private static object FromText(string kind, string text)
        {
            switch (kind)
            {
                case "d":
                    return double.Parse(text, CultureInfo.InvariantCulture);
                case "b":
                    return bool.Parse(text);
                case "t":
                    return new DateTime(long.Parse(text));
                default:
                    return text.Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\t", "\t").Replace("\\\\", "\\");
            }
        }

        private static string ToText(object value)
        {
            if (value is double)
            {
                return "d\t" + ((double)value).ToString("R", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return "b\t" + value;
            }
            if (value is DateTime)
            {
                return "t\t" + ((DateTime)value).Ticks;
            }
            return "s\t" + value.ToString().Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }

    /// <summary>
    /// Stand-in for the sheets of a workbook, by name.
    /// </summary>
    public class Sheets : IEnumerable<Worksheet>
    {
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>
        /// The sheet of that name; Excel's "invalid index" error when there is none.
        /// </summary>
        public Worksheet this[string name]
        {
            get
            {
                // Looks sheets up by name only; Excel's Sheets also takes a 1-based position.
                var sheet = sheets.FirstOrDefault(s => s.Name == name);
                if (sheet == null)
                {
                    throw new COMException(string.Format("Invalid index '{0}'. (0x8002000B)", name));
                }
                return sheet;
            }
        }

        public Worksheet Add()
        {
            // Appends the new sheet last, whereas Excel's Add with no arguments puts it before the
            // active sheet.
            var sheet = new Worksheet(this, "Sheet" + (sheets.Count + 1));
            sheets.Add(sheet);
            return sheet;
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return sheets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Remove(Worksheet sheet)
        {
            sheets.Remove(sheet);
        }
    }
}
