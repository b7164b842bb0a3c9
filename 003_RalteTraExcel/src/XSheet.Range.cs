using System.Linq;

namespace RalteTra.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    ///     The sheet and cell lookups of XSheet
    /// </summary>
    public partial class XSheet
    {
        /// <summary>
        ///     The first cell of the key; null when the key is not registered
        /// </summary>
        private Excel.Range GetRange(string key)
        {
            InitializeSheet();
            var info = Info.FirstOrDefault(x => x.Name == key);
            return info == null ? null : sheet[info.Range(), info.Range()];
        }

        /// <summary>
        ///     Takes the sheet named Name from the book, once
        /// </summary>
        private void InitializeSheet()
        {
            if (sheet == null)
                sheet = Book.Workbook.Worksheets[Name];
        }
    }
}
