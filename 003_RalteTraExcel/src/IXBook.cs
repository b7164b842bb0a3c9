/*
 * Contract for a workbook wrapper: it enumerates its sheets and finds them by name, exposes the
 * interop workbook, runs macros, saves and closes, and is disposable.
 */
using System;
using System.Collections.Generic;
using Interop = Microsoft.Office.Interop.Excel;

namespace RalteTra.Excel
{
    public interface IXBook : IDisposable, IEnumerable<IXSheet>
    {
        Interop.Workbook Workbook { get; }

        IXSheet this[string name] { get; }

        bool Contains(string name);

        void LoadConfiguration(string configuration);

        void Remove(string name);

        void RunMacro(string name, IEnumerable<object> arguments);

        void SaveClose();
    }
}
