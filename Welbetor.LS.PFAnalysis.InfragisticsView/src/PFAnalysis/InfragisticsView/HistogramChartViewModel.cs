/*
 * Splits the range from minX to maxX into a power-of-two count of bins for a histogram, either
 * evenly spaced or evenly spaced on a log scale. The bins are staged in TmpHistFeatures and reach
 * the bound HistFeatures only through UpdateHistogram. HighLightHistogram looks up which bins hold
 * features with given ids and publishes their midpoints in HighLightDatas.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Infragistics.Controls.Charts;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Collections.ObjectModel;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class HistogramChartViewModel : ChartAxiesViewModelBase
    {
        double intervalHistogramXAxis;

        /// <summary>
        /// Set by the bin builders to a quarter of the bin count, using integer division.
        /// </summary>
        public double IntervalHistogramXAxis
        {
            get { return intervalHistogramXAxis; }
            set
            {
                intervalHistogramXAxis = value;
                RaisePropertyChanged("IntervalHistogramXAxis");
            }
        }

        ECellChartCategory selectedCellChartCategory = ECellChartCategory.LineChart;

        public ECellChartCategory SelectedCellChartCategory
        {
            get { return selectedCellChartCategory; }
            set { selectedCellChartCategory = value; }
        }

        double lineThickness;

        public double LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                RaisePropertyChanged("LineThickness");
            }
        }

        /// <summary>
        /// Staging list filled by the bin builders; it is a plain List, so the view is not notified
        /// when it changes.
        /// </summary>
        List<HistFeature> tmphistFeatures = new List<HistFeature>();

        public List<HistFeature> TmpHistFeatures
        {
            get { return tmphistFeatures; }
            set { tmphistFeatures = value;}
        }


        /// <summary>
        /// Starts at -1; nothing in these members reads or writes it after that.
        /// </summary>
        int indexHistFeatureData = -1;

        public int IndexHistFeatureData
        {
            get { return indexHistFeatureData; }
            set { indexHistFeatureData = value; }
        }

        ObservableCollection<HistFeature> histFeatures = new ObservableCollection<HistFeature>();
        public ObservableCollection<HistFeature> HistFeatures
        {
            get { return histFeatures; }
            set
            {
                histFeatures = value;
                RaisePropertyChanged("HistFeatures");
            }
        }

        /// <summary>
        /// The RangeMiddle of each highlighted bin; it is null while a highlight is being worked
        /// out.
        /// </summary>
        List<double> highLightDatas;

        public List<double> HighLightDatas
        {
            get { return highLightDatas; }
            set
            {
                highLightDatas = value;
                RaisePropertyChanged("HighLightDatas");
            }
        }

        public HistogramChartViewModel()
        {
            // Histograms put their axis labels inside the plot, at the top.
            AxisLabelSettingsS.Location = AxisLabelsLocation.InsideTop;
        }
        public HistogramChartViewModel(CellChartKey key, ChartSettingViewModelBase settingBase)
        {
            AxisLabelSettingsS.Location = AxisLabelsLocation.InsideTop;
            this.CellChartKey = key;
            SettingBase = settingBase;
        }

        /// <summary>
        /// The choice follows ScaleModeX: Linear gives even bins, and any other mode gives bins
        /// even in log space.
        /// </summary>
        public void SetHistogramViewModel(double minX, double maxX, int resolution)
        {
            if (ScaleModeX == NumericScaleMode.Linear)
                this.SetHistogramViewModelLinear(minX, maxX, resolution);
            else
                this.SetHistogramViewModelLog(minX, maxX, resolution);

        }
        void SetHistogramViewModelLog(double minX, double maxX, int resolution)
        {
            // There are 200 / 2^resolution bins, using integer division: resolution 0 gives 200,
            // resolution 3 gives 25, and resolution 8 or more gives 0, so no bins are made. minX
            // and maxX must be above zero for the logs.
            int s = (int)Math.Pow(2, resolution);
            double step = (Math.Log(maxX) - Math.Log(minX)) / (200 / s);
            IntervalHistogramXAxis = 200 / s / 4;
            TmpHistFeatures.Clear();
            HistFeatures.Clear();
            for (int i = 0; i < 200 / s; i++)
            {
                // Bin edges are e raised to evenly spaced logs; for minX 1, maxX 100 and 2 bins,
                // the edges are 1, 10 and 100, and the first middle is 100^0.25, about 3.16.
                HistFeature histFeature = new HistFeature() { RangeMiddle = Math.Pow(Math.E, Math.Log(minX) + step * (i + 0.5)), RangeMin = Math.Pow(Math.E, Math.Log(minX) + step * (i)), RangeMax = Math.Pow(Math.E, Math.Log(minX) + step * (i + 1)), AxisMax = maxX, AxisMin = minX, XCaptionName = this.XCaptionName };
                TmpHistFeatures.Add(histFeature);
            }
        }
        void SetHistogramViewModelLinear(double minX, double maxX, int resolution)
        {
            int s = (int)Math.Pow(2, resolution);
            // With minX 0, maxX 100 and resolution 2, there are 50 bins of width 2 and an interval
            // of 12.
            double step = (maxX - minX) / (200 / s);
            IntervalHistogramXAxis = 200 / s / 4;
            TmpHistFeatures.Clear();
            // Both lists are cleared, so the chart shows no bins until UpdateHistogram runs.
            HistFeatures.Clear();
            for (int i = 0; i < 200 / s; i++)
            {
                HistFeature histFeature = new HistFeature() { RangeMiddle = minX + step * (i + 0.5), RangeMin = minX + step * (i), RangeMax = minX + step * (i + 1), AxisMax = maxX, AxisMin = minX, XCaptionName = this.XCaptionName };
                TmpHistFeatures.Add(histFeature);
            }
        }

        /// <summary>
        /// Appends without clearing; the bin builders do the clearing.
        /// </summary>
        public void UpdateHistogram()
        {
            foreach (HistFeature histFeature in TmpHistFeatures)
            {
                HistFeatures.Add(histFeature);
            }
        }

        public void HighLightHistogram(bool isSingle, System.Collections.Generic.HashSet<long> ids, string idColumnName)
        {
            // Setting null first raises a change even when the new list holds the same midpoints.
            this.HighLightDatas = null;
            System.Collections.Generic.HashSet<double> rangeMids= new System.Collections.Generic.HashSet<double>();
            foreach (HistFeature h in this.HistFeatures)
            {
                foreach (System.Collections.Generic.List<IFeatureData> list in h.Data)
                {

                    foreach (IFeatureData feature in list)
                    {
                        // The id entry is unboxed straight to long, so it must hold a boxed long.
                        long l = (long)feature.DataDic[idColumnName];
                        if (ids.Contains(l))
                        {
                            // A HashSet keeps each bin's midpoint once, however many of its
                            // features match.
                            rangeMids.Add(h.RangeMiddle);
                        }

                    }
                }
            }
            this.HighLightDatas = rangeMids.ToList();
        }
    }
}
