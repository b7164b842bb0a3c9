using System.ComponentModel;
using DrasaVan.Commands;

namespace DrasaVanUI.ViewModel
{
    /// <summary>
    /// Base of the models: property change notification and the model's commands by name.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public ViewModelBase()
        {
            Commands = new CommandCollection(this);
        }

        /// <summary>
        /// The model's commands; Run reaches a command property that was never read.
        /// </summary>
        public CommandCollection Commands { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
