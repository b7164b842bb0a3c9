/*
 * Pane view model that shows an OutputDocument as a read-only grid. It adds the grid's columns on
 * the view's Table and exposes the document's DataTable as Data for binding.
 */
using System.Data;
using System.Windows.Controls;
using System.Windows.Data;
using RentaRa.View.Pane;
using BaseModel.Document;
using UserInterface.View;

namespace UserInterface.ViewModel
{
    public class OutputTableDataViewModel : PaneModelBase
    {
        OutputTableDataControl view;

        public DataTable Data { get; private set; }


        public OutputTableDataViewModel(OutputTableDataControl view, OutputDocument doc) : base(view)
        {
            this.view = view;
            InitializeView(doc);
            Data = doc.Data;
        }

        private void InitializeView(OutputDocument doc)
        {
            // The leading column binds to a field named rownum, which the bound rows have to
            // provide.
            view.Table.Columns.Add(new DataGridTextColumn()
                                    {
                                        Header = "#",
                                        IsReadOnly = true,
                                        Binding = new Binding("rownum")
                                    });

            // Columns are paired by position: column i of doc.Data gives the binding key, and
            // Header[i] and Units[i] give the caption. Data and Units therefore need at least
            // Header.Count entries; for example, header "Temp" with unit "K" gives the caption
            // "Temp K".
            for (int i = 0, len = doc.Header.Count; i < len; i++)
            {
                string key = doc.Data.Columns[i].ColumnName;

                view.Table.Columns.Add(new DataGridTextColumn()
                                        {
                                            Header = string.Format("{0} {1}", doc.Header[i], doc.Units[i]),
                                            IsReadOnly = true,
                                            Binding = new Binding(key)
                                        });
            }
        }
    }
}
