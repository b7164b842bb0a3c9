/*
 * Handles the commands of the project explorer tree. These open, create, save and close projects
 * held in a shared SolutionDocument, delete or export a project's weather, operational strategy
 * and result, show data in document tabs or an external program, and run the simulation. Most
 * commands find the project that owns the selected tree node by walking up parent items from
 * Model.ProjectExplorerSelectedItem. A change is announced by raising "Solution" on the model,
 * which the constructor routes back to Refresh of the tree. A run goes from RunTrnsysAction
 * through RunTrnsys's checks to WorkerMethod on a progress dialog, and its outputs become the
 * project's new ResultDocument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrasaVan.Converters;
using RentaRa.View.Pane;
using DrasaVan.Tools;
using DrasaVanUI.BitmapFrame;
using DrasaVanUI.View;
using ApplicationResources.Properties;
using BaseModel.Document;
using BaseModel.Handler;
using BaseModel.IO;
using TrnsysParser;
using Microsoft.Win32;
using UserInterface.View;
using Resources = ApplicationResources.Properties.Resources;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace UserInterface.ViewModel.Handler
{
    /// <summary>
    /// Holds no state of its own beyond the model and the solution, so every command acts on
    /// whatever node is selected at the time it is called.
    /// </summary>
    public class ProjectExplorerHandler
    {
        /// <summary>
        /// Shared main window model: the selection, editor, open document tabs, plant and view are
        /// all reached through it.
        /// </summary>
        public MainWindowModel Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Created once per handler in the constructor and never replaced, so the CollectionChanged
        /// subscription made there stays valid.
        /// </summary>
        public SolutionDocument Solution
        {
            get;
            private set;
        }

        #region DefValue

        /// <summary>
        /// Defaults for each row built by CreateDefaultOperationalStrategyDocument: operation mode
        /// 0 and a desired net power of 280.
        /// </summary>
        internal const int DefaultOperationMode = 0;
        internal const double DefaultPNet = 280;

        #endregion

        /// <summary>
        /// Wires two event chains. A change to the solution collection raises "Solution" on the
        /// model, and the model's "Solution" notification calls Refresh. A new selection sets the
        /// editor's project, so commands that raise "Solution" get a tree refresh without calling
        /// Refresh themselves.
        /// </summary>
        public ProjectExplorerHandler(MainWindowModel model)
        {
            Model = model;
            Solution = new SolutionDocument();
            Solution.CollectionChanged += (sender, e) => { Model.OnPropertyChanged("Solution"); };
            Model.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName.Equals("ProjectExplorerSelectedItem")) PropertyChangedEventHandler_ProjectExplorerSelectedItem(e);
                    else if (e.PropertyName.Equals("Solution")) Refresh();
                };
        }

        #region method
        public void CloseProject()
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            // With nothing selected, or a selection outside any project, nothing is closed.
            if (selPrj == null) return;

            // The editor drops the project and its curves before the project leaves the solution.
            // Clearing the selection afterwards makes the selection handler set the editor project
            // to null as well, since GetProject(null) is null.
            Model.Editor.Project = null;
            Model.Editor.RemoveAllCurves(selPrj.ProjectId);
            Solution.Remove(selPrj);
            Model.ProjectExplorerSelectedItem = null;

            Trace.WriteLine("Closed project.");
        }

        public void CollapseAll()
        {
            Model.View.ProjectExplorer.CollapseAll();
        }

        /// <summary>
        /// Builds an unsaved project from already loaded documents. Path stays null, so the first
        /// SaveProject asks for a location. Only the bare file names are kept, so "C:\data\w.csv"
        /// is stored as "w.csv".
        /// </summary>
        public void CreateProjectFile(WeatherDocument weatherDocument,
                                      string weatherPath,
                                      OperationalStrategyDocument operationalStrategyDocument,
                                      string operationalStrategyPath)
        {
            var newItem = new ProjectDocument
            {
                Path = null,
                Weather = weatherDocument,
                OperationalStrategy = operationalStrategyDocument,
                WeatherFileName = new FileInfo(weatherPath).Name,
                OperationalStrategyFileName = new FileInfo(operationalStrategyPath).Name
            };
            
            // Adding to the solution raises CollectionChanged through the constructor's
            // subscription, which ends in a tree refresh.
            Solution.Add(newItem);
        }

        #region Delete

        /// <summary>
        /// Removes the selected project's strategy after a Yes/No prompt and returns at once if it
        /// has none. The document is disposed before the reference is cleared.
        /// </summary>
        public void DeleteOperationalStrategy()
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            if (selPrj.OperationalStrategy == null) return;

            var msg = new CustomYesNoMessageBox("Are you sure?", MessageBoxImage.Question)
            {
                YesText = Resources.CustomYesNoMessageBox_Yes,
                NoText = Resources.CustomYesNoMessageBox_No
            };

            msg.ShowDialog();

            if (msg.Result == MessageBoxResult.Yes)
            {
                // The curves belonging to the project are removed, and the project is then
                // assigned to the editor again so the editor rebuilds from a project that now has
                // no strategy.
                selPrj.OperationalStrategy.Dispose();
                selPrj.OperationalStrategy = null;
                Model.Editor.RemoveAllCurves(selPrj.ProjectId);
                Model.Editor.Project = selPrj;

                Model.OnPropertyChanged("Solution");

                Trace.WriteLine("Deleted operational strategy document ");
            }
        }

        /// <summary>
        /// Same sequence as DeleteOperationalStrategy, applied to the result document: dispose,
        /// clear, drop the project's curves, hand the project back to the editor, refresh the tree.
        /// </summary>
        public void DeleteResult()
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            if (selPrj.Result == null) return;

            var msg = new CustomYesNoMessageBox("Are you sure?", MessageBoxImage.Question)
            {
                YesText = Resources.CustomYesNoMessageBox_Yes,
                NoText = Resources.CustomYesNoMessageBox_No
            };

            msg.ShowDialog();

            if (msg.Result == MessageBoxResult.Yes)
            {
                selPrj.Result.Dispose();
                selPrj.Result = null;
                Model.Editor.RemoveAllCurves(selPrj.ProjectId);
                Model.Editor.Project = selPrj;

                Model.OnPropertyChanged("Solution");

                Trace.WriteLine("Deleted result document ");
            }
        }

        /// <summary>
        /// Unlike the other two deletes, this leaves the editor and its curves alone and only
        /// disposes the weather document and refreshes the tree.
        /// </summary>
        public void DeleteWeather()
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            if (selPrj.Weather == null) return;

            var msg = new CustomYesNoMessageBox("Are you sure?", MessageBoxImage.Question)
            {
                YesText = Resources.CustomYesNoMessageBox_Yes,
                NoText = Resources.CustomYesNoMessageBox_No
            };

            msg.ShowDialog();

            if (msg.Result == MessageBoxResult.Yes)
            {
                selPrj.Weather.Dispose();
                selPrj.Weather = null;

                Model.OnPropertyChanged("Solution");

                Trace.WriteLine("Deleted weather document ");
            }
        }

        #endregion

        public void EditWeather()
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            var weather = selPrj.Weather;

            // The tab key combines the pane type name and the weather file path, as in
            // "WeatherPane_C:\p\w.csv". Calling again for the same file activates the existing tab
            // instead of opening a second one.
            var contentId = string.Format("{0}_{1}", typeof(WeatherPane).Name, weather.FullPath);
            var pane = Model.Documents.FirstOrDefault(x => x.ContentId == contentId);
            if (pane == null)
            {
                pane = new WeatherPane(weather);
                Model.Documents.Add(pane);
            }
            Model.ActiveDocument = pane;
            Trace.WriteLine("Showed weather & avail. factors documents");
        }

        public void ExpandAll()
        {
            Model.View.ProjectExplorer.ExpandAll();
        }

        /// <summary>
        /// Writes the selected node, cast as an OperationalStrategyDocument, to a file the user
        /// picks. With any other node type selected, the cast yields null and that null is what
        /// gets written.
        /// </summary>
        public void ExportOperationalStrategy()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = Resources.SaveOperationalStrategyFile_Title,
                Filter = Resources.SaveOperationalStrategyFile_Filter,
                RestoreDirectory = true,
                FileName = "operational_strategy.csv"
            };

            var result = saveFileDialog.ShowDialog(Model.View);
            // ShowDialog returns a nullable bool, and only an explicit false counts as cancel. The
            // same test is used by the other export and open commands.
            if (result.HasValue && !result.Value) return;

            var operationalStrategy = Model.ProjectExplorerSelectedItem as OperationalStrategyDocument;
            ProjectWriter.SaveOperationalStrategy(saveFileDialog.FileName, operationalStrategy);

            Trace.WriteLine(string.Format("Saved operational strategy file in \"{0}\"",
                                                    saveFileDialog.FileName));
        }

        /// <summary>
        /// Saves the selected output node as a file the user picks, doing nothing unless an
        /// OutputDocument is selected.
        /// </summary>
        public void ExportOutput()
        {
            var selectedTreeNode = Model.ProjectExplorerSelectedItem;
            if (selectedTreeNode == null || !(selectedTreeNode is OutputDocument)) return;

            var clonedDocument = (OutputDocument) ((OutputDocument) selectedTreeNode).Clone();

            // Main outputs go through ConvertMainOutputsToFile, the counterpart of the
            // ConvertMainOutputsToScreen call made after a run. The conversion is applied to the
            // clone's Data, and it happens before the dialog, so it runs even when the user
            // cancels.
            if (clonedDocument.IsMainOutputs)
            {
                TableHelper.ConvertMainOutputsToFile(clonedDocument.Data);
            }

            var saveFileDialog = new SaveFileDialog
            {
                Title = string.Format(Resources.SaveOutputFile_Title, clonedDocument.NodeText),
                Filter = Resources.SaveOutputFile_Filter,
                RestoreDirectory = true,
                FileName = clonedDocument.NodeText
            };
            var result = saveFileDialog.ShowDialog(Model.View);
            if (result.HasValue && !result.Value) return;

            ProjectWriter.SaveOutputDocument(saveFileDialog.FileName, clonedDocument);

            Trace.WriteLine(string.Format("Saved output file in \"{0}\"",
                                                      saveFileDialog.FileName));
        }

        /// <summary>
        /// The weather belongs to the project that owns the selected node, not to the node itself.
        /// </summary>
        public void ExportWeather()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = Resources.SaveWeatherFile_Title,
                Filter = Resources.SaveWeatherFile_Filter,
                RestoreDirectory = true,
                FileName = "weather.csv"
            };

            var result = saveFileDialog.ShowDialog(Model.View);
            if (result.HasValue && !result.Value) return;

            // ReSharper disable once PossibleInvalidOperationException
            var weather = GetSelectedProject().Weather;

            ProjectWriter.SaveWeather(saveFileDialog.FileName, weather);

            Trace.WriteLine(string.Format("Saved weather file in \"{0}\"",
                                          saveFileDialog.FileName));
        }
        
        /// <summary>
        /// Writes the selected output to a time-stamped CSV in the user's temp folder and opens it
        /// with the program the shell associates with .csv.
        /// </summary>
        public void ExternalViewOutput()
        {
            var selectedTreeNode = Model.ProjectExplorerSelectedItem;
            if (selectedTreeNode == null || !(selectedTreeNode is OutputDocument)) return;

            var clonedDocument = (OutputDocument)((OutputDocument)selectedTreeNode).Clone();

            if (clonedDocument.IsMainOutputs)
            {
                TableHelper.ConvertMainOutputsToFile(clonedDocument.Data);
            }

            var dateTime = DateTime.Now.ToString("yy-MM-dd-HH-mm-ss");

            string fileName;
            try
            {
                // The name is the node text up to its first dot, for example "main.out" at
                // 14:30:00 on 11 May 2024 gives "main-24-05-11-14-30-00.csv". Split always yields
                // at least one item, so the catch covers a null NodeText, which falls back to
                // "output".
                var items = clonedDocument.NodeText.Split('.');
                fileName = items[0];
            }
            catch (Exception)
            {
                fileName = "output";
            }
            // GetTempPath ends with a directory separator, so plain concatenation gives a valid
            // path.
            var fullPath = Path.GetTempPath() + fileName + "-" + dateTime + ".csv";

            ProjectWriter.SaveOutputDocument(fullPath, clonedDocument);
            Trace.WriteLine("Saved output file in \"" + fullPath + "\"");

            Trace.WriteLine("Launched open file...");

            // UseShellExecute lets the shell pick the application from the file extension instead
            // of running the CSV as a program.
            Process.Start(new ProcessStartInfo(fullPath) { UseShellExecute = true });

            Trace.WriteLine(string.Format("Showed file in \"{0}\"", fullPath));
        }

        public void OpenProjectFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = Resources.OpenProjectFile_Title,
                CheckFileExists = true,
                Multiselect = false,
                Filter = Resources.OpenProjectFile_Filter,
                RestoreDirectory = true
            };
            var result = openFileDialog.ShowDialog(Model.View);
            if (result.HasValue && !result.Value) return;

            // The reader is disposed whether or not loading succeeded. On success, the new project
            // is added to the solution and selected, and selecting it sets the editor's project
            // through the constructor's handler.
            using (var reader = new ProjectReader())
            {
                if (reader.Load(openFileDialog.FileName))
                {
                    Solution.Add(reader.Item);
                    Model.ProjectExplorerSelectedItem = reader.Item;

                    Trace.WriteLine(string.Format("Opened file in \"{0}\"", openFileDialog.FileName));
                }
            }

            GC.Collect();
        }

        public void Refresh()
        {
            Model.View.ProjectExplorer.Refresh();
        }

        /// <summary>
        /// Runs the simulation for the selected project. The project is changed only when RunTrnsys
        /// returns documents.
        /// </summary>
        public void RunTrnsysAction()
        {
            // The busy state is set before any check, so it is also set when nothing is selected
            // or the run is cancelled.
            Model.State = ApplicationStateType.Busy;

            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            if (selPrj == null) return;

            var newResult = new ResultDocument();

            var childDocuments = RunTrnsys(selPrj);
            // A null list means a check failed, the user declined, or the run failed or was
            // aborted. In each of those cases any existing result is kept.
            if (childDocuments != null)
            {
                newResult.AddDocuments(childDocuments);

                // The old result is disposed only now that a new one exists, and its curves are
                // removed from the editor before the replacement is attached.
                if (selPrj.Result != null)
                {
                    // remove guid
                    selPrj.Result.Dispose();
                    selPrj.Result = null;
                    // remove visualization
                    Model.Editor.RemoveAllCurves(selPrj.ProjectId);
                }

                selPrj.Result = newResult;

                // convert raw values of main outputs data
                TableHelper.ConvertMainOutputsToScreen(selPrj.Result.MainOutputs.Data);

                // Reassigning the project makes the editor pick up the new result. The "Solution"
                // notification then refreshes the tree.
                Model.Editor.Project = selPrj;

                Model.OnPropertyChanged("Solution");
            }
        }

        /// <summary>
        /// With newFile true (save as) or a project that has never been saved, the user picks a
        /// path first. Otherwise the existing Path is reused with no prompt.
        /// </summary>
        public void SaveProject(bool newFile)
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            if (selPrj == null) return;

            if (newFile || selPrj.Path == null)
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Title = Resources.SaveProjectFile_Title,
                    Filter = Resources.SaveProjectFile_Filter,
                    RestoreDirectory = true,
                    FileName = string.Format("{0}.zip", selPrj.Name)
                };
                var result = saveFileDialog.ShowDialog();
                // Here only an explicit true continues, so closing the dialog leaves the path
                // unchanged and saves nothing.
                if (result.HasValue && result.Value)
                {
                    selPrj.Path = saveFileDialog.FileName;
                }
                else return;
            }

            // owner of the project
            selPrj.Info.First(x => x.Name.Equals(ProjectDocument.AuthorItem)).Value =
                WindowsIdentity.GetCurrent().Name;

            var writer = new ProjectWriter();
            writer.Save(selPrj);

            Trace.WriteLine(string.Format("Saved project file in \"{0}\"", selPrj.Path));
        }

        /// <summary>
        /// Opens the project's property dialog modally, then raises "Solution" whatever the dialog
        /// returned, so edited names show in the tree.
        /// </summary>
        public void ShowProjectProperties()
        {
            // ReSharper disable once PossibleInvalidOperationException
            var selPrj = GetSelectedProject();
            if (selPrj == null) return;

            var projectPropertyDialog = new ProjectPropertyDialog(selPrj)
                {
                    Owner = Model.View
                };
            projectPropertyDialog.ShowDialog();

            Model.OnPropertyChanged("Solution");
        }

        /// <summary>
        /// Opens a new tab with a per-day summary built from the result's main outputs. Each call
        /// adds another tab; none is reused.
        /// </summary>
        public void ShowSummaryOfDailyResults()
        {
            var selPrj = GetSelectedProject();
            if (selPrj == null)
            {
                Trace.WriteLine("The selected project is null", "Warning");
                return;
            }

            if (selPrj.Result == null)
            {
                Trace.WriteLine("The result of the selected project is null", "Warning");
                return;
            }

            // The five header names pair with the five units by position, so "DNI" carries
            // "[kWh/m2-day]" and "Solar Day" has an empty unit.
            var summaryOfDailyResult = new OutputDocument((int)OperationMode.None)
                {
                    Header = new List<string>(new[] { "Solar Day", "Sunrise", "DNI", "P.Net", "Sf. Dumped" }),
                    Units = new List<string>(new[] { "", "[h]", "[kWh/m2-day]", "[MW]", "[MW]" }) 
                };
            // The summary table is copied into the document's Data through a DataTableReader.
            summaryOfDailyResult.Data.Load(new DataTableReader(
                SunriseTableHelper.GetSummaryOfDailyResult(
                    selPrj.Result.MainOutputs.Data)));

            var tab = new OutputTableDataControl(summaryOfDailyResult)
                {
                    Title = "Summary of daily result",
                    IconSource = ImageConverter.ToImageSourceFromResource(
                        "ApplicationResources", "Resources/summary_result_22.png").Resize(20, 20)
                };

            Model.Documents.Add(tab);
            Model.ActiveDocument = tab;
        }

        /// <summary>
        /// Opens the selected output document in a new table tab and ignores any other kind of
        /// node.
        /// </summary>
        public void ShowTableDataControl()
        {
            var output = Model.ProjectExplorerSelectedItem as OutputDocument;
            if (output == null) return;

            var tab = new OutputTableDataControl(output)
            {
                Title = output.NodeText,
                IconSource = ImageConverter.ToImageSourceFromResource(
                    "ApplicationResources", "Resources/out_22.png").Resize(20, 20)
            };

            Model.Documents.Add(tab);
            Model.ActiveDocument = tab;
        }


        public void ViewOperationalStrategy()
        {
            // The stamp is the date only, so each view on the same day writes to the same file.
            // ViewWeather stamps to the second.
            var dateTime = DateTime.Now.ToString("yy-MM-dd");
            var fullPath = Path.GetTempPath() + "operational_strategy" + "-" + dateTime + ".csv";

            var operationalStrategy = Model.ProjectExplorerSelectedItem as OperationalStrategyDocument;
            ProjectWriter.SaveOperationalStrategy(fullPath, operationalStrategy);

            Trace.WriteLine(string.Format("Saved operational strategy file in \"{0}\"",
                                                      fullPath));
            Trace.WriteLine("Launched open file...");

            Process.Start(new ProcessStartInfo(fullPath) { UseShellExecute = true });

            Trace.WriteLine(string.Format("Showed file in \"{0}\"", fullPath));
        }

        public void ViewWeather()
        {
            // Writes the selected project's weather to a temp CSV stamped to the second and opens
            // it with the associated program.
            var dateTime = DateTime.Now.ToString("yy-MM-dd-HH-mm-ss");
            var fullPath = Path.GetTempPath() + "weather" + "-" + dateTime + ".csv";

            // ReSharper disable once PossibleInvalidOperationException
            var weather = GetSelectedProject().Weather;

            ProjectWriter.SaveWeather(fullPath, weather);
            Trace.WriteLine(string.Format("Saved weather file in \"{0}\"",
                                          fullPath));
            Trace.WriteLine("Launched open file...");

            Process.Start(new ProcessStartInfo(fullPath) { UseShellExecute = true });

            Trace.WriteLine(string.Format("Showed file in \"{0}\"", fullPath));
        }

        #endregion

        #region private method

        /// <summary>
        /// Returns the folder at projectFolder, emptied. A missing folder is created. An existing
        /// one has its files deleted and each subfolder deleted recursively, while the folder
        /// itself is kept.
        /// </summary>
        private static DirectoryInfo CreateCleanFolder(string projectFolder)
        {
            var folder = new DirectoryInfo(projectFolder);

            if (!folder.Exists)
            {
                folder.Create();
                return folder;
            }

            folder.GetFiles().ToList().ForEach(file => { file.Delete(); });
            folder.GetDirectories().ToList().ForEach(
                folderInside =>
                    {
                        folderInside.Delete(true);
                    });

            return folder;
        }

        /// <summary>
        /// Data holds size rows, RowNum 1 to size, each with mode DefaultOperationMode and PNet
        /// DefaultPNet. Header and Units each hold two entries, paired by position.
        /// </summary>
        private OperationalStrategyDocument CreateDefaultOperationalStrategyDocument(int size)
        {
            // RowNum is set on each row but only OperationMode and PNet reach the table. A size of
            // 0 gives an empty table that still has both columns.
            var rows = new List<OperationalStrategyRow>();

            for (var i = 0; i < size; i++)
            {
                rows.Add(new OperationalStrategyRow()
                    {
                        RowNum = i + 1,
                        OperationMode = DefaultOperationMode,
                        PNet = DefaultPNet
                    });
            }

            var operationalStrategy = new OperationalStrategyDocument
            {
                FileName = null,
                FullPath = null,
                LastAccessTime = DateTime.Now,
                Units = new List<string>(new[] { "[-]", "[-]" }),
            };
            operationalStrategy.Header.AddRange(new[] { "OpMode", "Pnet_desired" });
            // Column names are the lowercased headers, "opmode" and "pnet_desired", both typed
            // double. The int mode 0 is therefore stored as 0.0.
            operationalStrategy.Header.ForEach(x => operationalStrategy.Data.Columns.Add(x.ToLowerInvariant(), typeof(double)));
            rows.ForEach(x => operationalStrategy.Data.Rows.Add(x.OperationMode, x.PNet));

            return operationalStrategy;
        }

        /// <summary>
        /// Walks up through GetParentItem until it meets a ProjectDocument. For example, an output
        /// node under a result under a project returns that project. A chain that ends without one
        /// returns null.
        /// </summary>
        private ProjectDocument GetProject(ITreeNode node)
        {
            if (node == null) return null;
            if (node is ProjectDocument) return (ProjectDocument) node;
            return GetProject(node.GetParentItem());
        }

        private ProjectDocument GetSelectedProject()
        {
            return GetProject(Model.ProjectExplorerSelectedItem);
        }

        /// <summary>
        /// The event arguments are not used. The current selection is read from the model instead.
        /// </summary>
        private void PropertyChangedEventHandler_ProjectExplorerSelectedItem(PropertyChangedEventArgs e)
        {
            Model.Editor.Project = GetProject(Model.ProjectExplorerSelectedItem);
        }

        /// <summary>
        /// Returns the run's output documents, or null when a check fails, the user declines, or
        /// the run does not finish. All three message boxes are built first and owned by the main
        /// window.
        /// </summary>
        private List<ResultChildDocument> RunTrnsys(ProjectDocument selPrj)
        {
            var mainWindow = Window.GetWindow(Model.View);
            var noStrategyMessage = new CustomYesNoMessageBox("The operational strategy document does not exist", MessageBoxImage.Error)
            {
                YesText = Resources.CustomErrorMessageBox_OK,
                IsNoVisible = false,
                ShowInTaskbar = false,
                Owner = mainWindow
            };
            var noWeatherMessage = new CustomYesNoMessageBox("No weather document", MessageBoxImage.Error)
            {
                YesText = Resources.CustomErrorMessageBox_OK,
                IsNoVisible = false,
                ShowInTaskbar = false,
                Owner = mainWindow
            };
            var confirmMessage = new CustomYesNoMessageBox("The simulation will be executed. Are you sure?", MessageBoxImage.Question)
            {
                YesText = Resources.CustomYesNoMessageBox_Yes,
                NoText = Resources.CustomYesNoMessageBox_No,
                ShowInTaskbar = false,
                Owner = mainWindow
            };

            // The strategy is checked before the weather, so a project missing both reports only
            // the missing strategy.
            if (selPrj.OperationalStrategy == null)
            {
                noStrategyMessage.ShowDialog();
                return null;
            }

            if (selPrj.Weather == null)
            {
                noWeatherMessage.ShowDialog();
                return null;
            }

            if (!confirmMessage.ShowDialog()) return null;

            List<ResultChildDocument> outputDocuments = null;
            // The dialog runs WorkerMethod. Its Parameters order must match the indexes
            // WorkerMethod reads: the project first, then the plant properties.
            var progress =
                new ProgressDialog(WorkerMethod)
                    {
                        Title = Resources.Title,
                        SubTitle = Resources.CompanyName,
                        ShowInTaskbar = false,
                        Owner = Window.GetWindow(Model.View)
                    };
            progress.Parameters.Add(selPrj);
            progress.Parameters.Add(Model.Plant.GetProperties());
            // Run!
            if (progress.ShowDialog())
            {
                outputDocuments = (List<ResultChildDocument>)progress.Result;
            }
            else
            {
                Trace.WriteLine(ExceptionInfo.ExtractMessage(progress.Error));
                // Every failure is traced. An abort is treated as a cancel and shows no error box,
                // while any other exception is shown to the user.
                if (!(progress.Error is ProgressAbortException))
                {
                    CustomErrorMessageBox.Show(ExceptionInfo.ExtractMessage(progress.Error));
                }
            }

            return outputDocuments;
        }

        /// <summary>
        /// Run trnsys
        /// </summary>
        /// <param name="dialog"></param>
        private void WorkerMethod(IProgressDialog dialog)
        {
            // The casts depend on the order of Parameters filled by RunTrnsys. A different order
            // throws InvalidCastException.
            var selPrj = (ProjectDocument)dialog.Parameters[0];
            var propertyDictionary = (IDictionary<string, object>)dialog.Parameters[1];

            dialog.ReportProgress(0, "Initializing...");

            var tempFolder = WindowsPathConverter.ToShortPathName(
                ApplicationInformation.TempPath());

            // "trnsyspm" is appended with no separator added.
            var projectFolder = string.Format("{0}trnsyspm", tempFolder);

            // save current directory
            var currentDirectory = Directory.GetCurrentDirectory();

            // Progress goes 0, 10, 20, 30, 40, 80, 95, 100 over the stages. A CheckPoint call
            // follows each stage up to loading the outputs.
            dialog.Value = 10;
            dialog.CheckPoint();

            // Emptying the folder first means files from an earlier run are not loaded as results
            // of this one. It also lets the File.Copy below succeed, because File.Copy without
            // overwrite throws when the target exists.
            var outputFolder = CreateCleanFolder(projectFolder);

            // create weather file
            var weatherPath = string.Format("{0}\\INPUT1_Weather&Avail_Solana_2010_May11-17.txt", projectFolder);
            ProjectWriter.SaveWeather(weatherPath, selPrj.Weather);

            // create operational strategy file
            var operationalStrategyPath = string.Format("{0}\\INPUT2_OpMode&Dispatch_Generic.txt", projectFolder);
            ProjectWriter.SaveOperationalStrategy(operationalStrategyPath, selPrj.OperationalStrategy);

            var engineSource = string.Format("{0}trncore.exe", ApplicationInformation.ApplicationPath());
            var enginePath = string.Format("{0}\\trncore.exe", projectFolder);
            File.Copy(engineSource, enginePath);

            dialog.Value = 20;
            dialog.CheckPoint();

            var deck = Model.Plant.Deck;
            // The deck's assign statements are pointed at the two input files just written, so the
            // engine reads this project's weather and strategy.
            deck.AssignStatement3145 = weatherPath;
            deck.AssignStatement3146 = operationalStrategyPath;

            deck.T_hot_tank_0 = (double)propertyDictionary["initialState.T_hot_tank_0"];
            deck.T_cold_tank_0 = (double)propertyDictionary["initialState.T_cold_tank_0"];
            deck.TES_ChargeLoad_0 = (double)propertyDictionary["initialState.TES_ChargeLoad_0"];

            // The properties hold boxed doubles, so Start and Stop are unboxed as double and then
            // truncated to int, as in 3168.0 to 3168. A direct (int) cast of the boxed value would
            // throw InvalidCastException.
            deck.Start = (int)(double)propertyDictionary["simulationParameters.START"];
            deck.Stop = (int)(double)propertyDictionary["simulationParameters.STOP"];
            deck.Step = (double)propertyDictionary["simulationParameters.STEP"];

            // save new deck file
            var deckPath = string.Format("{0}\\model.dck", projectFolder);

            // The deck's statements are written as model.dck in the run folder, and that path is
            // passed to the engine below.
            using (var saver = new TrnsysSaver(deck.Statements))
            {
                saver.Save(deckPath);
            }

            // set folder
            Directory.SetCurrentDirectory(projectFolder);
            // The working directory is switched to the run folder only for the engine run. The
            // finally block restores it even when the run throws or is aborted.
            try
            {
                dialog.ReportProgress(30, "Running...");
                dialog.CheckPoint();

                // Output is redirected, so the shell is not used and no console window is shown.
                var process = new Process
                        {
                            StartInfo =
                                new ProcessStartInfo(enginePath, deckPath)
                                    {
                                        RedirectStandardOutput = true,
                                        UseShellExecute = false,
                                        CreateNoWindow = true
                                    }
                        };
            
                dialog.Value = 40;
                dialog.CheckPoint();
            
                process.Start();

                // ReadToEnd returns only when the engine closes its standard output, so this call
                // waits for the run to end. The text is then traced.
                var output = process.StandardOutput.ReadToEnd();

                process.Close();

                Trace.WriteLine(output);

                dialog.ReportProgress(80, "Loading output files");
                dialog.CheckPoint();

                // The weather's day-of-year column is passed along with the output folder to build
                // the result documents.
                var daysOfYear = TableHelper.GetColumn(selPrj.Weather.Data, TableHelper.DayOfYearColumnName);

                dialog.Result = ProjectReader.LoadOutputFiles(outputFolder, daysOfYear);

                dialog.ReportProgress(95, "Simulation finished");

                // Only files are removed here, and subfolders are left for the next
                // CreateCleanFolder. A file that cannot be deleted is logged and does not fail a
                // run that already produced results.
                outputFolder.GetFiles().ToList().ForEach(
                    file =>
                    {
                        // The act of clearing up temporal files must not throw an exception
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine(e.Message, "Warning");
                        }
                    });
            
                dialog.ReportProgress(100, string.Empty);
            }
            finally
            {
                // restore current directory, also when the run fails or is aborted
                Directory.SetCurrentDirectory(currentDirectory);
            }

            // Runs only when the run did not throw, after the working directory has been restored.
            GC.Collect();
        }

        #endregion
    }
}
