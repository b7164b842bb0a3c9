using System.Collections.Generic;

namespace UserInterface.ViewModel
{
    // ReSharper disable RedundantNameQualifier

    /// <summary>
    /// 曲線変更通知イベント引数。
    /// </summary>
    public class ChangedCurvesEventArgs : System.EventArgs
    {
        #region プロパティ

        /// <summary>
        /// 変更された曲線を取得する。
        /// </summary>
        public List<Curve> Curves { get; private set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="curves">変更された曲線</param>
        public ChangedCurvesEventArgs( List<Curve> curves )
        {
            // Copies the list, so later changes to the caller's list do not change these
            // arguments.
            Curves = new List<Curve>( curves );
        }

        #endregion
    }
}
