/*
 * Supplies a PropertyGrid editor that shows a property's string value and opens a text dialog from
 * a button. ResolveEditor binds this control's Value to the PropertyItem's Value and returns the
 * control itself as the editor. The click handler then reads the bound value at that moment.
 */
namespace BaseModel.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Xceed.Wpf.Toolkit.PropertyGrid;
    using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

    /// <summary>
    /// PropertyGrid的ITypeEditor接口示例实现1，该用户控件可以作为Editor控件显示PropertyGrid中的属性，并且可以读写属性
    /// </summary>
    /// <seealso>
    ///    <cref>System.Windows.Controls.UserControl</cref>
    ///    <cref>Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor</cref>
    /// </seealso>
    public partial class ReadOnlyControlEditor : UserControl, ITypeEditor
    {
        /// <summary>
        /// Two-way by default, so a binding with no explicit mode writes edits back to the source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(string), typeof(ReadOnlyControlEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ReadOnlyControlEditor()
        {
            InitializeComponent();
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            Binding b = new Binding("Value");
            b.Source = propertyItem;
            // Read-only properties get OneWay so the editor never pushes a value into a property
            // that cannot be set.
            b.Mode = propertyItem.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay;
            BindingOperations.SetBinding(this, ReadOnlyControlEditor.ValueProperty, b);
            // The same instance is returned, so calling this again on it replaces the earlier
            // binding.
            return this;
        }

        /// <summary>
        /// 打开一个自定义对话框，显示属性的文本值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes.
            TextViewerDialog dialog = new TextViewerDialog(this.Value);
            dialog.ShowDialog();
        }
    }
}
