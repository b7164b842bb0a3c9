using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;


namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for FaceGraphControl.xaml
    /// </summary>
    public partial class FaceGraphControl : UserControl
    {
        /// <summary>
        /// All content is declared in the XAML; EditorPane places one of these inside each chart.
        /// </summary>
        public FaceGraphControl()
        {
            InitializeComponent();
        }

    }
}
