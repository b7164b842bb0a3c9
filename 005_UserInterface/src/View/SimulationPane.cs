/*
 * A pane that shows a RootStructure in its Tabs control and binds to a SimulationViewModel created
 * in the constructor. It starts active but not selected, with a resource title and an icon resized
 * to 20 by 20.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RentaRa.Structures;
using DrasaVan.Commands;
using UserInterface.Structures;
using UserInterface.ViewModel;
using RentaRa.View.Pane;
using System.Windows.Threading;
using Microsoft.Win32;
using DrasaVanUI.BitmapFrame;

namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for SimulationPane.xaml
    /// </summary>
    public partial class SimulationPane : UserControl, IPaneView
    {
        
        #region Properties
        /// <summary>
        /// The type name is the same for every instance, so all simulation panes share one content
        /// id.
        /// </summary>
        public string ContentId
        {
            get { return GetType().Name; }
        }

        public ImageSource IconSource { get; private set; }

        public bool IsActive { get; set; }
        public bool IsSelected { get; set; }

        public IPaneModel ModelBase
        {
            // This is a direct cast, so it throws when the data context is not an IPaneModel,
            // while the other panes return null.
            get { return (IPaneModel)DataContext; }
        }

        public RootStructure Root
        {
            get { return Tabs.Root; }
            set
            {
                // A null root collapses the tabs instead of showing them empty. The visibility is
                // set before the root is passed on.
                if (value == null)
                    Tabs.Visibility = Visibility.Collapsed;
                else
                    Tabs.Visibility = Visibility.Visible;
                Tabs.Root = value;
            }
        }
        public PanelViewState State { get; set; }

        public string Title { get; set; }
        
        object IPaneView.ToolTip
        {
            get { return ToolTip; }
            set { ToolTip = value; } 
        }
        #endregion

        #region Constructors
        public SimulationPane()
        {
            InitializeComponent();
            // The data context is set right after the XAML loads, so ModelBase works from here on.
            DataContext = new SimulationViewModel(this);

            IsActive = true;
            IsSelected = false;

            Title = ApplicationResources.Properties.Resources.SimulationPane_Title;
            IconSource = 
                BitmapFrameExtension.Resize(
                DrasaVan.Converters.ImageConverter.ToImageSourceFromResource(
                    "ApplicationResources",
                    "Resources/simopt_32.png"), 
                20, 
                20,
                0);
        }
        #endregion
    }
}
