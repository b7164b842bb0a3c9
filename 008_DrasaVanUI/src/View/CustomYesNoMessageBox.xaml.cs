using System.Windows;

namespace DrasaVanUI.View
{
    /// <summary>
    /// A message with a Yes button and, unless hidden, a No button.
    /// </summary>
    public partial class CustomYesNoMessageBox : Window
    {
        public CustomYesNoMessageBox(string message, MessageBoxImage image)
            : this(string.Empty, message, image)
        {
        }

        public CustomYesNoMessageBox(string title, string message, MessageBoxImage image)
        {
            InitializeComponent();
            Title = title;
            Message.Text = message;
            Symbol.Text = GetSymbol(image);
            YesText = "Yes";
            NoText = "No";
            Result = MessageBoxResult.None;
        }

        public bool IsNoVisible
        {
            get { return NoButton.Visibility == Visibility.Visible; }
            set { NoButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string NoText
        {
            get { return (string)NoButton.Content; }
            set { NoButton.Content = value; }
        }

        /// <summary>
        /// Yes or No, after the box is closed; None when it was closed otherwise.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public string YesText
        {
            get { return (string)YesButton.Content; }
            set { YesButton.Content = value; }
        }

        /// <summary>
        /// Shows a message with a single button.
        /// </summary>
        public static void ShowDialog(string message, MessageBoxImage image, string buttonText)
        {
            var box = new CustomYesNoMessageBox(message, image) { YesText = buttonText, IsNoVisible = false };
            box.ShowDialog();
        }

        /// <summary>
        /// Shows the box; true when the user answered Yes.
        /// </summary>
        public new bool ShowDialog()
        {
            base.ShowDialog();
            return Result == MessageBoxResult.Yes;
        }

        private static string GetSymbol(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Error:
                    return "\u2716";
                case MessageBoxImage.Warning:
                    return "\u26A0";
                case MessageBoxImage.Question:
                    return "?";
                case MessageBoxImage.Information:
                    return "\u2139";
                default:
                    return string.Empty;
            }
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            Close();
        }
    }

    /// <summary>
    /// An error message with an OK button.
    /// </summary>
    public static class CustomErrorMessageBox
    {
        public static void Show(string message)
        {
            CustomYesNoMessageBox.ShowDialog(message, MessageBoxImage.Error, "OK");
        }
    }
}
