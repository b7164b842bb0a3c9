/*
 * Pane view model for the simulation pane. Its close command hides the pane by setting its state
 * to Hidden rather than closing it.
 */
using System.Windows.Input;
using RentaRa.View.Pane;
using System;

namespace UserInterface.ViewModel
{
    public class SimulationViewModel : PaneModelBase
    {
        public override ICommand CloseCommand
        {
            get
            {
                if (!Commands.Contains("CloseCommand"))
                {
                    Commands.Add("CloseCommand", param => View.State = PanelViewState.Hidden);
                }
                return Commands["CloseCommand"];
            }
        }

        public SimulationViewModel(View.SimulationPane view) : base(view)
        {
        }
    }
}
