/*
 * A dialog that asks for a number of rows. OK accepts only a non-negative integer: it stores the
 * value in NumberOfRows and closes with DialogResult true. Invalid text clears the box and leaves
 * the dialog open. No sets DialogResult false and NumberOfRows 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;


namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for NumberRowsDialog.xaml
    /// </summary>
    public partial class NumberRowsDialog : Window
    {
        public int NumberOfRows { get; private set; }

        public NumberRowsDialog()
        {
            InitializeComponent();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            NumberOfRows = 0;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            int value;
            if (!int.TryParse(txtInput.Text, out value))
            {
                txtInput.Text = String.Empty;
                return;
            }
            // Zero is accepted, so "0" closes with true and 0 rows, while "-3" and "abc" both
            // clear the box.
            if (value < 0)
            {
                txtInput.Text = String.Empty;
                return;
            }
            NumberOfRows = value;
            DialogResult = true;
            Close();
        }
    }
}
