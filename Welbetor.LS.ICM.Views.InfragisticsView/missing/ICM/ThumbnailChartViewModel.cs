using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Views.InfragisticsView.Controls;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// How the thumbnail chart shows the objects: one chart per well, or one chart of every well's objects (one series
    /// per well) in which a pick is not bound to a well.
    /// </summary>
    public enum DisplayMode
    {
        ObjectDisplayPerWell,
        ObjectDisplayPerCell,
    }

    /// <summary>
    /// The thumbnail chart of the instrument program (ThumbnailChart's DataContext): the objects of the selected table of
    /// the feature DB at one time point, read per well (FeatureDBInWellDataManaeger) and drawn as small charts
    /// (ChartThumbnailVM), with the extraction tool that picks objects on them and the wells and fields of a
    /// multi-object pick.
    /// </summary>
    public class ThumbnailChartViewModel : ViewModelBase
    {
        /// <summary>The measurement whose wells are read, as FeatureDBInWellDataManaeger reads their objects.</summary>
        private const int MeasurementID = 1;

        private const int HistogramBinCount = 50;

        private readonly FeatureDBInWellDataManaeger featureDBInWellDataManaeger = new FeatureDBInWellDataManaeger();
        private ExtractionToolViewModel extractionToolViewModel;
        private TableInfo selectedTableInfo;
        private List<ColumnInfo> xColumnsList = new List<ColumnInfo>();
        private ColumnInfo selectedXColumnInfo;
        private ColumnInfo selectedYColumnInfo;
        private ThumbnailMode thumbnailMode;
        private DisplayMode showMode;
        private int timePoint = 1;
        private double minX;
        private double maxX;
        private bool isOnMouseObjectGrid;
        private bool isOutMouseObjectGrid = true;
        private bool isOnMouseXAxisGrid;
        private bool isOutMouseXAxisGrid = true;
        private bool isOnMouseYAxisGrid;
        private bool isOutMouseYAxisGrid = true;

        public ThumbnailChartViewModel(FeatureDBWithCPf featureDataBase, MeasurementContextViewModel measurementContextViewModel)
        {
            this.FeatureDataBase = featureDataBase;
            this.MeasurementContextViewModel = measurementContextViewModel;
        }

        public FeatureDBWithCPf FeatureDataBase { get; private set; }

        public MeasurementContextViewModel MeasurementContextViewModel { get; private set; }

        public ChartThumbnailVM ChartThumbnailVM { get; } = new ChartThumbnailVM();

        /// <summary>Made on first use: its settings come from the running program (AppModel).</summary>
        public ExtractionToolViewModel ExtractionToolViewModel
        {
            get { return this.extractionToolViewModel ?? (this.extractionToolViewModel = new ExtractionToolViewModel()); }
        }

        /// <summary>Wells of a multi-object pick and how many of the objects each holds.</summary>
        public ObservableCollection<WellIndexCounter> WellIndexCounters { get; } = new ObservableCollection<WellIndexCounter>();

        /// <summary>Fields of a multi-object pick and how many of the objects each holds.</summary>
        public ObservableCollection<FieldIndexCounter> FieldIndexCounters { get; } = new ObservableCollection<FieldIndexCounter>();

        /// <summary>Set by the view: the size of its chart area.</summary>
        public Func<Size> GetMainGridSize { get; set; }

        /// <summary>Set by the view: sizes its chart area.</summary>
        public Action<double, double> SetChartSize { get; set; }

        /// <summary>The object table shown; choosing one offers its feature columns (read by its source name, as FeatureDBWithCPf
        /// takes it) and clears the chosen columns.</summary>
        public TableInfo SelectedTableInfo
        {
            get { return this.selectedTableInfo; }
            set
            {
                this.selectedTableInfo = value;
                this.XColumnsList = value == null ? new List<ColumnInfo>() : this.FeatureDataBase.GetColumnInfo(value.SourceName, true);
                this.selectedXColumnInfo = null;
                this.selectedYColumnInfo = null;
                RaisePropertyChanged("SelectedTableInfo");
                RaisePropertyChanged("SelectedXColumnInfo");
                RaisePropertyChanged("SelectedYColumnInfo");
                // The extraction tool offers the objects of the new table (once the view has made it).
                if (this.extractionToolViewModel != null)
                {
                    this.extractionToolViewModel.Initialize();
                }
                this.CreateChart();
            }
        }

        public List<ColumnInfo> XColumnsList
        {
            get { return this.xColumnsList; }
            private set { this.xColumnsList = value; RaisePropertyChanged("XColumnsList"); }
        }

        public ColumnInfo SelectedXColumnInfo
        {
            get { return this.selectedXColumnInfo; }
            set { this.selectedXColumnInfo = value; RaisePropertyChanged("SelectedXColumnInfo"); this.CreateChart(); }
        }

        /// <summary>The Y column of the scatter; with none the scatter plots X against itself.</summary>
        public ColumnInfo SelectedYColumnInfo
        {
            get { return this.selectedYColumnInfo; }
            set { this.selectedYColumnInfo = value; RaisePropertyChanged("SelectedYColumnInfo"); this.CreateChart(); }
        }

        public ThumbnailMode ThumbnailMode
        {
            get { return this.thumbnailMode; }
            set { this.thumbnailMode = value; RaisePropertyChanged("ThumbnailMode"); this.CreateChart(); }
        }

        public DisplayMode ShowMode
        {
            get { return this.showMode; }
            set { this.showMode = value; RaisePropertyChanged("ShowMode"); this.CreateChart(); }
        }

        public int TimePoint
        {
            get { return this.timePoint; }
            set { this.timePoint = value; RaisePropertyChanged("TimePoint"); this.CreateChart(); }
        }

        /// <summary>Smallest X value of the objects shown.</summary>
        public double MinX
        {
            get { return this.minX; }
            private set { this.minX = value; RaisePropertyChanged("MinX"); }
        }

        /// <summary>Largest X value of the objects shown.</summary>
        public double MaxX
        {
            get { return this.maxX; }
            private set { this.maxX = value; RaisePropertyChanged("MaxX"); }
        }

        public bool IsOnMouseObjectGrid
        {
            get { return this.isOnMouseObjectGrid; }
            set { this.isOnMouseObjectGrid = value; RaisePropertyChanged("IsOnMouseObjectGrid"); }
        }

        public bool IsOutMouseObjectGrid
        {
            get { return this.isOutMouseObjectGrid; }
            set { this.isOutMouseObjectGrid = value; RaisePropertyChanged("IsOutMouseObjectGrid"); }
        }

        public bool IsOnMouseXAxisGrid
        {
            get { return this.isOnMouseXAxisGrid; }
            set { this.isOnMouseXAxisGrid = value; RaisePropertyChanged("IsOnMouseXAxisGrid"); }
        }

        public bool IsOutMouseXAxisGrid
        {
            get { return this.isOutMouseXAxisGrid; }
            set { this.isOutMouseXAxisGrid = value; RaisePropertyChanged("IsOutMouseXAxisGrid"); }
        }

        public bool IsOnMouseYAxisGrid
        {
            get { return this.isOnMouseYAxisGrid; }
            set { this.isOnMouseYAxisGrid = value; RaisePropertyChanged("IsOnMouseYAxisGrid"); }
        }

        public bool IsOutMouseYAxisGrid
        {
            get { return this.isOutMouseYAxisGrid; }
            set { this.isOutMouseYAxisGrid = value; RaisePropertyChanged("IsOutMouseYAxisGrid"); }
        }

        public string GetSelectedXColumnName()
        {
            return this.SelectedXColumnInfo == null ? null : this.SelectedXColumnInfo.Name;
        }

        /// <summary>
        /// Draws the charts again: the objects of each well of the measurement at TimePoint, one chart per well (or one
        /// chart with a series per well), the histograms over the X range of all of them.
        /// </summary>
        public void CreateChart()
        {
            this.ClearMultiCellSelectedInformation();
            if (this.FeatureDataBase == null || this.SelectedTableInfo == null || this.SelectedXColumnInfo == null)
            {
                this.ChartThumbnailVM.SetChartConponents(new List<ChartConponentViewModel>());
                return;
            }

            string xName = this.SelectedXColumnInfo.Name;
            string yName = (this.SelectedYColumnInfo ?? this.SelectedXColumnInfo).Name;
            var wells = this.FeatureDataBase.GetWellInfoList(MeasurementID);
            var wellDatas = wells.Select(w => this.featureDBInWellDataManaeger.GetObjectDataInWell(this.FeatureDataBase, this.SelectedTableInfo, w.Row, w.Column, this.TimePoint) ?? new List<ObjectData>()).ToList();

            var components = new List<ChartConponentViewModel>();
            if (this.ShowMode == DisplayMode.ObjectDisplayPerCell)
            {
                components.Add(new ChartConponentViewModel(1, 0, 0, xName, yName, wellDatas, wells.Select(w => w.Caption).ToList()));
            }
            else
            {
                for (int i = 0; i < wells.Count; i++)
                {
                    components.Add(new ChartConponentViewModel(i + 1, wells[i].Column, wells[i].Row, xName, yName, new List<List<ObjectData>>() { wellDatas[i] }, new List<string>() { wells[i].Caption }));
                }
            }

            var xValues = wellDatas.SelectMany(d => d).Select(o => ((IConvertible)o.DataDic[xName]).ToDouble(null)).ToList();
            this.MinX = xValues.Count == 0 ? 0 : xValues.Min();
            this.MaxX = xValues.Count == 0 ? 0 : xValues.Max();
            if (this.ThumbnailMode == ThumbnailMode.Histogram)
            {
                foreach (var component in components)
                {
                    component.SetHistogram(this.MinX, this.MaxX, HistogramBinCount, this.SelectedXColumnInfo.Caption);
                }
            }
            this.ChartThumbnailVM.SetChartConponents(components);
        }

        public void ClearMultiCellSelectedInformation()
        {
            this.WellIndexCounters.Clear();
            this.FieldIndexCounters.Clear();
        }

        /// <summary>Lists the wells and the fields of the picked objects with their counts; null only clears the lists.</summary>
        public void ShowMultiCellSelectedInfomationPerWell(List<ObjectData> objectDatas)
        {
            this.ClearMultiCellSelectedInformation();
            if (objectDatas == null)
            {
                return;
            }

            foreach (var well in objectDatas.GroupBy(o => o.WellID).OrderBy(g => g.Key))
            {
                WellInfo wellInfo = this.FeatureDataBase.GetWellInfo(well.Key);
                this.WellIndexCounters.Add(new WellIndexCounter() { WellInfo = wellInfo, WellNumber = wellInfo.Caption, Count = well.Count(), Objectdatas = well.ToList() });
                foreach (var field in well.GroupBy(o => o.FieldIndex).OrderBy(g => g.Key))
                {
                    this.FieldIndexCounters.Add(new FieldIndexCounter() { WellInfo = wellInfo, FIndex = field.Key, Count = field.Count(), Objectdatas = field.ToList() });
                }
            }
        }
    }
}
