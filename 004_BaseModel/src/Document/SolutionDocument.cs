/*
 * Serves the open projects as the root of the project explorer tree. Its children are the projects
 * themselves in list order, it has no parent, and its key is the fixed text "Solution".
 */
namespace BaseModel.Document
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// The open projects; adding or removing one raises CollectionChanged.
    /// </summary>
    public class SolutionDocument : ObservableCollection<ProjectDocument>, ITreeNode
    {
        public string NodeText
        {
            get { return "Solution"; }
        }

        public string Type
        {
            get { return "Solution"; }
        }

        public int CompareTo(ITreeNode other)
        {
            // Compares keys ordinally, and a null node sorts before this one.
            return other == null ? 1 : string.Compare(GetItemKey(), other.GetItemKey(), StringComparison.Ordinal);
        }

        public ICollection<ITreeNode> GetChildItems()
        {
            return this.Cast<ITreeNode>().ToList();
        }

        public string GetItemKey()
        {
            return Type;
        }

        public ITreeNode GetParentItem()
        {
            return null;
        }
    }
}
