// The layer over a chart on which its gates are shown and drawn (ScatterChart.xaml and HistogramChart.xaml hold it; no part
// does). Written from its callers: the chart view model's GateShapeViewModels, GateAnalysisType (the gate tool the
// ChangeMouseTool commands choose), CanSetttingMultiGate, visible range (MinMaxRect), scales and features; the shape view
// models' members; and AssembleGateChartWindow.ChangeWindowSize, which raises SizeChanged on the content after a gate's range
// is edited.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public partial class GateCanvas : UserControl
    {
        /// <summary>
        /// Where a rectangle or linear gate began, while the mouse is dragged.
        /// </summary>
        private Point? dragStart;

        /// <summary>
        /// The corners clicked so far of a polygon gate; a double-click closes it.
        /// </summary>
        private readonly PointCollection polygonPoints = new PointCollection();

        private ChartAxiesViewModelBase subscribed;

        public GateCanvas()
        {
            InitializeComponent();
            this.polygonInProgress.Points = this.polygonPoints;
        }

        private ChartAxiesViewModelBase ViewModel
        {
            get { return this.DataContext as ChartAxiesViewModelBase; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.subscribed != null)
            {
                this.subscribed.PropertyChanged -= ViewModel_PropertyChanged;
                this.subscribed.GateShapeViewModels.CollectionChanged -= GateShapeViewModels_CollectionChanged;
            }
            this.subscribed = ViewModel;
            if (this.subscribed != null)
            {
                this.subscribed.PropertyChanged += ViewModel_PropertyChanged;
                this.subscribed.GateShapeViewModels.CollectionChanged += GateShapeViewModels_CollectionChanged;
                LayoutShapes();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MinMaxRect")
            {
                LayoutShapes();
            }
            else if (e.PropertyName == "GateAnalysisType")
            {
                this.polygonPoints.Clear();
            }
        }

        private void GateShapeViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LayoutShapes();
        }

        private void DrawingArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutShapes();
        }

        #region Chart coordinates

        /// <summary>
        /// The data range on show: the chart reports it as MinMaxRect (X from Left to Right, Y from Top to Bottom) once it is
        /// laid out; the axis limits stand before that.
        /// </summary>
        private Rect Range()
        {
            var vm = ViewModel;
            return vm.MinMaxRect.Width > 0 ? vm.MinMaxRect : new Rect(new Point(vm.MinAxesX, vm.MinAxesY), new Point(vm.MaxAxesX, vm.MaxAxesY));
        }

        /// <summary>
        /// Gates are placed only on a chart whose X range is known.
        /// </summary>
        private bool IsRangeKnown()
        {
            return ViewModel != null && Range().Width > 0 && this.drawingArea.ActualWidth > 0;
        }

        private bool IsLogX
        {
            get { return ViewModel.ScaleModeX == NumericScaleMode.Log; }
        }

        private bool IsLogY
        {
            get { return ViewModel.ScaleModeY == NumericScaleMode.Log; }
        }

        /// <summary>
        /// Position of a value between min and max, 0 to 1; on a log axis between their exponents.
        /// </summary>
        private static double Fraction(double value, double min, double max, bool log)
        {
            return log ? (Math.Log10(value) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min)) : (value - min) / (max - min);
        }

        private static double Value(double fraction, double min, double max, bool log)
        {
            return log ? Math.Pow(10, Math.Log10(min) + fraction * (Math.Log10(max) - Math.Log10(min))) : min + fraction * (max - min);
        }

        private double ToPixelX(decimal x)
        {
            var range = Range();
            return Fraction((double)x, range.Left, range.Right, IsLogX) * this.drawingArea.ActualWidth;
        }

        /// <summary>
        /// Y grows upwards on the chart and downwards on the screen.
        /// </summary>
        private double ToPixelY(decimal y)
        {
            var range = Range();
            return (1 - Fraction((double)y, range.Top, range.Bottom, IsLogY)) * this.drawingArea.ActualHeight;
        }

        private decimal ToValueX(double pixelX)
        {
            var range = Range();
            return (decimal)Value(pixelX / this.drawingArea.ActualWidth, range.Left, range.Right, IsLogX);
        }

        private decimal ToValueY(double pixelY)
        {
            var range = Range();
            return (decimal)Value(1 - pixelY / this.drawingArea.ActualHeight, range.Top, range.Bottom, IsLogY);
        }

        #endregion

        /// <summary>
        /// Lays each shape out on the layer from its sources' ranges, so the gates follow the chart's range and the edits of
        /// the gate range window.
        /// </summary>
        private void LayoutShapes()
        {
            if (!IsRangeKnown())
            {
                return;
            }
            double width = this.drawingArea.ActualWidth;
            double height = this.drawingArea.ActualHeight;
            foreach (var shape in ViewModel.GateShapeViewModels)
            {
                var source = shape.Sources.FirstOrDefault(item => item != null);
                if (shape is RectangleGateShapeViewModel rectangle && source is RectangleParameter rectangleParameter)
                {
                    rectangle.SetPoint(ToPixelX(rectangleParameter.XRange.Min), ToPixelX(rectangleParameter.XRange.Max),
                        ToPixelY(rectangleParameter.YRange.Min), ToPixelY(rectangleParameter.YRange.Max));
                }
                else if (shape is LinearXGateShapeViewModel linear && source is LinearParameter linearParameter)
                {
                    linear.MinX = ToPixelX(linearParameter.XRange.Min);
                    linear.MaxX = ToPixelX(linearParameter.XRange.Max);
                    linear.RectangleWidth = linear.MaxX - linear.MinX;
                    linear.Points = new PointCollection { new Point(linear.MinX, 0), new Point(linear.MaxX, 0), new Point(linear.MaxX, height), new Point(linear.MinX, height) };
                }
                else if (shape is PolygonGateShapeViewModel polygon && source is PolygonParameter polygonParameter)
                {
                    polygon.Points = new PointCollection(polygonParameter.PointList.Select(item => new Point(ToPixelX(item.X), ToPixelY(item.Y))));
                }
                else if (shape is QuadtreeGateShapeViewModel quadtree && source is QuadtreeParameter quadtreeParameter)
                {
                    // Left and Top place the vertical and horizontal lines through the centre; Right and Bottom are their ends.
                    quadtree.Left = ToPixelX(quadtreeParameter.Center.X);
                    quadtree.Top = ToPixelY(quadtreeParameter.Center.Y);
                    quadtree.Right = width;
                    quadtree.Bottom = height;
                }
                else if (shape is QuadtreeWithHingeGateShapeViewModel hinge && source is QuadtreeWithHingeParameter hingeParameter)
                {
                    hinge.CenterX = ToPixelX(hingeParameter.Center.X);
                    hinge.CenterY = ToPixelY(hingeParameter.Center.Y);
                    hinge.CrossXAxisTop = ToPixelX(hingeParameter.CrossXAxisTop);
                    hinge.CrossXAxisBottom = ToPixelX(hingeParameter.CrossXAxisBottom);
                    hinge.CrossYAxisLeft = ToPixelY(hingeParameter.CrossYAxisLeft);
                    hinge.CrossYAxisRight = ToPixelY(hingeParameter.CrossYAxisRight);
                    hinge.SetPoint(width, height);
                }
            }
        }

        #region Drawing

        private void DrawingArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null || ViewModel.GateAnalysisType == null || !IsRangeKnown())
            {
                return;
            }
            var point = e.GetPosition(this.drawingArea);
            switch (ViewModel.GateAnalysisType.Value)
            {
                case GateAnalysisType.Rectangle:
                case GateAnalysisType.Linear:
                    this.dragStart = point;
                    this.drawingArea.CaptureMouse();
                    ShowDragBand(point);
                    break;
                case GateAnalysisType.Polygon:
                    if (e.ClickCount < 2)
                    {
                        this.polygonPoints.Add(point);
                    }
                    else if (this.polygonPoints.Count >= 3)
                    {
                        var parameter = new PolygonParameter();
                        parameter.PointList.AddRange(this.polygonPoints.Select(item => new Coord { X = ToValueX(item.X), Y = ToValueY(item.Y) }));
                        this.polygonPoints.Clear();
                        AddGate(new PolygonGateShapeViewModel(), parameter);
                    }
                    break;
                case GateAnalysisType.Quadtree:
                    // Four sections around the clicked centre.
                    AddGate(new QuadtreeGateShapeViewModel(), Sections().Select(section =>
                        new QuadtreeParameter { Section = section, Center = Center(point) }).ToArray());
                    break;
                case GateAnalysisType.QuadtreeWithHinge:
                    // The borders start straight through the centre; the gate range window moves their ends.
                    AddGate(new QuadtreeWithHingeGateShapeViewModel(), Sections().Select(section =>
                    {
                        var center = Center(point);
                        return new QuadtreeWithHingeParameter
                        {
                            Section = section,
                            Center = center,
                            CrossXAxisTop = center.X,
                            CrossXAxisBottom = center.X,
                            CrossYAxisLeft = center.Y,
                            CrossYAxisRight = center.Y,
                        };
                    }).ToArray());
                    break;
            }
        }

        private void DrawingArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.dragStart.HasValue)
            {
                ShowDragBand(e.GetPosition(this.drawingArea));
            }
        }

        private void DrawingArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!this.dragStart.HasValue)
            {
                return;
            }
            var start = this.dragStart.Value;
            var end = e.GetPosition(this.drawingArea);
            this.dragStart = null;
            this.drawingArea.ReleaseMouseCapture();
            this.dragBand.Visibility = Visibility.Collapsed;
            // A click without a drag spans no range.
            if (start.X == end.X)
            {
                return;
            }
            decimal minX = ToValueX(Math.Min(start.X, end.X));
            decimal maxX = ToValueX(Math.Max(start.X, end.X));
            if (ViewModel.GateAnalysisType == GateAnalysisType.Linear)
            {
                var parameter = new LinearParameter();
                parameter.XRange.Min = minX;
                parameter.XRange.Max = maxX;
                AddGate(new LinearXGateShapeViewModel(), parameter);
            }
            else
            {
                var parameter = new RectangleParameter();
                parameter.XRange.Min = minX;
                parameter.XRange.Max = maxX;
                parameter.YRange.Min = ToValueY(Math.Max(start.Y, end.Y));
                parameter.YRange.Max = ToValueY(Math.Min(start.Y, end.Y));
                AddGate(new RectangleGateShapeViewModel(), parameter);
            }
        }

        /// <summary>
        /// The dragged range; a linear gate spans the whole height.
        /// </summary>
        private void ShowDragBand(Point end)
        {
            var start = this.dragStart.Value;
            bool linear = ViewModel.GateAnalysisType == GateAnalysisType.Linear;
            this.dragBand.Margin = new Thickness(Math.Min(start.X, end.X), linear ? 0 : Math.Min(start.Y, end.Y), 0, 0);
            this.dragBand.Width = Math.Abs(end.X - start.X);
            this.dragBand.Height = linear ? this.drawingArea.ActualHeight : Math.Abs(end.Y - start.Y);
            this.dragBand.Visibility = Visibility.Visible;
        }

        private static SectionType[] Sections()
        {
            return new[] { SectionType.S1, SectionType.S2, SectionType.S3, SectionType.S4 };
        }

        private Coord Center(Point point)
        {
            return new Coord { X = ToValueX(point.X), Y = ToValueY(point.Y) };
        }

        /// <summary>
        /// Gives each source the chart's features, the range on show and the scales (the graph parameter that
        /// ChartViewModelBase.MinMaxChanged keeps up to date), then puts the shape on the chart, where the gate window
        /// (AssembleGateCharViewModel) makes a gate of each source. A chart that holds one gate only (CanSetttingMultiGate
        /// false) drops the one before.
        /// </summary>
        private void AddGate(GateShapeViewModelBase shape, params IGateParameter[] sources)
        {
            var vm = ViewModel;
            bool linear = shape is LinearXGateShapeViewModel;
            foreach (var source in sources)
            {
                source.GraphParameter.XAxisFeature = vm.FeatureSettingX;
                source.GraphParameter.XAxis = new MinMax<decimal>();
                if (!linear)
                {
                    source.GraphParameter.YAxisFeature = vm.FeatureSettingY;
                    source.GraphParameter.YAxis = new MinMax<decimal>();
                }
                shape.Sources.Add(source);
            }
            // One stroke a source, as the shapes read them.
            while (shape.Strokes.Count < shape.Sources.Count)
            {
                shape.Strokes.Add(new SolidColorBrush(Colors.Black));
            }
            // A linear gate's parameter has no Y axis: SetGraphParameterMinMax leaves it.
            var range = Range();
            shape.SetGraphParameterMinMax((decimal)range.Left, (decimal)range.Top, (decimal)range.Right, (decimal)range.Bottom,
                IsLogX ? GraphScaleType.Logarithmic : GraphScaleType.Linear, IsLogY ? GraphScaleType.Logarithmic : GraphScaleType.Linear);
            if (!vm.CanSetttingMultiGate)
            {
                vm.GateShapeViewModels.Clear();
            }
            vm.GateShapeViewModels.Add(shape);
        }

        #endregion
    }
}
