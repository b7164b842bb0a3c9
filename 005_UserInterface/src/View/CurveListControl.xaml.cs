/*
 * Hosts the curve list pane. A CurveListModel built from the given editor model becomes its data
 * context, and the title and icon are taken from application resources.
 */
using RentaRa.View.Pane;
using System.Windows.Controls;
using System.Windows.Media;
using UserInterface.ViewModel;
using ApplicationResources.Properties;

namespace UserInterface.View
{
    /// <summary>
    /// CurveListControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CurveListControl : UserControl, IPaneView
    {
        public string ContentId
        {
            get { return GetType().Name; }
        }

        public ImageSource IconSource { get; set; }

        public bool IsActive { get; set; }

        public bool IsSelected { get; set; }

        public IPaneModel ModelBase
        {
            // Returns null whenever DataContext is not an IPaneModel.
            get { return DataContext as IPaneModel; }
        }

        public PanelViewState State { get; set; }

        public string Title { get; set; }

        public CurveListControl(EditorViewModel editorModel)
        {
            InitializeComponent();

            DataContext = new CurveListModel(this, editorModel);
            Title = ApplicationResources.Properties.Resources.CurveListControl_Title;

            // Loads highlight_32.png from the ApplicationResources assembly and resizes it to 20
            // by 20 pixels for IconSource.
            IconSource = DrasaVanUI.BitmapFrame.BitmapFrameExtension.Resize(
                DrasaVan.Converters.ImageConverter.ToImageSourceFromResource(
                    "ApplicationResources", "Resources/highlight_32.png"), 20, 20);
        }
    }
}
