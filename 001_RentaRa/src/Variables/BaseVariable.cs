/*
 * Abstract WPF control that serves as the base for each variable of a parameter tree. When a
 * subclass sets its XAML content, OnContentChanged moves that input into a grid. The grid holds
 * the bound label, the input, the unit and a "?" sticker that appears on hover and opens the
 * description dialog. Members are written by name in GetObjectData and read back by the
 * serialization constructor, which together also implement the static Clone; SetObjectData sets
 * one member at a time from text. Activation parses the visibility and "is auto" formulas and
 * binds their identifiers through the root, which Update and UpdateVisibility then read. While the
 * variable is active, a change of the property named by UpdatingPropertyName makes the whole root
 * update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RentaRa.Characteristics.Expressions.Operation;
using RentaRa.Expressions;
using RentaRa.IO;
using RentaRa.Structures;
using RentaRa.View;

namespace RentaRa.Variables
{
    /// <summary>
    /// Base of the variable controls. It shows the label, the input that the subclass's XAML
    /// gives, the unit and a description sticker; it keeps the members that every variable
    /// serializes, and evaluates the visibility and "is auto" formulas over the other variables
    /// of its tree.
    /// </summary>
    [Serializable]
    public abstract class BaseVariable : UserControl, IVariable, INotifyPropertyChanged
    {
        #region Private Fields

        private string _label = string.Empty;
        private string _unit = string.Empty;
        private string _description = string.Empty;
        private bool _readOnly;
        private bool _isActive;
        /// <summary>
        /// Null when there is no visibility formula; the setter maps an empty string to null.
        /// </summary>
        private string _visibilitySource;
        /// <summary>
        /// The parsed formulas, null until activation or when their source is blank.
        /// </summary>
        private IExpression visibilityExpression;
        private IExpression isAutoExpression;
        /// <summary>
        /// The input taken from the subclass content, kept so ReadOnly can enable or disable it.
        /// </summary>
        private UIElement input;
        /// <summary>
        /// Null until the content has been wrapped; the hover handlers check for this.
        /// </summary>
        private TextBlock descriptionSticker;
        /// <summary>
        /// Guards against re-entry: OnContentChanged assigns Content itself, which raises
        /// OnContentChanged again.
        /// </summary>
        private bool wrapping;

        #endregion

        #region Constructors

        protected BaseVariable()
        {
            Id = string.Empty;
            Group = string.Empty;
            IsVisibleByDefault = true;
            VisibilitySource = null;
            IsAutoSource = string.Empty;
            // NaN means no bound; the range check skips a NaN bound.
            Min = double.NaN;
            Max = double.NaN;
            Converter = new UsFormatterConverter();
            // Bindings in the subclass's XAML resolve against the variable itself.
            DataContext = this;
        }

        protected BaseVariable(SerializationInfo info, StreamingContext context)
            : this()
        {
            Id = info.GetString("id");
            Group = info.GetString("group");
            Label = info.GetString("label");
            ReadOnly = info.GetBoolean("readonly");
            IsVisibleByDefault = info.GetBoolean("visible");
            // The empty string that GetObjectData writes for "no formula" turns back into null
            // through the setter.
            VisibilitySource = info.GetString("visibilitysource");
            Max = info.GetDouble("max");
            Min = info.GetDouble("min");
            IsAuto = info.GetBoolean("isauto");
            IsAutoSource = info.GetString("isautosource");
            Unit = info.GetString("unit");
            Description = info.GetString("description");
        }

        #endregion

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Converts the serialized texts, with the en-US number format.
        /// </summary>
        protected IFormatterConverter Converter { get; private set; }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value ?? string.Empty;
                OnPropertyChanged("Description");
            }
        }

        public string Group { get; set; }

        public string Id { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Setting true parses both formulas again, and a ParserException from a bad
                // formula propagates out of this setter. Setting false keeps the parsed formulas.
                _isActive = value;
                if (value)
                {
                    // Binding resolves paths through ParentStructure to the root, so a variable
                    // activated before it is placed in a tree gets every identifier bound to null.
                    BindFormulas();
                }
            }
        }

        public abstract bool IsAuto { get; set; }

        /// <summary>
        /// Formula that makes the variable automatic when it gives 1.
        /// </summary>
        public string IsAutoSource { get; set; }

        public abstract bool IsValid { get; }

        public bool IsVisibleByDefault { get; set; }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value ?? string.Empty;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Upper limit of the value; NaN when there is none.
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// Lower limit of the value; NaN when there is none.
        /// </summary>
        public double Min { get; set; }

        public IStructure ParentStructure { get; set; }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                // Before the content is wrapped there is no input; OnContentChanged applies
                // ReadOnly then.
                if (input != null)
                {
                    input.IsEnabled = !value;
                }
            }
        }

        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value ?? string.Empty;
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// The property whose change means the value changed, so the tree is updated.
        /// </summary>
        public string UpdatingPropertyName { protected get; set; }

        public abstract object Value { get; set; }

        public abstract Type ValueType { get; }

        public string VisibilitySource
        {
            get { return _visibilitySource; }
            set { _visibilitySource = string.IsNullOrEmpty(value) ? null : value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A copy made through GetObjectData and the serialization constructor.
        /// </summary>
        public static object Clone(BaseVariable variable)
        {
            // The copy takes only the members that GetObjectData writes, so ParentStructure and
            // the activation flag are not copied.
            var info = new SerializationInfo(variable.GetType(), new UsFormatterConverter());
            var context = new StreamingContext(StreamingContextStates.Clone);
            variable.GetObjectData(info, context);
            // GetConstructor with only parameter types finds only public constructors, so each
            // concrete variable needs a public one of this signature.
            var constructor = variable.GetType().GetConstructor(new[] { typeof(SerializationInfo), typeof(StreamingContext) });
            return constructor.Invoke(new object[] { info, context });
        }

        public abstract object Clone();

        public bool GetIsVisible()
        {
            // Hidden and Collapsed both count as not visible.
            return Visibility == Visibility.Visible;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Null ids and formulas are written as empty strings; Label, Unit and Description are
            // never null because their setters replace null.
            info.AddValue("id", Id ?? string.Empty);
            info.AddValue("group", Group ?? string.Empty);
            info.AddValue("label", Label);
            info.AddValue("readonly", ReadOnly);
            info.AddValue("visible", IsVisibleByDefault);
            info.AddValue("visibilitysource", VisibilitySource ?? string.Empty);
            // NaN bounds are written as NaN and read back as "no bound".
            info.AddValue("max", Max);
            info.AddValue("min", Min);
            info.AddValue("isauto", IsAuto);
            info.AddValue("isautosource", IsAutoSource ?? string.Empty);
            info.AddValue("unit", Unit);
            info.AddValue("description", Description);
        }

        /// <summary>
        /// Sets a serialized member from its text; false when the name is unknown.
        /// </summary>
        public virtual bool SetObjectData(string property, string value)
        {
            // Names are matched without regard to case, so "ReadOnly" and "readonly" set the same
            // member.
            switch (property.ToLower())
            {
                case "id":
                    Id = Converter.ToString(value);
                    break;
                case "group":
                    Group = Converter.ToString(value);
                    break;
                case "label":
                    Label = Converter.ToString(value);
                    break;
                case "readonly":
                    ReadOnly = Converter.ToBoolean(value);
                    break;
                case "visible":
                    IsVisibleByDefault = Converter.ToBoolean(value);
                    break;
                case "visibilitysource":
                    // The formula texts are stored as given; only VisibilitySource maps an empty
                    // string to null.
                    VisibilitySource = value;
                    break;
                case "max":
                    Max = Converter.ToDouble(value);
                    break;
                case "min":
                    Min = Converter.ToDouble(value);
                    break;
                case "isauto":
                    IsAuto = Converter.ToBoolean(value);
                    break;
                case "isautosource":
                    IsAutoSource = value;
                    break;
                case "unit":
                    Unit = Converter.ToString(value);
                    break;
                case "description":
                    Description = Converter.ToString(value);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The dotted path of the variable in its tree, such as "initialState.T_hot_tank_0".
        /// </summary>
        public override string ToString()
        {
            // The root's empty id is never used as a prefix. Otherwise the id follows the parent's
            // own ToString and a dot.
            if (ParentStructure == null || ParentStructure is RootStructure)
            {
                return Id;
            }
            return string.Format("{0}.{1}", ParentStructure.ToString(), Id);
        }

        /// <summary>
        /// Evaluates the "is auto" formula; true when IsAuto changed.
        /// </summary>
        public virtual bool Update()
        {
            // Without an "is auto" formula, IsAuto never changes here.
            if (isAutoExpression == null)
            {
                return false;
            }
            // Only exactly 1 counts as true; a result of 0.999 makes the variable not automatic.
            bool isAuto = isAutoExpression.Value == 1.0;
            if (isAuto == IsAuto)
            {
                return false;
            }
            // The subclass setter may refuse the change, so the result is read back instead of
            // assumed.
            IsAuto = isAuto;
            // A variable that can't be automatic keeps IsAuto, so nothing changed.
            return IsAuto == isAuto;
        }

        /// <summary>
        /// Shows the variable when its visibility formula gives 1, or by default without one;
        /// true when the visibility changed.
        /// </summary>
        public bool UpdateVisibility()
        {
            // Without a formula, IsVisibleByDefault decides; with one, only a result of exactly 1
            // shows the variable.
            bool visible = visibilityExpression == null ? IsVisibleByDefault : visibilityExpression.Value == 1.0;
            // Collapsed rather than Hidden, so a hidden variable takes no space in the layout.
            var visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            if (Visibility == visibility)
            {
                return false;
            }
            Visibility = visibility;
            return true;
        }

        #endregion

        #region Protected Methods

        protected virtual void DescriptionSticker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dialog = GetDescriptionDialog(sender);
            // The dialog shows the limits and is modal, owned by the window that holds this
            // control.
            dialog.AreShowedLimits = true;
            dialog.ShowDialog();
        }

        protected DescriptionDialog GetDescriptionDialog(object sender)
        {
            return new DescriptionDialog(this) { Owner = Window.GetWindow(this) };
        }

        /// <summary>
        /// The input that the subclass's XAML gives is placed between the label and the unit.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // The early return stops the grid that this method assigns from being wrapped again.
            // Content that is not a UIElement, such as plain text, is left as it is.
            if (wrapping || !(newContent is UIElement))
            {
                return;
            }

            wrapping = true;
            input = (UIElement)newContent;
            input.IsEnabled = !ReadOnly;
            // The input is detached first because a WPF element can have only one logical parent.
            // Adding it to the grid while it is still this control's content would throw.
            Content = null;

            var layout = new Grid { Margin = new Thickness(2) };
            // Columns: 200 for the label, the rest for the input, 80 for the unit, and the
            // sticker's own width.
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            // Bound with this control as source, so the text follows Label, whose setter raises
            // PropertyChanged.
            label.SetBinding(TextBlock.TextProperty, new Binding("Label") { Source = this });
            layout.Children.Add(label);

            Grid.SetColumn(input, 1);
            layout.Children.Add(input);

            var unit = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 5, 0) };
            unit.SetBinding(TextBlock.TextProperty, new Binding("Unit") { Source = this });
            Grid.SetColumn(unit, 2);
            layout.Children.Add(unit);

            // The sticker starts Hidden rather than Collapsed, so its column keeps its width and
            // the row does not shift on hover.
            descriptionSticker = new TextBlock
            {
                Text = "?",
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = Cursors.Hand,
                Visibility = Visibility.Hidden
            };
            descriptionSticker.SetBinding(ToolTipProperty, new Binding("Description") { Source = this });
            descriptionSticker.MouseDown += DescriptionSticker_MouseDown;
            Grid.SetColumn(descriptionSticker, 3);
            layout.Children.Add(descriptionSticker);

            // This raises OnContentChanged again, which returns early while wrapping is true.
            Content = layout;
            wrapping = false;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied before the null check so that an unsubscription between the
            // check and the call cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

            // A new value may change the formulas of the other variables of the tree.
            if (IsActive && propertyName == UpdatingPropertyName)
            {
                // Without a parent there is no root and nothing to update. UpdatingPropertyName
                // starts as null, so no update happens until it is set.
                var root = GetRoot();
                if (root != null)
                {
                    root.Update();
                }
            }
        }

        protected void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sticker is shown only while the mouse is over the control.
            if (descriptionSticker != null)
            {
                descriptionSticker.Visibility = Visibility.Visible;
            }
        }

        protected void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (descriptionSticker != null)
            {
                descriptionSticker.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Parses the formulas and binds each identifier to the variable its path names in the
        /// tree; an identifier naming no variable reads 0.
        /// </summary>
        private void BindFormulas()
        {
            // Each activation replaces both parsed formulas.
            visibilityExpression = ParseAndBind(VisibilitySource);
            isAutoExpression = ParseAndBind(IsAutoSource);
        }

        private RootStructure GetRoot()
        {
            return ParentStructure == null ? null : ParentStructure.GetRoot();
        }

        private IExpression ParseAndBind(string formula)
        {
            // A blank formula gives null, meaning no formula.
            if (string.IsNullOrWhiteSpace(formula))
            {
                return null;
            }

            // A new parser for each formula, since Identifiers holds only the last parse's names.
            var parser = new PExpressionParser();
            var expression = parser.Parse(formula);
            var root = GetRoot();
            foreach (Identifier identifier in parser.Identifiers)
            {
                // Bound once, at activation: a path that names a structure, or a variable added to
                // the tree later, gives null until the variable is activated again.
                identifier.Variable = root == null ? null : root[identifier.Id] as IVariable;
            }
            return expression;
        }

        #endregion
    }
}
