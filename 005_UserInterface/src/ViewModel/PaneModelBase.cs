using System.Windows.Input;
using DrasaVanUI.ViewModel;
using RentaRa.View.Pane;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// ViewModel章用ベースクラス。
    /// </summary>
    public class PaneModelBase : ViewModelBase, IPaneModel
    {
        #region プロパティ

        /// <summary>
        /// パネルを閉じるコマンドを取得する。
        /// </summary>
        public virtual ICommand CloseCommand
        {
            // Shared close command for pane view models; derived classes can override it because
            // it is virtual.
            get
            {
                if ( Commands.Contains( "CloseCommand" ) == false )
                {
                    // The lambda reads View when it runs, so closing hides whichever pane view
                    // this model was built with.
                    Commands.Add( "CloseCommand", param => View.State = PanelViewState.Hidden );
                }

                return Commands[ "CloseCommand" ];
            }
        }

        /// <summary>
        /// View面を取得する。
        /// </summary>
        public IPaneView View { get; private set; }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="view">View面</param>
        public PaneModelBase( IPaneView view )
        {
            // View has a private setter, so it is fixed after construction.
            View = view;
        }

        #endregion
    }
}
