// Stand-in for the WPF Toolkit chart (System.Windows.Controls.DataVisualization.Toolkit, not served):
// only the members the engineering tool's SS2K temperature view names. The chart is a plain control
// that holds its axes and its line series (the points bound to each); it draws nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>Orientation of an axis.</summary>
    public enum AxisOrientation
    {
        None,
        X,
        Y,
    }

    /// <summary>An axis of a chart.</summary>
    public abstract class Axis : Control
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(AxisOrientation), typeof(Axis), new PropertyMetadata(AxisOrientation.None));

        public AxisOrientation Orientation
        {
            get { return (AxisOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }

    /// <summary>A linear (numeric) axis.</summary>
    public class LinearAxis : Axis
    {
    }

    /// <summary>A line series: the items bound to it and the paths of their X and Y values.</summary>
    public class LineSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(LineSeries));

        public static readonly DependencyProperty DependentRangeAxisProperty =
            DependencyProperty.Register(nameof(DependentRangeAxis), typeof(Axis), typeof(LineSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Axis DependentRangeAxis
        {
            get { return (Axis)GetValue(DependentRangeAxisProperty); }
            set { SetValue(DependentRangeAxisProperty, value); }
        }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        public object Title { get; set; }
    }

    /// <summary>A chart holding its axes and series.</summary>
    [ContentProperty("Series")]
    public class Chart : Control
    {
        private readonly Collection<Axis> axes = new Collection<Axis>();
        private readonly Collection<LineSeries> series = new Collection<LineSeries>();

        public Collection<Axis> Axes
        {
            get { return axes; }
        }

        public Collection<LineSeries> Series
        {
            get { return series; }
        }
    }
}
