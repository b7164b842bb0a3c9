/*
 * Presents the editor's curves as rows of a DataTable for a data grid and feeds grid edits back to
 * the curves. When EditorViewModel raises CurvesChanged, the table is rebuilt from the event's
 * curve list. When a row changes, the matching curve is found by project id and curve id, its
 * visibility, color and name are updated from the row, and the editor is refreshed. The RowChanged
 * handler is detached during a rebuild, so filling the table does not write back to the curves.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;
using DrasaVanUI.ViewModel;
using RentaRa.View.Pane;
using UserInterface.View;
using System.Windows.Media;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// 曲線リストのViewModel。
    /// </summary>
    public class CurveListModel : ViewModelBase, IPaneModel
    {
        #region プロパティ

        /// <summary>
        /// DataGridのバインドデータ。
        /// </summary>
        public DataTable Data { get; private set; }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public CurveListModel( CurveListControl view, EditorViewModel editorModel )
        {
            this.view = view;
            this.editorModel = editorModel;

            // DataTableを初期化。（データバインディングでの、DataTableから別のDataTable切り替えを防ぐ。）
            Data = new DataTable( "curves" );

            // 
            // Dataに行番号列を作成する。
            // 
            DataColumn col = Data.Columns.Add( "rownum", typeof( int ) );
            // rownum fills itself, counting up by one for each added row, and is read-only so the
            // grid cannot edit it.
            col.AutoIncrement = true;
            col.AutoIncrementStep = 1;
            col.ReadOnly = true;

            // 
            // Dataにプロジェクトて曲線を表現する列を作成する。
            // 
            Data.Columns.Add( ColumnProjectId, typeof( string ) );
            Data.Columns.Add( ColumnProjectName, typeof( string ) );
            Data.Columns.Add( ColumnCurveId, typeof( string ) );
            Data.Columns.Add( ColumnCurveName, typeof( string ) );
            Data.Columns.Add( ColumnIsVisible, typeof( bool ) );
            // The color column defaults to black's string form, the same value Curve.Color returns
            // when it has no line.
            col = Data.Columns.Add( ColumnColor, typeof( string ) );
            // Colorの色識別
            col.DefaultValue = Colors.Black.ToString();
            Data.Columns.Add( ColumnModified, typeof( string ) );

            // The handler is kept in a field so the same delegate instance can be removed and
            // added again around each rebuild.
            dataRowChangeEventHandler = new DataRowChangeEventHandler( Data_RowChanged );
            Data.RowChanged += dataRowChangeEventHandler;

            // 曲線の変更通知イベントを設定する。
            editorModel.CurvesChanged
                += new EditorViewModel.CurveChangedEventHandler( editorModel_CurvesChanged );
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// パネルを閉じるコマンドを取得する。
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if ( Commands.Contains( "CloseCommand" ) == false )
                {
                    // Closing only sets the view to Hidden; the table and the event subscription
                    // stay in place.
                    Commands.Add( "CloseCommand", param => view.State = PanelViewState.Hidden );
                }

                return Commands[ "CloseCommand" ];
            }
        }


        #endregion

        #region データグリッドの操作

        /// <summary>
        /// データグリッド変更通知イベント
        /// </summary>
        private void Data_RowChanged( object sender, DataRowChangeEventArgs e )
        {
            // スキャンするデータの行を取得する。
            DataRow row = e.Row;

            // 行のプロジェクトIDと曲線IDを取得する。
            string projectId = row[ ColumnProjectId ].ToString();
            // Ids are compared as strings, matching how the rebuild wrote them from
            // Curve.ProjectId and Curve.CurveId.
            string curveId = row[ ColumnCurveId ].ToString();

            // 対象曲線を検出する。
            Curve curve = editorModel.Curves
                .FirstOrDefault( x => x.ProjectId.Equals( projectId ) && x.CurveId.Equals( curveId ) );

            // A row with no matching curve changes nothing, but the editor is still refreshed
            // below.
            if ( curve != null )
            {
                // 曲線の状態を更新する。
                curve.IsVisible = ( bool )row[ ColumnIsVisible ];
                // The color and name pass through to the curve's LineItem; if the curve has no
                // line, those two values are dropped.
                curve.Color = row[ ColumnColor ].ToString();
                curve.CurveName = row[ ColumnCurveName ].ToString();
            }

            // エディタVewはリフレッシュする。
            editorModel.Refresh();
        }

        /// <summary>
        /// 曲線の変更通知イベント
        /// </summary>
        private void editorModel_CurvesChanged( object sender, ChangedCurvesEventArgs e )
        {
            // Without detaching, each Rows.Add below would fire Data_RowChanged and write the row
            // back onto the curve it came from.
            Data.RowChanged -= dataRowChangeEventHandler;

            // The same DataTable object is reused rather than replaced, as the constructor comment
            // intends.
            Data.Clear();

            foreach ( Curve curve in e.Curves )
            {
                DataRow newRow = Data.NewRow();

                newRow[ ColumnProjectId ] = curve.ProjectId;
                newRow[ ColumnProjectName ] = curve.ProjectName;
                newRow[ ColumnCurveId ] = curve.CurveId;
                newRow[ ColumnCurveName ] = curve.CurveName;
                newRow[ ColumnIsVisible ] = curve.IsVisible;
                newRow[ ColumnColor ] = curve.Color;
                // Each rebuilt row is stamped with the rebuild time, so every row gets a new time
                // even if its curve did not change.
                newRow[ ColumnModified ] = DateTime.Now.ToLongTimeString();

                Data.Rows.Add( newRow );
            }

            // Tells bindings that Data changed, even though the reference is the same object.
            OnPropertyChanged( "Data" );

            // The handler is attached again only after every row has been added.
            Data.RowChanged += dataRowChangeEventHandler;
        }


        #endregion

        #region メンバ変数

        private const string ColumnColor = "color";

        private const string ColumnCurveId = "curveId";

        private const string ColumnCurveName = "curveName";

        private const string ColumnIsVisible = "isVisible";

        private const string ColumnModified = "modified";

        private const string ColumnProjectId = "projectId";

        private const string ColumnProjectName = "projectName";

        /// <summary>
        ///  データグリッドの変更通知イベントハンドラ。
        /// </summary>
        private DataRowChangeEventHandler dataRowChangeEventHandler;

        /// <summary>
        /// エディタVewのViewModel
        /// </summary>
        private EditorViewModel editorModel;

        private CurveListControl view;

        #endregion
    }
}
