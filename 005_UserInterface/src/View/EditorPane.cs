/*
 * Code-behind for an editor pane: it exposes the properties that IPaneView asks for, binds to an
 * EditorViewModel built from the project handler, and accepts CSV data pasted from the clipboard.
 * A paste reads the clipboard's comma-separated-value text, turns it into a semicolon-separated
 * CSVBook and hands it to Model.Parse. Because the data context is set before the binding is
 * registered, Model is always an EditorViewModel when the paste handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RentaRa.Structures;
using RentaRa.View.Pane;
using DrasaVan.Commands;
using DrasaVan.Converters;
using UserInterface.ViewModel;
using ZedGraphAdaptor;
using DrasaVanUI.BitmapFrame;
using System.Diagnostics;
using System.Windows.Input;
using RalteTra.CSV;
using UserInterface.ViewModel.Handler;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for EditorPane.xaml
    /// </summary>
    public partial class EditorPane : UserControl, IPaneView
    {
        #region Properties
        /// <summary>
        /// The type name is the same for every instance, so all editor panes report one content id.
        /// </summary>
        public string ContentId
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// This always gives "EditorPane", even from a subclass, while ContentId follows the
        /// runtime type.
        /// </summary>
        public string DocumentId
        {
            get { return typeof (EditorPane).Name; }
        }

        public ImageSource IconSource { get; private set; }

        public bool IsActive { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// This is a direct cast, so it throws if the data context is replaced by something other
        /// than an EditorViewModel.
        /// </summary>
        public EditorViewModel Model
        {
            get { return (EditorViewModel)DataContext; }
        }

        /// <summary>
        /// This returns null instead of throwing when the data context is not an IPaneModel.
        /// </summary>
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

        #region Constructor
        /// <summary>
        /// The view model gets this pane and the project handler. The paste binding is added
        /// last, after the model exists.
        /// </summary>
        public EditorPane(ProjectExplorerHandler projectHandler)
        {
            InitializeComponent();

            /**********
             * Data Context
             */
            DataContext = new EditorViewModel(this, projectHandler);

            //Title
            Title = ApplicationResources.Properties.Resources.EditorControl_Title;

            //Icon
            IconSource = BitmapFrameExtension.Resize(
                ImageConverter.ToImageSourceFromResource(
                    "ApplicationResources", 
                    "Resources/solutionexplorer_32.png"), 
                20, 
                20,
                0);

            //Commands
            RegisterCommandPaste();
        }
        #endregion

        #region Receiver of commands
        /// <summary>
        /// Register all command bindings
        /// </summary>
        private void RegisterCommandPaste()
        {
            var commandBinding = new CommandBinding(
                ApplicationCommands.Paste,
                delegate(object sender, ExecutedRoutedEventArgs args)
                {
                    // A paste with no CSV data on the clipboard is ignored, and the event is left
                    // unhandled.
                    if (!Clipboard.GetDataObject().GetDataPresent(DataFormats.CommaSeparatedValue))
                        return;

                    using (var sr = new System.IO.StringReader(
                                        Clipboard.GetDataObject().GetData(DataFormats.CommaSeparatedValue).ToString()))
                    {
                        try
                        {
                            // The text is turned into ASCII bytes, so any non-ASCII character
                            // reaches the book as '?', and cells are split at ";".
                            using (var csvBook = new CSVBook(System.Text.Encoding.ASCII.GetBytes(sr.ReadToEnd()), ";"))
                            {
                                Model.Parse(csvBook);
                            }
                        }
                        catch (FormatException ex)
                        {
                            // The error is written to the trace log, which the main window shows,
                            // before it is rethrown with the FormatException kept as the inner
                            // exception.
                            Trace.WriteLine("The data from the clipboard has a wrong format.", "Error");
                            throw new ApplicationException("The data from the clipboard has a wrong format.", ex);
                        }
                    }
                });
            // The binding belongs to this pane, so a paste goes into this pane's model.
            CommandBindings.Add(commandBinding);
        }
        #endregion
    }
}
