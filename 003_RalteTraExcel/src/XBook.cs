/*
 * An Excel workbook driven through Office interop. Each book starts its own Excel application and
 * either opens the file at its path or starts a new workbook. Sheets are reached through lazily
 * created XSheet wrappers, and LoadConfiguration registers the parsed cell, array and matrix keys
 * on those wrappers. Call SaveClose to write the file, then Dispose to release the wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Interop = Microsoft.Office.Interop.Excel;

namespace RalteTra.Excel
{
    /// <summary>
    /// A workbook opened through Excel, whose sheets are read and written by named keys.
    /// LoadConfiguration takes the keys as text, one a line:
    /// "sheet;cell;name;row;column", "sheet;array;name;row;column;Vertical|Horizontal" or
    /// "sheet;matrix;name;row;column" (rows and columns 1-based; empty lines and lines that
    /// start with '#' are skipped).
    /// </summary>
    public class XBook : IXBook
    {
        private readonly Interop.Application application;

        private readonly string path;

        /// <summary>
        /// This caches one wrapper per sheet name, so keys registered on a sheet stay with it
        /// across lookups.
        /// </summary>
        private readonly Dictionary<string, XSheet> sheets = new Dictionary<string, XSheet>();

        /// <summary>
        /// Opens the workbook at path, or starts a new one that SaveClose writes there.
        /// </summary>
        public XBook(string path)
        {
            this.path = path;
            application = new Interop.Application();
            // A missing file gives a new, unsaved workbook, and only SaveAs in SaveClose creates
            // the file.
            Workbook = File.Exists(path) ? application.Workbooks.Open(path) : application.Workbooks.Add();
        }

        public Interop.Workbook Workbook { get; private set; }

        public IXSheet this[string name]
        {
            get
            {
                // The name is checked against Excel's own worksheets, not the cache. A deleted
                // worksheet can't be reached even if a wrapper was cached.
                if (!Contains(name))
                {
                    throw new KeyNotFoundException(string.Format("The book has no sheet '{0}'", name));
                }
                XSheet sheet;
                if (!sheets.TryGetValue(name, out sheet))
                {
                    // The wrapper is made on first access and reused afterwards.
                    sheet = new XSheet { Name = name, Book = this };
                    sheets.Add(name, sheet);
                }
                return sheet;
            }
        }

        public bool Contains(string name)
        {
            // Names are compared with ==, so the match is exact and case-sensitive.
            return Workbook.Worksheets.Any(s => s.Name == name);
        }

        public void Dispose()
        {
            // The values are copied to a list before each wrapper is disposed.
            sheets.Values.ToList().ForEach(s => s.Dispose());
            sheets.Clear();
            // Workbook is null after SaveClose, so Dispose then skips the close and only calls
            // Quit.
            if (Workbook != null)
            {
                Workbook.Close();
                Workbook = null;
            }
            application.Quit();
        }

        public IEnumerator<IXSheet> GetEnumerator()
        {
            // Each worksheet goes through the indexer, so the wrappers are created and cached, and
            // the list is a snapshot taken at this moment.
            return Workbook.Worksheets.Select(s => this[s.Name]).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Registers the keys of the configuration text in their sheets; a sheet the book lacks
        /// is added.
        /// </summary>
        public void LoadConfiguration(string configuration)
        {
            // Splitting on both '\r' and '\n' with empty entries removed handles CRLF and LF text
            // alike.
            var lines = configuration.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                // Fields are trimmed, and any fields past those used are ignored.
                var parts = line.Split(';').Select(p => p.Trim()).ToArray();
                if (parts.Length < 5)
                {
                    throw new FormatException(string.Format("The configuration line '{0}' is not valid", line));
                }
                // A sheet named in the configuration but missing from the book is added before its
                // key is parsed.
                if (!Contains(parts[0]))
                {
                    Workbook.Worksheets.Add().Name = parts[0];
                }
                // The row and column must be integers, or int.Parse throws.
                int row = int.Parse(parts[3]);
                int column = int.Parse(parts[4]);
                XCellInfo info;
                // The kind is matched without regard to case.
                switch (parts[1].ToLowerInvariant())
                {
                    case "cell":
                        info = new XCellInfo(parts[2], row, column);
                        break;
                    case "array":
                        // The sixth field is optional and defaults to Vertical. For example,
                        // "Data;array;temps;2;3;horizontal" adds an XArrayInfo named temps at row
                        // 2, column 3 with Horizontal orientation to sheet Data.
                        info = new XArrayInfo(parts[2], row, column,
                            parts.Length > 5 ? (XOrientation)Enum.Parse(typeof(XOrientation), parts[5], true) : XOrientation.Vertical);
                        break;
                    case "matrix":
                        info = new XMatrixInfo(parts[2], row, column);
                        break;
                    default:
                        throw new FormatException(string.Format("The configuration line '{0}' is not valid", line));
                }
                // The key goes through the indexer, so the sheet's wrapper is created if needed
                // and keeps the key.
                this[parts[0]].Info.Add(info);
            }
        }

        public void Remove(string name)
        {
            XSheet sheet;
            if (sheets.TryGetValue(name, out sheet))
            {
                sheets.Remove(name);
                sheet.Dispose();
            }
            // The cached wrapper is disposed first, and the worksheet is then deleted from Excel
            // whether or not a wrapper existed.
            Workbook.Worksheets[name].Delete();
        }

        public void RunMacro(string name, IEnumerable<object> arguments)
        {
            // The arguments are passed to Excel's Run as an array after the macro name.
            application.Run(name, arguments.ToArray());
        }

        /// <summary>
        /// Saves the workbook at its path and closes it and Excel.
        /// </summary>
        public void SaveClose()
        {
            // This writes to the path given at construction. Afterwards Workbook is null and Excel
            // has quit.
            Workbook.SaveAs(path);
            Workbook.Close();
            Workbook = null;
            application.Quit();
        }
    }
}
