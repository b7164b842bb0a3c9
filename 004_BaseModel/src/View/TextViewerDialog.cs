/*
 * Shows a string in a window and closes when its button is clicked.
 */
namespace BaseModel.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 用于显示属性文本的自定义对话框
    /// </summary>
    /// <seealso>
    ///    <cref>System.Windows.Window</cref>
    /// </seealso>
    public partial class TextViewerDialog : Window
    {
        public TextViewerDialog(string text)
        {
            InitializeComponent();
            // The text is assigned once here, so later changes to the source property do not
            // appear in an open dialog.
            this.Value.Text = text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
