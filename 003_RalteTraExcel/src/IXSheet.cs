/*
 * Contract for one worksheet. It joins the read and write contracts with disposal, holds a
 * settable link back to its book and a visibility setting, and offers key-based header detection,
 * counting, lookup and deletion.
 */
using System;
using System.Collections.Generic;

namespace RalteTra.Excel
{
    public interface IXSheet : IXSheetRead, IXSheetWrite, IDisposable
    {
        IXBook Book { get; set; }

        HashSet<XCellInfo> Info { get; }

        string Name { get; }

        XVisibility Visibility { get; set; }

        void AutodetectHorizontalHeader(string headerKey, int row, int headerSize);

        void AutodetectVerticalHeader(string headerKey, int column, int headerSize);

        int Count(string key);

        void Delete(string key);

        void DeleteColumn(string key);

        void DeleteRow(string key);

        bool Contains(string key);
    }
}
