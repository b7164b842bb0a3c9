/*
 * Code-behind for the file-opening wizard. It binds a new OpenFileWizardModelView and forwards
 * wizard events to it: Finish and Cancel set IsFinished, and each page change is passed on so the
 * model can react to the new page.
 */
using BaseModel.Document;
using System.Windows;
using UserInterface.ViewModel;
using Xceed.Wpf.Toolkit;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for OpenFileWizard.xaml
    /// </summary>
    public partial class OpenFileWizard : Window
    {
        public OpenFileWizardModelView Model
        {
            get { return DataContext as OpenFileWizardModelView; }
        }

        public OpenFileWizard()
        {
            InitializeComponent();
            this.DataContext = new OpenFileWizardModelView(this);
        }

        private void Wizard_Cancel(object sender, RoutedEventArgs e)
        {
            Model.IsFinished = false;
        }

        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            Model.IsFinished = true;
        }

        private void Wizard_PageChanged(object sender, RoutedEventArgs e)
        {
            // The direct cast throws if DataContext holds another type, so the null check only
            // covers an unset DataContext.
            OpenFileWizardModelView model = (OpenFileWizardModelView)this.DataContext;
            Wizard control = (Wizard)sender;

            if (model != null)
            {
                model.PageChanged(control);
            }
        }
    }
}
