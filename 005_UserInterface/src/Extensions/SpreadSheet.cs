using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UserInterface.Extensions
{
    /// <summary>
    /// A data grid for tables of numbers. Only the columns in VeryfyColumn ("first,last",
    /// 1-based, -1 for the last column) can be edited; with SendPaste, a paste in the grid, even
    /// in a cell being edited, goes to the pane that holds the grid.
    /// </summary>
    public class SpreadSheet : DataGrid
    {
        public static readonly DependencyProperty SendPasteProperty =
            DependencyProperty.Register("SendPaste", typeof(bool), typeof(SpreadSheet), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty VeryfyColumnProperty =
            DependencyProperty.Register("VeryfyColumn", typeof(string), typeof(SpreadSheet), new FrameworkPropertyMetadata("1,-1"));

        public SpreadSheet()
        {
            SelectionUnit = DataGridSelectionUnit.FullRow;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            AutoGeneratingColumn += (sender, e) =>
            {
                int index = Columns.Count + 1;
                var range = VeryfyColumn.Split(',').Select(x => int.Parse(x.Trim())).ToArray();
                e.Column.IsReadOnly = index < range[0] || (range[1] >= 0 && index > range[1]);
            };
            CommandManager.AddPreviewExecutedHandler(this, (sender, e) =>
            {
                if (SendPaste && e.Command == ApplicationCommands.Paste && Parent is IInputElement)
                {
                    e.Handled = true;
                    CommitEdit(DataGridEditingUnit.Row, true);
                    ApplicationCommands.Paste.Execute(e.Parameter, (IInputElement)Parent);
                }
            });
        }

        public bool SendPaste
        {
            get { return (bool)GetValue(SendPasteProperty); }
            set { SetValue(SendPasteProperty, value); }
        }

        public string VeryfyColumn
        {
            get { return (string)GetValue(VeryfyColumnProperty); }
            set { SetValue(VeryfyColumnProperty, value); }
        }
    }
}
