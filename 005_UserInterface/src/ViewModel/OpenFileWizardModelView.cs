/*
 * View model for the file-opening wizard. It holds the chosen weather and operational strategy
 * paths, lets the user pick each file through an OpenFileDialog, and loads both documents on the
 * results page. The view calls PageChanged on every page change, and the work is chosen by page
 * index. At index 1, paths whose files no longer exist are cleared. At index 2, the weather file
 * is loaded first and then the strategy file, which needs the weather data's day-of-year column.
 * Outcomes are shown through the bindable result messages and by setting warning icons and
 * CanCancel on the held view.
 */
using BaseModel.Document;
using BaseModel.IO;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using Xceed.Wpf.Toolkit;
using System.Collections.Generic;
using BaseModel.Handler;
using System.IO;

namespace UserInterface.ViewModel
{
    public class OpenFileWizardModelView : DrasaVanUI.ViewModel.ViewModelBase
    {
        #region FIELDS

        /// <summary>
        /// Paths start empty rather than null, so bindings and File.Exists always get a string.
        /// </summary>
        private string _operationalStrategyPath = string.Empty;

        private string _operationalStrategyResult = string.Empty;

        private string _weatherFileResult = string.Empty;

        private string _weatherPath = string.Empty;

        private TaskbarItemProgressState _progressState;

        private double _progressValue;

        private View.OpenFileWizard view;

        #endregion FIELDS

        #region PROPERTIES

        public bool IsFinished { get; set; }

        public ICommand OpenFileCommand
        {
            get
            {
                if (!Commands.Contains("OpenFileCommand"))
                {
                    // Created once under its name in Commands and reused afterwards. The parameter
                    // is turned into a string to choose which file to pick, so a null parameter
                    // throws here.
                    Commands.Add("OpenFileCommand", param => OpenFile(param.ToString()));
                }
                return Commands["OpenFileCommand"];
            }
        }

        /// <summary>
        /// Gets the document that represents a operational strategy file.
        /// </summary>
        /// <value>The document that represents a operational strategy file.</value>
        public OperationalStrategyDocument OperationalStrategyDocument { get; private set; }

        /// <summary>
        /// Gets or sets the path of the operationals file.
        /// </summary>
        /// <value>The path of the operationals file.</value>
        public string OperationalStrategyPath
        {
            get
            {
                return _operationalStrategyPath;
            }
            set
            {
                _operationalStrategyPath = value;
                OnPropertyChanged("OperationalStrategyPath");
            }
        }

        /// <summary>
        /// Gets the result message of opening an operational strategy file.
        /// </summary>
        /// <value>The result message of opening an operational strategy file.</value>
        public string OperationalStrategyResult
        {
            get
            {
                return _operationalStrategyResult;
            }
            private set
            {
                _operationalStrategyResult = value;
                OnPropertyChanged("OperationalStrategyResult");
            }
        }

        public TaskbarItemProgressState ProgressState
        {
            get
            {
                return _progressState;
            }
            set
            {
                _progressState = value;
                OnPropertyChanged("ProgressState");
            }
        }

        public double ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                // Clamped to the 0..1 range; for example, 1.3 is stored as 1 and -0.2 as 0.
                if (value > 1)
                {
                    _progressValue = 1;
                }
                else if(value < 0)
                {
                    _progressValue = 0;
                }
                else
                {
                    _progressValue = value;
                }
                OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Gets the document that represents a weather file.
        /// </summary>
        /// <value>The document that represents a weather file.</value>
        public WeatherDocument WeatherDocument { get; private set; }

        /// <summary>
        /// Gets the result message of opening a weather file.
        /// </summary>
        /// <value>The result message of opening a weather file.</value>
        public string WeatherFileResult
        {
            get
            {
                return _weatherFileResult;
            }
            private set
            {
                _weatherFileResult = value;
                OnPropertyChanged("WeatherFileResult");
            }
        }

        /// <summary>
        /// Gets or sets the path of the weather file.
        /// </summary>
        /// <value>The path of the weather file.</value>
        public string WeatherPath
        {
            get
            {
                return _weatherPath;
            }
            set
            {
                _weatherPath = value;
                OnPropertyChanged("WeatherPath");
            }
        }
        #endregion PROPERTIES

        public OpenFileWizardModelView(View.OpenFileWizard view)
        {
            // The view is kept so that PageResults can reach its named elements.
            this.view = view;
            IsFinished = false;
        }

        public void PageChanged(Xceed.Wpf.Toolkit.Wizard control)
        {
            // Pages are counted from 0, and any index other than 1 or 2 does nothing.
            int current = control.Items.IndexOf(control.CurrentPage);
            switch (current)
            {
                case 1:
                    PageSelectFiles(control);
                    break;
                case 2:
                    PageResults(control);
                    break;
                default:
                    break;
            }
        }

        void OpenFile(string param)
        {
            // Any parameter other than "weather" or "operationalStrategy" does nothing.
            if (param == "weather")
            {
                OpenFileDialog dialog = new OpenFileDialog()
                {
                    Title = ApplicationResources.Properties.Resources.OpenWeatherFile_Title,
                    CheckFileExists = true,
                    Multiselect = false,
                    Filter = ApplicationResources.Properties.Resources.OpenWeatherFile_Filter,
                    RestoreDirectory = true
                };

                // ShowDialog returns a nullable bool, so a cancel or a null result leaves the
                // stored path unchanged.
                if (dialog.ShowDialog() == true)
                {
                    WeatherPath = dialog.FileName;
                }
            }
            else if (param == "operationalStrategy")
            {
                OpenFileDialog dialog = new OpenFileDialog()
                {
                    Title = ApplicationResources.Properties.Resources.OpenOperationalStrategyFile_Title,
                    CheckFileExists = true,
                    Multiselect = false,
                    Filter = ApplicationResources.Properties.Resources.OpenOperationalStrategyFile_Filter,
                    RestoreDirectory = true
                };

                if (dialog.ShowDialog() == true)
                {
                    OperationalStrategyPath = dialog.FileName;
                }
            }
        }



        void PageResults(Wizard control)
        {
            try
            {
                WeatherDocument = ProjectReader.LoadWeather(WeatherPath);

                // A null result from the reader counts as not loaded, just like an exception does.
                if (WeatherDocument != null)
                {
                    WeatherFileResult = "The document was loaded";
                }
                else
                {
                    WeatherFileResult = "The document was not loaded";
                }
            }
            catch (Exception err)
            {
                // On failure the document is cleared and the exception text becomes the shown
                // result.
                WeatherDocument = null;
                WeatherFileResult = err.Message;
            }

            try
            {
                // The strategy file is attempted only with loaded weather data, because the
                // weather's day-of-year column is passed to its reader.
                if (WeatherDocument != null)
                {
                    List<double> dayofyear = TableHelper.GetColumn(WeatherDocument.Data, TableHelper.DayOfYearColumnName);
                    OperationalStrategyDocument = ProjectReader.LoadOperationalStrategy(OperationalStrategyPath, dayofyear);
                    if (OperationalStrategyDocument != null)
                    {
                        OperationalStrategyResult = "The document was loaded";
                    }
                    else
                    {
                        OperationalStrategyResult = "The document was not loaded";
                    }
                }
                else
                {
                    OperationalStrategyDocument = null;
                    OperationalStrategyResult = "The document was not loaded";
                }
            }
            catch (Exception err)
            {
                // A failure here also discards the weather document, so its warning icon shows
                // too, while WeatherFileResult keeps the message set above.
                WeatherDocument = null;
                OperationalStrategyDocument = null;
                OperationalStrategyResult = err.Message;
            }


            // Each warning icon is collapsed when its document loaded and visible otherwise.
            view.WeatherFileExclamation.Visibility = WeatherDocument != null ? Visibility.Collapsed : Visibility.Visible;
            view.OperationalStrategyExclamation.Visibility = OperationalStrategyDocument != null ? Visibility.Collapsed : Visibility.Visible;
            // Cancel is enabled on the results page only when both documents loaded.
            view.ResultPage.CanCancel = WeatherDocument != null && OperationalStrategyDocument != null;
        }

        void PageSelectFiles(Wizard control)
        {
            // File.Exists is false for an empty path, so an unset path stays empty. Clearing the
            // result also removes a message left from an earlier visit to the results page.
            if (!File.Exists(WeatherPath))
            {
                WeatherPath = string.Empty;
                WeatherFileResult = string.Empty;
            }
            if (!File.Exists(OperationalStrategyPath))
            {
                OperationalStrategyPath = string.Empty;
                OperationalStrategyResult = string.Empty;
            }
        }
    }
}
