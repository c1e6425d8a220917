/*
 * Drives a WPF histogram chart built on an Infragistics XamDataChart. When the DataContext becomes
 * a HistogramChartViewModel, the control calls AddStackedFragmentSeries and gives the view model a
 * delegate that clears the chart's bindings. Column cells record the bin under the pointer. Mouse
 * down snapshots that bin, and mouse up raises binClick with the bin's flattened features or with
 * nulls. Zoom and pan rectangles are mapped from the chart's fractional window into axis values,
 * using linear or log10 interpolation, then rounded and passed to the view model's
 * MinMaxRectChanged under a reentrancy flag. Axis label handlers hide the maximum label, rotate
 * labels by the view model's angles, and write each value as a mantissa "x10" with a superscript
 * exponent.
 */
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public partial class HistogramChart : UserControl
    {
        /// <summary>
        /// Null when DataContext is absent or is another type, which is why the DataContextChanged
        /// handler checks it before wiring anything.
        /// </summary>
        public HistogramChartViewModel ViewModel => DataContext as HistogramChartViewModel;

        /// <summary>
        /// Initialised with an empty lambda, so raising it needs no null check even when there are
        /// no subscribers.
        /// </summary>
        public event Action<HistogramChartViewModel, List<IFeatureData>, HistFeature> binClick = (HistogramChartViewModel vm, List<IFeatureData> features, HistFeature histFeature) => { };


        /// <summary>
        /// histFeature and indexHistFeatureData hold the bin under the pointer. They are set by
        /// cell DataContext changes and cleared on unload. The "2" pair snapshots them at mouse
        /// down, so mouse up acts on the bin that was pressed.
        /// </summary>
        private HistFeature histFeature;
        private HistFeature histFeature2;

        private int? indexHistFeatureData;
        private int? indexHistFeatureData2;

        /// <summary>
        /// canWindowsRectChange is cleared while MinMaxRectChanged runs, so rect changes raised
        /// during that call are ignored. firstLoaded limits the initial full-range push to the
        /// first Loaded event.
        /// </summary>
        bool canWindowsRectChange = true;
        bool firstLoaded = true;

        public HistogramChart()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The bind data be group from ViewModel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xamDataChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            else
            {
                SetBindingsAndDelegate();
            }
        }

        void xamDataChart_Loaded(object sender, RoutedEventArgs e)
        {
            if (firstLoaded)
            {
                // Rect(0,0,1,1) is the whole, unzoomed window in fractional units, so the view
                // model receives the full axis range once.
                WindowRectChanged(xamDataChart, new Rect(0, 0, 1, 1));
                firstLoaded = false;
            }
        }

        public void SetBindingsAndDelegate()
        {
            AddStackedFragmentSeries();

            // Lets the view model detach this chart's bindings without holding a reference to the
            // control.
            ViewModel.ClearAllBindingsAndDelegate = ClearAllBindingsAndDelegate;
        }

        public void ClearAllBindingsAndDelegate()
        {
            foreach (Series series in xamDataChart.Series)
            {
                BindingOperations.ClearAllBindings(series);
            }
            BindingOperations.ClearAllBindings(xamDataChart);
        }

        #region Histogram

        //Event raise binClick when left mouse is up
        private void StackedColumnSeries_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.histFeature2 != null && this.histFeature2.Count > 0)
            {
                List<IFeatureData> features = new List<IFeatureData>();

                // Data holds one list per stacked fragment, and AddRange concatenates them. For
                // example, lists of 2 and 3 items give 5 features.
                foreach (List<IFeatureData> item in this.histFeature2.Data)
                {
                    features.AddRange(item);
                }

                if (features.Count > 0)
                {
                    IFeatureData feature = features.First();

                    // Only the first element's type is checked. If it is ObjectData or
                    // ObjectTrackingData, subscribers get the whole list and the bin. Every other
                    // path, including an empty bin or no pressed bin, raises binClick with nulls.
                    if (feature is ObjectData || feature is ObjectTrackingData)
                    {
                        binClick(this.ViewModel, features, this.histFeature2);
                    }
                    else
                    {
                        binClick(this.ViewModel, null, null);
                    }
                }
                else
                {
                    binClick(this.ViewModel, null, null);
                }
            }
            else
            {
                binClick(this.ViewModel, null, null);
            }
        }

        //When left mouse is down, keep the hovered histFeature and its index in histFeature2, indexHistFeatureData2
        private void StackedColumnSeries_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies the hovered state so that later hover changes before mouse up do not change
            // the target.
            this.histFeature2 = this.histFeature;
            this.indexHistFeatureData2 = this.indexHistFeatureData;
        }

        //On Data context of chart cell(column or row) change, se it to fields histFeature, and indexHistFeatureData
        private void StackPanel_Hisgotram_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as StackPanel).DataContext == null)
            {
                return;
            }

            // A null Item means the cell has no data item, so the hover state is cleared.
            if (((sender as StackPanel).DataContext as Infragistics.Controls.Charts.DataContext).Item == null)
            {
                this.histFeature = null;
                this.indexHistFeatureData = null;
            }
            else
            {
                this.histFeature = (HistFeature)((sender as StackPanel).DataContext as Infragistics.Controls.Charts.DataContext).Item;

                // The fragment index is taken from the series path. For example, "Data[3].Count"
                // becomes "3" and then 3. int.Parse throws if the path has another shape.
                string valueMemberPath = (((sender as StackPanel).DataContext as Infragistics.Controls.Charts.DataContext).Series as AnchoredCategorySeries).ValueMemberPath;
                valueMemberPath = valueMemberPath.Replace("Data[", "");
                valueMemberPath = valueMemberPath.Replace("].Count", "");

                this.indexHistFeatureData = int.Parse(valueMemberPath);
            }

        }

        //Assign null to histFeature, indexHistFeatureData
        private void StackPanel_Histogram_Unloaded(object sender, RoutedEventArgs e)
        {
            this.histFeature = null;
            this.indexHistFeatureData = null;
        }


        //Avoid blink chart cell when window rect change (upon transition), every change in rect control by this method
        private void xamDataChart_WindowRectChanged(object sender, Infragistics.RectChangedEventArgs e)
        {
            XamDataChart chart = sender as XamDataChart;
            // Forwards only real changes, so identical rects do not trigger a view model update.
            if (e.NewRect != e.OldRect)
            {
                WindowRectChanged(chart, e.NewRect);
            }
        }

        private void WindowRectChanged(XamDataChart chart, Rect windowRect)
        {
            if (!canWindowsRectChange)
            {
                return;
            }

            // Matches the exact axis type, so subclasses are not found. SingleOrDefault yields
            // null when no such axis exists and throws when there are two.
            NumericXAxis x = (NumericXAxis)chart.Axes
                                    .Where(item => item.GetType() == typeof(NumericXAxis))
                                    .SingleOrDefault();

            NumericYAxis y = (NumericYAxis)chart.Axes
                                    .Where(item => item.GetType() == typeof(NumericYAxis))
                                    .SingleOrDefault();

            double minx1;
            double miny1;
            double maxx1;
            double maxy1;

            double minx = this.ViewModel.MinAxesX;
            double miny = this.ViewModel.MinAxesY;
            double maxx = this.ViewModel.MaxAxesX;
            double maxy = this.ViewModel.MaxAxesY;

            // A NaN minimum X means the range is not yet known, so nothing is mapped. Only minx is
            // tested.
            if (double.IsNaN(minx))
            {
                return;
            }

            #region minx1

            if (x.ScaleMode == NumericScaleMode.Linear)
            {
                // Linear interpolation within the full range. For example, minx 0, maxx 100 and
                // Left 0.25 give 25.
                minx1 = minx + windowRect.Left * (maxx - minx);
            }
            else
            {
                // Log scale interpolates the exponents. For example, minx 1, maxx 1000 and Left
                // 0.5 give 10^(0+0.5*3), about 31.6. Math.Log returns NaN for negative bounds.
                minx1 = Math.Pow(10, Math.Log(minx, 10) + windowRect.Left * (Math.Log(maxx, 10) - Math.Log(minx, 10)));
            }

            if (y.ScaleMode == NumericScaleMode.Linear)
            {
                // The window's Y fraction grows downward, so the bottom edge maps to the lower
                // value through 1 - Bottom. For example, miny 0, maxy 200 and Bottom 0.75 give 50.
                miny1 = miny + (1 - windowRect.Bottom) * (maxy - miny);
            }
            else
            {
                miny1 = Math.Pow(10, Math.Log(miny, 10) + (1 - windowRect.Bottom) * (Math.Log(maxy, 10) - Math.Log(miny, 10)));
            }

            // maxx
            if (x.ScaleMode == NumericScaleMode.Linear)
            {
                maxx1 = minx + windowRect.Right * (maxx - minx);
            }
            else
            {
                maxx1 = Math.Pow(10, Math.Log(minx, 10) + windowRect.Right * (Math.Log(maxx, 10) - Math.Log(minx, 10)));
            }

            if (y.ScaleMode == NumericScaleMode.Linear)
            {
                // The top edge gives the upper value. With the same range, Top 0.25 gives 150.
                maxy1 = miny + (1 - windowRect.Top) * (maxy - miny);
            }
            else
            {
                maxy1 = Math.Pow(10, Math.Log(miny, 10) + (1 - windowRect.Top) * (Math.Log(maxy, 10) - Math.Log(miny, 10)));
            }

            #endregion

            #region Round

            // The X feature's DecimalPlace sets the precision for both axes: 0 rounds to 2 places,
            // and anything else rounds to 10. When FeatureSettingX is null, no rounding happens.
            if (this.ViewModel.FeatureSettingX != null)
            {
                var decimalPlace = this.ViewModel.FeatureSettingX.GetIFeatureInfoForGate().DecimalPlace;
                if (decimalPlace == 0)
                {
                    minx1 = Math.Round(minx1, 2);
                    maxx1 = Math.Round(maxx1, 2);

                    miny1 = Math.Round(miny1, 2);
                    maxy1 = Math.Round(maxy1, 2);
                }
                else
                {
                    minx1 = Math.Round(minx1, 10);
                    maxx1 = Math.Round(maxx1, 10);

                    miny1 = Math.Round(miny1, 10);
                    maxy1 = Math.Round(maxy1, 10);
                }
            }

            #endregion

            // This rect is in axis units, not fractions. Its origin is at the minima, and its size
            // is the span on each axis.
            Rect newWindowRect = new Rect(minx1, miny1, maxx1 - minx1, maxy1 - miny1);

            // Blocks reentry while the view model reacts. The flag is reset only if
            // MinMaxRectChanged returns normally.
            canWindowsRectChange = false;
            this.ViewModel.MinMaxRectChanged(newWindowRect, windowRect);
            canWindowsRectChange = true;
        }

        #endregion

        #region Axis

        //Catch event an changed Visibility of an FrameworkElement(Grid, StackPanel, TextBlosk)
        private void AxisPannel_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement owerPannel = sender as FrameworkElement;
            AxisItemDataContext itemDataContext = (sender as FrameworkElement).DataContext as AxisItemDataContext;
            StraightNumericAxisBase axis = itemDataContext.Axis as StraightNumericAxisBase;

            // Compares doubles exactly, so only a label whose value equals MaximumValue exactly is
            // hidden.
            if (axis.MaximumValue == (double)Convert.ChangeType(itemDataContext.Item, (typeof(double))))
            {
                owerPannel.Visibility = Visibility.Hidden;
            }

            if (this.ViewModel != null)
            {
                // LayoutTransform makes the layout reserve space for the rotated label, which a
                // RenderTransform would not do.
                if (axis is NumericXAxis)
                {
                    owerPannel.LayoutTransform
                        = new System.Windows.Media.RotateTransform(this.ViewModel.AngleX);
                }

                if (axis is NumericYAxis)
                {
                    owerPannel.LayoutTransform
                        = new System.Windows.Media.RotateTransform(this.ViewModel.AngleY);
                }
            }
        }

        //Auto generate Exponential-value of an axis label
        private void AxisText_Loaeded(object sender, RoutedEventArgs e)
        {
            AxisItemDataContext itemDataContext = (sender as FrameworkElement).DataContext as AxisItemDataContext;
            double value = (double)Convert.ChangeType(itemDataContext.Item, (typeof(double)));

            TextBlock textBlock = sender as TextBlock;
            string kasuuValue = "";
            string sisuuValue = "";

            kasuuValue = GetKasuuValue(value);
            sisuuValue = GetSisuuValue(value);

            // With format "0.0e0", 12345 becomes "1.2e4", shown as "1.2x10" with an 8-point
            // superscript "4". A value of 0.005 gives "5.0x10" and "-3".
            kasuuValue += "x10";
            textBlock.Inlines.Add(kasuuValue);

            Span span = new Span();
            span.BaselineAlignment = BaselineAlignment.Superscript;
            span.FontSize = 8;
            span.Inlines.Add(sisuuValue);
            textBlock.Inlines.Add(span);
        }

        private string GetKasuuValue(object value)
        {
            // The mantissa is everything before the 'e' of the scientific string.
            string stringValue = ((double)Convert.ChangeType(value, typeof(double))).ToString("0.0e0");
            int index = stringValue.IndexOf('e');
            return stringValue.Remove(index);
        }

        private string GetSisuuValue(object value)
        {
            string stringValue = ((double)Convert.ChangeType(value, typeof(double))).ToString("0.0e0");

            int index = stringValue.IndexOf('e');

            // The exponent is everything after the 'e', including its minus sign when it is
            // negative.
            return stringValue.Remove(0, index + 1);
        }
        #endregion
    }
}
