/*
 * Holds one plotted curve for view models: its ZedGraph LineItem, the owning ProjectDocument, its
 * id, visibility and target axis. Color and CurveName read from and write to the LineItem and fall
 * back to defaults when no line is set. ProjectId and ProjectName read from Project.
 */
using DrasaVan.Converters;
using BaseModel.Document;
using System.Windows.Media;
using ZedGraph;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// 曲線のViewModel。
    /// </summary>
    public class Curve
    {
        #region プロパティ

        /// <summary>
        /// 線の色を取得もしくは設定する。
        /// </summary>
        public string Color
        {
            get
            {
                if ( Line != null )
                {
                    // The line's drawing color is converted to a WPF Color, and its ToString form
                    // (for example "#FF000000" for black) is what the curve list stores.
                    System.Windows.Media.Color c = ImageConverter.ToColor( Line.Color );
                    return c.ToString();
                }
                else
                {
                    // Without a line, black's string form is returned, which matches the default
                    // of the curve list's color column.
                    return Colors.Black.ToString();
                }
            }
            set
            {
                if ( Line != null )
                {
                    // A null Line makes the setter do nothing, so the value is dropped rather than
                    // stored.
                    Line.Color = ImageConverter.ToColor( value );
                }
            }
        }

        /// <summary>
        /// 所属プロジェクトの曲線IDを取得もしくは設定する。   
        /// </summary>
        public string CurveId { get; set; }

        /// <summary>
        /// 項目名を取得もしくは設定する。
        /// </summary>
        public string CurveName
        {
            get
            {
                if ( Line == null )
                {
                    // Without a line, the name is an empty string rather than null.
                    return string.Empty;
                }
                else
                {
                    return Line.Label.Text;
                }
            }
            set
            {
                if ( Line != null )
                {
                    Line.Label.Text = value;
                }
            }
        }

        /// <summary>
        /// 線の可視性を取得もしくは設定する。
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// LineItemを取得もしくは設定する。
        /// </summary>
        public LineItem Line { get; set; }

        /// <summary>
        /// 所属プロジェクトを取得もしくは設定する。
        /// </summary>
        public ProjectDocument Project { get; set; }

        /// <summary>
        /// 所属プロジェクトのプロジェクトIDを取得する。
        /// </summary>
        public string ProjectId
        {
            get
            {
                // Project is not null-checked, so reading this before Project is set throws a
                // NullReferenceException.
                return Project.ProjectId;
            }
        }

        /// <summary>
        /// 所属プロジェクトのプロジェクト名を取得する。
        /// </summary>
        public string ProjectName
        {
            get
            {
                return Project.Name;
            }
        }

        /// <summary>
        /// 描画対象軸を取得もしくは設定する。
        /// </summary>
        public ChartTarget Target { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public Curve()
        {
            // New curves start visible; everything else keeps its default value.
            IsVisible = true;
        }

        #endregion
    }
}
