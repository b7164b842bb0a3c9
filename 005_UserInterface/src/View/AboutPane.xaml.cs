/*
 * Runs the About pane. It installs an AboutViewModel as its data context, then fills the title and
 * version labels from the application title and version helpers, and shows the license resource in
 * an embedded browser.
 */
using RentaRa.View.Pane;
using System.Windows.Controls;
using System.Windows.Media;
using UserInterface.ViewModel;
using ApplicationResources.Properties;

namespace UserInterface.View
{
    /// <summary>
    /// AboutPane.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutPane : UserControl, IPaneView
    {
        public string ContentId
        {
            // Returns the runtime type name, so every instance of this pane reports the same id.
            get { return GetType().Name; }
        }

        public ImageSource IconSource { get; private set; }

        public bool IsActive { get; set; }

        public bool IsSelected { get; set; }

        public IPaneModel ModelBase
        {
            // Returns null whenever DataContext is not an IPaneModel.
            get { return DataContext as IPaneModel; }
        }

        public PanelViewState State { get; set; }

        public string Title { get; set; }

        public AboutPane()
        {
            // Must run first, because txtTitle, txtVersion and webBrowserLicense are only created
            // by this call.
            InitializeComponent();

            DataContext = new AboutViewModel(this);

            Title = string.Format("About {0}", ApplicationResources.Properties.Resources.Title);

            txtTitle.Content = string.Format("{0} {1}", ApplicationResources.Properties.Resources.Title,
                DrasaVan.Application.ApplicationVersion.ShortVersion());
                
            txtVersion.Content = DrasaVan.Application.ApplicationVersion.FullVersion;

            // The license resource text is rendered as an HTML string, not loaded as an address.
            webBrowserLicense.NavigateToString(ApplicationResources.Properties.Resources.license);
        }
    }
}
