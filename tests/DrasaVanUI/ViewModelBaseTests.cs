/*
 * Tests ViewModelBase's command table and change notification through a small model whose one
 * command stores its parameter.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DrasaVanUI.ViewModel;
using Xunit;

namespace Tests.DrasaVanUI
{
    public class ViewModelBaseTests
    {
        private class Model : ViewModelBase
        {
            public object Received;

            public ICommand GreetCommand
            {
                get
                {
                    // The command is created on the first read of the property and reused on later
                    // reads.
                    if (!Commands.Contains("GreetCommand"))
                        Commands.Add("GreetCommand", param => Received = param);
                    return Commands["GreetCommand"];
                }
            }

            public string NotACommand
            {
                get { return "text"; }
            }
        }

        [Fact]
        public void RunReachesACommandWhosePropertyWasNeverRead()
        {
            var model = new Model();
            Assert.False(model.Commands.Contains("GreetCommand"));
            // Run finds the command though GreetCommand was never read, then runs it with 42,
            // which lands in Received.
            Assert.True(model.Commands.Run("GreetCommand", 42));
            Assert.Equal(42, model.Received);
            // Reading the property afterwards gives the same instance that Run created.
            Assert.Same(model.GreetCommand, model.Commands["GreetCommand"]);
        }

        [Fact]
        public void RunIsFalseForANameTheModelLacks()
        {
            var model = new Model();
            Assert.False(model.Commands.Run("MissingCommand", null));
            // Run gives false both for a name the model lacks and for a property that is not a
            // command, and runs nothing.
            Assert.False(model.Commands.Run("NotACommand", null));
            Assert.Null(model.Received);
        }

        [Fact]
        public void OnPropertyChangedReachesListeners()
        {
            var model = new Model();
            var names = new List<string>();
            model.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
            model.OnPropertyChanged("Solution");
            Assert.Equal(new[] { "Solution" }, names);
        }
    }
}
