using System;
using System.Runtime.Serialization;
using RentaRa.Structures;

namespace RentaRa.Variables
{
    /// <summary>
    /// A variable of a parameter tree: a control holding one value.
    /// </summary>
    public interface IVariable : INodeStructure, ICloneable, ISerializable
    {
        /// <summary>
        /// Id of the group of the parent structure that shows the variable.
        /// </summary>
        string Group { get; }

        bool IsActive { get; set; }

        bool IsValid { get; }

        IStructure ParentStructure { get; set; }

        object Value { get; }

        Type ValueType { get; }

        /// <summary>
        /// Formula that decides whether the variable is shown; null when it is always shown as
        /// by default.
        /// </summary>
        string VisibilitySource { get; }

        bool GetIsVisible();

        bool Update();

        bool UpdateVisibility();
    }

    /// <summary>
    /// An option of a combo variable: the stored value and the text shown.
    /// </summary>
    public interface IComboItem
    {
        string Text { get; set; }

        string Value { get; set; }
    }

    /// <summary>
    /// A text option of a TextComboVariable.
    /// </summary>
    public class TextComboItem : IComboItem
    {
        public string Text { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The combo boxes show this text, as their XAML sets no item template.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Why a variable's value can't be read.
    /// </summary>
    public enum ValidType
    {
        Valid,

        Invalid,

        OutOfRange
    }
}
