namespace BaseModel.Document
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A node of the project explorer below a parent: its key is the parent's key and its type.
    /// </summary>
    public abstract class TreeNodeBase : ITreeNode
    {
        public abstract string NodeText { get; }

        /// <summary>
        /// The parent node, set when the node is attached to it.
        /// </summary>
        public ITreeNode Parent { get; set; }

        public virtual string Type
        {
            get { return GetType().Name.Replace("Document", string.Empty); }
        }

        public int CompareTo(ITreeNode other)
        {
            return other == null ? 1 : string.Compare(GetItemKey(), other.GetItemKey(), StringComparison.Ordinal);
        }

        public virtual ICollection<ITreeNode> GetChildItems()
        {
            return new List<ITreeNode>();
        }

        public virtual string GetItemKey()
        {
            return string.Format("{0}/{1}", Parent == null ? string.Empty : Parent.GetItemKey(), Type);
        }

        public ITreeNode GetParentItem()
        {
            return Parent;
        }

        public override string ToString()
        {
            return NodeText;
        }
    }
}
