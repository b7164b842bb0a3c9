using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseModel.Document;
using BaseModel.Handler;
using RalteTra.CSV;
using RentaRa.View.Pane;
using UserInterface.View;
using UserInterface.View.RowDefinitionExtension;
using UserInterface.ViewModel.Handler;
using ZedGraph;
using ZedGraphAdaptor;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// The editor pane's model: the three charts of the projects' curves against time (operation
    /// mode; net power with the desired net power; dumped energy) and the table of the shown
    /// project's operational strategy.
    /// </summary>
    public class EditorViewModel : PaneModelBase
    {
        #region Fields

        private readonly List<Curve> curves = new List<Curve>();

        private readonly EditorPane view;

        private ProjectDocument project;

        #endregion

        #region Constructor

        public EditorViewModel(EditorPane view, ProjectExplorerHandler handler)
            : base(view)
        {
            this.view = view;
            InitializeChart(view.GrphOperationMode, "Operation mode", "[-]");
            InitializeChart(view.GrphElectricalOutput, "Electrical output", "[MW]");
            InitializeChart(view.GrphDumpedEnergy, "Dumped energy", "[MW]");
        }

        #endregion

        #region Events

        public delegate void CurveChangedEventHandler(object sender, ChangedCurvesEventArgs e);

        /// <summary>
        /// Raised with every curve after curves are added or removed.
        /// </summary>
        public event CurveChangedEventHandler CurvesChanged;

        #endregion

        #region Properties

        public IEnumerable<Curve> Curves
        {
            get { return curves; }
        }

        public bool IsCheckedChart1
        {
            get { return !view.GraphRow1.IsRowHidden(); }
            set { ShowRow(view.GraphRow1, value, "IsCheckedChart1"); }
        }

        public bool IsCheckedChart2
        {
            get { return !view.GraphRow2.IsRowHidden(); }
            set { ShowRow(view.GraphRow2, value, "IsCheckedChart2"); }
        }

        public bool IsCheckedChart3
        {
            get { return !view.GraphRow3.IsRowHidden(); }
            set { ShowRow(view.GraphRow3, value, "IsCheckedChart3"); }
        }

        /// <summary>
        /// The project shown: its operational strategy in the table, and its curves added to the
        /// charts when they are not there yet.
        /// </summary>
        public ProjectDocument Project
        {
            get { return project; }
            set
            {
                project = value;
                var strategy = value == null ? null : value.OperationalStrategy;
                view.Table.ItemsSource = strategy == null || strategy.Data == null ? null : strategy.Data.DefaultView;
                if (value != null)
                {
                    AddCurves(value);
                }
                OnPropertyChanged("Project");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// When the strategy has fewer rows than the weather, asks how many rows to add, with the
        /// default mode and desired net power, up to the weather's rows.
        /// </summary>
        public ICommand CheckOperationalStrategySizeCommand
        {
            get
            {
                if (!Commands.Contains("CheckOperationalStrategySizeCommand"))
                    Commands.Add("CheckOperationalStrategySizeCommand", param => CheckOperationalStrategySize());
                return Commands["CheckOperationalStrategySizeCommand"];
            }
        }

        public ICommand SettingsGrphDumpedEnergyCommand
        {
            get { return ChartSettings("SettingsGrphDumpedEnergyCommand", view.GrphDumpedEnergy); }
        }

        public ICommand SettingsGrphElectricalOutputCommand
        {
            get { return ChartSettings("SettingsGrphElectricalOutputCommand", view.GrphElectricalOutput); }
        }

        public ICommand SettingsGrphOperationModeCommand
        {
            get { return ChartSettings("SettingsGrphOperationModeCommand", view.GrphOperationMode); }
        }

        /// <summary>
        /// Hides the charts, the table taking all their room, or shows them again.
        /// </summary>
        public ICommand ToogleChartsVisibilityCommand
        {
            get
            {
                if (!Commands.Contains("ToogleChartsVisibilityCommand"))
                    Commands.Add("ToogleChartsVisibilityCommand", param =>
                    {
                        bool hide = Grid.GetRowSpan(view.Table) == 1;
                        Grid.SetRow(view.Table, hide ? 0 : 3);
                        Grid.SetRowSpan(view.Table, hide ? 4 : 1);
                        view.GridCharts.Children.OfType<Grid>().ToList().ForEach(c => c.Visibility = hide ? Visibility.Collapsed : Visibility.Visible);
                    });
                return Commands["ToogleChartsVisibilityCommand"];
            }
        }

        /// <summary>
        /// Hides the table, giving the charts its room, or shows it again.
        /// </summary>
        public ICommand VisibilityGraphCommand
        {
            get
            {
                if (!Commands.Contains("VisibilityGraphCommand"))
                    Commands.Add("VisibilityGraphCommand", param =>
                    {
                        var tableRow = view.GridCharts.RowDefinitions[3];
                        if (tableRow.IsRowHidden())
                            tableRow.ShowRow();
                        else
                            tableRow.HideRow();
                    });
                return Commands["VisibilityGraphCommand"];
            }
        }

        /// <summary>
        /// Shows the middle half of the time range of every chart.
        /// </summary>
        public ICommand ZoomCommand
        {
            get
            {
                if (!Commands.Contains("ZoomCommand"))
                    Commands.Add("ZoomCommand", param => Charts.ToList().ForEach(c => c.Zoom()));
                return Commands["ZoomCommand"];
            }
        }

        public ICommand ZoomOutAllCommand
        {
            get
            {
                if (!Commands.Contains("ZoomOutAllCommand"))
                    Commands.Add("ZoomOutAllCommand", param => Charts.ToList().ForEach(c => c.ZoomOutAll()));
                return Commands["ZoomOutAllCommand"];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pastes the book into the strategy table from the row of its current cell, as the
        /// weather pane does: book column j goes to table column j, read-only columns are skipped,
        /// and a column that is neither number nor text raises FormatException. The project's
        /// curves are then drawn again from the pasted values.
        /// </summary>
        public void Parse(CSVBook book)
        {
            var table = Table;
            if (table == null)
            {
                return;
            }
            WeatherViewModel.Paste(table.Table, Math.Max(0, view.Table.Items.IndexOf(view.Table.CurrentCell.Item)), book, 0);
            RemoveAllCurves(project.ProjectId);
            AddCurves(project);
        }

        /// <summary>
        /// Draws each chart again with its visible curves.
        /// </summary>
        public void Refresh()
        {
            foreach (var chart in Charts)
            {
                chart.GraphPane.CurveList.Clear();
                var target = (ChartTarget)Enum.Parse(typeof(ChartTarget), chart.Name);
                curves.Where(c => c.Target == target && c.IsVisible).ToList().ForEach(c => chart.GraphPane.CurveList.Add(c.Line));
                chart.AxisChange();
            }
        }

        /// <summary>
        /// Removes the curves of the project, such as before its new result is shown.
        /// </summary>
        public void RemoveAllCurves(string projectId)
        {
            curves.RemoveAll(c => c.ProjectId == projectId);
            OnCurvesChanged();
        }

        private IEnumerable<ZedControl> Charts
        {
            get { return new[] { view.GrphOperationMode, view.GrphElectricalOutput, view.GrphDumpedEnergy }; }
        }

        private DataView Table
        {
            get { return view.Table.ItemsSource as DataView; }
        }

        private static void InitializeChart(ZedControl chart, string title, string unit)
        {
            var pane = chart.GraphPane;
            pane.Title.Text = title;
            pane.XAxis.Title.Text = "Time";
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Scale.Format = "dd/MM HH:mm";
            pane.YAxis.Title.Text = unit;
        }

        /// <summary>
        /// The curves of the project that the charts don't have yet: the strategy's operation
        /// mode and desired net power, and the main outputs' net power and dumped energy.
        /// </summary>
        private void AddCurves(ProjectDocument document)
        {
            var strategy = document.OperationalStrategy;
            var outputs = document.Result == null ? null : document.Result.MainOutputs;
            int before = curves.Count;
            if (strategy != null && strategy.Data != null)
            {
                var time = TableHelper.GetColumn(strategy.Data, TableHelper.DayOfYearColumnName).Select(TableHelper.ConvertToXLDate).ToList();
                AddCurve(document, strategy.Data, time, TableHelper.OpModeColumnName, "Operation mode", ChartTarget.GrphOperationMode);
                AddCurve(document, strategy.Data, time, TableHelper.DesiredPNetColumnName, "Desired net power", ChartTarget.GrphElectricalOutput);
            }
            if (outputs != null && outputs.Data != null)
            {
                var time = TableHelper.GetColumn(outputs.Data, TableHelper.XTimeColumnName);
                AddCurve(document, outputs.Data, time, TableHelper.PNetColumnName, "Net power", ChartTarget.GrphElectricalOutput);
                AddCurve(document, outputs.Data, time, TableHelper.SfDumpedColumnName, "Dumped energy", ChartTarget.GrphDumpedEnergy);
            }
            if (curves.Count != before)
            {
                OnCurvesChanged();
            }
        }

        private void AddCurve(ProjectDocument document, DataTable data, List<double> time, string column, string label, ChartTarget target)
        {
            if (curves.Any(c => c.ProjectId == document.ProjectId && c.CurveId == column))
            {
                return;
            }
            var line = new LineItem(string.Format("{0}: {1}", document.Name, label), time.ToArray(),
                TableHelper.GetColumn(data, column).ToArray(), ColorPalete.Instance.GetColor(), SymbolType.None);
            curves.Add(new Curve { Project = document, CurveId = column, Target = target, Line = line });
        }

        private ICommand ChartSettings(string id, ZedControl chart)
        {
            if (!Commands.Contains(id))
                Commands.Add(id, param =>
                {
                    var dialog = new ChartPropertyDialog(chart) { Owner = Window.GetWindow(view) };
                    dialog.ShowDialog();
                    chart.Refresh();
                });
            return Commands[id];
        }

        private void CheckOperationalStrategySize()
        {
            var document = project;
            if (document == null || document.Weather == null || document.OperationalStrategy == null)
            {
                Trace.WriteLine("The project has no weather or no operational strategy.", "Warning");
                return;
            }
            var dayofyear = TableHelper.GetColumn(document.Weather.Data, TableHelper.DayOfYearColumnName);
            var data = document.OperationalStrategy.Data;
            int missing = dayofyear.Count - data.Rows.Count;
            if (missing <= 0)
            {
                Trace.WriteLine("The operational strategy has a row for every weather row.");
                return;
            }

            var dialog = new NumberRowsDialog { Owner = Window.GetWindow(view), Title = string.Format("{0} rows are missing: rows to add", missing) };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            int start = data.Rows.Count;
            for (int i = start; i < start + Math.Min(dialog.NumberOfRows, missing); i++)
            {
                var row = data.NewRow();
                row[TableHelper.OpModeColumnName] = (double)ProjectExplorerHandler.DefaultOperationMode;
                row[TableHelper.DesiredPNetColumnName] = ProjectExplorerHandler.DefaultPNet;
                row[TableHelper.DayOfYearColumnName] = dayofyear[i];
                data.Rows.Add(row);
            }
            Trace.WriteLine(string.Format("Added {0} rows to the operational strategy.", data.Rows.Count - start));
            RemoveAllCurves(document.ProjectId);
            AddCurves(document);
            Refresh();
        }

        private void OnCurvesChanged()
        {
            if (CurvesChanged != null)
            {
                CurvesChanged(this, new ChangedCurvesEventArgs(curves));
            }
            Refresh();
        }

        /// <summary>
        /// Shows or hides a chart's row.
        /// </summary>
        private void ShowRow(RowDefinition row, bool visible, string propertyName)
        {
            if (visible)
                row.ShowRow();
            else
                row.HideRow();
            OnPropertyChanged(propertyName);
        }

        #endregion
    }
}
