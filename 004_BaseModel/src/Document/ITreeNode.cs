namespace BaseModel.Document
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 树节点（文本类型）
    /// </summary>
    public interface ITreeNode : IComparable<ITreeNode>
    {
        /// <summary>
        /// 树节点的文本（用于树节点状态保持）
        /// </summary>
        string NodeText { get; }

        /// <summary>
        /// 树节点类型（用于TreeList在具有相同文本的树节点之间，比较差异时的树节点匹配）
        /// </summary>
        string Type { get; }

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <returns>子节点集合</returns>
        ICollection<ITreeNode> GetChildItems();

        /// <summary>
        /// 获取树节点的唯一标识
        /// </summary>
        /// <returns>唯一标识</returns>
        string GetItemKey();

        /// <summary>
        /// 获取父节点
        /// </summary>
        /// <returns>父节点</returns>
        ITreeNode GetParentItem();
    }
}
