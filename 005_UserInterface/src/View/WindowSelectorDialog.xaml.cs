/*
 * A dialog owned by the main window, which it takes from the model's View. It binds to a
 * WeatherSelectorViewModel... built from this dialog and the main window model.
 */
using System.Windows;
using UserInterface.ViewModel;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for WindowSelectorDialog.xaml
    /// </summary>
    public partial class WindowSelectorDialog : Window
    {
        public WindowSelectorDialog(MainWindowModel mainModel) 
        {
            InitializeComponent();

            Owner = mainModel.View;
            DataContext = new WindowSelectorViewModel(this, mainModel);
        }
    }
}
