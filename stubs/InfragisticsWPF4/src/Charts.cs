// Stand-in for the Infragistics WPF data chart (XamDataChart, axes, series), written for this project:
// plain controls with the members the views call; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics;

namespace Infragistics.Controls.Charts
{
    /// <summary>Base of the charts that hold series: the zoom window and the series mouse events.</summary>
    public abstract class SeriesViewer : Control
    {
        public static readonly DependencyProperty WindowRectProperty =
            DependencyProperty.Register(nameof(WindowRect), typeof(Rect), typeof(SeriesViewer), new PropertyMetadata(new Rect(0, 0, 1, 1), OnWindowRectChanged));
        public Rect WindowRect { get => (Rect)GetValue(WindowRectProperty); set => SetValue(WindowRectProperty, value); }

        public event RectChangedEventHandler WindowRectChanged;

        /// <summary>
        /// This stub never raises SeriesMouseMove, unlike XamDataChart, which raises it as the
        /// pointer moves over a series.
        /// </summary>
        public event DataChartMouseEventHandler SeriesMouseMove;

        private static void OnWindowRectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeriesViewer)d).WindowRectChanged?.Invoke(d, new RectChangedEventArgs((Rect)e.OldValue, (Rect)e.NewValue));
        }
    }

    public class XamDataChart : SeriesViewer
    {
        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        /// <summary>The plot area in pixels.</summary>
        public Rect ViewportRect => new Rect(0, 0, ActualWidth, ActualHeight);

        public XamDataChart()
        {
            Series.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Series item in e.NewItems) item.SeriesViewer = this;
            };
        }

        public static readonly DependencyProperty CircleMarkerTemplateProperty =
            DependencyProperty.Register(nameof(CircleMarkerTemplate), typeof(DataTemplate), typeof(XamDataChart));
        public DataTemplate CircleMarkerTemplate { get => (DataTemplate)GetValue(CircleMarkerTemplateProperty); set => SetValue(CircleMarkerTemplateProperty, value); }

        public static readonly DependencyProperty TriangleMarkerTemplateProperty =
            DependencyProperty.Register(nameof(TriangleMarkerTemplate), typeof(DataTemplate), typeof(XamDataChart));
        public DataTemplate TriangleMarkerTemplate { get => (DataTemplate)GetValue(TriangleMarkerTemplateProperty); set => SetValue(TriangleMarkerTemplateProperty, value); }
    }

    public delegate void DataChartMouseEventHandler(object sender, ChartMouseEventArgs e);

    public class ChartMouseEventArgs : EventArgs
    {
        public ChartMouseEventArgs(Series series, object item)
        {
            Series = series;
            Item = item;
        }

        public Series Series { get; }
        public object Item { get; }
    }

    public abstract class Axis : Control
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(object), typeof(Axis));
        public object Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }

    public abstract class NumericAxisBase : Axis
    {
        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register(nameof(MinimumValue), typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN));
        public double MinimumValue { get => (double)GetValue(MinimumValueProperty); set => SetValue(MinimumValueProperty, value); }

        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register(nameof(MaximumValue), typeof(double), typeof(NumericAxisBase), new PropertyMetadata(double.NaN));
        public double MaximumValue { get => (double)GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }

        public static readonly DependencyProperty ScaleModeProperty =
            DependencyProperty.Register(nameof(ScaleMode), typeof(NumericScaleMode), typeof(NumericAxisBase));
        public NumericScaleMode ScaleMode { get => (NumericScaleMode)GetValue(ScaleModeProperty); set => SetValue(ScaleModeProperty, value); }

        public bool ActualIsLogarithmic => ScaleMode == NumericScaleMode.Logarithmic;

        /// <summary>The range in use: the set limits, or 0..1 (1..10 when logarithmic) where none is set.</summary>
        public double ActualMinimumValue => double.IsNaN(MinimumValue) ? (ScaleMode == NumericScaleMode.Logarithmic ? 1 : 0) : MinimumValue;
        public double ActualMaximumValue => double.IsNaN(MaximumValue) ? (ScaleMode == NumericScaleMode.Logarithmic ? 10 : 1) : MaximumValue;

        public TickmarkValues ActualTickmarkValues =>
            ScaleMode == NumericScaleMode.Logarithmic ? (TickmarkValues)new LogarithmicTickmarkValues() : new LinearTickmarkValues();

        protected abstract bool IsVertical { get; }

        /// <summary>Data value to a position in the viewport (pixels), through the window (zoom) rectangle.</summary>
        public double GetScaledValue(double unscaledValue, ScalerParams p)
        {
            double f = ToFraction(unscaledValue);
            if (IsVertical)
            {
                f = 1 - f;
                if (p.IsInverted) f = 1 - f;
                return p.ViewportRect.Top + p.ViewportRect.Height * (f - p.WindowRect.Top) / p.WindowRect.Height;
            }
            if (p.IsInverted) f = 1 - f;
            return p.ViewportRect.Left + p.ViewportRect.Width * (f - p.WindowRect.Left) / p.WindowRect.Width;
        }

        /// <summary>Position in the viewport (pixels) back to a data value.</summary>
        public double GetUnscaledValue(double scaledValue, ScalerParams p)
        {
            double f;
            if (IsVertical)
            {
                f = p.WindowRect.Top + p.WindowRect.Height * (scaledValue - p.ViewportRect.Top) / p.ViewportRect.Height;
                if (p.IsInverted) f = 1 - f;
                f = 1 - f;
            }
            else
            {
                f = p.WindowRect.Left + p.WindowRect.Width * (scaledValue - p.ViewportRect.Left) / p.ViewportRect.Width;
                if (p.IsInverted) f = 1 - f;
            }
            return FromFraction(f);
        }

        private double ToFraction(double v)
        {
            double min = ActualMinimumValue, max = ActualMaximumValue;
            if (ScaleMode == NumericScaleMode.Logarithmic)
                return (System.Math.Log(v) - System.Math.Log(min)) / (System.Math.Log(max) - System.Math.Log(min));
            return (v - min) / (max - min);
        }

        private double FromFraction(double f)
        {
            double min = ActualMinimumValue, max = ActualMaximumValue;
            if (ScaleMode == NumericScaleMode.Logarithmic)
                return System.Math.Exp(System.Math.Log(min) + f * (System.Math.Log(max) - System.Math.Log(min)));
            return min + f * (max - min);
        }
    }

    public abstract class StraightNumericAxisBase : NumericAxisBase { }

    public class NumericXAxis : StraightNumericAxisBase
    {
        protected override bool IsVertical => false;
    }

    public class NumericYAxis : StraightNumericAxisBase
    {
        protected override bool IsVertical => true;
    }

    public enum NumericScaleMode
    {
        Linear,
        Logarithmic,
        /// <summary>The callers use both names for the logarithmic scale.</summary>
        Log = Logarithmic
    }

    /// <summary>Supplies the tick values of an axis for the visible range.</summary>
    public abstract class TickmarkValues
    {
        public virtual void Initialize(TickmarkValuesInitializationParameters initializationParameters)
        {
            Parameters = initializationParameters;
        }

        protected TickmarkValuesInitializationParameters Parameters { get; private set; }

        public abstract IEnumerable<double> MajorValues();

        public abstract IEnumerable<double> MinorValues();
    }

    public class TickmarkValuesInitializationParameters
    {
        public double VisibleMinimum { get; set; }
        public double VisibleMaximum { get; set; }
    }

    /// <summary>Major ticks at the powers of ten that lie in the visible range.</summary>
    public class LogarithmicTickmarkValues : TickmarkValues
    {
        private const double LogarithmBase = 10;

        public override IEnumerable<double> MajorValues()
        {
            if (Parameters == null || !(Parameters.VisibleMinimum > 0) || !(Parameters.VisibleMaximum >= Parameters.VisibleMinimum))
                yield break;
            double min = Parameters.VisibleMinimum, max = Parameters.VisibleMaximum;
            for (int e = (int)System.Math.Floor(System.Math.Log(min, LogarithmBase)); ; e++)
            {
                double v = System.Math.Pow(LogarithmBase, e);
                if (v > max * (1 + 1e-12)) yield break;
                if (v >= min * (1 - 1e-12)) yield return v;
            }
        }

        public override IEnumerable<double> MinorValues()
        {
            yield break;
        }
    }

    /// <summary>Major ticks at multiples of Interval in the visible range.</summary>
    public class LinearTickmarkValues : TickmarkValues
    {
        public double Interval { get; set; } = 1;

        public override IEnumerable<double> MajorValues()
        {
            if (Parameters == null || !(Interval > 0)) yield break;
            for (double v = System.Math.Ceiling(Parameters.VisibleMinimum / Interval) * Interval; v <= Parameters.VisibleMaximum; v += Interval)
                yield return v;
        }

        public override IEnumerable<double> MinorValues()
        {
            yield break;
        }
    }

    public class CategoryXAxis : Axis
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(CategoryXAxis));
        public System.Collections.IEnumerable ItemsSource { get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    }

    public class AxisLabelSettings : DependencyObject
    {
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register(nameof(Location), typeof(AxisLabelsLocation), typeof(AxisLabelSettings));
        public AxisLabelsLocation Location { get => (AxisLabelsLocation)GetValue(LocationProperty); set => SetValue(LocationProperty, value); }

        public static readonly DependencyProperty ExtentProperty =
            DependencyProperty.Register(nameof(Extent), typeof(double), typeof(AxisLabelSettings), new PropertyMetadata(double.NaN));
        public double Extent { get => (double)GetValue(ExtentProperty); set => SetValue(ExtentProperty, value); }
    }

    public enum AxisLabelsLocation { OutsideBottom, InsideTop }

    public abstract class Series : Control, INotifyPropertyChanged
    {
        public Series()
        {
            View = new SeriesView(this);
        }

        public SeriesViewer SeriesViewer { get; internal set; }

        public SeriesView View { get; }

        public int Index { get; set; } = -1;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(Series));
        public System.Collections.IEnumerable ItemsSource { get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(object), typeof(Series));
        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(Series));
        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register(nameof(Thickness), typeof(double), typeof(Series), new PropertyMetadata(1.5));
        public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }

        public static readonly DependencyProperty MouseOverEnabledProperty =
            DependencyProperty.Register(nameof(MouseOverEnabled), typeof(bool), typeof(Series));
        public bool MouseOverEnabled { get => (bool)GetValue(MouseOverEnabledProperty); set => SetValue(MouseOverEnabledProperty, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The drawn view of a series: its viewport in pixels and the chart's window rectangle.</summary>
    public class SeriesView
    {
        private readonly Series model;

        internal SeriesView(Series model)
        {
            this.model = model;
        }

        public void GetViewInfo(out Rect viewportRect, out Rect windowRect)
        {
            viewportRect = new Rect(0, 0, model.ActualWidth, model.ActualHeight);
            windowRect = model.SeriesViewer?.WindowRect ?? new Rect(0, 0, 1, 1);
        }
    }

    public abstract class MarkerSeries : Series
    {
        public static readonly DependencyProperty MarkerTypeProperty =
            DependencyProperty.Register(nameof(MarkerType), typeof(MarkerType), typeof(MarkerSeries));
        public MarkerType MarkerType { get => (MarkerType)GetValue(MarkerTypeProperty); set => SetValue(MarkerTypeProperty, value); }

        public static readonly DependencyProperty MarkerBrushProperty =
            DependencyProperty.Register(nameof(MarkerBrush), typeof(Brush), typeof(MarkerSeries));
        public Brush MarkerBrush { get => (Brush)GetValue(MarkerBrushProperty); set => SetValue(MarkerBrushProperty, value); }

        public static readonly DependencyProperty MarkerOutlineProperty =
            DependencyProperty.Register(nameof(MarkerOutline), typeof(Brush), typeof(MarkerSeries));
        public Brush MarkerOutline { get => (Brush)GetValue(MarkerOutlineProperty); set => SetValue(MarkerOutlineProperty, value); }
    }

    public enum MarkerType { None, Circle, Triangle, Diamond }

    public abstract class ScatterBase : MarkerSeries
    {
        public static readonly DependencyProperty XMemberPathProperty =
            DependencyProperty.Register(nameof(XMemberPath), typeof(string), typeof(ScatterBase));
        public string XMemberPath { get => (string)GetValue(XMemberPathProperty); set => SetValue(XMemberPathProperty, value); }

        public static readonly DependencyProperty YMemberPathProperty =
            DependencyProperty.Register(nameof(YMemberPath), typeof(string), typeof(ScatterBase));
        public string YMemberPath { get => (string)GetValue(YMemberPathProperty); set => SetValue(YMemberPathProperty, value); }

        public static readonly DependencyProperty XAxisProperty =
            DependencyProperty.Register(nameof(XAxis), typeof(NumericXAxis), typeof(ScatterBase));
        public NumericXAxis XAxis { get => (NumericXAxis)GetValue(XAxisProperty); set => SetValue(XAxisProperty, value); }

        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register(nameof(YAxis), typeof(NumericYAxis), typeof(ScatterBase));
        public NumericYAxis YAxis { get => (NumericYAxis)GetValue(YAxisProperty); set => SetValue(YAxisProperty, value); }

        public static readonly DependencyProperty ErrorBarSettingsProperty =
            DependencyProperty.Register(nameof(ErrorBarSettings), typeof(ScatterErrorBarSettings), typeof(ScatterBase));
        public ScatterErrorBarSettings ErrorBarSettings { get => (ScatterErrorBarSettings)GetValue(ErrorBarSettingsProperty); set => SetValue(ErrorBarSettingsProperty, value); }
    }

    public class ScatterSeries : ScatterBase { }

    public class ScatterLineSeries : ScatterBase { }

    public class HighDensityScatterSeries : Series
    {
        public static readonly DependencyProperty XMemberPathProperty =
            DependencyProperty.Register(nameof(XMemberPath), typeof(string), typeof(HighDensityScatterSeries));
        public string XMemberPath { get => (string)GetValue(XMemberPathProperty); set => SetValue(XMemberPathProperty, value); }

        public static readonly DependencyProperty YMemberPathProperty =
            DependencyProperty.Register(nameof(YMemberPath), typeof(string), typeof(HighDensityScatterSeries));
        public string YMemberPath { get => (string)GetValue(YMemberPathProperty); set => SetValue(YMemberPathProperty, value); }

        public static readonly DependencyProperty XAxisProperty =
            DependencyProperty.Register(nameof(XAxis), typeof(NumericXAxis), typeof(HighDensityScatterSeries));
        public NumericXAxis XAxis { get => (NumericXAxis)GetValue(XAxisProperty); set => SetValue(XAxisProperty, value); }

        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register(nameof(YAxis), typeof(NumericYAxis), typeof(HighDensityScatterSeries));
        public NumericYAxis YAxis { get => (NumericYAxis)GetValue(YAxisProperty); set => SetValue(YAxisProperty, value); }

        public static readonly DependencyProperty HeatMinimumColorProperty =
            DependencyProperty.Register(nameof(HeatMinimumColor), typeof(Color), typeof(HighDensityScatterSeries), new PropertyMetadata(Colors.Black));
        public Color HeatMinimumColor { get => (Color)GetValue(HeatMinimumColorProperty); set => SetValue(HeatMinimumColorProperty, value); }

        public static readonly DependencyProperty HeatMaximumColorProperty =
            DependencyProperty.Register(nameof(HeatMaximumColor), typeof(Color), typeof(HighDensityScatterSeries), new PropertyMetadata(Colors.Red));
        public Color HeatMaximumColor { get => (Color)GetValue(HeatMaximumColorProperty); set => SetValue(HeatMaximumColorProperty, value); }
    }

    public class StackedColumnSeries : Series
    {
        public ObservableCollection<StackedFragmentSeries> Series { get; } = new ObservableCollection<StackedFragmentSeries>();

        public static readonly DependencyProperty XAxisProperty =
            DependencyProperty.Register(nameof(XAxis), typeof(CategoryXAxis), typeof(StackedColumnSeries));
        public CategoryXAxis XAxis { get => (CategoryXAxis)GetValue(XAxisProperty); set => SetValue(XAxisProperty, value); }

        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register(nameof(YAxis), typeof(NumericYAxis), typeof(StackedColumnSeries));
        public NumericYAxis YAxis { get => (NumericYAxis)GetValue(YAxisProperty); set => SetValue(YAxisProperty, value); }
    }

    public class StackedFragmentSeries : FrameworkElement
    {
        public static readonly DependencyProperty ValueMemberPathProperty =
            DependencyProperty.Register(nameof(ValueMemberPath), typeof(string), typeof(StackedFragmentSeries));
        public string ValueMemberPath { get => (string)GetValue(ValueMemberPathProperty); set => SetValue(ValueMemberPathProperty, value); }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(object), typeof(StackedFragmentSeries));
        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(StackedFragmentSeries));
        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }
    }

    /// <summary>A category series whose values come from ValueMemberPath.</summary>
    public abstract class AnchoredCategorySeries : MarkerSeries
    {
        public static readonly DependencyProperty ValueMemberPathProperty =
            DependencyProperty.Register(nameof(ValueMemberPath), typeof(string), typeof(AnchoredCategorySeries));
        public string ValueMemberPath { get => (string)GetValue(ValueMemberPathProperty); set => SetValue(ValueMemberPathProperty, value); }
    }

    /// <summary>The drawn series of one StackedFragmentSeries of a stacked column chart.</summary>
    public class ColumnFragment : AnchoredCategorySeries { }

    /// <summary>Data context of a series tooltip or marker: the series and its data item.</summary>
    public class DataContext
    {
        public Series Series { get; set; }
        public object Item { get; set; }
    }

    /// <summary>Data context of an axis label: the axis and the label value.</summary>
    public class AxisItemDataContext
    {
        public Axis Axis { get; set; }
        public object Item { get; set; }
    }

    public class ScatterErrorBarSettings : DependencyObject
    {
        public static readonly DependencyProperty EnableErrorBarsVerticalProperty =
            DependencyProperty.Register(nameof(EnableErrorBarsVertical), typeof(EnableErrorBars), typeof(ScatterErrorBarSettings));
        public EnableErrorBars EnableErrorBarsVertical { get => (EnableErrorBars)GetValue(EnableErrorBarsVerticalProperty); set => SetValue(EnableErrorBarsVerticalProperty, value); }

        public static readonly DependencyProperty VerticalCalculatorProperty =
            DependencyProperty.Register(nameof(VerticalCalculator), typeof(ErrorBarCalculator), typeof(ScatterErrorBarSettings));
        public ErrorBarCalculator VerticalCalculator { get => (ErrorBarCalculator)GetValue(VerticalCalculatorProperty); set => SetValue(VerticalCalculatorProperty, value); }
    }

    public enum EnableErrorBars { None, Both }

    public class ErrorBarCalculator : DependencyObject
    {
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(ErrorBarCalculatorType), typeof(ErrorBarCalculator), new PropertyMetadata(OnChanged));
        public ErrorBarCalculatorType Type { get => (ErrorBarCalculatorType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(ErrorBarCalculator), new PropertyMetadata(OnChanged));
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>Raised when a setting of the calculator changes.</summary>
        public event EventHandler<EventArgs> Changed;

        protected static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ErrorBarCalculator)d).Changed?.Invoke(d, EventArgs.Empty);
        }
    }

    public enum ErrorBarCalculatorType { Fixed, Percentage }

    public class ScalerParams
    {
        public ScalerParams(Rect windowRect, Rect viewportRect) : this(windowRect, viewportRect, false) { }

        public ScalerParams(Rect windowRect, Rect viewportRect, bool isInverted)
        {
            WindowRect = windowRect;
            ViewportRect = viewportRect;
            IsInverted = isInverted;
        }

        public Rect WindowRect { get; }
        public Rect ViewportRect { get; }
        public bool IsInverted { get; }
    }
}

namespace Infragistics.Math.Calculators
{
    using Infragistics.Controls.Charts;

    /// <summary>Error bars whose sizes are read from ValueMemberPath of the items in ItemsSource.</summary>
    public class DataCalculator : ErrorBarCalculator
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(DataCalculator), new PropertyMetadata(OnChanged));
        public System.Collections.IEnumerable ItemsSource { get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public static readonly DependencyProperty ValueMemberPathProperty =
            DependencyProperty.Register(nameof(ValueMemberPath), typeof(string), typeof(DataCalculator), new PropertyMetadata(OnChanged));
        public string ValueMemberPath { get => (string)GetValue(ValueMemberPathProperty); set => SetValue(ValueMemberPathProperty, value); }
    }
}
