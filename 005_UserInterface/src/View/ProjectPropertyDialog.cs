/*
 * A window for one project's properties. It loads its XAML and binds to a ProjectPropertyViewModel
 * built from this dialog and the project document.
 */
using System.Windows;
using System.Windows.Controls;
using BaseModel.Document;
using UserInterface.ViewModel;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for ProjectPropertyDialog.xaml
    /// </summary>
    public partial class ProjectPropertyDialog : Window
    {
        public ProjectPropertyDialog(ProjectDocument project)
        {
            InitializeComponent();

            DataContext = new ProjectPropertyViewModel(this, project);
        }
    }
}
