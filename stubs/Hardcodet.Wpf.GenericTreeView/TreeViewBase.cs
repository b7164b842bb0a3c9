// Stand-in for Hardcodet's generic tree view, which no package registry here serves: a WPF
// tree fed through the GetItemKey, GetChildItems and GetParentItem overrides.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Hardcodet.Wpf.GenericTreeView
{
    /// <summary>
    /// Stand-in for the generic tree view: one node an item, built from the root Items and
    /// their children. Refresh rebuilds the nodes and keeps the expanded and selected ones by
    /// key; a right click selects the node; every node offers NodeContextMenu.
    /// </summary>
    public abstract class TreeViewBase<T> : UserControl where T : class
    {
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IEnumerable<T>), typeof(TreeViewBase<T>),
            new FrameworkPropertyMetadata(null, OnItemsChanged));

        public static readonly DependencyProperty NodeContextMenuProperty =
            DependencyProperty.Register("NodeContextMenu", typeof(ContextMenu), typeof(TreeViewBase<T>),
            new FrameworkPropertyMetadata(null, (d, e) => ((TreeViewBase<T>)d).Refresh()));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(T), typeof(TreeViewBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        private readonly TreeView tree = new TreeView();

        private readonly HashSet<string> expanded = new HashSet<string>();

        private bool refreshing;

        protected TreeViewBase()
        {
            Content = tree;
            tree.SelectedItemChanged += (sender, e) =>
            {
                if (refreshing)
                {
                    return;
                }
                var node = tree.SelectedItem as TreeViewItem;
                SelectedItem = node == null ? null : (T)node.Tag;
            };
            tree.PreviewMouseRightButtonDown += (sender, e) =>
            {
                var node = FindNode(e.OriginalSource as DependencyObject);
                if (node != null)
                {
                    node.IsSelected = true;
                }
            };
        }

        public IEnumerable<T> Items
        {
            get { return (IEnumerable<T>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public ContextMenu NodeContextMenu
        {
            get { return (ContextMenu)GetValue(NodeContextMenuProperty); }
            set { SetValue(NodeContextMenuProperty, value); }
        }

        public T SelectedItem
        {
            get { return (T)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public abstract ICollection<T> GetChildItems(T parent);

        public abstract string GetItemKey(T item);

        public abstract T GetParentItem(T item);

        public void CollapseAll()
        {
            expanded.Clear();
            Nodes(tree.Items).ToList().ForEach(n => n.IsExpanded = false);
        }

        public void ExpandAll()
        {
            Nodes(tree.Items).ToList().ForEach(n => n.IsExpanded = true);
        }

        /// <summary>
        /// Builds the nodes again from the items.
        /// </summary>
        public void Refresh()
        {
            var selected = SelectedItem == null ? null : GetItemKey(SelectedItem);
            refreshing = true;
            tree.Items.Clear();
            foreach (var item in Items ?? Enumerable.Empty<T>())
            {
                tree.Items.Add(CreateNode(item));
            }
            var node = Nodes(tree.Items).FirstOrDefault(n => GetItemKey((T)n.Tag) == selected);
            if (node != null)
            {
                node.IsSelected = true;
            }
            refreshing = false;
            // A selected item that left the tree is no longer selected.
            SelectedItem = node == null ? null : (T)node.Tag;
        }

        private static IEnumerable<TreeViewItem> Nodes(ItemCollection items)
        {
            foreach (TreeViewItem node in items)
            {
                yield return node;
                foreach (var child in Nodes(node.Items))
                {
                    yield return child;
                }
            }
        }

        private static TreeViewItem FindNode(DependencyObject element)
        {
            while (element != null && !(element is TreeViewItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as TreeViewItem;
        }

        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (TreeViewBase<T>)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= me.OnItemsCollectionChanged;
            }
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null)
            {
                newItems.CollectionChanged += me.OnItemsCollectionChanged;
            }
            me.Refresh();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (TreeViewBase<T>)d;
            var item = e.NewValue as T;
            // In this stub, an item is found by reference and only among nodes already built, and
            // GetParentItem is never called. An item missing from the tree leaves the selection
            // unchanged. The Hardcodet control uses GetParentItem to reach and expand the item's
            // ancestors.
            var node = item == null ? null : Nodes(me.tree.Items).FirstOrDefault(n => n.Tag == item);
            if (node != null)
            {
                node.IsSelected = true;
            }
        }

        private TreeViewItem CreateNode(T item)
        {
            var key = GetItemKey(item);
            var node = new TreeViewItem
            {
                Header = item,
                Tag = item,
                ContextMenu = NodeContextMenu,
                IsExpanded = expanded.Contains(key)
            };
            node.Expanded += (sender, e) => { if (e.OriginalSource == node) expanded.Add(key); };
            node.Collapsed += (sender, e) => { if (e.OriginalSource == node) expanded.Remove(key); };
            // Every descendant node is built at once, so GetChildItems runs for the whole tree on
            // each Refresh. The Hardcodet control can instead create child nodes only when a node
            // is first expanded.
            foreach (var child in GetChildItems(item) ?? new List<T>())
            {
                node.Items.Add(CreateNode(child));
            }
            return node;
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }
    }
}
