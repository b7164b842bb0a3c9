using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace DrasaVanUI.View
{
    /// <summary>
    /// What a worker run by a ProgressDialog sees of it.
    /// </summary>
    public interface IProgressDialog
    {
        /// <summary>
        /// The values the caller added before the dialog was shown.
        /// </summary>
        IList<object> Parameters { get; }

        /// <summary>
        /// The worker's result, read by the caller after ShowDialog.
        /// </summary>
        object Result { set; }

        /// <summary>
        /// Progress in percent.
        /// </summary>
        int Value { set; }

        /// <summary>
        /// Throws ProgressAbortException once the user has asked to abort.
        /// </summary>
        void CheckPoint();

        void ReportProgress(int percent, string text);
    }

    /// <summary>
    /// Raised in the worker when the user aborts the run.
    /// </summary>
    public class ProgressAbortException : Exception
    {
        public ProgressAbortException()
            : base("The process was aborted by the user.")
        {
        }
    }

    /// <summary>
    /// A modal window that runs its worker on a background thread and shows its progress.
    /// </summary>
    public partial class ProgressDialog : Window, IProgressDialog
    {
        private readonly Action<IProgressDialog> worker;

        private volatile bool aborted;

        private bool finished;

        public ProgressDialog(Action<IProgressDialog> worker)
        {
            InitializeComponent();
            this.worker = worker;
            Parameters = new List<object>();
        }

        /// <summary>
        /// The worker's exception, or ProgressAbortException when the user aborted it.
        /// </summary>
        public Exception Error { get; private set; }

        public IList<object> Parameters { get; private set; }

        public object Result { get; set; }

        public string SubTitle
        {
            get { return SubTitleText.Text; }
            set { SubTitleText.Text = value; }
        }

        public int Value
        {
            set { Dispatcher.BeginInvoke(new Action(() => Bar.Value = value)); }
        }

        public void CheckPoint()
        {
            if (aborted)
            {
                throw new ProgressAbortException();
            }
        }

        public void ReportProgress(int percent, string text)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Bar.Value = percent;
                StatusText.Text = text;
            }));
        }

        /// <summary>
        /// Runs the worker; true when it finished, false when it threw or was aborted.
        /// </summary>
        public new bool ShowDialog()
        {
            base.ShowDialog();
            return Error == null;
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            aborted = true;
            AbortButton.IsEnabled = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window stays until the worker ends; closing it asks for an abort.
            if (!finished)
            {
                e.Cancel = true;
                AbortButton_Click(sender, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    worker(this);
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    finished = true;
                    Close();
                }));
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
