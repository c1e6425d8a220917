using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using Infragistics.Controls.Charts;
using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// One small chart of the thumbnail chart (ChartThumbnail.xaml): the objects of one well (RealCol, RealRow), or of
    /// every well in the per-cell display, one series per list of Data. The Scatter template plots XMemberName against
    /// YMemberName, the Histogram template stacks the series' counts per bin of XMemberName (HistFeatures), the Pie
    /// template shows the series' counts (PieFeatures). The emphasised (picked) objects are OutstandData.
    /// </summary>
    public class ChartConponentViewModel : ViewModelBase
    {
        /// <summary>The series colours, taken in turn.</summary>
        private static readonly Color[] SeriesColors = { Colors.Blue, Colors.Red, Colors.Green, Colors.Orange, Colors.Purple, Colors.Brown };

        private double width;
        private double height;
        private Visibility highlightVisibilityX = Visibility.Collapsed;
        private Visibility highlightVisibilityY = Visibility.Collapsed;

        /// <param name="index">1-based position of the chart in the thumbnail.</param>
        /// <param name="dataInWell">The objects of each series (a well) as the feature DB gave them.</param>
        /// <param name="seriesNames">The name of each series, for the pie's slices.</param>
        public ChartConponentViewModel(int index, int realCol, int realRow, string xMemberName, string yMemberName, List<List<ObjectData>> dataInWell, List<string> seriesNames)
        {
            this.Index = index;
            this.RealCol = realCol;
            this.RealRow = realRow;
            this.XMemberName = xMemberName;
            this.YMemberName = yMemberName;
            this.DataInWell = dataInWell;
            this.Data = new ObservableCollection<List<ObjectData>>(dataInWell);
            this.Color = Enumerable.Range(0, dataInWell.Count).Select(i => SeriesColors[i % SeriesColors.Length]).ToList();
            for (int i = 0; i < dataInWell.Count; i++)
            {
                this.PieFeatures.Add(new PieFeature() { Label = seriesNames[i], Count = dataInWell[i].Count, Datas = dataInWell[i].Cast<object>().ToList() });
            }
        }

        public int Index { get; private set; }
        public int RealCol { get; private set; }
        public int RealRow { get; private set; }

        /// <summary>Column (DataDic key) of the X values.</summary>
        public string XMemberName { get; private set; }

        /// <summary>Column (DataDic key) of the Y values.</summary>
        public string YMemberName { get; private set; }

        public List<List<ObjectData>> DataInWell { get; private set; }

        /// <summary>The objects of each series; the scatter series bind Data[i].</summary>
        public ObservableCollection<List<ObjectData>> Data { get; private set; }

        public IEnumerable<ObjectData> AllData
        {
            get { return this.Data.SelectMany(d => d); }
        }

        public int NumberOfSeries
        {
            get { return this.Data.Count; }
        }

        /// <summary>The colour of each series; the scatter series bind Color[i].</summary>
        public List<Color> Color { get; private set; }

        public ObservableCollection<HistFeature> HistFeatures { get; } = new ObservableCollection<HistFeature>();

        /// <summary>The fragments of the stacked column series, one per series, as ChartThumbnail added them.</summary>
        public List<StackedFragmentSeries> StackedSeriesCollection { get; } = new List<StackedFragmentSeries>();

        public ObservableCollection<PieFeature> PieFeatures { get; } = new ObservableCollection<PieFeature>();

        /// <summary>The emphasised (picked) objects of this chart.</summary>
        public ObservableCollection<ObjectData> OutstandData { get; } = new ObservableCollection<ObjectData>();

        public double Width
        {
            get { return this.width; }
            set { this.width = value; RaisePropertyChanged("Width"); }
        }

        public double Height
        {
            get { return this.height; }
            set { this.height = value; RaisePropertyChanged("Height"); }
        }

        public Visibility HighlightVisibilityX
        {
            get { return this.highlightVisibilityX; }
            set { this.highlightVisibilityX = value; RaisePropertyChanged("HighlightVisibilityX"); }
        }

        public Visibility HighlightVisibilityY
        {
            get { return this.highlightVisibilityY; }
            set { this.highlightVisibilityY = value; RaisePropertyChanged("HighlightVisibilityY"); }
        }

        /// <summary>
        /// Splits minX..maxX into binCount equal bins (the last one takes maxX too) and counts each series' objects
        /// per bin by XMemberName.
        /// </summary>
        public void SetHistogram(double minX, double maxX, int binCount, string xCaptionName)
        {
            this.HistFeatures.Clear();
            double step = (maxX - minX) / binCount;
            for (int i = 0; i < binCount; i++)
            {
                var histFeature = new HistFeature() { RangeMiddle = minX + step * (i + 0.5), RangeMin = minX + step * i, RangeMax = minX + step * (i + 1), AxisMax = maxX, AxisMin = minX, XCaptionName = xCaptionName };
                foreach (var series in this.Data)
                {
                    histFeature.Data.Add(series.Where(o =>
                    {
                        double x = ((System.IConvertible)o.DataDic[this.XMemberName]).ToDouble(null);
                        return x >= histFeature.RangeMin && (x < histFeature.RangeMax || (i == binCount - 1 && x <= maxX));
                    }).ToList());
                }
                histFeature.Count = histFeature.Data.Sum(d => d.Count);
                this.HistFeatures.Add(histFeature);
            }
        }

        /// <summary>Emphasises the one object picked by a click.</summary>
        public void OutstandChart(int timePoint, int wellID, long id)
        {
            this.Outstand(this.AllData.Where(o => o.TimePoint == timePoint && o.WellID == wellID && o.ID == id));
        }

        /// <summary>Emphasises the objects in the dragged rectangle; wellID null: of any well. No list (an empty rectangle): none.</summary>
        public void OutstandChartScatter(int timePoint, int? wellID, List<ObjectData> objectDatas = null)
        {
            this.Outstand((objectDatas ?? new List<ObjectData>()).Where(o => o.TimePoint == timePoint && (wellID == null || o.WellID == wellID)));
        }

        /// <summary>Emphasises the objects of the dragged bins; wellID null: of any well.</summary>
        public void OutstandChartHistogram(int timePoint, int? wellID, List<ObjectData> objectDatas)
        {
            this.Outstand(objectDatas.Where(o => o.TimePoint == timePoint && (wellID == null || o.WellID == wellID)));
        }

        public void NotOutstandChart()
        {
            this.OutstandData.Clear();
            this.HighlightVisibilityX = Visibility.Collapsed;
            this.HighlightVisibilityY = Visibility.Collapsed;
        }

        private void Outstand(IEnumerable<ObjectData> objectDatas)
        {
            this.OutstandData.Clear();
            foreach (var data in objectDatas.ToList())
            {
                this.OutstandData.Add(data);
            }
            this.HighlightVisibilityX = Visibility.Visible;
            this.HighlightVisibilityY = Visibility.Visible;
        }
    }
}
