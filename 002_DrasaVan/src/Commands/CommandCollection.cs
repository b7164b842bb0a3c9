using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace DrasaVan.Commands
{
    /// <summary>
    /// The commands of a model by name. A model registers each command in the getter of its
    /// property of the same name, so Run reads that property when the name is not registered yet.
    /// </summary>
    public class CommandCollection
    {
        private readonly Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();

        private readonly object owner;

        public CommandCollection(object owner)
        {
            this.owner = owner;
        }

        public ICommand this[string name]
        {
            get { return commands[name]; }
        }

        public void Add(string name, Action<object> execute)
        {
            commands.Add(name, new DelegateCommand(execute));
        }

        public bool Contains(string name)
        {
            return commands.ContainsKey(name);
        }

        /// <summary>
        /// Runs the named command with the parameter. False when the owner has no such command
        /// or it cannot execute now.
        /// </summary>
        public bool Run(string name, object parameter)
        {
            if (!Contains(name) && owner != null)
            {
                var property = owner.GetType().GetProperty(name);
                if (property != null && typeof(ICommand).IsAssignableFrom(property.PropertyType)
                    && property.GetIndexParameters().Length == 0)
                {
                    property.GetValue(owner, null);
                }
            }

            ICommand command;
            if (!commands.TryGetValue(name, out command) || !command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }

        /// <summary>
        /// A command that runs an action and can always execute.
        /// </summary>
        private class DelegateCommand : ICommand
        {
            private readonly Action<object> execute;

            public DelegateCommand(Action<object> execute)
            {
                this.execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                execute(parameter);
            }
        }
    }
}
