/*
 * A variable whose value is a file path, chosen through an open-file dialog and opened with the
 * shell. Setting Value checks whether the file exists and sets IsVisibility to match. When it
 * becomes Visible, the file's associated icon is loaded into IconImage. Serialization stores the
 * "value" and "filter" keys. The deserializing constructor replays them through SetObjectData
 * before it adds the validation rule.
 */
namespace RentaRa.Variables {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Interop;
	using System.Windows.Media.Imaging;
	using System.IO;
	using System.Security;
	using System.Security.Permissions;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters;
	using System.Runtime.ConstrainedExecution;
	using Microsoft.Win32.SafeHandles;
	using System.Windows.Forms;
	using RentaRa.Validation;
	using RentaRa.View;
	using DrasaVanUI.View;

	/// <summary>
	/// Логика взаимодействия для FileChooserVariable.xaml
	/// </summary>
	public partial class FileChooserVariable : BaseVariable {
		/// <summary>
		/// {0} receives the path that failed the existence check.
		/// </summary>
		private const string ErrorOpeningMessage = "This path {0} is not valid";
		private const string OkButton = "OK";

		/// <summary>
		/// Dialog filter pairs a description and a pattern separated by "|".
		/// </summary>
		private string _filter = "All Files (*.*)|*.*";
		public string Filter {
			get {
				return this._filter;
			}
			set {
				this._filter = value;
			}
		}

		private string _value = string.Empty;

		private ImageSource _iconImage;
		public ImageSource IconImage {
			get {
				return this._iconImage;
			}
			set {
				this._iconImage = value;
				this.OnPropertyChanged("IconImage");
			}
		}
		/// <summary>
		/// Always false; assignments are ignored.
		/// </summary>
		public override bool IsAuto {
			get { return false; }
			set { }
		}

		/// <summary>
		/// Reports valid for any path, existing or not.
		/// </summary>
		public override bool IsValid {
			get {
				return true;
			}
		}

		private Visibility _isVisibility;
		public Visibility IsVisibility {
			get {
				return this._isVisibility;
			}
			set {
				this._isVisibility = value;
				// The icon is extracted only when the control becomes Visible.
				if (value == Visibility.Visible) {
					this.IconImage = FileChooserVariable.GetIconImage((string)this.Value);
				}
				this.OnPropertyChanged("IsVisibility");
			}
		}

		public override object Value {
			get {
				return this._value;
			}
			set {
				this._value = (string)value;
				// IsVisibility is updated, and with it the icon, before the "Value" change is
				// raised.
				if (File.Exists(this._value)) {
					this.IsVisibility = Visibility.Visible;
				}
				else {
					this.IsVisibility = Visibility.Collapsed;
				}
				this.OnPropertyChanged("Value");
			}
		}

		public override Type ValueType {
			get { return typeof(string); }
		}

		public FileChooserVariable() {
			this.InitializeComponent();
		}
		public FileChooserVariable(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			this.InitializeComponent();
			// Предотвращение выброса исключения при валидации пустого значения
			this.SetObjectData("value", info.GetString("value"));
			this.SetObjectData("filter", info.GetString("filter"));
			// The validation rule is attached only in this constructor; the parameterless one adds
			// none.
			this.InputBinding.ValidationRules.Add(new FileChooserValidationRule(this));
		}

		public override object Clone() {
			return BaseVariable.Clone(this);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			// The keys match the ones the deserializing constructor reads.
			info.AddValue("value", this.Value.ToString());
			info.AddValue("filter", this.Filter);
		}
		public override bool SetObjectData(string property, string value) {
			switch (property) {
				case "value":
					this.Value = Converter.ToString(value);
					break;

				case "filter":
					this.Filter = Converter.ToString(value);
					break;

				default:
					// Unknown property names go to the base class, whose result is returned.
					return base.SetObjectData(property, value);
			}
			return true;
		}
		protected override void DescriptionSticker_MouseDown(object sender, MouseButtonEventArgs e) {
			var description = this.GetDescriptionDialog(sender);
			// Limits are hidden, since a path has no numeric range.
			description.AreShowedLimits = false;
			description.ShowDialog();
		}

		/// <summary>
		/// Converts the icon associated with the file into a WPF image source by way of a GDI
		/// bitmap, which is deleted once the image source holds a copy of it.
		/// </summary>
		private static ImageSource GetIconImage(string path) {
			using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
			using (var bitmap = icon.ToBitmap()) {
				// GetHbitmap creates a GDI object that the garbage collector does not free, so the
				// finally block deletes it even when the conversion throws.
				var hBitmap = bitmap.GetHbitmap();
				try {
					return Imaging.CreateBitmapSourceFromHBitmap(
						hBitmap, 
						IntPtr.Zero, 
						Int32Rect.Empty,
						BitmapSizeOptions.FromEmptyOptions()
					);
				}
				finally {
					FileChooserVariable.DeleteObject(hBitmap);
				}
			}
		}

		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		private void LoadFile(object sender, MouseButtonEventArgs e) {
			var dialog = new OpenFileDialog();
			dialog.Filter = this.Filter;
			// The dialog result is not checked. On cancel FileName stays empty, so the check below
			// keeps the previous value.
			dialog.ShowDialog();
			var selectedPath = dialog.FileName;
			if(!string.IsNullOrEmpty(selectedPath)) {
				this.Value = selectedPath;
			}
		} 

		private void OpenFile(object sender, MouseButtonEventArgs e) {
			var filePath = this.Value.ToString();
			if (File.Exists(filePath)) {
				// UseShellExecute opens the file with the application associated with its type.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
			}
			else {
				var errorMessage = string.Format(FileChooserVariable.ErrorOpeningMessage, filePath);
				// The box offers only the OK label.
				CustomYesNoMessageBox.ShowDialog(errorMessage, MessageBoxImage.Error, FileChooserVariable.OkButton);
			}
		}
	}
}
