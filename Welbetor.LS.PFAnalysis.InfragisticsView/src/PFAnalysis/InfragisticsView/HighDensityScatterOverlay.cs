/*
 * Adds an invisible high-density scatter series that detects hovering and exposes the heat colors
 * of the visible scatter series holding the hovered item. On Loaded it turns transparent, enables
 * mouse-over and subscribes to the chart's SeriesMouseMove. When the hovered series is this
 * overlay type, UpdateHeatColors looks through the chart's other scatter series for the item and
 * copies that series' maximum and minimum heat colors into two dependency properties. Changes to
 * those properties are reported through RaisePropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics.Controls.Charts;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class HighDensityScatterOverlay : HighDensityScatterSeries
    {
        /// <summary>
        /// These match the names registered for the two dependency properties below.
        /// </summary>
        public const string ActualHeatMaximumColorPropertyName = "ActualHeatMaximumColor";
        public const string ActualHeatMinimumColorPropertyName = "ActualHeatMinimumColor";
        public HighDensityScatterOverlay()
        {
            Loaded += HighDensityScatterOverlay_Loaded;
        }

        private void HighDensityScatterOverlay_Loaded(object sender, RoutedEventArgs e)
        {
            // Opacity 0 hides the overlay, while MouseOverEnabled still lets it report mouse
            // events.
            this.Opacity = 0;
            this.MouseOverEnabled = true;
            this.SeriesViewer.SeriesMouseMove += SeriesViewer_SeriesMouseMove;
        }

        private void SeriesViewer_SeriesMouseMove(object sender, ChartMouseEventArgs e)
        {
            // Matches any HighDensityScatterOverlay, not only this instance.
            if (e.Series is HighDensityScatterOverlay)
            {
                // The sender is cast with as, so chart is null if the sender is not a
                // XamDataChart.
                UpdateHeatColors(sender as XamDataChart, e);
            }
        }
        public void UpdateHeatColors(XamDataChart chart, ChartMouseEventArgs e)
        {
            // A direct cast, so an item of another type throws InvalidCastException.
            IFeatureData mouseOverItem = (IFeatureData)e.Item;

            if (this.SeriesViewer == null)
                return;
            // Scans from last to first, so the later series wins. If series A and then B both
            // contain the item, B's colors are used.
            foreach (HighDensityScatterSeries s in chart.Series.OfType<HighDensityScatterSeries>().Reverse())
            {
                if (!(s is HighDensityScatterOverlay))
                {
                    IEnumerable<IFeatureData> items = s.ItemsSource as IEnumerable<IFeatureData>;
                    // Series whose ItemsSource is not IEnumerable<IFeatureData> are skipped. If
                    // nothing matches, both colors keep their previous values.
                    if (items != null && items.Contains(mouseOverItem))
                    {
                        ActualHeatMaximumColor = s.HeatMaximumColor;
                        ActualHeatMinimumColor = s.HeatMinimumColor;
                        break;
                    }
                }
            }
        }
        public System.Windows.Media.Color ActualHeatMaximumColor
        {
            get
            {
                return (System.Windows.Media.Color)((object)this.GetValue(HighDensityScatterOverlay.ActualHeatMaximumColorProperty));
            }
            set
            {
                base.SetValue(HighDensityScatterOverlay.ActualHeatMaximumColorProperty, value);
            }
        }
        public System.Windows.Media.Color ActualHeatMinimumColor
        {
            get
            {
                return (System.Windows.Media.Color)((object)this.GetValue(HighDensityScatterOverlay.ActualHeatMinimumColorProperty));
            }
            set
            {
                base.SetValue(HighDensityScatterOverlay.ActualHeatMinimumColorProperty, value);
            }
        }
        /// <summary>
        /// Defaults to Transparent until the first match. The change callback passes the old and
        /// new values to RaisePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ActualHeatMaximumColorProperty = DependencyProperty.Register("ActualHeatMaximumColor", typeof(System.Windows.Media.Color), typeof(HighDensityScatterOverlay), new PropertyMetadata(System.Windows.Media.Colors.Transparent, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as HighDensityScatterOverlay).RaisePropertyChanged("ActualHeatMaximumColor", e.OldValue, e.NewValue);
        }));
        public static readonly DependencyProperty ActualHeatMinimumColorProperty = DependencyProperty.Register("ActualHeatMinimumColor", typeof(System.Windows.Media.Color), typeof(HighDensityScatterOverlay), new PropertyMetadata(System.Windows.Media.Colors.Transparent, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as HighDensityScatterOverlay).RaisePropertyChanged("ActualHeatMinimumColor", e.OldValue, e.NewValue);
        }));
    }
}
