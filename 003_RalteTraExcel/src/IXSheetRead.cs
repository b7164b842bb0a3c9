/*
 * Contract for reading typed data from a sheet by string key. It reads single values, lists of a
 * given size and matrices of given row and column counts, with IValue variants.
 */
using System;
using System.Collections.Generic;
using DrasaVan.Values;

namespace RalteTra.Excel
{
    public interface IXSheetRead
    {
        DateTime ReadDateTime(string key);

        double ReadDouble(string key);

        int ReadInt(string key);

        List<DateTime> ReadListDateTime(string key, int size);

        /// <summary>
        /// The format string comes with the date values read; its use is up to each implementation.
        /// </summary>
        List<IValue> ReadListDateValue(string key, int size, string format);

        List<double> ReadListDouble(string key, int size);

        List<int> ReadListInt(string key, int size);

        List<IValue> ReadListIStringValue(string key, int size);

        List<IValue> ReadListIValue(string key, int size);

        /// <summary>
        /// This overload adds a unit string for the IValue items it reads.
        /// </summary>
        List<IValue> ReadListIValue(string key, int size, string unit);

        List<string> ReadListString(string key, int size);

        List<List<DateTime>> ReadMatrixDateTime(string key, int numRows, int numColumns);

        List<List<double>> ReadMatrixDouble(string key, int numRows, int numColumns);

        List<List<int>> ReadMatrixInt(string key, int numRows, int numColumns);

        List<List<IValue>> ReadMatrixIValue(string key, int numRows, int numColumns);

        List<List<IValue>> ReadMatrixIValue(string key, int numRows, int numColumns, string unit);

        List<List<string>> ReadMatrixString(string key, int numRows, int numColumns);

        string ReadString(string key);

        IValue ReadValue(string key);

        /// <summary>
        /// This is the only read addressed by row and column numbers instead of a key.
        /// </summary>
        IValue ReadValue(int row, int column);
    }
}
