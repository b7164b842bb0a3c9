/*
 * A pane for one weather document's table that also accepts CSV pasted from the clipboard. The
 * constructor binds a WeatherViewModel that holds the document's DataTable, builds a content id
 * from the document path, sets the title and registers the paste binding. A paste turns the
 * clipboard's comma-separated-value text into a semicolon-separated CSVBook and passes it to
 * Model.Parse, which writes it into the table starting at the selected row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RentaRa.View.Pane;
using RalteTra.CSV;
using BaseModel.Document;
using UserInterface.ViewModel;
using DrasaVanUI.BitmapFrame;
using System.Windows.Input;
using RentaRa.Structures;
using DrasaVan.Commands;
using System.Diagnostics;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for WeatherPane.xaml
    /// </summary>
    public partial class WeatherPane : UserControl, IPaneView
    {

        #region Properties
        public string ContentId
        {
            get; 
            private set;
        }

        public ImageSource IconSource { get; private set; }

        public bool IsActive { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// This is a direct cast, valid because the constructor sets a WeatherViewModel before the
        /// paste binding exists.
        /// </summary>
        public WeatherViewModel Model
        {
            get { return (WeatherViewModel)DataContext; }
        }

        public IPaneModel ModelBase
        {
            get { return DataContext as IPaneModel; }
        }

        public PanelViewState State { get; set; }

        public string Title { get; set; }

        object IPaneView.ToolTip
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }
        #endregion

        #region Constructors
        public WeatherPane(WeatherDocument doc)
        {
            InitializeComponent();
            DataContext = new WeatherViewModel(this, doc);
            // The id carries the document path, for example "WeatherPane_" followed by the file
            // path, so panes for different files differ and two panes for the same file share an
            // id.
            ContentId = string.Format("{0}_{1}", GetType().Name, doc.FullPath);

            Title = ApplicationResources.Properties.Resources.WeatherPane_Title;

            RegisterCommandPaste();
        }
        #endregion

        #region Receiver of commands

        private void RegisterCommandPaste()
        {
            var commandBinding = new CommandBinding( 
                ApplicationCommands.Paste,
                delegate(object sender, ExecutedRoutedEventArgs args)
                    {
                        // Without CSV data on the clipboard the paste does nothing.
                        if (!Clipboard.GetDataObject().GetDataPresent(DataFormats.CommaSeparatedValue))
                            return;

                        using (var sr = new System.IO.StringReader(
                                            Clipboard.GetDataObject().GetData(DataFormats.CommaSeparatedValue).ToString()))
                        {
                            try
                            {
                                // The text goes through ASCII, so any non-ASCII character becomes
                                // '?', and cells are split at ";".
                                using (var csvBook = new CSVBook(System.Text.Encoding.ASCII.GetBytes(sr.ReadToEnd()), ";"))
                                {
                                    Model.Parse(csvBook);
                                }
                            }
                            catch (FormatException ex)
                            {
                                // FormatException comes from Parse, either from a number that
                                // cannot be parsed or from a column type that Paste does not
                                // support. It is traced and then rethrown with the original as the
                                // inner exception.
                                Trace.WriteLine("The data from the clipboard has a wrong format.", "Error");
                                throw new ApplicationException("The data from the clipboard has a wrong format.", ex);
                            }
                        }
                    });
            // The binding belongs to this pane, so a paste goes into the table of the pane where
            // the user pastes.
            CommandBindings.Add(commandBinding);
        }
        #endregion
 
    }
}
