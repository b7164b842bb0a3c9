/*
 * A fixed-width dialog that shows a variable's label as its title and its description as wrapped
 * text, with an optional line of limits between the description and the OK button. The limits
 * block stays collapsed until AreShowedLimits is set to true and the variable has at least one
 * limit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RentaRa.Variables;

namespace RentaRa.View
{
    /// <summary>
    /// A small window with a variable's description and, when asked, its limits.
    /// </summary>
    public class DescriptionDialog : Window
    {
        private readonly BaseVariable variable;

        private readonly TextBlock limits;

        public DescriptionDialog(BaseVariable variable)
        {
            this.variable = variable;
            Title = variable.Label;
            Width = 350;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Kept as a field so the AreShowedLimits setter can fill it later; it stays collapsed
            // until then.
            limits = new TextBlock { Margin = new Thickness(0, 5, 0, 0), Visibility = Visibility.Collapsed };
            // The button is both default and cancel, so Enter and Escape close the dialog just as
            // a click does.
            var ok = new Button { Content = "OK", MinWidth = 75, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) };
            ok.Click += (sender, e) => Close();

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = variable.Description, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(limits);
            panel.Children.Add(ok);
            Content = panel;
        }

        /// <summary>
        /// Shows the variable's Min and Max, each where it is set.
        /// </summary>
        public bool AreShowedLimits
        {
            // The property has no getter; setting false clears the text and collapses the block
            // again.
            set
            {
                var text = string.Empty;
                // NaN marks an unset limit, so that line is left out.
                if (value && !double.IsNaN(variable.Min))
                {
                    text += string.Format("Min: {0} {1}", variable.Min, variable.Unit);
                }
                if (value && !double.IsNaN(variable.Max))
                {
                    // A line break goes in only when a Min line is already there. With Min 0, Max
                    // 10 and unit "m", this gives "Min: 0 m" on one line and "Max: 10 m" on the
                    // next.
                    text += (text.Length > 0 ? Environment.NewLine : string.Empty) + string.Format("Max: {0} {1}", variable.Max, variable.Unit);
                }
                limits.Text = text;
                limits.Visibility = text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
