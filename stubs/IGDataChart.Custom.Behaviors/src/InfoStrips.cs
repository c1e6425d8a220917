// Stand-in for the data-chart info-strip behaviours library, written for this project:
// a strip (a shaded X/Y range) and the behaviour that redraws the strips of a chart; nothing is drawn.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media;
using Infragistics.Controls.Charts;

namespace IGDataChart.Custom.Behaviors
{
    /// <summary>A shaded range of a chart, from StartX/StartY to EndX/EndY (NaN: the whole axis).</summary>
    public class InfoStrip : FrameworkElement
    {
        public static readonly DependencyProperty StartXProperty = DependencyProperty.Register(nameof(StartX), typeof(double), typeof(InfoStrip), new PropertyMetadata(double.NaN));
        public double StartX { get => (double)GetValue(StartXProperty); set => SetValue(StartXProperty, value); }

        public static readonly DependencyProperty StartYProperty = DependencyProperty.Register(nameof(StartY), typeof(double), typeof(InfoStrip), new PropertyMetadata(double.NaN));
        public double StartY { get => (double)GetValue(StartYProperty); set => SetValue(StartYProperty, value); }

        public static readonly DependencyProperty EndXProperty = DependencyProperty.Register(nameof(EndX), typeof(double), typeof(InfoStrip), new PropertyMetadata(double.NaN));
        public double EndX { get => (double)GetValue(EndXProperty); set => SetValue(EndXProperty, value); }

        public static readonly DependencyProperty EndYProperty = DependencyProperty.Register(nameof(EndY), typeof(double), typeof(InfoStrip), new PropertyMetadata(double.NaN));
        public double EndY { get => (double)GetValue(EndYProperty); set => SetValue(EndYProperty, value); }

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(InfoStrip));
        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    }

    /// <summary>Draws the info strips of a chart (attached to it through Interaction.Behaviors).</summary>
    [ContentProperty(nameof(InfoStrips))]
    public class ChartInfoStripsBehavior : Behavior<XamDataChart>
    {
        public ObservableCollection<InfoStrip> InfoStrips { get; } = new ObservableCollection<InfoStrip>();

        /// <summary>Redraws the strips after their ranges or fills changed (nothing to draw here).</summary>
        public void RefreshStrips()
        {
        }
    }
}
