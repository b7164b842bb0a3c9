using System.Windows.Media;
using DrasaVan.Commands;

namespace RentaRa.View.Pane
{
    /// <summary>
    /// A pane that the program's docking area shows.
    /// </summary>
    public interface IPaneView
    {
        /// <summary>
        /// The pane's id; panes of one kind and content share it.
        /// </summary>
        string ContentId { get; }

        ImageSource IconSource { get; }

        bool IsActive { get; set; }

        bool IsSelected { get; set; }

        IPaneModel ModelBase { get; }

        PanelViewState State { get; set; }

        string Title { get; set; }

        object ToolTip { get; set; }
    }

    /// <summary>
    /// The model of a pane, whose commands the program runs by name.
    /// </summary>
    public interface IPaneModel
    {
        CommandCollection Commands { get; }
    }

    /// <summary>
    /// Where a pane is: shown as a document, hidden, closed for good or auto-hidden.
    /// </summary>
    public enum PanelViewState
    {
        Document,

        Hidden,

        Closed,

        AutoHide
    }
}
