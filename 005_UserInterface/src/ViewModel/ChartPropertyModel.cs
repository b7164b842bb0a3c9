/*
 * Backs the chart property dialog. It exposes a ChartProperties wrapper over the chart control and
 * a close command that closes the owning dialog.
 */
using DrasaVanUI.ViewModel;
using System;
using System.Linq;
using UserInterface.View;
using ZedGraphAdaptor;

namespace UserInterface.ViewModel
{
    public class ChartPropertyModel
        : ViewModelBase
    {
        private ChartPropertyDialog view;

        public ChartProperties Chart { get; private set; }

        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                // The command is created on first access and stored under its name, so later reads
                // return the same instance.
                if (!Commands.Contains("CloseCommand"))
                    Commands.Add("CloseCommand", param => view.Close());

                return Commands["CloseCommand"];
            }
        }

        public ChartPropertyModel(ChartPropertyDialog view,
            ZedGraphAdaptor.ZedControl chart)
        {
            this.view = view;
            Chart = new ChartProperties(chart);
        }
    }
}
