namespace BaseModel.IO
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using BaseModel.Document;

    /// <summary>
    /// The text form of every table file: a line of column names, a line of units in brackets,
    /// then one line a row of numbers, all separated by semicolons. Numbers use "." as decimal
    /// point. Column names are read in lower case into the table.
    /// </summary>
    internal static class TableFile
    {
        private const char Separator = ';';

        /// <summary>
        /// Reads the table into the document; FormatException when the text is no table.
        /// </summary>
        public static void Read(TextReader reader, TableDocument document, string source)
        {
            var names = reader.ReadLine();
            var units = reader.ReadLine();
            if (names == null || units == null)
            {
                throw new FormatException(string.Format("\"{0}\" is no table: it has no names and units lines.", source));
            }

            document.Header = names.Split(Separator).Select(x => x.Trim()).ToList();
            document.Units = units.Split(Separator).Select(x => x.Trim()).ToList();
            if (document.Units.Count != document.Header.Count
                || document.Units.Any(x => x.Length > 0 && !(x.StartsWith("[") && x.EndsWith("]"))))
            {
                throw new FormatException(string.Format("\"{0}\" is no table: its second line holds no units in brackets.", source));
            }

            var data = new DataTable();
            document.Header.ForEach(x => data.Columns.Add(x.ToLowerInvariant(), typeof(double)));

            int lineNumber = 2;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var cells = line.Split(Separator);
                if (cells.Length != document.Header.Count)
                {
                    throw new FormatException(string.Format("\"{0}\", line {1}: {2} values for {3} columns.",
                        source, lineNumber, cells.Length, document.Header.Count));
                }
                var row = data.NewRow();
                for (int i = 0; i < cells.Length; i++)
                {
                    double value;
                    if (!double.TryParse(cells[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        throw new FormatException(string.Format("\"{0}\", line {1}: \"{2}\" is no number.", source, lineNumber, cells[i]));
                    }
                    row[i] = value;
                }
                data.Rows.Add(row);
            }
            document.Data = data;
        }

        /// <summary>
        /// FormatException naming the column when the document's table lacks it.
        /// </summary>
        public static void RequireColumns(TableDocument document, string source, params string[] columns)
        {
            foreach (var column in columns.Where(c => !document.Data.Columns.Contains(c)))
            {
                throw new FormatException(string.Format("\"{0}\" has no column \"{1}\".", source, column));
            }
        }

        /// <summary>
        /// Writes the document's first Header.Count columns.
        /// </summary>
        public static void Write(TextWriter writer, TableDocument document)
        {
            int count = document.Header.Count;
            writer.WriteLine(string.Join(Separator.ToString(), document.Header));
            writer.WriteLine(string.Join(Separator.ToString(), document.Units));
            foreach (DataRow row in document.Data.Rows)
            {
                writer.WriteLine(string.Join(Separator.ToString(),
                    Enumerable.Range(0, count).Select(i => Convert.ToString(row[i], CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>
        /// Adds the chart time "xtime" (from the table's day of year, else the given one by row,
        /// where it covers every row) and the row number "rownum" after the file's columns.
        /// </summary>
        public static void AddTimeColumns(TableDocument document, List<double> dayofyear)
        {
            var data = document.Data;
            bool own = data.Columns.Contains(Handler.TableHelper.DayOfYearColumnName);
            bool xtime = own || data.Rows.Count <= dayofyear.Count;
            if (xtime)
            {
                data.Columns.Add(Handler.TableHelper.XTimeColumnName, typeof(double));
            }
            data.Columns.Add(Handler.TableHelper.RowNumColumnName, typeof(int));
            for (int i = 0; i < data.Rows.Count; i++)
            {
                var row = data.Rows[i];
                if (xtime)
                {
                    double day = own ? (double)row[Handler.TableHelper.DayOfYearColumnName] : dayofyear[i];
                    row[Handler.TableHelper.XTimeColumnName] = Handler.TableHelper.ConvertToXLDate(day);
                }
                row[Handler.TableHelper.RowNumColumnName] = i + 1;
            }
        }
    }
}
