/*
 * Prepares data for a scatter chart cell by reshaping the series lists in Data and their colors
 * into the collections the chart binds to. SetScatterData merges series that share a color into
 * DataColorGroup and rebuilds Color to match, and UpdateScatter flattens every series into
 * AllData. HighLightScatter scans AllData for rows whose id column is in a given set, fills
 * HighLightData, and sets Point for a single selection, so it needs UpdateScatter to have run
 * first. The other properties carry line, average, error-bar and curve-fit data and display
 * options. Most raise no change notification, so they are filled before the view reads them or
 * changed only in place.
 */
using GalaSoft.MvvmLight;
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Linq;
using System.Windows;
using Infragistics.Collections;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DataDiscovery.Setting;
using Welbetor.LS.PFAnalysis.Utility.Const;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager.DAO;
using Welbetor.LS.PFAnalysis.ColorMap;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class ScatterChartViewModel : ChartAxiesViewModelBase
    {
        /// <summary>
        /// SetScatterData fills this with one merged list per distinct color, aligned with Color
        /// after that call; it is appended to, never cleared here.
        /// </summary>
        private ObservableCollection<List<IFeatureData>> dataColorGroup = new ObservableCollection<List<IFeatureData>>();

        private ObservableCollection<IFeatureData> allData = new ObservableCollection<IFeatureData>();
        private ObservableCollection<List<IFeatureData>> lineData = new ObservableCollection<List<IFeatureData>>();

        /// <summary>
        /// Get or Set DataColorGroup
        /// </summary>
        public ObservableCollection<List<IFeatureData>> DataColorGroup
        {
            get { return dataColorGroup; }
            set
            {
                dataColorGroup = value;
            }
        }

        public ObservableCollection<IFeatureData> AllData
        {
            get { return allData; }
            set
            {
                allData = value;
                RaisePropertyChanged(() => AllData);
            }
        }

        public ObservableCollection<List<IFeatureData>> LineData
        {
            get { return lineData; }
            set
            {
                lineData = value;
                RaisePropertyChanged(() => LineData);
            }
        }

        /// <summary>
        /// The setter notifies listeners of a property named IsLineDataMonoColorSimpleColor, not of
        /// this property itself.
        /// </summary>
        private bool isSetColorAccordingToTrackingNumber;

        /// <summary>
        /// 線グラフをID毎に色分けするか
        /// </summary>
        public bool IsSetColorAccordingToTrackingNumber
        {
            get
            {
                return isSetColorAccordingToTrackingNumber;
            }
            set
            {
                isSetColorAccordingToTrackingNumber = value;
                RaisePropertyChanged("IsLineDataMonoColorSimpleColor");
            }
        }

        private List<string> averageDataDescription = new List<string>();

        public List<string> AverageDataDescription
        {
            get { return averageDataDescription; }
            set { averageDataDescription = value; }
        }

        /// <summary>
        /// AverageData, ErrorData, CurveFitData, FitPointData and the brush lists raise no
        /// notification when replaced, so bindings only see changes inside the collections.
        /// </summary>
        private ObservableCollection<List<IFeatureData>> averageData = new ObservableCollection<List<IFeatureData>>();

        public ObservableCollection<List<IFeatureData>> AverageData
        {
            get { return averageData; }
            set { averageData = value; }
        }

        private ObservableCollection<List<IFeatureData>> errorData = new ObservableCollection<List<IFeatureData>>();

        public ObservableCollection<List<IFeatureData>> ErrorData
        {
            get { return errorData; }
            set
            {
                errorData = value;
            }
        }


        private ObservableCollection<List<FitPointData>> curveFitData = new ObservableCollection<List<FitPointData>>();


        public ObservableCollection<List<FitPointData>> CurveFitData
        {
            get { return curveFitData; }
            set
            {
                curveFitData = value;
            }
        }

        private ObservableCollection<List<FitPointData>> fitPointData = new ObservableCollection<List<FitPointData>>();
        public ObservableCollection<List<FitPointData>> FitPointData
        {
            get { return fitPointData; }
            set { fitPointData = value; }
        }

        private List<IFitParameter> curveFitParam = new List<IFitParameter>();

        public List<IFitParameter> CurveFitParam
        {
            get { return curveFitParam; }
            set
            {
                curveFitParam = value;
            }
        }

        private ObservableCollection<IFeatureData> highLightData = new ObservableCollection<IFeatureData>();

        public ObservableCollection<IFeatureData> HighLightData
        {
            get { return highLightData; }
            set
            {
                highLightData = value;
                RaisePropertyChanged(() => HighLightData);
            }
        }

        private ObservableCollection<Brush> averageBrush = new ObservableCollection<Brush>();

        public ObservableCollection<Brush> AverageBrush
        {
            get { return averageBrush; }
            set { averageBrush = value; }
        }

        private ObservableCollection<Brush> lineBrush = new ObservableCollection<Brush>();

        public ObservableCollection<Brush> LineBrush
        {
            get { return lineBrush; }
            set { lineBrush = value; }
        }

        /// <summary>
        /// Null means no single-point marker; within this class only HighLightScatter gives it a
        /// value.
        /// </summary>
        private Point? point;

        public Point? Point
        {
            get { return point; }
            set
            {
                point = value;
                RaisePropertyChanged(() => Point);
            }
        }

        private int dotSize;

        public int DotSize
        {
            get { return dotSize; }
            set
            {
                dotSize = value;
                RaisePropertyChanged(() => DotSize);
            }
        }


        private int lineThickness;

        public int LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                RaisePropertyChanged(() => LineThickness);
            }
        }


        /// <summary>
        /// The flags below store their value without raising notifications, so changing them after
        /// binding does not refresh the view by itself.
        /// </summary>
        private bool isLine;

        public bool IsLine
        {
            get { return isLine; }
            set
            {
                isLine = value;
            }
        }


        private bool isHideOriginalData;

        public bool IsHideOriginalData
        {
            get { return isHideOriginalData; }
            set
            {
                isHideOriginalData = value;
            }
        }


        private bool isHidePoint;

        public bool IsHidePoint
        {
            get { return isHidePoint; }
            set
            {
                isHidePoint = value;
            }
        }

        private bool isShowAverageErrorBar;

        public bool IsShowAverageErrorBar
        {
            get { return isShowAverageErrorBar; }
            set
            {
                isShowAverageErrorBar = value;
            }
        }

        public ScatterChartViewModel()
        {
        }

        public ScatterChartViewModel(CellChartKey key, ChartSettingViewModelBase settingBase)
        {
            // Stored through the CellChartKey setter, which keeps the key in ChartKey.
            CellChartKey = key;
            SettingBase = settingBase;
        }


        /// <summary>
        /// Runs only when Data and Color have the same number of entries, pairing Data[i] with
        /// Color[i]; otherwise nothing changes.
        /// </summary>
        public void SetScatterData()
        {
            if (Data.Count == Color.Count)
            {
                // Series with the same color collapse into one list. Example: Data lists of 2, 3
                // and 4 rows with colors Red, Blue, Red give a Red group of 6 rows and a Blue
                // group of 3.
                var colorGroupToData = new Dictionary<Color, List<IFeatureData>>();

                for (int i = 0; i < Data.Count; i++)
                {
                    var currentColor = Color[i];
                    var currentDatalist = Data[i];
                    if (!colorGroupToData.ContainsKey(currentColor))
                    {
                        colorGroupToData.Add(currentColor,new List<IFeatureData>());
                    }
                    colorGroupToData[currentColor].AddRange(currentDatalist);
                }

                // Color is rebuilt from the dictionary keys, so afterwards it pairs with
                // DataColorGroup rather than with Data.
                Color.Clear();

                // Each key and its list are added in the same step, keeping Color and
                // DataColorGroup index-aligned.
                foreach (var item in colorGroupToData)
                {
                    DataColorGroup.Add(item.Value);
                    Color.Add(item.Key);
                }
            }

        }


        /// <summary>
        /// Rebuilds AllData from scratch, adding every row of every Data list in order; each Add
        /// raises its own collection change.
        /// </summary>
        public void UpdateScatter()
        {
            AllData.Clear();
            foreach (var features in Data)
            {
                foreach (var feature in features)
                {
                    AllData.Add(feature);
                }
            }
        }


        /// <summary>
        /// Expects AllData to have been filled by UpdateScatter. Each row's value under
        /// idColumnName is unboxed to long, so it must be stored as a boxed long, or
        /// InvalidCastException is thrown.
        /// </summary>
        public void HighLightScatter(bool isSingle,HashSet<long> ids,string idColumnName, Point? point)
        {
            // Point and HighLightData are reset first, so a call with no matching ids leaves
            // nothing highlighted.
            Point = null;
            HighLightData.Clear();

            int count = 0;

            foreach (var featureData in AllData)
            {
                var columnValue = (long)featureData.DataDic[idColumnName];
                if (ids.Contains(columnValue))
                {
                    count++;
                    HighLightData.Add(featureData);
                }
            }

            // Point is shown only for a single selection that matched at least one row. Example:
            // isSingle true, ids {5} and one row with id 5 give one highlighted row and Point set;
            // with no row 5, Point stays null.
            if (isSingle && count >= 1)
            {
                Point = point;
            }
        }

    }
}
