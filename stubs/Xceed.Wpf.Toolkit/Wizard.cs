// Stand-in for the Extended WPF Toolkit's Wizard, WizardPage and WatermarkTextBox (see
// PropertyGrid.cs): plain WPF controls with the members the program uses.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Stand-in for a wizard: its pages one at a time, with Back, Next, Finish and Cancel
    /// buttons. Finish and Cancel raise their events and close the window.
    /// </summary>
    public class Wizard : ItemsControl
    {
        public static readonly RoutedEvent CancelEvent = EventManager.RegisterRoutedEvent("Cancel", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        public static readonly RoutedEvent FinishEvent = EventManager.RegisterRoutedEvent("Finish", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        public static readonly RoutedEvent PageChangedEvent = EventManager.RegisterRoutedEvent("PageChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        private static readonly RoutedCommand BackCommand = new RoutedCommand();

        private static readonly RoutedCommand NextCommand = new RoutedCommand();

        private static readonly RoutedCommand FinishCommand = new RoutedCommand();

        private static readonly RoutedCommand CancelCommand = new RoutedCommand();

        private WizardPage currentPage;

        public Wizard()
        {
            // Lays out only Back, Next, Finish and Cancel; the toolkit's wizard also has a Help
            // button and page headers with a title and description.
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(DockPanel.DockProperty, Dock.Bottom);
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttons.AppendChild(CreateButton("< Back", BackCommand, false, false));
            buttons.AppendChild(CreateButton("Next >", NextCommand, true, false));
            buttons.AppendChild(CreateButton("Finish", FinishCommand, false, false));
            buttons.AppendChild(CreateButton("Cancel", CancelCommand, false, true));
            var layout = new FrameworkElementFactory(typeof(DockPanel));
            layout.AppendChild(buttons);
            layout.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(Wizard)) { VisualTree = layout };

            int Index() => Items.IndexOf(CurrentPage);
            CommandBindings.Add(new CommandBinding(BackCommand, (sender, e) => Move(-1), (sender, e) => e.CanExecute = Index() > 0));
            // Next depends only on the page's position here; the toolkit's wizard also checks the
            // page's CanSelectNextPage.
            CommandBindings.Add(new CommandBinding(NextCommand, (sender, e) => Move(1), (sender, e) => e.CanExecute = Index() >= 0 && Index() < Items.Count - 1));
            CommandBindings.Add(new CommandBinding(FinishCommand, (sender, e) => End(FinishEvent), (sender, e) => e.CanExecute = Index() == Items.Count - 1 && CurrentPage.CanFinish));
            CommandBindings.Add(new CommandBinding(CancelCommand, (sender, e) => End(CancelEvent), (sender, e) => e.CanExecute = CurrentPage == null || CurrentPage.CanCancel));
            Loaded += (sender, e) =>
            {
                if (CurrentPage == null)
                {
                    CurrentPage = Items.OfType<WizardPage>().FirstOrDefault();
                }
            };
        }

        public event RoutedEventHandler Cancel
        {
            add { AddHandler(CancelEvent, value); }
            remove { RemoveHandler(CancelEvent, value); }
        }

        public event RoutedEventHandler Finish
        {
            add { AddHandler(FinishEvent, value); }
            remove { RemoveHandler(FinishEvent, value); }
        }

        public event RoutedEventHandler PageChanged
        {
            add { AddHandler(PageChangedEvent, value); }
            remove { RemoveHandler(PageChangedEvent, value); }
        }

        /// <summary>
        /// The page shown, the others are collapsed; setting it raises PageChanged.
        /// </summary>
        public WizardPage CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                foreach (var item in Items.OfType<WizardPage>())
                {
                    item.Visibility = item == value ? Visibility.Visible : Visibility.Collapsed;
                }
                RaiseEvent(new RoutedEventArgs(PageChangedEvent, this));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private static FrameworkElementFactory CreateButton(string text, RoutedCommand command, bool isDefault, bool isCancel)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, text);
            button.SetValue(Button.CommandProperty, command);
            button.SetValue(Button.IsDefaultProperty, isDefault);
            button.SetValue(Button.IsCancelProperty, isCancel);
            button.SetValue(MinWidthProperty, 75.0);
            button.SetValue(MarginProperty, new Thickness(4));
            return button;
        }

        private void End(RoutedEvent routedEvent)
        {
            RaiseEvent(new RoutedEventArgs(routedEvent, this));
            // Always closes the window and leaves its DialogResult alone; in the toolkit,
            // FinishButtonClosesWindow and CancelButtonClosesWindow decide this.
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.Close();
            }
        }

        private void Move(int step)
        {
            int index = Items.IndexOf(CurrentPage) + step;
            if (index >= 0 && index < Items.Count)
            {
                CurrentPage = (WizardPage)Items[index];
            }
        }
    }

    /// <summary>
    /// Stand-in for a page of a wizard.
    /// </summary>
    public class WizardPage : ContentControl
    {
        /// <summary>
        /// Only these two page flags exist here; the toolkit's WizardPage has more, such as
        /// CanSelectNextPage, Title and Description.
        /// </summary>
        public static readonly DependencyProperty CanCancelProperty =
            DependencyProperty.Register("CanCancel", typeof(bool), typeof(WizardPage), new FrameworkPropertyMetadata(true, (d, e) => CommandManager.InvalidateRequerySuggested()));

        public static readonly DependencyProperty CanFinishProperty =
            DependencyProperty.Register("CanFinish", typeof(bool), typeof(WizardPage), new FrameworkPropertyMetadata(true, (d, e) => CommandManager.InvalidateRequerySuggested()));

        public bool CanCancel
        {
            get { return (bool)GetValue(CanCancelProperty); }
            set { SetValue(CanCancelProperty, value); }
        }

        public bool CanFinish
        {
            get { return (bool)GetValue(CanFinishProperty); }
            set { SetValue(CanFinishProperty, value); }
        }
    }

    /// <summary>
    /// Stand-in for a text box with a watermark; a plain text box.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
    }
}
