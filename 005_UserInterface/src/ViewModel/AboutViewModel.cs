using UserInterface.View;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// AboutPaneのViewModel。
    /// </summary>
    public class AboutViewModel : PaneModelBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="view">AboutPanel</param>
        public AboutViewModel( AboutPane view )
            : base( view )
        {
        }

        #endregion
    }
}
