using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Structures
{
    /// <summary>
    /// A labelled group of a structure's variables, shown as a group box.
    /// </summary>
    public class VariablesGroup : ICloneable
    {
        public VariablesGroup(string id, string label)
        {
            Id = id;
            Label = label;
        }

        public VariablesGroup(SerializationInfo info, StreamingContext context)
            : this(info.GetString("id"), info.GetString("label"))
        {
        }

        public string Id { get; private set; }

        public string Label { get; private set; }

        public object Clone()
        {
            return new VariablesGroup(Id, Label);
        }

        /// <summary>
        /// A group box headed by the label, with this group in Tag and a panel for the variables.
        /// </summary>
        public GroupBox ToGroupBox()
        {
            return new GroupBox
            {
                Header = Label,
                Tag = this,
                Margin = new Thickness(5),
                Content = new StackPanel()
            };
        }
    }
}
