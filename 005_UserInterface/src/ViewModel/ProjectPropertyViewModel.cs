/*
 * View model for the project property dialog. It holds the shown ProjectDocument, raises a change
 * notification when it is replaced, and offers a CloseCommand that closes the dialog passed in.
 */
using UserInterface.View;
using DrasaVanUI.ViewModel;
using BaseModel.Document;
using System.Windows.Input;

namespace UserInterface.ViewModel
{
    class ProjectPropertyViewModel : ViewModelBase
    {
        ProjectDocument _project;

        ProjectPropertyDialog view;

        public ICommand CloseCommand
        {
            get
            {
                if (!Commands.Contains("CloseCommand"))
                {
                    Commands.Add("CloseCommand", param => Close());
                }
                return Commands["CloseCommand"];
            }
        }
 
        public ProjectDocument Project 
        {
            get
            {
                return _project;
            }
            set
            {
                _project = value;
                OnPropertyChanged("Project");
            }
        }


        public ProjectPropertyViewModel(ProjectPropertyDialog view, ProjectDocument project)
        {
            this.view = view;
            this.Project = project;
        }
        
        void Close()
        {
            view.Close();
            // After this the field is null, so Close can run only once per dialog.
            view = null;
        }
    }
}
