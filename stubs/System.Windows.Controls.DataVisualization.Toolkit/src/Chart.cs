// Stand-in for the WPF Toolkit chart (System.Windows.Controls.DataVisualization.Toolkit, not served):
// only the members the engineering tool's SS2K temperature view names. The chart is a plain control
// that holds its axes; it draws nothing.
using System.Collections.ObjectModel;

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

    /// <summary>A chart holding its axes.</summary>
    public class Chart : Control
    {
        private readonly Collection<Axis> axes = new Collection<Axis>();

        public Collection<Axis> Axes
        {
            get { return axes; }
        }
    }
}
