// Stand-in for AvalonDock's layout elements, which no package registry here serves in the
// version the program names: plain holders of the panes that DockingManager shows.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://avalondock.codeplex.com", "AvalonDock")]
[assembly: XmlnsDefinition("http://avalondock.codeplex.com", "AvalonDock.Layout")]

namespace AvalonDock.Layout
{
    /// <summary>
    /// Stand-in for the root of a docking layout.
    /// </summary>
    [ContentProperty("RootPanel")]
    public class LayoutRoot
    {
        public LayoutPanel RootPanel { get; set; }
    }

    /// <summary>
    /// Stand-in for a group of layout elements.
    /// </summary>
    [ContentProperty("Children")]
    public class LayoutGroup
    {
        public LayoutGroup()
        {
            Children = new Collection<object>();
        }

        public Collection<object> Children { get; private set; }
    }

    /// <summary>
    /// Stand-in for a panel of layout elements side by side.
    /// </summary>
    public class LayoutPanel : LayoutGroup
    {
        public Orientation Orientation { get; set; }
    }

    /// <summary>
    /// Stand-in for the group of document panes; the documents are shown as tabs.
    /// </summary>
    public class LayoutDocumentPaneGroup : LayoutGroup
    {
    }

    /// <summary>
    /// Stand-in for a pane of documents.
    /// </summary>
    public class LayoutDocumentPane : LayoutGroup
    {
    }

    /// <summary>
    /// Stand-in for a pane of tool windows, docked at the side.
    /// </summary>
    public class LayoutAnchorablePane : LayoutGroup
    {
        public LayoutAnchorablePane()
        {
            DockWidth = new GridLength(200);
        }

        public GridLength DockWidth { get; set; }
    }

    /// <summary>
    /// Stand-in for content with a title and an id.
    /// </summary>
    [ContentProperty("Content")]
    public class LayoutContent
    {
        public bool CanClose { get; set; }

        public object Content { get; set; }

        public string ContentId { get; set; }

        public string Title { get; set; }
    }

    /// <summary>
    /// Stand-in for a tool window.
    /// </summary>
    public class LayoutAnchorable : LayoutContent
    {
    }

    /// <summary>
    /// Stand-in for a document.
    /// </summary>
    public class LayoutDocument : LayoutContent
    {
    }
}
