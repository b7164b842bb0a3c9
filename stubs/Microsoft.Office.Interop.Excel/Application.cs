// Stand-in for Excel, a host program that can't be had here. It keeps workbooks in memory,
// and where a workbook is opened or saved it reads and writes the cells in a plain text form
// of its own (see Workbook). It runs no macros.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Stand-in for Excel's application: the open workbooks.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }

        public void Quit()
        {
            Workbooks.Close();
        }

        /// <summary>
        /// Macros are Excel's own code; the stand-in has none to run.
        /// </summary>
        public object Run(string macro, params object[] arguments)
        {
            throw new NotSupportedException(string.Format("The Excel stand-in can't run the macro '{0}'.", macro));
        }
    }

    /// <summary>
    /// Stand-in for Excel's collection of open workbooks.
    /// </summary>
    public class Workbooks : List<Workbook>
    {
        private readonly Application application;

        public Workbooks(Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// A new workbook with one empty sheet.
        /// </summary>
        public Workbook Add()
        {
            var workbook = new Workbook(application, null);
            workbook.Worksheets.Add();
            Add(workbook);
            return workbook;
        }

        public Workbook Open(string fileName)
        {
            var workbook = new Workbook(application, fileName);
            workbook.Load();
            Add(workbook);
            return workbook;
        }

        public void Close()
        {
            foreach (var workbook in ToArray())
            {
                workbook.Close();
            }
        }
    }

    /// <summary>
    /// Stand-in for a sheet's visibility states, with Excel's values.
    /// </summary>
    public enum XlSheetVisibility
    {
        xlSheetVisible = -1,

        xlSheetHidden = 0,

        xlSheetVeryHidden = 2
    }
}
