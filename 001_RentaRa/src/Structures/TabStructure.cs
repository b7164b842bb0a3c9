/*
 * A WPF tab control that rebuilds its tabs each time its Root property changes. It gives each
 * top-level structure a scrollable tab, selects the first tab, and then activates the root.
 */
using System.Windows;
using System.Windows.Controls;

namespace RentaRa.Structures
{
    /// <summary>
    /// Shows the top-level structures of a root as tabs.
    /// </summary>
    public class TabStructure : TabControl
    {
        /// <summary>
        /// Registered with a change callback, so setting or binding Root rebuilds the tabs.
        /// </summary>
        public static readonly DependencyProperty RootProperty =
            DependencyProperty.Register("Root", typeof(RootStructure), typeof(TabStructure),
            new FrameworkPropertyMetadata(null, OnRootPropertyChanged));

        public RootStructure Root
        {
            get { return (RootStructure)GetValue(RootProperty); }
            set { SetValue(RootProperty, value); }
        }

        /// <summary>
        /// One tab a structure, headed by its label; the root is activated, so visibility
        /// formulas are evaluated.
        /// </summary>
        private static void OnRootPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (TabStructure)d;
            // Cleared first, so a null root leaves no tabs.
            me.Items.Clear();
            var root = e.NewValue as RootStructure;
            if (root == null)
            {
                return;
            }

            foreach (var structure in root.Structures)
            {
                // A structure that is a Structure with a non-empty label is headed by that label;
                // any other structure is headed by its id.
                var control = structure as Structure;
                me.Items.Add(new TabItem
                {
                    Header = control != null && !string.IsNullOrEmpty(control.Label) ? control.Label : structure.Id,
                    Content = new ScrollViewer
                    {
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        Content = structure
                    }
                });
            }
            // Activated after the tabs are built; this activates every top-level structure.
            root.IsActive = true;
            // The first tab is selected, or none when there are no tabs.
            me.SelectedIndex = me.Items.Count > 0 ? 0 : -1;
        }
    }
}
