using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using RentaRa.Variables;

namespace RentaRa.Structures
{
    /// <summary>
    /// A node of a parameter tree: a structure or a variable, found by its id.
    /// </summary>
    public interface INodeStructure
    {
        string Id { get; }
    }

    /// <summary>
    /// A structure of the parameter tree, holding variables and child structures.
    /// </summary>
    public interface IStructure : INodeStructure, ICloneable, ISerializable
    {
        bool IsActive { get; set; }

        bool IsValid { get; }

        IStructure ParentStructure { get; set; }

        ObservableCollection<IStructure> Structures { get; }

        /// <summary>
        /// The node at the path of ids below this structure; null when there is none.
        /// </summary>
        INodeStructure this[List<string> path] { get; }

        List<IVariable> GetInvalidVariables();

        RootStructure GetRoot();

        bool Update();
    }

    public class ActivationException : ApplicationException
    {
        public ActivationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class UpdatingException : ApplicationException
    {
        public UpdatingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
