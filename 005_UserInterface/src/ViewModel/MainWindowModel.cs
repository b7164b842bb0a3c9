/*
 * Drives the main window: it keeps the docked panes in two lists, visible and hidden, and moves
 * panes between them according to each pane's State whenever UpdateDocuments or the dock's close
 * event runs. User actions arrive as named ICommands that are registered lazily in the Commands
 * registry. Many of them wrap a ProjectExplorerHandler call between setting a busy cursor and
 * taskbar progress and clearing them again. Others forward by name to whichever pane is active.
 * The constructor fixes the setup order: store the window, build the pane lists and the close
 * handler, then create the handler and the initial editor, simulation and curve-list panes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using RentaRa.View.Pane;
using DrasaVan;
using DrasaVan.Application;
using DrasaVanUI.View;
using DrasaVanUI.ViewModel;
using ApplicationResources.Properties;
using AvalonDock;
using BaseModel.Authentication;
using BaseModel.Document;
using UserInterface.View;
using UserInterface.ViewModel.Handler;
using Resources = ApplicationResources.Properties.Resources;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// Is created once per MainWindow. Every pane lookup goes through FirstOrDefault, so a pane is
    /// found whether it is currently visible or hidden.
    /// </summary>
    public class MainWindowModel : ViewModelBase
    {
        #region ViewProperties

        #region Properties

        #region ActiveDocument

        /// <summary>
        /// Backing field for ActiveDocument; it is null until a pane is activated.
        /// </summary>
        private IPaneView _activeDocument;

        /// <summary>
        /// The setter has no equality check, so every assignment, even of the same pane, raises
        /// PropertyChanged and then ActiveDocumentChanged. The constructor hooks
        /// ActiveDocumentChanged to refresh the Is...Pane properties.
        /// </summary>
        public IPaneView ActiveDocument
        {
            get { return _activeDocument; }
            set
            {
                _activeDocument = value;
                OnPropertyChanged("ActiveDocument");
                if (ActiveDocumentChanged != null)
                {
                    ActiveDocumentChanged(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised after the PropertyChanged notification for ActiveDocument. Sender is this model
        /// and the args are always empty.
        /// </summary>
        public event EventHandler ActiveDocumentChanged;

        #endregion

        #region Documents

        /// <summary>
        /// Panes that are shown in the dock. Only InitializeDocking replaces the instance;
        /// afterwards panes move in and out of it.
        /// </summary>
        public ObservableCollection<IPaneView> Documents { get; private set; }

        /// <summary>
        /// Panes that are kept alive but not shown. UpdateDocuments moves a pane back to Documents
        /// once its State is Document again.
        /// </summary>
        public ObservableCollection<IPaneView> HiddenDocuments { get; private set; }

        /// <summary>
        /// Searches Documents first and HiddenDocuments only on a miss, so a visible match wins
        /// over a hidden one. It returns null when neither list has a match.
        /// </summary>
        public IPaneView FirstOrDefault(Func<IPaneView, bool> predicate)
        {
            var foundItem = Documents.FirstOrDefault(predicate);

            if (foundItem == null)
                foundItem = HiddenDocuments.FirstOrDefault(predicate);

            return foundItem;
        }

        /// <summary>
        /// Must run after View is assigned, because it reads View.dockManager. It must also run
        /// before anything touches Documents or HiddenDocuments, since it creates both lists.
        /// </summary>
        private void InitializeDocking()
        {
            if (View == null || View.dockManager == null) throw new NullReferenceException("Error initializing docking system");

            HiddenDocuments = new ObservableCollection<IPaneView>();
            Documents = new ObservableCollection<IPaneView>();

            // Panes closed through the dock's own UI are routed into DocumentClosed, which files
            // or disposes them.
            View.dockManager.DocumentClosed += DockManager_DocumentClosed;
        }

        /// <summary>
        /// Reconciles both lists with each pane's State. Each query is copied with ToList before
        /// the ForEach, because removing from an ObservableCollection while it is being enumerated
        /// throws. A pane restored from hidden is appended at the end of Documents and does not get
        /// its earlier position back.
        /// </summary>
        public void UpdateDocuments()
        {
            // Visible panes now marked Hidden move to HiddenDocuments; they are not disposed.
            Documents.Where(x => x.State == PanelViewState.Hidden).ToList()
                .ForEach(x => { Documents.Remove(x); HiddenDocuments.Add(x); });

            // Hidden panes whose State is back to Document return to Documents. This is the path
            // ToVisible relies on.
            HiddenDocuments.Where(x => x.State == PanelViewState.Document).ToList()
                .ForEach(x => { Documents.Add(x); HiddenDocuments.Remove(x); });

            // Visible panes marked Closed are disposed when they implement IDisposable, then
            // dropped.
            Documents.Where(x => x.State == PanelViewState.Closed).ToList()
                .ForEach(x => { if (x is IDisposable) ((IDisposable)x).Dispose(); Documents.Remove(x); });

            // The same disposal runs for hidden panes marked Closed, so no closed pane stays in
            // either list.
            HiddenDocuments.Where(x => x.State == PanelViewState.Closed).ToList()
                .ForEach(x => { if (x is IDisposable) ((IDisposable)x).Dispose(); HiddenDocuments.Remove(x); });
        }

        #endregion

        #region EditorViewModel

        /// <summary>
        /// Finds the pane whose ContentId equals the text "EditorPane" in either list, so the
        /// editor model stays reachable while its pane is hidden. The result is null if no pane
        /// matches or if the match is not an EditorPane.
        /// </summary>
        public EditorViewModel Editor
        {
            get
            {
                var editorPane = FirstOrDefault(x => x.ContentId == typeof(EditorPane).Name) as EditorPane;

                return editorPane != null ? editorPane.Model : null;
            }
        }

        /// <summary>
        /// Keeps at least one of the three charts checked. Setting false only goes through when
        /// chart 2 or 3 is still checked. PropertyChanged is raised even when the change is
        /// refused, so a bound toggle rereads the value. Example: only chart 1 is checked and the
        /// user unchecks it; Editor keeps true and the toggle shows checked again.
        /// </summary>
        public bool IsCheckedChart1
        {
            get { return Editor.IsCheckedChart1; }
            set
            {
                if (value)
                    Editor.IsCheckedChart1 = value;
                else if (IsCheckedChart2 || IsCheckedChart3)
                    Editor.IsCheckedChart1 = value;

                OnPropertyChanged("IsCheckedChart1");
            }
        }

        /// <summary>
        /// Same rule as IsCheckedChart1: chart 2 can only be cleared while chart 1 or 3 stays
        /// checked.
        /// </summary>
        public bool IsCheckedChart2
        {
            get { return Editor.IsCheckedChart2; }
            set
            {
                if (value)
                    Editor.IsCheckedChart2 = value;
                else if (IsCheckedChart1 || IsCheckedChart3)
                    Editor.IsCheckedChart2 = value;

                OnPropertyChanged("IsCheckedChart2");
            }
        }

        /// <summary>
        /// Same rule again: chart 3 can only be cleared while chart 1 or 2 stays checked.
        /// </summary>
        public bool IsCheckedChart3
        {
            get { return Editor.IsCheckedChart3; }
            set
            {
                if (value)
                    Editor.IsCheckedChart3 = value;
                else if (IsCheckedChart1 || IsCheckedChart2)
                    Editor.IsCheckedChart3 = value;

                OnPropertyChanged("IsCheckedChart3");
            }
        }

        /// <summary>
        /// True only when the active pane's ContentId is "EditorPane". Its name starts with "Is"
        /// and ends with "Pane", so the constructor's handler raises its change notification on
        /// every ActiveDocument assignment.
        /// </summary>
        public bool IsSelectedEditorPane
        {
            get
            {
                return ActiveDocument != null && ActiveDocument.ContentId == typeof(EditorPane).Name;
            }
        }

        #endregion

        /// <summary>
        /// Created in the constructor. Its Root is handed to the simulation pane.
        /// </summary>
        public Plant Plant { get; private set; }

        /// <summary>
        /// Is bound to the taskbar progress. Commands set it to Indeterminate while they run and
        /// back to None afterwards.
        /// </summary>
        public TaskbarItemProgressState ProgressState
        {
            get { return _progressState; }
            set
            {
                _progressState = value;
                OnPropertyChanged("ProgressState");
            }
        }

        /// <summary>
        /// Clamps the value to the range 0 to 1 before storing it. For example, 1.5 is stored as 1,
        /// -0.2 as 0, and 0.4 unchanged. Notification fires in every case.
        /// </summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (value > 1)
                    _progressValue = 1;
                else if (value < 0)
                    _progressValue = 0;
                else
                    _progressValue = value;

                OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Is created in the constructor before the editor pane, which takes it as an argument.
        /// Most context-menu commands delegate to it.
        /// </summary>
        public ProjectExplorerHandler ProjectHandler { get; private set; }

        /// <summary>
        /// Only switches the window cursor and raises no PropertyChanged: Working shows
        /// AppStarting, Busy shows Wait, and any other value sets null so the window falls back to
        /// its default cursor. View must already be set.
        /// </summary>
        public ApplicationStateType State
        {
            get { return _state; }
            set
            {
                _state = value;
                switch (value)
                {
                    case ApplicationStateType.Working:
                        View.Cursor = Cursors.AppStarting;
                        break;
                    case ApplicationStateType.Busy:
                        View.Cursor = Cursors.Wait;
                        break;
                    default:
                        View.Cursor = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, with no equality check.
        /// </summary>
        public ITreeNode ProjectExplorerSelectedItem
        {
            get { return _projectExplorerSelectedItem; }
            set
            {
                _projectExplorerSelectedItem = value;
                OnPropertyChanged("ProjectExplorerSelectedItem");
            }
        }

        /// <summary>
        /// Is computed once by GetUserLabel during construction. It has no change notification, so
        /// it does not follow later settings changes.
        /// </summary>
        public string UserLabel { get; private set; }

        /// <summary>
        /// Is read again on every access. Nothing in this class raises a change notification for
        /// it.
        /// </summary>
        public string Version
        {
            get
            {
                return ApplicationVersion.ShortVersion();
            }
        }

        /// <summary>
        /// The window this model was built for. InitializeDocking and State both depend on it being
        /// non-null.
        /// </summary>
        public MainWindow View { get; private set; }

        #endregion

        #region Solution

        /// <summary>
        /// Reads through to the handler on every access, so it always reflects the handler's
        /// current solution. No notification is raised here when that solution changes.
        /// </summary>
        public SolutionDocument Solution
        {
            get { return ProjectHandler.Solution; }
        }

        #endregion

        #endregion

        #region ViewCommands

        #region AboutBoxCommand

        /// <summary>
        /// Registers the delegate under its name on first access; later reads return the same
        /// ICommand from the registry. Every lambda-based command below follows this pattern.
        /// </summary>
        public ICommand AboutBoxCommand
        {
            get
            {
                if (!Commands.Contains("AboutBoxCommand"))
                    Commands.Add("AboutBoxCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        // Reuses an existing About pane, even one that is hidden, so repeated
                        // clicks never stack up copies; a hidden one is shown again.
                        var openedDocument = FirstOrDefault(x => x.ContentId == typeof(AboutPane).Name);
                        // Only when no About pane exists anywhere is a new one created. It is
                        // added to Documents, and ToVisible then sets its State.
                        if (openedDocument == null)
                        {
                            openedDocument = new AboutPane();
                            Documents.Add(openedDocument);
                        }

                        // Sets the pane's State to Document, moves it out of the hidden list if
                        // needed, and makes it the active document.
                        ToVisible(openedDocument.ContentId);

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["AboutBoxCommand"];
            }
        }

        #endregion

        #region CheckOperationalStrategySizeCommand

        /// <summary>
        /// Has no logic of its own. It forwards to the active pane's command of the same name
        /// through SendCommand.
        /// </summary>
        public ICommand CheckOperationalStrategySizeCommand
        {
            get { return SendCommand("CheckOperationalStrategySizeCommand"); }
        }

        #endregion

        #region CloseCommand

        /// <summary>
        /// Asks the application to shut down. The State and progress resets after Shutdown still
        /// run as ordinary statements in this handler.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (!Commands.Contains("CloseCommand"))
                    Commands.Add("CloseCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        Application.Current.Shutdown();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["CloseCommand"];
            }
        }

        #endregion

        #region CloseProjectCommand

        /// <summary>
        /// Like the other handler-backed commands, the busy cursor and indeterminate progress cover
        /// only the synchronous part of the handler call.
        /// </summary>
        public ICommand CloseProjectCommand
        {
            get
            {
                if (!Commands.Contains("CloseProjectCommand"))
                    Commands.Add("CloseProjectCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.CloseProject();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["CloseProjectCommand"];
            }
        }

        #endregion

        #region ContextMenuOperationalStrategy_DeleteCommand

        /// <summary>
        /// Wraps ProjectHandler.DeleteOperationalStrategy in the busy cursor and progress. Which
        /// item is affected is decided by the handler, not by the command parameter, which is
        /// ignored.
        /// </summary>
        public ICommand ContextMenuOperationalStrategy_DeleteCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuOperationalStrategy_DeleteCommand"))
                    Commands.Add("ContextMenuOperationalStrategy_DeleteCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.DeleteOperationalStrategy();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuOperationalStrategy_DeleteCommand"];
            }
        }

        #endregion

        #region ContextMenuOperationalStrategy_ExportCommand

        /// <summary>
        /// Delegates the export to the handler; param is not used.
        /// </summary>
        public ICommand ContextMenuOperationalStrategy_ExportCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuOperationalStrategy_ExportCommand"))
                    Commands.Add("ContextMenuOperationalStrategy_ExportCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ExportOperationalStrategy();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuOperationalStrategy_ExportCommand"];
            }
        }

        #endregion

        #region ContextMenuOperationalStrategy_ViewCommand

        /// <summary>
        /// Delegates viewing the strategy to the handler between the busy and idle states.
        /// </summary>
        public ICommand ContextMenuOperationalStrategy_ViewCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuOperationalStrategy_ViewCommand"))
                    Commands.Add("ContextMenuOperationalStrategy_ViewCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ViewOperationalStrategy();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuOperationalStrategy_ViewCommand"];
            }
        }

        #endregion

        #region ContextMenuOutput_ExportCommand

        /// <summary>
        /// Delegates the output export to the handler.
        /// </summary>
        public ICommand ContextMenuOutput_ExportCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuOutput_ExportCommand"))
                    Commands.Add("ContextMenuOutput_ExportCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ExportOutput();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuOutput_ExportCommand"];
            }
        }

        #endregion

        #region ContextMenuOutput_OpenCommand

        /// <summary>
        /// Delegates to ShowTableDataControl on the handler; param is not used.
        /// </summary>
        public ICommand ContextMenuOutput_OpenCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuOutput_OpenCommand"))
                    Commands.Add("ContextMenuOutput_OpenCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ShowTableDataControl();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });
                return Commands["ContextMenuOutput_OpenCommand"];
            }
        }

        #endregion

        #region ContextMenuOutput_ViewExternalCommand

        /// <summary>
        /// Delegates to the handler's external-view action.
        /// </summary>
        public ICommand ContextMenuOutput_ViewExternalCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuOutput_ViewExternalCommand"))
                    Commands.Add("ContextMenuOutput_ViewExternalCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ExternalViewOutput();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuOutput_ViewExternalCommand"];
            }
        }

        #endregion

        #region ContextMenuProject_PropertiesCommand

        /// <summary>
        /// Delegates to the handler to show the project properties.
        /// </summary>
        public ICommand ContextMenuProject_PropertiesCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuProject_PropertiesCommand"))
                    Commands.Add("ContextMenuProject_PropertiesCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ShowProjectProperties();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });
                return Commands["ContextMenuProject_PropertiesCommand"];
            }
        }

        #endregion

        #region ContextMenuResult_DeleteCommand

        /// <summary>
        /// Delegates result deletion to the handler.
        /// </summary>
        public ICommand ContextMenuResult_DeleteCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuResult_DeleteCommand"))
                    Commands.Add("ContextMenuResult_DeleteCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.DeleteResult();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuResult_DeleteCommand"];
            }
        }

        #endregion

        #region ContextMenuResult_SummaryOfDailyResultsCommand

        /// <summary>
        /// Delegates to the handler to show the summary of daily results.
        /// </summary>
        public ICommand ContextMenuResult_SummaryOfDailyResultsCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuResult_SummaryOfDailyResultsCommand"))
                    Commands.Add("ContextMenuResult_SummaryOfDailyResultsCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ShowSummaryOfDailyResults();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuResult_SummaryOfDailyResultsCommand"];
            }
        }

        #endregion

        #region ContextMenuSolution_CollapseAllCommand

        /// <summary>
        /// Delegates to the handler to collapse the project tree.
        /// </summary>
        public ICommand ContextMenuSolution_CollapseAllCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuSolution_CollapseAllCommand"))
                    Commands.Add("ContextMenuSolution_CollapseAllCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.CollapseAll();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuSolution_CollapseAllCommand"];
            }
        }

        #endregion

        #region ContextMenuSolution_ExpandAllCommand

        /// <summary>
        /// Delegates to the handler to expand the project tree.
        /// </summary>
        public ICommand ContextMenuSolution_ExpandAllCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuSolution_ExpandAllCommand"))
                    Commands.Add("ContextMenuSolution_ExpandAllCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ExpandAll();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuSolution_ExpandAllCommand"];
            }
        }

        #endregion

        #region ContextMenuWeather_DeleteCommand

        /// <summary>
        /// Delegates weather deletion to the handler.
        /// </summary>
        public ICommand ContextMenuWeather_DeleteCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuWeather_DeleteCommand"))
                    Commands.Add("ContextMenuWeather_DeleteCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.DeleteWeather();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuWeather_DeleteCommand"];
            }
        }

        #endregion

        #region ContextMenuWeather_EditCommand

        /// <summary>
        /// Delegates weather editing to the handler.
        /// </summary>
        public ICommand ContextMenuWeather_EditCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuWeather_EditCommand"))
                    Commands.Add("ContextMenuWeather_EditCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.EditWeather();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuWeather_EditCommand"];
            }
        }

        #endregion

        #region ContextMenuWeather_ExportCommand

        /// <summary>
        /// Delegates weather export to the handler.
        /// </summary>
        public ICommand ContextMenuWeather_ExportCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuWeather_ExportCommand"))
                    Commands.Add("ContextMenuWeather_ExportCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ExportWeather();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuWeather_ExportCommand"];
            }
        }

        #endregion

        #region ContextMenuWeather_ViewCommand

        /// <summary>
        /// Delegates weather viewing to the handler.
        /// </summary>
        public ICommand ContextMenuWeather_ViewCommand
        {
            get
            {
                if (!Commands.Contains("ContextMenuWeather_ViewCommand"))
                    Commands.Add("ContextMenuWeather_ViewCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.ViewWeather();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ContextMenuWeather_ViewCommand"];
            }
        }

        #endregion

        #region HideAllDocumentsCommand

        /// <summary>
        /// Closes every visible pane through its own model's CloseCommand. Hidden panes are not
        /// touched.
        /// </summary>
        public ICommand HideAllDocumentsCommand
        {
            get
            {
                if (!Commands.Contains("HideAllDocumentsCommand"))
                    Commands.Add("HideAllDocumentsCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        // The first UpdateDocuments files away panes already marked Hidden or
                        // Closed, so their CloseCommand is not run a second time.
                        UpdateDocuments();
                        // The snapshot from ToList keeps the loop stable even if a pane's
                        // CloseCommand changes the collections.
                        Documents.ToList().ForEach(x =>
                                                       {
                                                           x.ModelBase.Commands.Run("CloseCommand", null);
                                                       });
                        // The second UpdateDocuments moves each pane to the hidden list or
                        // disposes it, according to the State its CloseCommand left behind.
                        UpdateDocuments();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["HideAllDocumentsCommand"];
            }
        }

        #endregion

        #region LogOutCommand

        /// <summary>
        /// Shows a modal yes/no box and does nothing unless the user confirms. It never touches the
        /// progress or State properties.
        /// </summary>
        public ICommand LogOutCommand
        {
            get
            {
                if (!Commands.Contains("LogOutCommand"))
                    Commands.Add("LogOutCommand", param =>
                    {
                        var mbox = new CustomYesNoMessageBox(string.Format("{0} - {1}", Resources.Title, Resources.LogOutCommand_Title),
                                                             Resources.LogOutCommand_Message, MessageBoxImage.Question);
                        if (mbox.ShowDialog())
                        {
                            // Resetting the settings happens before a new instance of the current
                            // executable is launched and before this process shuts down.
                            CustomSettings.GetInstance().Reset();

                            Process.Start(Environment.ProcessPath);
                            Application.Current.Shutdown();
                        }
                    });

                return Commands["LogOutCommand"];
            }
        }

        #endregion

        #region OpenFileWithWizard

        /// <summary>
        /// Shows the wizard modally. The handler creates a project file only when the wizard
        /// reports IsFinished, so a cancelled wizard leaves the current project unchanged.
        /// </summary>
        public ICommand OpenFileWithWizard
        {
            get
            {
                if (!Commands.Contains("OpenFileWithWizard"))
                    Commands.Add("OpenFileWithWizard", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        var view = new OpenFileWizard();
                        view.ShowDialog();

                        if (view.Model.IsFinished)
                        {
                            ProjectHandler.CreateProjectFile(view.Model.WeatherDocument, view.Model.WeatherPath,
                                                              view.Model.OperationalStrategyDocument, view.Model.OperationalStrategyPath);
                        }

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });
                return Commands["OpenFileWithWizard"];
            }
        }

        #endregion

        #region OpenProjectFileCommand

        /// <summary>
        /// Delegates the open action to the handler between the busy and idle states.
        /// </summary>
        public ICommand OpenProjectFileCommand
        {
            get
            {
                if (!Commands.Contains("OpenProjectFileCommand"))
                    Commands.Add("OpenProjectFileCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.OpenProjectFile();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });
                return Commands["OpenProjectFileCommand"];
            }
        }

        #endregion

        #region RunTrnsysCommand

        /// <summary>
        /// Delegates to the handler's run action. The idle state returns as soon as that call
        /// returns.
        /// </summary>
        public ICommand RunTrnsysCommand
        {
            get
            {
                if (!Commands.Contains("RunTrnsysCommand"))
                    Commands.Add("RunTrnsysCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.RunTrnsysAction();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["RunTrnsysCommand"];
            }
        }

        #endregion

        #region SaveAsProjectCommand

        /// <summary>
        /// Passes true to SaveProject, whereas SaveProjectCommand passes false; the handler decides
        /// what the flag does.
        /// </summary>
        public ICommand SaveAsProjectCommand
        {
            get
            {
                if (!Commands.Contains("SaveAsProjectCommand"))
                    Commands.Add("SaveAsProjectCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.SaveProject(true);

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["SaveAsProjectCommand"];
            }
        }

        #endregion

        #region SaveProjectCommand

        /// <summary>
        /// Passes false to SaveProject.
        /// </summary>
        public ICommand SaveProjectCommand
        {
            get
            {
                if (!Commands.Contains("SaveProjectCommand"))
                    Commands.Add("SaveProjectCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ProjectHandler.SaveProject(false);

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["SaveProjectCommand"];
            }
        }

        #endregion

        #region SettingsGrphDumpedEnergyCommand

        /// <summary>
        /// Forwards to the active pane's command of the same name.
        /// </summary>
        public ICommand SettingsGrphDumpedEnergyCommand
        {
            get { return SendCommand("SettingsGrphDumpedEnergyCommand"); }
        }

        #endregion

        #region SettingsGrphElectricalOutputCommand

        /// <summary>
        /// Forwards to the active pane's command of the same name.
        /// </summary>
        public ICommand SettingsGrphElectricalOutputCommand
        {
            get { return SendCommand("SettingsGrphElectricalOutputCommand"); }
        }

        #endregion

        #region SettingsGrphOperationModeCommand

        /// <summary>
        /// Forwards to the active pane's command of the same name.
        /// </summary>
        public ICommand SettingsGrphOperationModeCommand
        {
            get { return SendCommand("SettingsGrphOperationModeCommand"); }
        }

        #endregion

        #region ShowCurveListCommand

        /// <summary>
        /// Only reveals an existing pane whose ContentId is "CurveListControl". Unlike the About
        /// command, it creates nothing when no such pane is found.
        /// </summary>
        public ICommand ShowCurveListCommand
        {
            get
            {
                if (!Commands.Contains("ShowCurveListCommand"))
                    Commands.Add("ShowCurveListCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ToVisible(typeof(CurveListControl).Name);

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ShowCurveListCommand"];
            }
        }

        #endregion

        #region ShowEditorCommand

        /// <summary>
        /// Reveals and activates the editor pane the constructor created, if it is still in either
        /// list.
        /// </summary>
        public ICommand ShowEditorCommand
        {
            get
            {
                if (!Commands.Contains("ShowEditorCommand"))
                    Commands.Add("ShowEditorCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ToVisible(typeof(EditorPane).Name);

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ShowEditorCommand"];
            }
        }

        #endregion

        #region ShowSimulationOptionsCommand

        /// <summary>
        /// Reveals and activates the simulation pane the constructor created, if it is still in
        /// either list.
        /// </summary>
        public ICommand ShowSimulationOptionsCommand
        {
            get
            {
                if (!Commands.Contains("ShowSimulationOptionsCommand"))
                    Commands.Add("ShowSimulationOptionsCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        ToVisible(typeof(SimulationPane).Name);

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["ShowSimulationOptionsCommand"];
            }
        }

        #endregion

        #region ToogleChartsVisibilityCommand

        /// <summary>
        /// Forwards under this exact spelling, which must match the command name registered on the
        /// pane's model.
        /// </summary>
        public ICommand ToogleChartsVisibilityCommand
        {
            get { return SendCommand("ToogleChartsVisibilityCommand"); }
        }

        #endregion

        #region VisibilityGraphCommand

        /// <summary>
        /// Forwards to the active pane's command of the same name.
        /// </summary>
        public ICommand VisibilityGraphCommand
        {
            get { return SendCommand("VisibilityGraphCommand"); }
        }

        #endregion

        #region WindowSelectorCommand

        /// <summary>
        /// Passes this model to the dialog and waits for the dialog to close before restoring the
        /// idle state.
        /// </summary>
        public ICommand WindowSelectorCommand
        {
            get
            {
                if (!Commands.Contains("WindowSelectorCommand"))
                    Commands.Add("WindowSelectorCommand", param =>
                    {
                        ProgressState = TaskbarItemProgressState.Indeterminate;
                        State = ApplicationStateType.Working;

                        var winSelector = new WindowSelectorDialog(this);
                        winSelector.ShowDialog();

                        State = ApplicationStateType.Default;
                        ProgressState = TaskbarItemProgressState.None;
                    });

                return Commands["WindowSelectorCommand"];
            }
        }

        #endregion

        #region ZoomCommand

        /// <summary>
        /// Forwards, with its parameter, to the active pane's command of the same name.
        /// </summary>
        public ICommand ZoomCommand
        {
            get { return SendCommand("ZoomCommand"); }
        }

        #endregion

        #region ZoomOutAllCommand

        /// <summary>
        /// Forwards to the active pane's command of the same name.
        /// </summary>
        public ICommand ZoomOutAllCommand
        {
            get { return SendCommand("ZoomOutAllCommand"); }
        }

        #endregion

        #region Utils

        /// <summary>
        /// The id is both the registry key here and the command name on the pane's model.
        /// ActiveDocument is read when the command executes, not when it is registered, so one
        /// ICommand always targets the pane that is active at that moment. With no active pane it
        /// does nothing, and the result of Run is ignored.
        /// </summary>
        private ICommand SendCommand(string id)
        {
            if (!Commands.Contains(id))
                Commands.Add(id, param =>
                {
                    if (ActiveDocument != null)
                        ActiveDocument.ModelBase.Commands.Run(id, param);
                });

            return Commands[id];
        }

        /// <summary>
        /// The order matters: State is set first, then UpdateDocuments pulls a hidden pane back
        /// into Documents, and only then does the pane become active. Example: a hidden curve list
        /// is moved to the end of Documents and then activated. If no pane has this ContentId,
        /// nothing happens.
        /// </summary>
        private void ToVisible(string contentId)
        {
            var foundItem = FirstOrDefault(x => x.ContentId == contentId);

            if (foundItem != null)
            {
                foundItem.State = PanelViewState.Document;
                UpdateDocuments();
                ActiveDocument = foundItem;
            }
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// View is assigned before InitializeDocking, which reads it. The pane lists exist before
        /// any pane is added, and ProjectHandler exists before the editor pane that takes it.
        /// </summary>
        public MainWindowModel(MainWindow mainWindow)
        {
            View = mainWindow;
            Plant = new Plant();
            UserLabel = GetUserLabel();

            InitializeDocking();

            // Raises change notifications for every public property whose name starts with "Is"
            // and ends with "Pane", found by reflection, such as IsSelectedEditorPane. New
            // properties that follow this naming refresh automatically, while IsCheckedChart1 and
            // its siblings are not included.
            ActiveDocumentChanged += (sender, e) =>
                                         {
                                             var properties = from p in GetType().GetProperties()
                                                              select p.Name;

                                             foreach (var item in from p in properties
                                                                  where p.StartsWith("Is") && p.EndsWith("Pane")
                                                                  select p)
                                             {
                                                 OnPropertyChanged(item);
                                             }
                                         };

            ProjectHandler = new ProjectExplorerHandler(this);

            // open initial documents
            var editorPane = new EditorPane(ProjectHandler);
            Documents.Add(editorPane);

            // The simulation pane is given the same Root object that Plant holds.
            var simulationPane = new SimulationPane() { Root = Plant.Root };
            Documents.Add(simulationPane);

            // The curve list receives the editor pane's Model, so both panes work on one shared
            // model instance.
            Documents.Add(new CurveListControl(editorPane.Model));
        }

        /// <summary>
        /// Builds a UserReader from the user_config resource and the ASCII text of a second
        /// resource. It then looks up the user by the stored name and password and returns that
        /// user's Label.
        /// </summary>
        private string GetUserLabel()
        {
            var customSettings = CustomSettings.GetInstance();
            var rd = new UserReader(Resources.user_config, System.Text.Encoding.ASCII.GetString(Resources.magic_key));

            return rd.GetUser(customSettings.UserName, customSettings.UserPass).Label;
        }

        #endregion

        #region Privates

        /// <summary>
        /// Backing fields for the properties above; each setter writes one of them before raising
        /// its notification.
        /// </summary>
        private TaskbarItemProgressState _progressState;
        private double _progressValue;
        private ApplicationStateType _state;
        private ITreeNode _projectExplorerSelectedItem;

        /// <summary>
        /// Disposes every IDisposable pane in both lists, then clears each list and sets it to
        /// null. After this call, FirstOrDefault, UpdateDocuments and DocumentClosed cannot run
        /// without throwing.
        /// </summary>
        private void DisposeDocking()
        {
            if (HiddenDocuments != null)
            {
                HiddenDocuments.OfType<IDisposable>().ToList().ForEach(x => x.Dispose()); HiddenDocuments.Clear(); HiddenDocuments = null;
            }

            if (Documents != null)
            {
                Documents.OfType<IDisposable>().ToList().ForEach(x => x.Dispose()); Documents.Clear(); Documents = null;
            }
        }

        /// <summary>
        /// Only content that is an IPaneView is handled. Any other closed content is ignored.
        /// </summary>
        private void DockManager_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            if (e.Document.Content is IPaneView)
                DocumentClosed(e.Document.Content as IPaneView);
        }

        /// <summary>
        /// Acts only on panes that are in Documents. A hidden or unknown pane does nothing, because
        /// IndexOf returns -1.
        /// </summary>
        private void DocumentClosed(IPaneView document)
        {
            var idx = Documents.IndexOf(document);
            if (idx >= 0)
            {
                #region Any attached DataContext calls to CloseCommand

                // The pane's model is taken from the DataContext. Panes that are not
                // FrameworkElements, or have no IPaneModel there, skip the close step and are
                // filed by their current State.
                var element = document as FrameworkElement;
                if (element != null)
                {
                    var model = element.DataContext as IPaneModel;
                    if (model != null)
                    {
                        // When Run returns false, the failure is only written to Trace and the
                        // filing below still happens.
                        if (!model.Commands.Run("CloseCommand", null))
                            Trace.WriteLine("CloseCommand not executed in " + document.Title);
                    }
                }

                #endregion

                // In MVVM pattern, the closing action must be done by Command Events, but it can not be
                // here because the document is already closed. On document closed event, MVVM recomends to
                // add state for the element that is been closed.

                Documents.RemoveAt(idx);
                // The pane is removed first, then filed by the State its model left. Document puts
                // it back at the same index, Hidden moves it to HiddenDocuments, and any other
                // State disposes it. Example: a pane at index 2 whose State stays Document is
                // reinserted at index 2.
                switch (document.State)
                {
                    case PanelViewState.Document:
                        Documents.Insert(idx, document);
                        break;
                    case PanelViewState.Hidden:
                        HiddenDocuments.Add(document);
                        break;
                    default:
                        if (document is IDisposable) ((IDisposable)document).Dispose();
                        break;
                }
            }
        }

        #endregion
    }
}
