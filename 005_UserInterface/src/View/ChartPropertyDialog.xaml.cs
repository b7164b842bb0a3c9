/*
 * Opens a window whose data context is a ChartPropertyModel that wraps the given chart control and
 * holds this window so it can close it.
 */
using ApplicationResources.Properties;
using System.Windows;
using UserInterface.ViewModel;

namespace UserInterface.View
{
    /// <summary>
    /// ChartPropertyDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartPropertyDialog : Window
    {
        public ChartPropertyDialog(ZedGraphAdaptor.ZedControl control)
        {
            InitializeComponent();

            DataContext = new ChartPropertyModel(this, control);
        }
    }
}
