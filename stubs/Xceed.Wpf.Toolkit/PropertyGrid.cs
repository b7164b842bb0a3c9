// Stand-in for the Extended WPF Toolkit's PropertyGrid, which no package registry here serves:
// a plain WPF control that lists the public properties of SelectedObject by category, each with
// a check box, a text box or the editor its EditorAttribute names.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Stand-in for the property grid: the properties of SelectedObject, grouped in expanders.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty CategoryHeaderStyleProperty =
            DependencyProperty.Register("CategoryHeaderStyle", typeof(Style), typeof(PropertyGrid));

        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
            new FrameworkPropertyMetadata(null, OnChanged));

        /// <summary>
        /// Taken from the callers' styles but left unapplied: each category keeps WPF's own
        /// expander, so that it shows its properties.
        /// </summary>
        public Style CategoryHeaderStyle
        {
            get { return (Style)GetValue(CategoryHeaderStyleProperty); }
            set { SetValue(CategoryHeaderStyleProperty, value); }
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGrid)d).Build();
        }

        private void Build()
        {
            var panel = new StackPanel();
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            if (SelectedObject == null)
            {
                return;
            }

            // Keeps the order TypeDescriptor gives, with categories in order of first appearance;
            // the toolkit's grid sorts categories and properties by name by default.
            var properties = TypeDescriptor.GetProperties(SelectedObject).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable)
                .GroupBy(p => p.Category ?? "Misc");
            foreach (var category in properties)
            {
                var grid = new Grid { Margin = new Thickness(4) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                foreach (var property in category)
                {
                    var item = new PropertyItem(SelectedObject, property);
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    int row = grid.RowDefinitions.Count - 1;

                    // The description shows only as a tooltip here; the toolkit's grid shows it by
                    // default in a panel under the list.
                    var label = new TextBlock { Text = item.DisplayName, ToolTip = item.Description, Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
                    Grid.SetRow(label, row);
                    grid.Children.Add(label);

                    var editor = CreateEditor(item);
                    Grid.SetRow(editor, row);
                    Grid.SetColumn(editor, 1);
                    grid.Children.Add(editor);
                }
                panel.Children.Add(new Expander { Header = category.Key, IsExpanded = true, Content = grid });
            }
        }

        private static FrameworkElement CreateEditor(PropertyItem item)
        {
            var editorAttribute = item.Descriptor.Attributes.OfType<EditorAttribute>().FirstOrDefault();
            var editorType = editorAttribute == null ? null : Type.GetType(editorAttribute.EditorTypeName);
            if (editorType != null && typeof(ITypeEditor).IsAssignableFrom(editorType))
            {
                return ((ITypeEditor)Activator.CreateInstance(editorType)).ResolveEditor(item);
            }

            // Without an editor attribute there are only a check box for bool and a text box for
            // everything else, where the toolkit picks editors by type, such as combo boxes for
            // enums and spin boxes for numbers.
            var binding = new Binding("Value")
            {
                Source = item,
                Mode = item.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };
            FrameworkElement editor;
            if (item.PropertyType == typeof(bool))
            {
                editor = new CheckBox { IsEnabled = !item.IsReadOnly, VerticalAlignment = VerticalAlignment.Center };
                editor.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
            }
            else
            {
                editor = new TextBox { IsReadOnly = item.IsReadOnly };
                editor.SetBinding(TextBox.TextProperty, binding);
            }
            editor.Margin = new Thickness(2);
            return editor;
        }
    }

    /// <summary>
    /// Stand-in for a property shown by the grid; Value reads and writes the object's property.
    /// </summary>
    public class PropertyItem : INotifyPropertyChanged
    {
        private readonly object instance;

        /// <summary>
        /// Unlike the toolkit's PropertyItem, which is a WPF control, this is a plain object that
        /// the editors bind to.
        /// </summary>
        public PropertyItem(object instance, PropertyDescriptor descriptor)
        {
            this.instance = instance;
            Descriptor = descriptor;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description
        {
            get { return Descriptor.Description; }
        }

        public PropertyDescriptor Descriptor { get; private set; }

        public string DisplayName
        {
            get { return Descriptor.DisplayName; }
        }

        public bool IsReadOnly
        {
            get { return Descriptor.IsReadOnly; }
        }

        public Type PropertyType
        {
            get { return Descriptor.PropertyType; }
        }

        public object Value
        {
            get { return Descriptor.GetValue(instance); }
            set
            {
                // Text typed in the grid is converted to the property's type.
                if (value != null && !PropertyType.IsInstanceOfType(value))
                {
                    value = Descriptor.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                }
                Descriptor.SetValue(instance, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    /// <summary>
    /// Stand-in for an editor that a property names with EditorAttribute.
    /// </summary>
    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }
}
