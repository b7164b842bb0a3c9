// Stand-in for AvalonDock's DockingManager: it shows the documents of DocumentsSource as tabs,
// with the tool windows of its layout docked at the right. It is no docking system: panes can't
// be dragged or floated.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using AvalonDock.Layout;

namespace AvalonDock
{
    /// <summary>
    /// Stand-in for the event data of a closed document.
    /// </summary>
    public class DocumentClosedEventArgs : EventArgs
    {
        public DocumentClosedEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; private set; }
    }

    /// <summary>
    /// Stand-in for the docking manager. A document's tab shows its Title and IconSource, and
    /// its close button raises DocumentClosed.
    /// </summary>
    [ContentProperty("Layout")]
    public class DockingManager : ContentControl
    {
        public static readonly DependencyProperty ActiveContentProperty =
            DependencyProperty.Register("ActiveContent", typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActiveContentChanged));

        public static readonly DependencyProperty DocumentsSourceProperty =
            DependencyProperty.Register("DocumentsSource", typeof(IEnumerable), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, OnDocumentsSourceChanged));

        private readonly DocumentTabs documents;

        private LayoutRoot layout;

        public DockingManager()
        {
            documents = new DocumentTabs(this);
            documents.SelectionChanged += (sender, e) =>
            {
                if (e.OriginalSource == documents)
                {
                    ActiveContent = documents.SelectedItem;
                }
            };
        }

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        public object ActiveContent
        {
            get { return GetValue(ActiveContentProperty); }
            set { SetValue(ActiveContentProperty, value); }
        }

        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        /// <summary>
        /// The documents' place on the left and each tool window of the layout at the right.
        /// </summary>
        public LayoutRoot Layout
        {
            get { return layout; }
            set
            {
                layout = value;
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(documents);
                // Only LayoutAnchorablePane children directly under RootPanel get a column, each
                // shown as a tab control of its tools. Orientation, nested groups and document
                // panes are not read in this stub, whereas AvalonDock lays out the whole layout
                // tree.
                var panes = value == null || value.RootPanel == null
                    ? Enumerable.Empty<LayoutAnchorablePane>()
                    : value.RootPanel.Children.OfType<LayoutAnchorablePane>();
                foreach (var pane in panes)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = pane.DockWidth });
                    var tools = new TabControl { TabStripPlacement = Dock.Bottom };
                    foreach (var tool in pane.Children.OfType<LayoutContent>())
                    {
                        tools.Items.Add(new TabItem { Header = tool.Title, Content = tool.Content });
                    }
                    Grid.SetColumn(tools, grid.ColumnDefinitions.Count - 1);
                    grid.Children.Add(tools);
                }
                Content = grid;
            }
        }

        internal void Close(object content)
        {
            if (DocumentClosed != null)
            {
                // The handler gets a new LayoutDocument that holds only the content, with no Title
                // or ContentId. AvalonDock instead passes the document element it had shown. Here
                // the tab stays until the item leaves DocumentsSource.
                DocumentClosed(this, new DocumentClosedEventArgs(new LayoutDocument { Content = content }));
            }
        }

        private static void OnActiveContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (DockingManager)d;
            if (me.documents.SelectedItem != e.NewValue && e.NewValue != null && me.documents.Items.Contains(e.NewValue))
            {
                me.documents.SelectedItem = e.NewValue;
            }
        }

        private static void OnDocumentsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DockingManager)d).documents.ItemsSource = (IEnumerable)e.NewValue;
        }

        /// <summary>
        /// The tabs of the documents; each header holds the icon, the title and a close button.
        /// </summary>
        private class DocumentTabs : TabControl
        {
            private readonly DockingManager manager;

            public DocumentTabs(DockingManager manager)
            {
                this.manager = manager;
            }

            protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
            {
                base.PrepareContainerForItemOverride(element, item);
                var header = new StackPanel { Orientation = Orientation.Horizontal };
                var icon = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
                icon.SetBinding(Image.SourceProperty, new Binding("IconSource") { Source = item });
                header.Children.Add(icon);
                var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = item });
                header.Children.Add(title);
                var close = new Button { Content = "\u00D7", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0), Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
                close.Click += (sender, e) => manager.Close(item);
                header.Children.Add(close);
                ((TabItem)element).Header = header;
            }
        }
    }
}
