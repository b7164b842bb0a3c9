/*
 * Exposes settings of one ZedControl chart as typed properties, grouped into general, legend, Y
 * axis, second axis and X axis sections. Each getter reads the chart's current value, and each
 * setter writes straight through to the chart. Nothing is cached, validated or raised as a change
 * notification. The attributes supply resource keys for each property's display name, category
 * and, for some, a description.
 */
using DrasaVanUI.ComponentModel;
using ZedGraphAdaptor;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// チャートプロパティ。
    /// </summary>
    [DisplayNameI18N( "ChartProperties_ClassTitle" )]
    public class ChartProperties
    {
        #region メンバ変数

        /// <summary>
        /// 対象チャート。
        /// </summary>
        private ZedControl chart;

        #endregion

        #region プロパティ

        /// <summary>
        /// チャートのアンチエイリアシングの有無を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N( "ChartProperties_IsAntialiasing" )]
        [DescriptionI18N( "ChartProperties_IsAntialiasing_Description" )]
        [CategoryI18N( "ChartProperties_Category_General" )]
        public bool IsAntialiasing
        {
            // Read live from the chart, so a change made on the chart elsewhere shows up on the
            // next read.
            get { return chart.IsAntiAlias; }
            set
            {
                // Written without validation and without any change notification from this class.
                chart.IsAntiAlias = value;
            }
        }

        /// <summary>
        /// 横スクロールバーの表示有無を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N( "ChartProperties_IsShowHScrollBar" )]
        [CategoryI18N( "ChartProperties_Category_General" )]
        public bool IsShowHScrollBar
        {
            // Same pass-through as the other properties: the chart holds the only copy of this
            // flag.
            get { return chart.IsShowHScrollBar; }
            set
            {
                // The value goes straight to the chart; any redraw is up to ZedControl.
                chart.IsShowHScrollBar = value;
            }
        }

        /// <summary>
        /// ポイント値の表示を取得及び設定する
        /// </summary>
        /// <value>true/false: 表示/非表示</value>
        [DisplayNameI18N( "ChartProperties_IsShowPointValues" )]
        [CategoryI18N( "ChartProperties_Category_General" )]
        public bool IsShowPointValues
        {
            // Reports the chart's current setting for showing point values.
            get { return chart.IsShowPointValues; }
            set
            {
                // Toggles point-value display on the chart directly.
                chart.IsShowPointValues = value;
            }
        }

        /// <summary>
        /// 縦スクロールバーの表示有無を取得もしくは設定する。
        /// </summary>
        [CategoryI18N( "ChartProperties_Category_General" )]
        [DisplayNameI18N( "ChartProperties_IsShowVScrollBar" )]
        public bool IsShowVScrollBar
        {
            // No key is given for a description, unlike IsAntialiasing.
            get { return chart.IsShowVScrollBar; }
            set
            {
                // Written straight to the chart, independently of the horizontal scroll bar flag.
                chart.IsShowVScrollBar = value;
            }
        }

        /// <summary>
        /// グラフの凡例表示有無を取得もしくは設定する。
        /// </summary>
        [DescriptionI18N( "ChartProperties_IsVisibleLegend_Description" )]
        [CategoryI18N( "ChartProperties_Category_Legend" )]
        [DisplayNameI18N( "ChartProperties_IsVisibleLegend" )]
        public bool IsVisibleLegend
        {
            // Only this property uses the legend category key.
            get { return chart.IsVisibleLegend; }
            set
            {
                // Shows or hides the legend on the chart itself; no state is kept here.
                chart.IsVisibleLegend = value;
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="chart">対象チャート</param>
        public ChartProperties( ZedControl chart )
        {
            // The reference is stored without a null check, so a null chart fails on the first
            // property access rather than here.
            this.chart = chart;
        }

        #endregion

        #region Y軸

        /// <summary>
        /// グラフのメインスケール、Y軸の間隔を自動設定を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_YAxis")]
        [DisplayNameI18N("ChartProperties_IsMajorStepAutoYAxis")]
        public bool IsMajorStepAutoYAxis
        {
            // Tells whether the chart chooses the major Y step itself.
            get
            {
                return chart.IsMajorStepAutoYAxis;
            }
            set
            {
                // Setting this does not change MajorStepYAxis; the two values are held separately
                // by the chart.
                chart.IsMajorStepAutoYAxis = value;
            }
        }

        /// <summary>
        /// グラフのマイナースケール、Y軸の間隔を自動設定を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_IsMinorStepAutoYAxis")]
        [CategoryI18N("ChartProperties_Category_YAxis")]
        public bool IsMinorStepAutoYAxis
        {
            get
            {
                return chart.IsMinorStepAutoYAxis;
            }
            set
            {
                // Like the major-step flag, this leaves MinorYAxisStep untouched.
                chart.IsMinorStepAutoYAxis = value;
            }
        }

        /// <summary>
        /// メインスケールY軸の間隔を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_YAxis")]
        [DisplayNameI18N("ChartProperties_MajorStepYAxis")]
        public double MajorStepYAxis
        {
            get
            {
                return chart.MajorStepYAxis;
            }
            set
            {
                // Any value is passed on as is; this class does not clear the auto flag when a
                // step is set.
                chart.MajorStepYAxis = value;
            }
        }

        /// <summary>
        /// Y軸の最大値を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_YAxis")]
        [DisplayNameI18N("ChartProperties_MaxYAxis")]
        public double MaxYAxis
        {
            get
            {
                // The maximum and minimum are read separately, so nothing here keeps MinYAxis
                // below MaxYAxis.
                return chart.MaxYAxis;
            }
            set
            {
                // No check against MinYAxis is made before writing; for example, 5 is accepted
                // even when the minimum is 10.
                chart.MaxYAxis = value;
            }
        }

        /// <summary>
        /// マイナースケールY軸の間隔を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_YAxis")]
        [DisplayNameI18N("ChartProperties_MinorStepYAxis")]
        public double MinorYAxisStep
        {
            get
            {
                // The property name is MinorYAxisStep, while its display key reads MinorStepYAxis;
                // bindings must use the property name.
                return chart.MinorYAxisStep;
            }
            set
            {
                chart.MinorYAxisStep = value;
            }
        }

        /// <summary>
        /// Y軸の最小値を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_YAxis")]
        [DisplayNameI18N("ChartProperties_MinYAxis")]
        public double MinYAxis
        {
            get
            {
                return chart.MinYAxis;
            }
            set
            {
                // Written as given; what the chart does with a minimum above the maximum is left
                // to ZedControl.
                chart.MinYAxis = value;
            }
        }

        #endregion

        #region 第2軸

        /// <summary>
        /// 第2軸でグラフのメインスケール、Y軸の間隔を自動設定を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        [DisplayNameI18N("ChartProperties_IsMajorStepAutoY2Axis")]
        public bool IsMajorStepAutoY2Axis
        {
            get
            {
                // The second axis has its own auto flags, separate from the primary Y axis.
                return chart.IsMajorStepAutoY2Axis;
            }
            set
            {
                chart.IsMajorStepAutoY2Axis = value;
            }
        }

        /// <summary>
        /// 第2軸でグラフのマイナースケール、Y軸の間隔を自動設定を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_IsMinorStepAutoY2Axis")]
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        public bool IsMinorStepAutoY2Axis
        {
            get
            {
                return chart.IsMinorStepAutoY2Axis;
            }
            set
            {
                // Changing this does not affect the primary Y axis flag IsMinorStepAutoYAxis.
                chart.IsMinorStepAutoY2Axis = value;
            }
        }

        /// <summary>
        /// 第2軸でスクロールモードを取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        [DisplayNameI18N("ChartProperties_IsScrollY2")]
        public bool IsScrollY2
        {
            get
            {
                // Only the second axis has a scroll mode property in this class.
                return chart.IsScrollY2;
            }
            set
            {
                // Passed straight to the chart's IsScrollY2.
                chart.IsScrollY2 = value;
            }
        }

        /// <summary>
        /// 第2軸でメインスケールY軸の間隔を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        [DisplayNameI18N("ChartProperties_MajorStepY2Axis")]
        public double MajorStepY2Axis
        {
            get
            {
                return chart.MajorStepY2Axis;
            }
            set
            {
                // Stored on the chart without range checking; zero or negative steps are not
                // rejected here.
                chart.MajorStepY2Axis = value;
            }
        }

        /// <summary>
        /// 第2軸でY軸の最大値を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_MaxY2Axis")]
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        public double MaxY2Axis
        {
            get
            {
                return chart.MaxY2Axis;
            }
            set
            {
                // As with the primary axis, no ordering is enforced between MaxY2Axis and
                // MinY2Axis.
                chart.MaxY2Axis = value;
            }
        }

        /// <summary>
        /// 第2軸でマイナースケールY軸の間隔を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_MinorStepY2Axis")]
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        public double MinorStepY2Axis
        {
            get
            {
                return chart.MinorStepY2Axis;
            }
            set
            {
                chart.MinorStepY2Axis = value;
            }
        }

        /// <summary>
        /// 第2軸でY軸の最小値を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_MinY2Axis")]
        [CategoryI18N("ChartProperties_Category_Y2Axis")]
        public double MinY2Axis
        {
            get
            {
                return chart.MinY2Axis;
            }
            set
            {
                // Written directly; the second-axis range is independent of the primary Y range.
                chart.MinY2Axis = value;
            }
        }

        #endregion

        #region X軸

        /// <summary>
        /// X軸のメインスケールの間隔を自動設定を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_XAxis")]
        [DisplayNameI18N("ChartProperties_IsMajorStepAutoXAxis")]
        public bool IsMajorStepAutoXAxis
        {
            get
            {
                return chart.IsMajorStepAutoXAxis;
            }
            set
            {
                // The X axis uses the same flag-and-step pairs as the Y axes.
                chart.IsMajorStepAutoXAxis = value;
            }
        }

        /// <summary>
        /// X軸のマイナースケールの間隔を自動設定を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_IsMinorStepAutoXAxis")]
        [CategoryI18N("ChartProperties_Category_XAxis")]
        public bool IsMinorStepAutoXAxis
        {
            get
            {
                return chart.IsMinorStepAutoXAxis;
            }
            set
            {
                chart.IsMinorStepAutoXAxis = value;
            }
        }

        /// <summary>
        /// メインスケールX軸の間隔を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_XAxis")]
        [DisplayNameI18N("ChartProperties_MajorStepXAxis")]
        public double MajorStepXAxis
        {
            get
            {
                return chart.MajorStepXAxis;
            }
            set
            {
                // Setting a step here does not switch off IsMajorStepAutoXAxis.
                chart.MajorStepXAxis = value;
            }
        }

        /// <summary>
        /// X軸の最大値を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_XAxis")]
        [DisplayNameI18N("ChartProperties_MaxXAxis")]
        public double MaxXAxis
        {
            get
            {
                return chart.MaxXAxis;
            }
            set
            {
                // There is no check that the value stays above MinXAxis.
                chart.MaxXAxis = value;
            }
        }

        /// <summary>
        /// マイナースケールX軸の間隔を取得もしくは設定する。
        /// </summary>
        [DisplayNameI18N("ChartProperties_MinorStepXAxis")]
        [CategoryI18N("ChartProperties_Category_XAxis")]
        public double MinorStepXAxis
        {
            get
            {
                return chart.MinorStepXAxis;
            }
            set
            {
                // Written to the chart unchanged, with no validation.
                chart.MinorStepXAxis = value;
            }
        }

        /// <summary>
        /// X軸の最小値を取得もしくは設定する。
        /// </summary>
        [CategoryI18N("ChartProperties_Category_XAxis")]
        [DisplayNameI18N("ChartProperties_MinXAxis")]
        public double MinXAxis
        {
            get
            {
                return chart.MinXAxis;
            }
            set
            {
                // This is the last X axis value and, like the rest, is a plain write to the chart.
                chart.MinXAxis = value;
            }
        }

        #endregion
    }
}
