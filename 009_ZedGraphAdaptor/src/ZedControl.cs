/*
 * Renders a ZedGraph GraphPane as a WPF control. OnRender has the pane draw a GDI+ bitmap sized to
 * the control, less any visible scroll bar, and paints it beneath the control's content. A Grid
 * holding a horizontal and a vertical ScrollBar is added as an extra visual child, so it lies
 * above the content and is arranged over the whole area. Nearly every setting writes through to
 * the pane's axes and then calls Refresh, which sizes the bars from the visible range and the data
 * and schedules a new render. Dragging a bar moves an axis range through Pan without recomputing
 * the bars. When IsShowPointValues is on, mouse moves set a tool tip from the nearest point.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZedGraph;

namespace ZedGraphAdaptor
{
    /// <summary>
    /// A WPF chart: it draws a ZedGraph GraphPane behind its content, with optional scroll bars
    /// that pan the axes and the value of the nearest point as a tool tip.
    /// </summary>
    public class ZedControl : ContentControl
    {
        /// <summary>
        /// Thickness of each bar in device-independent pixels. OnRender subtracts it from the
        /// drawing area for each visible bar, so the chart is not drawn under a bar.
        /// </summary>
        private const double ScrollBarSize = 16;

        /// <summary>
        /// Collapsed until IsShowHScrollBar turns it on. With no Width set, it stretches along the
        /// bottom of the full-size scrollLayer.
        /// </summary>
        private readonly ScrollBar horizontal = new ScrollBar { Orientation = Orientation.Horizontal, Height = ScrollBarSize, VerticalAlignment = VerticalAlignment.Bottom, Visibility = Visibility.Collapsed };

        /// <summary>
        /// Collapsed until IsShowVScrollBar turns it on. With no Height set, it stretches down the
        /// right edge of scrollLayer.
        /// </summary>
        private readonly ScrollBar vertical = new ScrollBar { Orientation = Orientation.Vertical, Width = ScrollBarSize, HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Collapsed };

        /// <summary>
        /// Holds both bars. It is returned as the control's last visual child (see GetVisualChild),
        /// so it draws over the content.
        /// </summary>
        private readonly Grid scrollLayer = new Grid();

        private bool isAntiAlias;

        private bool isShowPointValues;

        /// <summary>
        /// When true, the vertical bar also pans Y2. The bar's own range is still worked out from
        /// the Y axis scale alone.
        /// </summary>
        private bool isScrollY2;

        public ZedControl()
        {
            // Placeholder rectangle. OnRender replaces Rect with the drawable size before each
            // draw.
            GraphPane = new GraphPane(new System.Drawing.RectangleF(0, 0, 600, 300), string.Empty, string.Empty, string.Empty);
            Background = Brushes.Transparent;
            ClipToBounds = true;
            horizontal.Scroll += (sender, e) => Pan(GraphPane.XAxis.Scale, horizontal);
            vertical.Scroll += (sender, e) =>
            {
                // The bar runs top down, the axis bottom up.
                Pan(GraphPane.YAxis.Scale, vertical);
                // Y2 gets the same Min as Y and keeps its own width. With Y panned to 12..22, a Y2
                // at 0..500 becomes 12..512.
                if (IsScrollY2)
                {
                    Pan(GraphPane.Y2Axis.Scale, vertical);
                }
            };
            scrollLayer.Children.Add(horizontal);
            scrollLayer.Children.Add(vertical);
            // Attaches the bar layer to this control. It is only counted and drawn because the
            // GetVisualChild and VisualChildrenCount overrides below return it.
            AddVisualChild(scrollLayer);
            AddLogicalChild(scrollLayer);
        }

        /// <summary>
        /// The chart that is drawn; fill it, then call Refresh.
        /// </summary>
        public GraphPane GraphPane { get; private set; }

        #region Settings

        public bool IsAntiAlias
        {
            get { return isAntiAlias; }
            // Each setter below writes its value and then calls Refresh. Setting several in a row
            // recomputes the bars each time, while the invalidated render runs once on the next
            // pass.
            set { isAntiAlias = value; Refresh(); }
        }

        public bool IsScrollY2
        {
            get { return isScrollY2; }
            set { isScrollY2 = value; Refresh(); }
        }

        public bool IsShowHScrollBar
        {
            get { return horizontal.Visibility == Visibility.Visible; }
            set { horizontal.Visibility = value ? Visibility.Visible : Visibility.Collapsed; Refresh(); }
        }

        public bool IsShowPointValues
        {
            get { return isShowPointValues; }
            set
            {
                isShowPointValues = value;
                if (!value)
                {
                    // The tool tip must be cleared here, because OnMouseMove returns early once
                    // this is false and would leave the last value showing.
                    ToolTip = null;
                }
                Refresh();
            }
        }

        public bool IsShowVScrollBar
        {
            get { return vertical.Visibility == Visibility.Visible; }
            set { vertical.Visibility = value ? Visibility.Visible : Visibility.Collapsed; Refresh(); }
        }

        public bool IsVisibleLegend
        {
            get { return GraphPane.Legend.IsVisible; }
            set { GraphPane.Legend.IsVisible = value; Refresh(); }
        }

        public bool IsMajorStepAutoXAxis
        {
            get { return GraphPane.XAxis.Scale.MajorStepAuto; }
            set { GraphPane.XAxis.Scale.MajorStepAuto = value; Refresh(); }
        }

        public bool IsMinorStepAutoXAxis
        {
            get { return GraphPane.XAxis.Scale.MinorStepAuto; }
            set { GraphPane.XAxis.Scale.MinorStepAuto = value; Refresh(); }
        }

        public double MajorStepXAxis
        {
            get { return GraphPane.XAxis.Scale.MajorStep; }
            set { GraphPane.XAxis.Scale.MajorStep = value; Refresh(); }
        }

        public double MinorStepXAxis
        {
            get { return GraphPane.XAxis.Scale.MinorStep; }
            set { GraphPane.XAxis.Scale.MinorStep = value; Refresh(); }
        }

        public double MaxXAxis
        {
            get { return GraphPane.XAxis.Scale.Max; }
            // Axis limits go through Refresh, not AxisChange, so the pane's automatic scaling is
            // not rerun when they are set.
            set { GraphPane.XAxis.Scale.Max = value; Refresh(); }
        }

        public double MinXAxis
        {
            get { return GraphPane.XAxis.Scale.Min; }
            set { GraphPane.XAxis.Scale.Min = value; Refresh(); }
        }

        public bool IsMajorStepAutoYAxis
        {
            get { return GraphPane.YAxis.Scale.MajorStepAuto; }
            set { GraphPane.YAxis.Scale.MajorStepAuto = value; Refresh(); }
        }

        public bool IsMinorStepAutoYAxis
        {
            get { return GraphPane.YAxis.Scale.MinorStepAuto; }
            set { GraphPane.YAxis.Scale.MinorStepAuto = value; Refresh(); }
        }

        public double MajorStepYAxis
        {
            get { return GraphPane.YAxis.Scale.MajorStep; }
            set { GraphPane.YAxis.Scale.MajorStep = value; Refresh(); }
        }

        public double MinorYAxisStep
        {
            get { return GraphPane.YAxis.Scale.MinorStep; }
            set { GraphPane.YAxis.Scale.MinorStep = value; Refresh(); }
        }

        public double MaxYAxis
        {
            get { return GraphPane.YAxis.Scale.Max; }
            set { GraphPane.YAxis.Scale.Max = value; Refresh(); }
        }

        public double MinYAxis
        {
            get { return GraphPane.YAxis.Scale.Min; }
            set { GraphPane.YAxis.Scale.Min = value; Refresh(); }
        }

        public bool IsMajorStepAutoY2Axis
        {
            get { return GraphPane.Y2Axis.Scale.MajorStepAuto; }
            set { GraphPane.Y2Axis.Scale.MajorStepAuto = value; Refresh(); }
        }

        public bool IsMinorStepAutoY2Axis
        {
            get { return GraphPane.Y2Axis.Scale.MinorStepAuto; }
            set { GraphPane.Y2Axis.Scale.MinorStepAuto = value; Refresh(); }
        }

        public double MajorStepY2Axis
        {
            get { return GraphPane.Y2Axis.Scale.MajorStep; }
            set { GraphPane.Y2Axis.Scale.MajorStep = value; Refresh(); }
        }

        public double MinorStepY2Axis
        {
            get { return GraphPane.Y2Axis.Scale.MinorStep; }
            set { GraphPane.Y2Axis.Scale.MinorStep = value; Refresh(); }
        }

        public double MaxY2Axis
        {
            get { return GraphPane.Y2Axis.Scale.Max; }
            set { GraphPane.Y2Axis.Scale.Max = value; Refresh(); }
        }

        public double MinY2Axis
        {
            get { return GraphPane.Y2Axis.Scale.Min; }
            set { GraphPane.Y2Axis.Scale.Min = value; Refresh(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Scales the axes to the curves again and redraws.
        /// </summary>
        public void AxisChange()
        {
            // Recalculates from the curves the ranges whose auto flags are set. Refresh then
            // updates the bars and schedules the redraw.
            GraphPane.AxisChange();
            Refresh();
        }

        /// <summary>
        /// Redraws the chart.
        /// </summary>
        public void Refresh()
        {
            // The bar ranges are set now. The picture is only scheduled and is drawn by OnRender
            // on the next render pass.
            UpdateScrollBars();
            InvalidateVisual();
        }

        /// <summary>
        /// Shows the middle half of the time axis.
        /// </summary>
        public void Zoom()
        {
            var scale = GraphPane.XAxis.Scale;
            // For example, with Min 0 and Max 100, quarter is 25, giving 25..75. Each call halves
            // the span again around the same centre.
            double quarter = (scale.Max - scale.Min) / 4;
            scale.Min += quarter;
            scale.Max -= quarter;
            Refresh();
        }

        /// <summary>
        /// Shows every curve whole again.
        /// </summary>
        public void ZoomOutAll()
        {
            // Turning on the auto flags for all three axes lets AxisChange below set each range
            // from the curves.
            foreach (var scale in new[] { GraphPane.XAxis.Scale, GraphPane.YAxis.Scale, GraphPane.Y2Axis.Scale })
            {
                scale.MinAuto = true;
                scale.MaxAuto = true;
            }
            AxisChange();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            // The bar layer is laid out over the full bounds whatever the content's size, so the
            // bars keep to the control's bottom and right edges.
            scrollLayer.Arrange(new Rect(arrangeBounds));
            return size;
        }

        protected override Visual GetVisualChild(int index)
        {
            // Indexes below the base count go to the content's own visuals. The next index is the
            // bar layer, which therefore comes last and draws on top.
            return index < base.VisualChildrenCount ? base.GetVisualChild(index) : scrollLayer;
        }

        protected override int VisualChildrenCount
        {
            get { return base.VisualChildrenCount + 1; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The bar layer is measured so that it can be arranged, but its desired size is
            // ignored. The control asks only for what its content needs.
            scrollLayer.Measure(constraint);
            return base.MeasureOverride(constraint);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsShowPointValues)
            {
                return;
            }
            // Control coordinates match pane pixels, because OnRender draws the pane's image at
            // 0,0, at its own size and at 96 dpi.
            var position = e.GetPosition(this);
            CurveItem curve;
            int index;
            if (GraphPane.FindNearestPoint(new System.Drawing.PointF((float)position.X, (float)position.Y), out curve, out index))
            {
                var point = curve.Points[index];
                // X is read as an XL date and shown as a DateTime. Y is shown with at most three
                // decimals, so 3.14159 shows as 3.142.
                ToolTip = string.Format("{0}: {1}, {2:0.###}", curve.Label.Text, XDate.XLDateToDateTime(point.X), point.Y);
            }
            else
            {
                ToolTip = null;
            }
        }

        /// <summary>
        /// Draws the pane into the control's area left of and above the scroll bars.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // For example, a 400×300 control with both bars visible gives a 384×284 picture. Sizes
            // are truncated to whole pixels.
            int width = (int)(ActualWidth - (IsShowVScrollBar ? ScrollBarSize : 0));
            int height = (int)(ActualHeight - (IsShowHScrollBar ? ScrollBarSize : 0));
            // Before layout, or when the bars take up the whole control, there is nothing to draw,
            // and GetImage is never asked for a zero size.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // The pane lays out its axes in this rectangle, which also fixes the pixel mapping
            // that FindNearestPoint uses.
            GraphPane.Rect = new System.Drawing.RectangleF(0, 0, width, height);
            using (var bitmap = GraphPane.GetImage(width, height, 96, IsAntiAlias))
            using (var stream = new MemoryStream())
            {
                // The GDI+ bitmap becomes a WPF image by saving it as PNG and decoding the stream.
                // OnLoad decodes it fully at once, which is needed because the stream is disposed
                // when the using block ends.
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var image = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                drawingContext.DrawImage(image, new Rect(0, 0, width, height));
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // This only redraws at the new size. The bar ranges are not recomputed until the next
            // Refresh.
            InvalidateVisual();
        }

        /// <summary>
        /// Moves the visible range of the axis to the bar's value, keeping its width.
        /// </summary>
        private void Pan(Scale scale, ScrollBar bar)
        {
            double width = scale.Max - scale.Min;
            // A vertical bar's value is mirrored back into an axis minimum. With Minimum 0,
            // Maximum 70 and Value 50, the axis starts at 70 − 50 + 0 = 20.
            double min = bar.Orientation == Orientation.Vertical ? bar.Maximum - bar.Value + bar.Minimum : bar.Value;
            scale.Min = min;
            scale.Max = min + width;
            // The bars themselves are not updated here, so their ranges stay fixed while the user
            // drags.
            InvalidateVisual();
        }

        /// <summary>
        /// The bars run over the whole data range, with the visible range as their thumb.
        /// </summary>
        private void UpdateScrollBars()
        {
            // Starting from the visible range makes each bar span the union of what is shown and
            // all the data points.
            double xMin = GraphPane.XAxis.Scale.Min, xMax = GraphPane.XAxis.Scale.Max;
            double yMin = GraphPane.YAxis.Scale.Min, yMax = GraphPane.YAxis.Scale.Max;
            // Points of every curve count, including curves plotted on Y2. With no curves, the
            // range is just the visible one, so nothing is left to scroll.
            foreach (var curve in GraphPane.CurveList)
            {
                for (int i = 0; i < curve.Points.Count; i++)
                {
                    xMin = Math.Min(xMin, curve.Points[i].X);
                    xMax = Math.Max(xMax, curve.Points[i].X);
                    yMin = Math.Min(yMin, curve.Points[i].Y);
                    yMax = Math.Max(yMax, curve.Points[i].Y);
                }
            }
            Setup(horizontal, GraphPane.XAxis.Scale, xMin, xMax, false);
            Setup(vertical, GraphPane.YAxis.Scale, yMin, yMax, true);
        }

        private static void Setup(ScrollBar bar, Scale scale, double min, double max, bool reversed)
        {
            double width = scale.Max - scale.Min;
            bar.Minimum = Math.Min(min, scale.Min);
            // A bar's Value is the axis minimum, so its top value is the range end less the
            // visible width. For example, data 0..100 shown at 20..50 gives Minimum 0, Maximum 70
            // and ViewportSize 30. When the view is wider than the data, Maximum falls back to
            // Minimum.
            bar.Maximum = Math.Max(bar.Minimum, Math.Max(max, scale.Max) - width);
            bar.ViewportSize = width;
            // Reversed bars store the mirrored minimum. In the example above, the value is 70 − 20
            // + 0 = 50, which Pan turns back into 20.
            bar.Value = reversed ? bar.Maximum - scale.Min + bar.Minimum : scale.Min;
        }

        #endregion
    }
}
