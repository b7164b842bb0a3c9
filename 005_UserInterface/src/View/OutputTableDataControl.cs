/*
 * A pane that shows an output document in a table. The constructor builds an
 * OutputTableDataViewModel from this view and the document. Table exposes the grid named _table in
 * the XAML to callers.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using RentaRa.View.Pane;
using RentaRa.Structures;
using BaseModel.Document;
using UserInterface.ViewModel;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for OutputTableDataControl.xaml
    /// </summary>
    public partial class OutputTableDataControl : UserControl, IPaneView
    {
        /// <summary>
        /// A new GUID is made on every read, so two reads never match, for example
        /// "OutputTableDataControl_" followed by a fresh GUID each time.
        /// </summary>
        public string ContentId
        {
            get { return String.Format("{0}_{1}", GetType().Name, Guid.NewGuid().ToString()); }
        }
        public ImageSource IconSource { get; set; }

        public bool IsActive { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// This returns null when the data context is not an IPaneModel.
        /// </summary>
        public IPaneModel ModelBase
        {
            get { return DataContext as IPaneModel; }
        }

        public PanelViewState State { get; set; }
       
        public DataGrid Table
        {
            get { return _table; }
        }

        public string Title { get; set; }

        object IPaneView.ToolTip
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }
        public OutputTableDataControl(OutputDocument doc)
        {
            InitializeComponent();
            DataContext = new OutputTableDataViewModel(this, doc);
        }
    }
}
