/*
 * A generic tree view over ITreeNode items that answers its base class's key, child and parent
 * lookups by asking each node.
 */
using System.Collections.Generic;
using BaseModel.Document;
using Hardcodet.Wpf.GenericTreeView;

namespace UserInterface.View.ProjectExplorer
{
    public class ProjectTreeView : TreeViewBase<ITreeNode>
    {
        public override string GetItemKey(ITreeNode item) { return item.GetItemKey(); }
        public override ICollection<ITreeNode> GetChildItems(ITreeNode parent) { return parent.GetChildItems(); }
        public override ITreeNode GetParentItem(ITreeNode item) { return item.GetParentItem(); }
    }
}
