/*
 * The view model behind a weather pane. It holds the document's DataTable and the selected row,
 * and writes pasted CSV data into that table. Parse calls Paste starting at the selected row and
 * column 5, then raises a change for Data so bindings refresh. CloseCommand is created in Commands
 * the first time it is read; running it marks the pane closed and drops the references to the view
 * and to the data.
 */
using System;
using System.Data;
using System.Windows.Input;
using RentaRa.View.Pane;
using DrasaVan.Commands;
using DrasaVanUI.ViewModel;
using RalteTra.CSV;
using BaseModel.Document;
using UserInterface.View;
using System.Windows.Controls;

namespace UserInterface.ViewModel
{
    public class WeatherViewModel : ViewModelBase, IPaneModel
    {
        #region Fields

        /// <summary>
        /// The table row where a paste begins.
        /// </summary>
        private int _selectedIndex;
        private WeatherPane view;
 
        #endregion

        #region Commands
        public ICommand CloseCommand
        {
            get
            {
                // The command is added on the first read only, and every read returns the stored
                // instance.
                if (!Commands.Contains("CloseCommand"))
                    Commands.Add("CloseCommand",
                                 param =>
                                     {
                                         view.State = PanelViewState.Closed;
                                         // After closing, both the view and Data are null.
                                         view = null;
                                         Data = null;
                                     });
                return Commands["CloseCommand"];
            }
        } 
        #endregion

        #region Properties

        public DataTable Data
        {
            get;
            private set;
        }
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value;
            OnPropertyChanged("SelectedIndex");}
        }
       
        #endregion

        #region Constructors

        public WeatherViewModel(WeatherPane view, WeatherDocument doc)
        {
            this.view = view;
            Data = doc.Data;
        }
        #endregion

        #region Methods
        public void Parse(CSVBook book)
        {
            // Columns below 5 are never written by a paste.
            Paste(Data, SelectedIndex, book, 5);
            OnPropertyChanged("Data");
        }

        /// <summary>
        /// Writes the book into the table from the row selectedIndex and the column firstColumn.
        /// </summary>
        internal static void Paste(DataTable table, int selectedIndex, CSVBook book, int firstColumn)
        {
            var rows = table.Rows;
            var cols = table.Columns;
            // Rows that run past the table are dropped, not added: with 10 rows, selectedIndex 8
            // and a 5-row book, lastRowBook = min(10, 13) = 10, so only book rows 0 and 1 are
            // written.
            var lastRowBook = Math.Min(rows.Count, selectedIndex + book.Rows);
            // Book column j goes to table column j. Book columns below firstColumn are skipped,
            // not shifted: a 7-column book in a 9-column table with firstColumn 5 writes only
            // columns 5 and 6.
            var lastColBook = Math.Min(cols.Count, book.Columns);
            for (int i = selectedIndex; i < lastRowBook; i++)
            {
                for (int j = firstColumn; j < lastColBook; j++)
                {
                    // The book's row index is taken relative to the start row.
                    string str = book[i - selectedIndex, j];
                    // Read-only columns are skipped without error.
                    if (!cols[j].ReadOnly)
                    {
                        if (cols[j].DataType == typeof(double))
                        {
                            // A cell that does not parse throws a FormatException, and the cells
                            // already written before it stay in the table.
                            var value = double.Parse(str);
                            rows[i][j] = value;
                            continue;
                        }
                        if (cols[j].DataType == typeof(string))
                        {
                            rows[i][j] = str;
                            continue;
                        }
                        // Any column type other than double or string makes the whole paste fail
                        // here.
                        throw new FormatException("Clipboard wrong format: \"" + str + "\"");
                    }
                }
            }
        }
        #endregion
    }
}
