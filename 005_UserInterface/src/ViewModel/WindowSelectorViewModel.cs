/*
 * Lists window titles for a selection dialog, with visible documents first and hidden ones after
 * them. Closing with "Select" finds the chosen window, sets it to Document state, refreshes the
 * documents and makes it active. The dialog closes in both cases.
 */
using RentaRa.View.Pane;
using DrasaVanUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UserInterface.View;

namespace UserInterface.ViewModel
{
    public class WindowSelectorViewModel
        : ViewModelBase
    {
        private MainWindowModel mainModel;

        private WindowSelectorDialog view;

        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                if (!Commands.Contains("CloseCommand"))
                    Commands.Add("CloseCommand", param => Close(param.ToString() == "Select"));

                return Commands["CloseCommand"];
            }
        }

        public int SelectedIndex { get; set; }

        public ObservableCollection<string> Windows { get; private set; }

        public WindowSelectorViewModel(WindowSelectorDialog view,
            MainWindowModel mainModel)
        {
            this.view = view;
            this.mainModel = mainModel;

            // Visible documents come first, so with 3 visible documents, index 3 is the first
            // hidden one.
            var allWindow = mainModel.Documents.Select(x => x.Title).ToList();
            allWindow.AddRange(mainModel.HiddenDocuments.Select(x => x.Title));

            Windows = new ObservableCollection<string>(allWindow);
        }

        private void Close(bool isSelected)
        {
            if (isSelected)
            {
                // The title is read before Windows is cleared below, because SelectedIndex indexes
                // into that list.
                var windowTitle = Windows[SelectedIndex];

                Windows.Clear();
                Windows = null;

                // The match is made by title, so when titles repeat, the first match in mainModel
                // is chosen.
                var selectedWindow = mainModel.FirstOrDefault(x => x.Title == windowTitle);
                selectedWindow.State = PanelViewState.Document;

                mainModel.UpdateDocuments();
                mainModel.ActiveDocument = selectedWindow;
                mainModel = null;
            }

            // Runs for both outcomes. The view reference is released afterwards.
            view.Close();
            view = null;
        }
    }
}
