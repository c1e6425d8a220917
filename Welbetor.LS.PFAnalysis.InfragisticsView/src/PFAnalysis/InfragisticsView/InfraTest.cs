/*
 * Shows a test window with a scatter chart bound to four sample points. A button press toggles hit
 * testing on an overlay grid and converts the sample through numeric axes built from the chart's
 * current zoom window. The zoom window is turned into pixel rectangles, three ScalerParams are
 * made from them, and each point is mapped to a position and back under each ScalerParams.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using Infragistics.Controls.Charts;

using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Interaction logic for InfraTest.xaml
    /// </summary>
    public partial class InfraTest : Window
    {
        ScatterDataSample scatterDataSample;
        public InfraTest()
        {
            InitializeComponent();
            this.Closed += new EventHandler(Window_Closed);

            this.scatterDataSample = new ScatterDataSample();
            // The chart gets its own new ScatterDataSample, not the field. Both hold the same four
            // points, and Button_Click reads the field.
            this.ScatterSeries1.ItemsSource = new ScatterDataSample();

        }

        void Window_Closed(object sender, EventArgs e)
        {
            // A new EventHandler for the same target and method compares equal to the one added,
            // so -= finds and removes it.
            this.Closed -= new EventHandler(this.Window_Closed);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This switches whether the empty areas of OverGrid take part in WPF hit testing,
            // since a null background is not hit-testable while a transparent one is.
            this.OverGrid.Background = (this.OverGrid.Background == null) ? System.Windows.Media.Brushes.Transparent : null;

            Rect localViewportRect = this.ScatterChart.ViewportRect;
            Rect localWindowRect = this.ScatterChart.WindowRect;

            // The relative WindowRect is multiplied into the viewport size. A 400 by 300 viewport
            // with WindowRect (0.25, 0, 0.5, 1) gives (100, 0, 200, 300), and the unscaled rect
            // keeps that size at the origin, (0, 0, 200, 300).
            Rect scaledWindowRectPx = new Rect(localViewportRect.Width * localWindowRect.X,
                                                        localViewportRect.Height * localWindowRect.Y,
                                                        localViewportRect.Width * localWindowRect.Width,
                                                        localViewportRect.Height * localWindowRect.Height);
            Rect unscaledWindowRectPx = new Rect(0.0,
                                                        0.0,
                                                        localViewportRect.Width * localWindowRect.Width,
                                                        localViewportRect.Height * localWindowRect.Height);
            ScalerParams sc =
                new ScalerParams(localViewportRect, localViewportRect, false);
            ScalerParams asc =
                new ScalerParams(scaledWindowRectPx, scaledWindowRectPx, false);
            ScalerParams unsc =
                new ScalerParams(unscaledWindowRectPx, unscaledWindowRectPx, false);

            // Bottom pairs with the Y minimum and Top with the Y maximum, because rect Y grows
            // downward on screen while values on the Y axis grow upward.
            double minima1 = this.ScatterXAxis.GetUnscaledValue(localWindowRect.Left, sc);
            double minima2 = this.ScatterYAxis.GetUnscaledValue(localWindowRect.Bottom, sc);
            double maxima1 = this.ScatterXAxis.GetUnscaledValue(localWindowRect.Right, sc);
            double maxima2 = this.ScatterYAxis.GetUnscaledValue(localWindowRect.Top, sc);
            // These axes are detached copies that hold the zoom window's range and the log or
            // linear mode of the chart's axis; they serve only the conversions below.
            NumericXAxis xAxis = new NumericXAxis { MinimumValue = minima1, MaximumValue = maxima1, ScaleMode = this.ScatterXAxis.ActualIsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Linear };
            NumericYAxis yAxis = new NumericYAxis { MinimumValue = minima2, MaximumValue = maxima2, ScaleMode = this.ScatterYAxis.ActualIsLogarithmic ? NumericScaleMode.Logarithmic : NumericScaleMode.Linear };

            // Each of the three loops maps every point of the field's sample to a position with
            // GetScaledValue and back with GetUnscaledValue, under sc, asc and unsc in turn.
            foreach (ScatterDataPoint d in this.scatterDataSample)
            {
                double p1 = xAxis.GetScaledValue(d.X, sc);
                double p2 = yAxis.GetScaledValue(d.Y, sc);

                //  and get back unscaled
                double unscaledX = xAxis.GetUnscaledValue(p1, sc);
                double unscaledY = yAxis.GetUnscaledValue(p2, sc);
            }

            foreach (ScatterDataPoint d in this.scatterDataSample)
            {
                double p1 = xAxis.GetScaledValue(d.X, asc);
                double p2 = yAxis.GetScaledValue(d.Y, asc);

                //  and get back unscaled
                double unscaledX = xAxis.GetUnscaledValue(p1, asc);
                double unscaledY = yAxis.GetUnscaledValue(p2, asc);
            }
            foreach (ScatterDataPoint d in this.scatterDataSample)
            {
                double p1 = xAxis.GetScaledValue(d.X, unsc);
                double p2 = yAxis.GetScaledValue(d.Y, unsc);

                //  and get back unscaled
                double unscaledX = xAxis.GetUnscaledValue(p1, unsc);
                double unscaledY = yAxis.GetUnscaledValue(p2, unsc);
            }

        }

        private void OverGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void OverGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void OverGrid_MouseMove(object sender, MouseEventArgs e)
        {

        }
    }

    public class ScatterDataSample : ScatterDataCollection
    {
        public ScatterDataSample()
        {
            // Steps of 8 from 1 while below 10 give i and j in {1, 9}, which makes four points:
            // (100,100), (900,100), (100,900) and (900,900).
            for (int j = 1; j < 10; j += 8)
            {
                for (int i = 1; i < 10; i += 8)
                {
                    this.Add(new ScatterDataPoint() { X = i * 100, Y = j * 100 });
                }
            }
        }
    }

    public class ScatterDataCollection : ObservableCollection<ScatterDataPoint>
    {
        public ScatterDataCollection()
        {
        }
    }
    public class ScatterDataPoint : ViewModelBase
    {
        private double _y;
        private double _x;
        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                // An equal value returns early, so no change notification is raised when a binding
                // writes back the same number.
                if (_y == value)
                {
                    return;
                }
                _y = value;
                RaisePropertyChanged("Y");
            }
        }
        public double X
        {
            get
            {
                return _x;
            }
            set
            {
                if (_x == value)
                {
                    return;
                }
                _x = value;
                RaisePropertyChanged("X");
            }
        }
        /// <summary>
        /// The new keyword hides Object.ToString instead of overriding it, so calls through an
        /// object reference, including string.Format on the point, use the default text.
        /// </summary>
        public new string ToString()
        {
            return string.Format("X {0}, Y {1}", X, Y);
        }
    }
    public static class ScatterDataGenerator
    {
        public static Random Random = new Random();
    }
}
