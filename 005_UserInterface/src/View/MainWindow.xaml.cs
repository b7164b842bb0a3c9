/*
 * The main ribbon window. Its constructor checks authentication first and throws a
 * SecurityException if the user is not accepted; App catches that exception and shuts down. Only
 * after that check does it load the XAML, send Trace output into the application log list and set
 * a MainWindowModel as the data context. The command, context-menu and double-click handlers all
 * run named commands through Model.Commands, and closing the window ends the application.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Security;
using System.Windows;
using System.Windows.Input;
using RentaRa.View;
using DrasaVan.Application;
using DrasaVanUI.CodeBehind;
using UserInterface.View.ProjectExplorer;
using UserInterface.ViewModel;
using System.Diagnostics;
using System.Windows.Controls.Ribbon;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        #region Properties

        /// <summary>
        /// This is a direct cast, so it is only valid after the constructor has set the data
        /// context.
        /// </summary>
        private MainWindowModel Model
        {
            get { return (MainWindowModel)DataContext; }
        }
        #endregion

        #region Constructor

        public MainWindow() 

        {
            #region Authentification

            var authenticationDialog = new AuthenticationDialog();

            // The dialog is shown only when it does not already report acceptance on creation, and
            // it is checked a second time after it closes.
            if (!authenticationDialog.IsAccepted)
            {
                authenticationDialog.ShowDialog();

                if (!authenticationDialog.IsAccepted)
                {
                    throw new SecurityException("The user was not authenticated.");
                }
            }

            #endregion

            // This comes after the authentication check, so no window content is built for a
            // rejected user.
            InitializeComponent();

            #region Initialization of application log

            // Activate process
            Trace.AutoFlush = true;

            // Route trace messages to the log
            var messages = new ObservableCollection<string>();
            // The listener is given the window's Dispatcher together with the collection that is
            // bound as the log's ItemsSource below.
            Trace.Listeners.Add(new ObservableTraceListener(messages, Dispatcher));
            applicationLog.ItemsSource = messages;

            #endregion

            RibbonWindowService.FixMaximizedWindowTitle(this);

            /**********
             * Main window model
             */
            DataContext = new MainWindowModel(this);
        }

        #endregion

        #region Receiver of Commands

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only string parameters run. The parameter is the command name from CommandParameter
            // in the XAML, for example "RunTrnsysCommand". The event is marked handled only
            // when Run returns true.
            if (e.Parameter as string != null)
                if (Model.Commands.Run(e.Parameter as string, null))
                    e.Handled = true;
        }

        /// <summary>
        /// With no selected node, every item is collapsed. Otherwise an item stays visible only
        /// when its Tag equals the node's Type.
        /// </summary>
        private void NodeContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Only the items of the selected node's kind are offered.
            var node = Model.ProjectExplorerSelectedItem;
            foreach (var item in ((System.Windows.Controls.ContextMenu)sender).Items.OfType<System.Windows.Controls.MenuItem>())
                item.Visibility = node != null && node.Type.Equals(item.Tag) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A double-click in the project explorer opens the selected file through the named
        /// command; the event is marked handled only when the command ran.
        /// </summary>
        private void ProjectExplorer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Model.Commands.Run("OpenProjectFileCommand", null))
                e.Handled = true;
        }

        /// <summary>
        /// Shutdown ends the whole application, whatever other windows are still open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        #endregion
    }
}
