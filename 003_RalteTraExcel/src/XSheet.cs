/*
 * Reads and writes cells of one Excel worksheet through COM interop, addressing them by name: Info
 * maps each key to a single cell, an oriented array (XArrayInfo) or a matrix origin (XMatrixInfo).
 * A typical read looks up the key, calls InitializeSheet, and fetches the whole block as one
 * Range. It then converts Excel's 1-based object[,] into typed lists or IValue items. Writes do
 * the reverse and also set a number format per type. Count measures an array by scanning BlockSize
 * cells at a time for the first empty one, and the Autodetect and Delete methods add or remove
 * Info entries while keeping positions in step with the sheet. Most members catch COMException,
 * dispose the object, and then rethrow it or raise an ArgumentException; Info is null afterwards,
 * so later key lookups throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DrasaVan.Converters;
using DrasaVan.Values;

#region MultiplesPackages

namespace RalteTra.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    ///     Excel WorkSheet
    /// </summary>
    public partial class XSheet : IXSheet
    {
        /// <summary>
        ///     Block of similar data yo parse sheet
        /// </summary>
        private const int BlockSize = 100;

        /// <summary>
        ///     Reference inside COM exception if key index not valid
        /// </summary>
        private const string COM_EX_NOT_VALID_INDEX = "0x800A03EC";

        /// <summary>
        ///     Number format for date cells
        /// </summary>
        private const string DateCellFormat = "dd/mm/yyyy hh:mm:ss";

        /// <summary>
        ///     Number format for decimal cells
        /// </summary>
        private const string DecimalCellFormat = "#,##0.00";

        /// <summary>
        ///     "General" format value: A common Excel format
        /// </summary>
        private const string GeneralCellFormat = "General";

        /// <summary>
        ///     Number format for integer cells
        /// </summary>
        private const string IntegerCellFormat = "0";

        /// <summary>
        ///     Advance Excel object
        /// </summary>
        private Excel.Worksheet sheet;

        /// <summary>
        /// Holds the named positions the sheet is addressed by; every key-based read, write, count
        /// and delete searches it by Name. Entries may be plain cells, XArrayInfo arrays with an
        /// orientation, or XMatrixInfo matrices. Dispose empties it and sets it to null.
        /// </summary>
        public HashSet<XCellInfo> Info { get; private set; }

        public IXBook Book { get; set; }

        public string Name { get; set; }

        public XVisibility Visibility
        {
            // Reads the live visibility from the COM sheet on each call instead of caching it; any
            // XlSheetVisibility outside the three mapped values throws NotSupportedException.
            get
            {
                InitializeSheet();
                Excel.XlSheetVisibility visibility = sheet.Visible;
                switch (visibility)
                {
                    case Excel.XlSheetVisibility.xlSheetHidden:
                        return XVisibility.Hidden;
                    case Excel.XlSheetVisibility.xlSheetVeryHidden:
                        return XVisibility.VeryHidden;
                    case Excel.XlSheetVisibility.xlSheetVisible:
                        return XVisibility.Visible;
                    default:
                        throw new NotSupportedException();
                }
            }
            // Maps each XVisibility member to its Excel counterpart and assigns it at once; a
            // value outside the three members throws NotSupportedException before anything is
            // written.
            set
            {
                InitializeSheet();
                switch (value)
                {
                    case XVisibility.Visible:
                        sheet.Visible = Excel.XlSheetVisibility.xlSheetVisible;
                        break;
                    case XVisibility.Hidden:
                        sheet.Visible = Excel.XlSheetVisibility.xlSheetHidden;
                        break;
                    case XVisibility.VeryHidden:
                        sheet.Visible = Excel.XlSheetVisibility.xlSheetVeryHidden;
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The COM sheet field is left unset here; members that touch it call InitializeSheet
        /// first. Info starts empty and is filled by the Autodetect methods or other members of
        /// this class.
        /// </summary>
        public XSheet()
        {
            Info = new HashSet<XCellInfo>();
        }

        /// <summary>
        ///     Dispose implementation
        /// </summary>
        ~XSheet()
        {
            // Runs only if Dispose was never called, since Dispose suppresses finalization;
            // passing false skips the managed fields and releases just the COM sheet reference.
            Dispose(false);
        }

        /// <summary>
        /// Reads headerSize cells from the header key in its stored orientation and turns each text
        /// item into an XArrayInfo named by that text, running downward from the given row.
        /// Example: a header at column 2 with texts A, B, C and row 5 adds A at (5,2), B at (5,3)
        /// and C at (5,4).
        /// </summary>
        public void AutodetectHorizontalHeader(string headerKey, int row, int headerSize)
        {
            // First throws InvalidOperationException when no entry has this name, so the header
            // key must already be in Info.
            var column = Info.First(
                i =>
                i.Name == headerKey).Column;
            foreach (var value in ReadListIStringValue(headerKey, headerSize))
            {
                if (value is IStringValue)
                    Info.Add(new XArrayInfo(((IStringValue) value).Value, row, column, XOrientation.Vertical));
                // Advances for every item read, including empty or non-text cells that add no
                // entry, so entry n always sits n columns right of the header's column.
                ++column;
            }
        }

        /// <summary>
        /// Mirror of AutodetectHorizontalHeader: the header key's row is the start, the given
        /// column is fixed, and each text item becomes a horizontal array running right from its
        /// own row.
        /// </summary>
        public void AutodetectVerticalHeader(string headerKey, int column, int headerSize)
        {
            var row = Info.First(
                i =>
                i.Name == headerKey).Row;
            foreach (var value in ReadListIStringValue(headerKey, headerSize))
            {
                if (value is IStringValue)
                    Info.Add(new XArrayInfo(((IStringValue) value).Value, row, column, XOrientation.Horizontal));
                // Advances for every item, so a blank header cell leaves a row with no entry
                // rather than shifting the later ones up.
                ++row;
            }
        }

        /// <summary>
        /// Linear scan by Name with ==; it is true as soon as any entry matches, so duplicate names
        /// still report true.
        /// </summary>
        public bool Contains(string key)
        {
            return Info.FirstOrDefault(x => x.Name == key) != null;
        }

        /// <summary>
        ///     Gets the size of an array
        /// </summary>
        /// <param name="key">Key of the array</param>
        /// <returns>The size of the array</returns>
        public int Count(string key)
        {
            InitializeSheet();
            // Works on a copy of the entry, so the stored position is never shifted by the scan.
            var info = GetArrayInfo(key);
            // Horizontal arrays are scanned across columns and vertical ones down rows; the result
            // is the number of non-empty cells before the first empty one.
            switch (info.Orientation)
            {
                case XOrientation.Horizontal:
                    return CountHorizontal(info);
                case XOrientation.Vertical:
                    return CountVertical(info);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A vertical array occupies a column, so its whole column is deleted; any other array
        /// deletes its row. Single-cell entries and keys not found in Info fall through to
        /// DeleteColumn.
        /// </summary>
        public void Delete(string key)
        {
            var info = Info.FirstOrDefault(x => x.Name.Equals(key));
            if (info is XArrayInfo)
            {
                if (((XArrayInfo) info).Orientation == XOrientation.Vertical)
                    DeleteColumn(key);
                else
                    DeleteRow(key);
            }
            else
                DeleteColumn(key);
        }

        /// <summary>
        /// Deletes the entire sheet column under the key's cell, then updates Info: the key's entry
        /// is removed and every entry in a later column moves one column left. Example: deleting a
        /// key at column 3 moves an entry at column 5 to column 4; entries at columns 1 to 3 keep
        /// their numbers.
        /// </summary>
        public void DeleteColumn(string key)
        {
            Excel.Range range = GetRange(key);
            // Excel shifts all cells right of the deleted column one place left; the Info update
            // below has to follow, or later keys would point one column too far right.
            range.EntireColumn.Delete();

            // First throws InvalidOperationException if no entry has the key.
            XCellInfo currentCell = Info.First(x => x.Name == key);

            //Delete key info
            Info.Remove(currentCell);

            //Shift the rest
            Info.Where(x => x.Column > currentCell.Column).ToList().ForEach(x => x.Column--);
        }

        /// <summary>
        /// Row counterpart of DeleteColumn: removes the entire sheet row and moves every entry
        /// below it up one row, e.g. an entry at row 10 becomes row 9 after row 7 is deleted.
        /// </summary>
        public void DeleteRow(string key)
        {
            Excel.Range range = GetRange(key);
            range.EntireRow.Delete();

            XCellInfo currentCell = Info.First(x => x.Name == key);

            //Delete key info
            Info.Remove(currentCell);

            //Shift the rest
            Info.Where(x => x.Row > currentCell.Row).ToList().ForEach(x => x.Row--);
        }

        /// <summary>
        /// Also called from each COMException handler in this class, so a failed COM call leaves
        /// the object disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to do once the COM reference has been released here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Throws a more specific exception from COM one
        /// </summary>
        /// <param name="key">Key parameter</param>
        /// <param name="comEx">Specific COM exception</param>
        /// <returns>This functions never returns any value</returns>
        private static object ThrowComException(string key, COMException comEx)
        {
            // Matches on the message text; any other COMException is rethrown as is. The object
            // return type lets ReadCell write return ThrowComException(...) even though both paths
            // throw.
            if (comEx.Message.Contains(COM_EX_NOT_VALID_INDEX))
                throw new ArgumentException(string.Format("Index '{0}' is not valid", key), comEx);
            throw comEx;
        }

        /// <summary>
        /// Counts consecutive non-empty cells from the array's first cell, reading BlockSize cells
        /// per COM call instead of one at a time; block i starts at info.Column + BlockSize*i.
        /// Example: start column 3 and the 5th cell of block 0 empty gives j = 5 and (3 + 5 - 1) -
        /// 3 = 4.
        /// </summary>
        private int CountHorizontal(XArrayInfo info)
        {
            var i = 0;
            try
            {
                do
                {
                    // Only the block's start column moves; info itself stays at the array's first
                    // cell, so the final count is measured from there.
                    var _info = new XArrayInfo(info.Name, info.Row, info.Column + BlockSize*i, XOrientation.Horizontal);
                    Excel.Range range = sheet[_info.Range(), _info.ToRange(BlockSize)];
                    // Excel returns a multi-cell range's values as a 1-based object[,], so a
                    // one-row block is row 1, columns 1 to BlockSize, and empty cells come back as
                    // null.
                    var valueArray = (object[,]) range.Value;
                    for (var j = 1; j <= BlockSize; j++)
                    {
                        var cell = valueArray[1, j];
                        if (cell != null)
                            continue;
                        // The offset of the first empty cell from the array start equals the
                        // number of filled cells; an empty first cell gives 0.
                        return (_info.Column + j - 1) - info.Column;
                    }
                    // All BlockSize cells were filled, so the scan moves to the next block; a full
                    // first block followed by an empty first cell in block 1 gives (col + 100 + 1
                    // - 1) - col = 100.
                    ++i;
                } while (info.Column + (BlockSize*i + 1) <= int.MaxValue);
            }
            catch (COMException ex)
            {
                Dispose();
                // Always throws, so this path never reaches the return below.
                ThrowComException(info.Name, ex);
            }
            // Reached only if the loop condition ends the scan without an empty cell having been
            // found.
            return int.MaxValue;
        }

        /// <summary>
        /// Vertical counterpart of CountHorizontal: each block spans BlockSize rows starting at
        /// info.Row + BlockSize*i, and the result is the row offset of the first empty cell, e.g.
        /// start row 2 with the first empty cell at row 9 gives (2 + 8 - 1) - 2 = 7.
        /// </summary>
        private int CountVertical(XArrayInfo info)
        {
            var i = 0;
            try
            {
                do
                {
                    var _info = new XArrayInfo(info.Name, info.Row + BlockSize*i, info.Column, XOrientation.Vertical);
                    Excel.Range range = sheet[_info.Range(), _info.ToRange(BlockSize)];
                    var valueArray = (object[,]) range.Value;
                    for (var j = 1; j <= BlockSize; j++)
                    {
                        // Cells of a one-column block sit at [j, 1] in the 1-based array.
                        var cell = valueArray[j, 1];
                        if (cell != null)
                            continue;
                        return (_info.Row + j - 1) - info.Row;
                    }
                    ++i;
                } while (info.Row + (BlockSize*i + 1) <= int.MaxValue);
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(info.Name, ex);
            }
            return int.MaxValue;
        }

        /// <summary>
        ///     Releases acopled objects and does not parse directly unmanaged ones
        /// </summary>
        private void Dispose(bool disposing)
        {
            // With disposing true it also drops Book and Name and empties Info; the COM reference
            // is released in both cases, and setting sheet to null keeps a second call from
            // releasing it twice.
            if (disposing)
            {
                Name = null;
                Book = null;
                if (Info != null)
                {
                    Info.Clear();
                    Info = null;
                }
            }
            if (sheet != null)
            {
                // Decrements the runtime-callable wrapper's reference count so Excel can free the
                // worksheet object.
                Marshal.ReleaseComObject(sheet);
                sheet = null;
            }
        }

        /// <summary>
        /// Returns a position the caller may change without touching Info: XArrayInfo entries are
        /// cloned, other entries are wrapped in a new XArrayInfo, and an unknown key gives null.
        /// WriteArray relies on this when it adds its offset to Row or Column.
        /// </summary>
        private XArrayInfo GetArrayInfo(string key)
        {
            var value = Info.FirstOrDefault(x => x.Name.Equals(key));
            return value != null ? value is XArrayInfo ? (value as XArrayInfo).Clone() as XArrayInfo : new XArrayInfo(value) : null;
        }

        /// <summary>
        /// Matrix counterpart of GetArrayInfo, except that an unknown key disposes the sheet and
        /// throws NotSupportedException instead of returning null.
        /// </summary>
        private XMatrixInfo MatrixInfo(string key)
        {
            var value = Info.FirstOrDefault(x => x.Name.Equals(key));
            if (value == null)
            {
                Dispose();
                throw new NotSupportedException(string.Format("The key '{0}' must be defined", key));
            }
            return value is XMatrixInfo ? (value as XMatrixInfo).Clone() as XMatrixInfo : new XMatrixInfo(value);
        }

        public DateTime ReadDateTime(string key)
        {
            // Unboxes the raw cell value, so the cell must hold a date; an empty cell throws
            // NullReferenceException and any other type throws InvalidCastException.
            return (DateTime) ReadCell(key);
        }

        public double ReadDouble(string key)
        {
            // Excel hands back numeric cells as double, so only a number cell unboxes here; an
            // empty cell throws NullReferenceException.
            return (double) ReadCell(key);
        }

        public int ReadInt(string key)
        {
            // The cast truncates toward zero: a cell holding 3.7 gives 3 and -3.7 gives -3.
            return (int) ReadDouble(key);
        }

        public List<DateTime> ReadListDateTime(string key, int size)
        {
            // Every cell must hold a date; the first empty one throws ApplicationException, which
            // the COMException handler does not catch, so the object is not disposed.
            return ReadArray<DateTime>(key, size);
        }

        /// <summary>
        /// Renders each date cell with the given format string as a StringManualValue; empty cells
        /// become NullValue and anything else a BadValue holding its text. The list gets one item
        /// per cell read, and an unknown key returns null.
        /// </summary>
        public List<IValue> ReadListDateValue(string key, int size, string format)
        {
            var result = new List<IValue>(size);
            try
            {
                InitializeSheet();
                var info = GetArrayInfo(key);
                if (info == null)
                    return null;
                // The whole array is fetched in one COM call spanning size cells from the key's
                // start; vertical arrays come back as [i, 1], horizontal ones as [1, j].
                Excel.Range range = sheet[info.Range(), info.ToRange(size)];
                var valueArray = (object[,]) range.Value;
                if (info.Orientation == XOrientation.Vertical)
                    for (var i = 1; i <= size; i++)
                    {
                        AddData(format, result, valueArray[i, 1]);
                    }
                else
                    for (var j = 1; j <= size; j++)
                    {
                        AddData(format, result, valueArray[1, j]);
                    }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        public List<double> ReadListDouble(string key, int size)
        {
            // Every cell must hold a number; an empty one throws ApplicationException naming its
            // 1-based position.
            return ReadArray<double>(key, size);
        }

        /// <summary>
        /// Tolerant numeric read: numbers become DecimalManualValue, empty cells NullValue, and
        /// text or other values BadValue, so one odd cell does not abort the read as it would in
        /// ReadListDouble. An unknown key returns null.
        /// </summary>
        public List<IValue> ReadListIDecimalValue(string key, int size)
        {
            var result = new List<IValue>(size);
            try
            {
                InitializeSheet();
                var info = GetArrayInfo(key);
                if (info == null)
                    return null;
                Excel.Range range = sheet[info.Range(), info.ToRange(size)];
                var valueArray = (object[,]) range.Value;
                if (info.Orientation == XOrientation.Vertical)
                    for (var i = 1; i <= size; i++)
                    {
                        AddDecimalValue(result, valueArray[i, 1]);
                    }
                else
                    for (var j = 1; j <= size; j++)
                    {
                        AddDecimalValue(result, valueArray[1, j]);
                    }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        public List<int> ReadListInt(string key, int size)
        {
            // Reads as double, then truncates each item toward zero, as ReadInt does.
            return ReadArray<double>(key, size).Select(x => (int) x).ToList();
        }

        /// <summary>
        /// Reads a managed impletentation of a string IValue
        /// </summary>
        /// <param name="key">A key of a XSheet address</param>
        /// <param name="size">Size of the array to read</param>
        /// <returns>The managed impletentation of a string IValue</returns>
        public List<IValue> ReadListIStringValue(string key, int size)
        {
            // Numbers and text both become StringManualValue; empty cells give NullValue, and
            // other types such as booleans or dates give BadValue. An unknown key returns null.
            var result = new List<IValue>(size);
            try
            {
                InitializeSheet();
                var info = GetArrayInfo(key);
                if (info == null)
                    return null;
                Excel.Range range = sheet[info.Range(), info.ToRange(size)];
                var valueArray = (object[,]) range.Value;
                if (info.Orientation == XOrientation.Vertical)
                    for (var i = 1; i <= size; i++)
                    {
                        AddIStringValue(result, valueArray[i, 1]);
                    }
                else
                    for (var j = 1; j <= size; j++)
                    {
                        AddIStringValue(result, valueArray[1, j]);
                    }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        /// <summary>
        /// Keeps each cell's kind: numbers become DecimalManualValue, booleans BoolManualValue,
        /// empty cells NullValue, and everything else, dates included, StringManualValue with its
        /// ToString text. An unknown key returns null.
        /// </summary>
        public List<IValue> ReadListIValue(string key, int size)
        {
            var result = new List<IValue>(size);
            try
            {
                InitializeSheet();
                var info = GetArrayInfo(key);
                if (info == null)
                    return null;
                Excel.Range range = sheet[info.Range(), info.ToRange(size)];
                var valueArray = (object[,]) range.Value;
                if (info.Orientation == XOrientation.Vertical)
                    for (var i = 1; i <= size; i++)
                    {
                        AddIValue(result, valueArray[i, 1]);
                    }
                else
                    for (var j = 1; j <= size; j++)
                    {
                        AddIValue(result, valueArray[1, j]);
                    }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        public List<IValue> ReadListIValue(string key, int size, string unit)
        {
            var result = ReadListIValue(key, size);
            // Each item is a separate object created per cell, so the parallel Unit assignments
            // touch distinct items; ForAll finishes before the list is returned.
            result.AsParallel().ForAll(x =>x.Unit = unit);
            return result;
        }

        /// <summary>
        /// Plain text read: every cell, numbers included, becomes its Convert.ToString text using
        /// the current culture.
        /// </summary>
        public List<string> ReadListString(string key, int size)
        {
            var result = new List<string>(size);
            try
            {
                InitializeSheet();
                var info = GetArrayInfo(key);
                Excel.Range range = sheet[info.Range(), info.ToRange(size)];
                var valueArray = (object[,]) range.Value;
                // An empty cell reads as an empty string.
                if (info.Orientation == XOrientation.Vertical)
                    for (var i = 1; i <= size; i++)
                        result.Add(System.Convert.ToString(valueArray[i, 1]));
                else
                    for (var j = 1; j <= size; j++)
                        result.Add(System.Convert.ToString(valueArray[1, j]));
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        public List<List<DateTime>> ReadMatrixDateTime(string key, int numRows, int numColumns)
        {
            // Each of the numRows × numColumns cells must hold a date; the first empty one throws
            // ApplicationException.
            return ReadMatrix<DateTime>(key, numRows, numColumns);
        }

        public List<List<double>> ReadMatrixDouble(string key, int numRows, int numColumns)
        {
            // Every cell must be a number, read as double; rows form the outer list.
            return ReadMatrix<double>(key, numRows, numColumns);
        }

        public List<List<int>> ReadMatrixInt(string key, int numRows, int numColumns)
        {
            // Numbers arrive as double; same truncation as ReadInt, applied to each item.
            return ReadMatrix<double>(key, numRows, numColumns).Select(x => x.Select(y => (int) y).ToList()).ToList();
        }

        /// <summary>
        /// Reads a numRows × numColumns block from the matrix origin into row lists. Unlike the
        /// array reads, an empty cell becomes a BadValue with the text Empty value rather than
        /// NullValue; numbers become DecimalManualValue and anything else a BadValue with its text.
        /// </summary>
        public List<List<IValue>> ReadMatrixIValue(string key, int numRows, int numColumns)
        {
            var result = new List<List<IValue>>(numRows);
            try
            {
                InitializeSheet();
                var info = MatrixInfo(key);
                Excel.Range range = sheet[info.Range(), info.ToRange(numRows, numColumns)];
                var valueArray = (object[,]) range.Value;

                for (var i = 1; i <= numRows; i++)
                {
                    result.Add(new List<IValue>(numColumns));
                    for (var j = 1; j <= numColumns; j++)
                    {
                        // valueArray is 1-based, so cell [i, j] lands in result[i - 1] at position
                        // j - 1.
                        object data = valueArray[i, j];
                        if (data == null)
                            result[i - 1].Add(new BadValue("Empty value"));
                        else if (data is double)
                            result[i - 1].Add(new DecimalManualValue((double) data));
                        else
                            result[i - 1].Add(new BadValue(data.ToString()));
                    }
                }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        /// <summary>
        /// Reads a rectangular matrix defined by matrix info keyword
        /// </summary>
        /// <param name="key">Keyword to identify subrang in wide sheet</param>
        /// <param name="numRows">Amount of rows matrix will read</param>
        /// <param name="numColumns">Amount of columns matrix will read</param>
        /// <param name="unit">Matrix common metric unit</param>
        public List<List<IValue>> ReadMatrixIValue(string key, int numRows, int numColumns, string unit)
        {
            var result = ReadMatrixIValue(key, numRows, numColumns);
            // Each cell item is its own object, so the nested parallel loops set Unit without two
            // threads touching one item.
            result.AsParallel().ForAll(x => x.AsParallel().ForAll(y=> y.Unit = unit));
            return result;
        }

        /// <summary>
        /// Every cell in the numRows × numColumns block becomes its Convert.ToString text, row by
        /// row.
        /// </summary>
        public List<List<string>> ReadMatrixString(string key, int numRows, int numColumns)
        {
            var result = new List<List<string>>(numRows);
            try
            {
                InitializeSheet();
                var info = MatrixInfo(key);
                Excel.Range range = sheet[info.Range(), info.ToRange(numRows, numColumns)];
                var valueArray = (object[,]) range.Value;
                for (var i = 1; i <= numRows; i++)
                {
                    result.Add(new List<string>(numColumns));
                    // An empty cell reads as an empty string.
                    for (var j = 1; j <= numColumns; j++)
                        result[i - 1].Add(System.Convert.ToString(valueArray[i, j]));
                }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        public string ReadString(string key)
        {
            // A number cell throws InvalidCastException here because Excel returns it as double;
            // an empty cell gives null.
            return (string) ReadCell(key);
        }

        public IValue ReadValue(string key)
        {
            // Same mapping as ReadListIDecimalValue for one cell: number to DecimalManualValue,
            // empty to NullValue, anything else to BadValue with its text.
            var value = ReadCell(key);
            if (value is double)
                return new DecimalManualValue((double) value);
            if (value == null)
                return new NullValue();
            return new BadValue(value.ToString());
        }
        /// <summary>
        /// Reads by 1-based row and column directly, bypassing Info, with the same mapping as
        /// ReadValue(key). COM errors are not caught here, so they propagate without disposing the
        /// object.
        /// </summary>
        public IValue ReadValue(int row,int column)
        {
            InitializeSheet();

            Excel.Range range = sheet.Cells[row, column];
            var value = range.Value;
            if (value is double)
                return new DecimalManualValue((double)value);
            if (value == null)
                return new NullValue();
            return new BadValue(value.ToString());
        }
        /// <summary>
        /// Excel returns date-formatted cells as DateTime, so only those are formatted; plain
        /// numbers and text become BadValue with their own text.
        /// </summary>
        private static void AddData(string format, List<IValue> result, object data)
        {
            if (data == null)
            {
                result.Add(new NullValue());
                return;
            }
            if (data is DateTime)
            {
                result.Add(new StringManualValue(((DateTime) data).ToString(format)));
                return;
            }
            result.Add(new BadValue(data.ToString()));
        }

        /// <summary>
        /// Only a boxed double counts as a number; any other non-null value, such as a string
        /// holding digits, becomes BadValue.
        /// </summary>
        private static void AddDecimalValue(List<IValue> result, object data)
        {
            if (data == null)
            {
                result.Add(new NullValue());
                return;
            }
            if (data is double)
            {
                result.Add(new DecimalManualValue((double) data));
                return;
            }
            result.Add(new BadValue(data.ToString()));
        }

        /// <summary>
        /// Auxiliary function to create manual IStringValue items
        /// </summary>
        private static void AddIStringValue(List<IValue> result, object data)
        {
            if (data == null)
            {
                result.Add(new NullValue());
            }
            else if (data is double)
            {
                // Numbers are turned into text with Converter.NumberFormat, so numeric header
                // cells can still name arrays in the Autodetect methods.
                result.Add(new StringManualValue(((double)data).ToString(Converter.NumberFormat)));
            }
            else if (data is int)
            {
                result.Add(new StringManualValue(((int)data).ToString(Converter.NumberFormat)));
            }
            else if (data is string)
            {
                result.Add(new StringManualValue(data.ToString()));
            }
            else
            {
                result.Add(new BadValue(data.ToString()));
            }
        }

        /// <summary>
        /// Never produces BadValue: anything that is not null, a double or a bool is kept as text.
        /// </summary>
        private static void AddIValue(List<IValue> result, object data)
        {
            if (data == null)
            {
                result.Add(new NullValue());
            }
            else if (data is double)
            {
                result.Add(new DecimalManualValue((double)data));
            }
            else if (data is bool)
            {
                result.Add(new BoolManualValue((bool)data));
            }
            else
            {
                result.Add(new StringManualValue(data.ToString()));
            }
        }

        /// <summary>
        ///     Reads an array into a list. This approach can improve the access to Excel book
        /// </summary>
        /// <param name="key">Key of the array</param>
        /// <param name="size">Number of items of the array</param>
        /// <returns>An enumerable</returns>
        private List<T> ReadArray<T>(string key, int size)
        {
            var result = new List<T>(size);
            try
            {
                InitializeSheet();
                var info = GetArrayInfo(key);
                // Each item is unboxed to T, so T must match what Excel returns exactly, e.g.
                // double for numbers, or an InvalidCastException follows.
                Excel.Range range = sheet[info.Range(), info.ToRange(size)];
                var valueArray = (object[,]) range.Value;
                if (info.Orientation == XOrientation.Vertical)
                    for (var i = 1; i <= size; i++)
                    {
                        // An empty cell stops the read with ApplicationException naming its
                        // 1-based index; it is not a COMException, so the object is not disposed.
                        if (valueArray[i, 1] != null)
                            result.Add((T) valueArray[i, 1]);
                        else
                            throw new ApplicationException(string.Format("Error retrieving file number {0}.", i));
                    }
                else
                    for (var i = 1; i <= size; i++)
                        if (valueArray[1, i] != null)
                            result.Add((T) valueArray[1, i]);
                        else
                            throw new ApplicationException(string.Format("Error retrieving column number {0}.", i));
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        /// <summary>
        /// Returns the raw Value of the key's cell, or null for an empty cell; the typed Read
        /// methods cast this result.
        /// </summary>
        private object ReadCell(string key)
        {
            try
            {
                InitializeSheet();
                Excel.Range range = GetRange(key);
                return range.Value;
            }
            catch (COMException ex)
            {
                Dispose();
                return ThrowComException(key, ex);
            }
        }

        /// <summary>
        /// Matrix counterpart of ReadArray: reads the block in one COM call and unboxes each cell
        /// to T; an empty cell throws ApplicationException giving its 1-based row and column.
        /// </summary>
        private List<List<T>> ReadMatrix<T>(string key, int numRows, int numColumns)
        {
            var result = new List<List<T>>(numRows);
            try
            {
                InitializeSheet();
                var info = MatrixInfo(key);
                Excel.Range range = sheet[info.Range(), info.ToRange(numRows, numColumns)];
                var valueArray = (object[,]) range.Value;
                for (var i = 1; i <= numRows; i++)
                {
                    result.Add(new List<T>(numColumns));
                    for (var j = 1; j <= numColumns; j++)
                        if (valueArray[i, j] != null)
                            result[i - 1].Add((T) valueArray[i, j]);
                        else
                            throw new ApplicationException(string.Format("Error retrieving file number {0}, {1}.", i,
                                                                         j));
                }
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
            return result;
        }

        public void Write(string key, int value)
        {
            // Each scalar Write stores the value in the key's cell and then sets its number
            // format; integers use IntegerCellFormat, so Excel shows no decimals.
            WriteCell(key, value, IntegerCellFormat);
        }

        public void Write(string key, bool value)
        {
            WriteCell(key, value, GeneralCellFormat);
        }

        public void Write(string key, double value)
        {
            // DecimalCellFormat shows two decimals with grouping, e.g. 1234.5 displays as 1,234.50
            // while the cell keeps the full value.
            WriteCell(key, value, DecimalCellFormat);
        }

        public void Write(string key, string value)
        {
            WriteCell(key, value, GeneralCellFormat);
        }

        public void Write(string key, DateTime value)
        {
            WriteCell(key, value, DateCellFormat);
        }

        /// <summary>
        /// Dispatches on the value's interface in a fixed order, decimal, string, then bool, so a
        /// value implementing several goes to the first match; any other IValue writes its
        /// StateInfo text.
        /// </summary>
        public void Write(string key, IValue value)
        {
            if (value is IDecimalValue)
            {
                Write(key, ((IDecimalValue) value).Value);
            }
            else if (value is IStringValue)
            {
                Write(key, ((IStringValue)value).Value);
            }
            else if (value is IBoolValue)
            {
                Write(key, ((IBoolValue)value).Value);
            }
            else
            {
                Write(key, value.StateInfo);
            }
        }

        /// <summary>
        /// Writes nullable numbers as one block: a null item leaves its cell empty, and the whole
        /// block gets DecimalCellFormat. An unknown key returns without writing.
        /// </summary>
        public void Write(string key, IEnumerable<double?> collection)
        {
            var list = collection.ToList();
            var size = list.Count;
            var info = GetArrayInfo(key);
            if (info == null)
                return;
            object[,] array;
            if (info.Orientation == XOrientation.Vertical)
            {
                array = new object[size, 1];
                // Each index writes its own slot, so the parallel fill needs no locking.
                Parallel.For(0, size, index =>
                {
                    var number = list[index];
                    array[index, 0] = number != null ? (object) number.Value : null;
                });
            }
            else
            {
                array = new object[1, size];
                Parallel.For(0, size, index =>
                {
                    var number = list[index];
                    array[0, index] = number != null ? (object) number.Value : null;
                });
            }
            try
            {
                InitializeSheet();
                // The target spans size cells from the key's start in the key's orientation,
                // matching the array's shape, so one assignment of Value fills them all.
                var range = sheet[info.Range(), info.ToRange(size)];
                if (info.Orientation == XOrientation.Vertical)
                    range.get_Resize(size, 1);
                else
                    range.get_Resize(1, size);
                range.Value = array;
                range.NumberFormat = DecimalCellFormat;
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
        }

        public void Write(string key, double[] collection)
        {
            // Each collection overload maps its element type to one number format and hands off to
            // WriteArray.
            WriteArray(key, collection.ToList(), DecimalCellFormat);
        }

        public void Write(string key, List<double> collection)
        {
            WriteArray(key, collection, DecimalCellFormat);
        }

        public void Write(string key, IEnumerable<double> collection)
        {
            // ToList makes the call bind to the List<double> overload, not back to this one; the
            // other IEnumerable overloads work the same way.
            Write(key, collection.ToList());
        }

        public void Write(string key, List<int> collection)
        {
            WriteArray(key, collection, IntegerCellFormat);
        }

        public void Write(string key, IEnumerable<int> collection)
        {
            Write(key, collection.ToList());
        }

        public void Write(string key, List<string> collection)
        {
            WriteArray(key, collection, GeneralCellFormat);
        }

        public void Write(string key, IEnumerable<string> collection)
        {
            Write(key, collection.ToList());
        }

        public void Write(string key, List<DateTime> collection)
        {
            WriteArray(key, collection, DateCellFormat);
        }

        public void Write(string key, IEnumerable<DateTime> collection)
        {
            Write(key, collection.ToList());
        }

        public void Write(string key, List<IValue> collection)
        {
            // Goes through the run-splitting path, so a mixed list is written as a sequence of
            // typed blocks.
            Write(key, collection, false);
        }

        public void Write(string key, IEnumerable<IValue> collection)
        {
            Write(key, collection.ToList());
        }

        private static List<List<IValue>> SplitCollection(List<IValue> collection)
        {
            if (collection.Count == 0)
                throw new ArgumentException("There are no elements");
            var result = new List<List<IValue>>();
            var preResult = new List<IValue>();
            var state = collection[0].IsGood();
            var type = collection[0].GetType();
            foreach (var item in collection)
            {
                // Starts a new run each time IsGood() or the item's type changes. Example: good,
                // good, bad, good gives [[good, good], [bad], [good]], and a number, a text and a
                // number give three runs. An empty collection throws ArgumentException rather
                // than returning no runs.
                if (item.IsGood() != state || item.GetType() != type)
                {
                    result.Add(preResult);
                    preResult = new List<IValue>();
                    state = item.IsGood();
                    type = item.GetType();
                }
                preResult.Add(item);
            }
            // Adds the last run, which the loop never closes itself.
            result.Add(preResult);
            return result;
        }

        private void Write(string key, List<IValue> collection, bool isSafe)
        {
            var lists = SplitCollection(collection);
            // Counts the items already written, so each run starts right after the previous one.
            var offset = 0;
            foreach (var list in lists)
            {
                // The first item decides the type of the whole run, and every item in the run is
                // cast to that type; SplitCollection keeps each run to one type. Runs that are not
                // good write their StateInfo text.
                if (list[0] is IDecimalValue)
                {
                    WriteArray(key, list.Select(x => (double) x.Value).ToList(), DecimalCellFormat, isSafe, offset);
                }
                else if (list[0] is IStringValue)
                {
                    WriteArray(key, list.Select(x => (string) x.Value).ToList(), GeneralCellFormat, isSafe, offset);
                }
                else if (list[0] is IBoolValue)
                {
                    WriteArray(key, list.Select(x => (bool) x.Value).ToList(), GeneralCellFormat, isSafe, offset);
                }
                else
                {
                    WriteArray(key, list.Select(x => x.StateInfo).ToList(), GeneralCellFormat, isSafe, offset);
                }
                // Example: runs of 3 decimals and then 2 strings write the decimals at offsets 0
                // to 2 with DecimalCellFormat and the strings at offsets 3 to 4 with
                // GeneralCellFormat.
                offset += list.Count;
            }
        }

        /// <summary>
        /// Writes a list as one block starting offset cells past the key's start along the key's
        /// orientation, then applies format to that block. An unknown key returns without writing.
        /// </summary>
        private void WriteArray<T>(string key, List<T> collection, string format, bool isSafe = false, int offset = 0)
        {
            var size = collection.Count;
            var info = GetArrayInfo(key);
            if (info == null)
                return;
            object[,] array;
            if (info.Orientation == XOrientation.Vertical)
            {
                // Shifting is possible because GetArrayInfo returned a copy; the entry in Info
                // keeps its original row.
                info.Row += offset;
                array = new object[size, 1];
                Parallel.For(0, size, index =>
                {
                    array[index, 0] = collection[index];
                });
            }
            else
            {
                info.Column += offset;
                array = new object[1, size];
                Parallel.For(0, size, index =>
                {
                    array[0, index] = collection[index];
                });
            }
            try
            {
                InitializeSheet();
                var range = sheet[info.Range(), info.ToRange(size)];
                if (info.Orientation == XOrientation.Vertical)
                    range.get_Resize(size, 1);
                else
                    range.get_Resize(1, size);
                range.Value = array;
                range.NumberFormat = format;
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
        }

        /// <summary>
        /// Writes one value and its number format to the key's cell; if GetRange gives null,
        /// nothing is written and no error is raised.
        /// </summary>
        private void WriteCell(string key, object value, string format)
        {
            try
            {
                InitializeSheet();
                Excel.Range range = GetRange(key);
                if (range == null)
                    return;
                range.Value = value;
                range.NumberFormat = format;
            }
            catch (COMException ex)
            {
                Dispose();
                ThrowComException(key, ex);
            }
        }
    }
}

#endregion
