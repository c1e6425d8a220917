/*
 * Builds the chart settings for the tracking statistics screen. The ETrackingStatsChartMode value
 * chooses one of three default tables, which is passed with the shared eight-colour palette to
 * InitializeBase, after both gate-priority flags are set to false. Scatter and HeatMap share a
 * table, and HeatMap then checks the first item of the dose, series and well collections. Any
 * other mode falls through to the bar table and switches the category to BarChart. Clone copies
 * memberwise and passes the copy to CloneBase.
 */
using System;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using System.Windows;
using Welbetor.LS.PFAnalysis.ModelCommon;
using GalaSoft.MvvmLight.Messaging;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class TrackingStatsChartSettingViewModel : ChartSettingViewModelBase, ICloneable
    {
        #region Fields..

        private ETrackingStatsChartMode trackingStatsChartMode;

        /// <summary>
        /// Dose mode starts with a single layout: Series on the row axis and every other slot
        /// Unknown.
        /// </summary>
        private List<ChartTable> defalutStatDoseChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  }
        };

        /// <summary>
        /// The same seven entries as the TrackingChartSettingViewModel table, except that the first
        /// two are swapped, so Dose by Series comes first. Like that table, it contains no Time or
        /// Gate.
        /// </summary>
        private List<ChartTable> defalutStatHeatmapChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.WellRow,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown }
        };

        /// <summary>
        /// Two bar layouts: Wells alone, and WellCol by WellRow.
        /// </summary>
        private List<ChartTable> defalutBarChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  }
        };

        private List<System.Windows.Media.Color> colorList = new List<System.Windows.Media.Color>()
        {
            new System.Windows.Media.Color() { A = 255, R = 247, G = 150, B = 70 },
            new System.Windows.Media.Color() { A = 255, R = 75, G = 172, B = 198 },
            new System.Windows.Media.Color() { A = 255, R = 128, G = 100, B = 162 },
            new System.Windows.Media.Color() { A = 255, R = 155, G = 187, B = 89 },
            new System.Windows.Media.Color() { A = 255, R = 192, G = 80, B = 77 },
            new System.Windows.Media.Color() { A = 255, R = 79, G = 138, B = 189 },
            new System.Windows.Media.Color() { A = 255, R = 127, G = 128, B = 72 },
            new System.Windows.Media.Color() { A = 255, R = 177, G = 50, B = 119 },
        };

        #endregion //Fields.

        #region Properties..

        public ETrackingStatsChartMode TrackingStatsChartMode
        {
            get { return trackingStatsChartMode; }
            set { trackingStatsChartMode = value; }
        }

        #endregion //Properties.

        #region Constructor..

        public TrackingStatsChartSettingViewModel(string currnetObjectDataSourceName, FeatureDB featureDataBase, ETrackingStatsChartMode mode, EChartContextMenuMode contextMenuMode)
        {
            TrackingStatsChartMode = mode;
            ChartContextMenuMode = contextMenuMode;
            // Both gate-priority flags are set to false before InitializeBase runs, matching
            // TrackingChartSettingViewModel.
            IsPriorityToGate = false;
            IsPriorityToGateVisible = false;

            // There is no Time branch here, so any value other than Scatter, Dose or HeatMap takes
            // the final else branch.
            if (TrackingStatsChartMode == ETrackingStatsChartMode.Scatter)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatHeatmapChartTableList, colorList, (int)mode, false);
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.Dose)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatDoseChartTableList, colorList, (int)mode, false);
            }
            else if (TrackingStatsChartMode == ETrackingStatsChartMode.HeatMap)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatHeatmapChartTableList, colorList, (int)mode, false);

                if (this.DataDoeses.Count > 0)
                    this.DataDoeses.First().IsChecked = true;

                if (this.DataSeries.Count > 0)
                    this.DataSeries.First().IsChecked = true;

                // As in the Stats view model, these three well collections are not count-checked,
                // and First() throws InvalidOperationException if any of them is empty after
                // InitializeBase.
                this.DataWellColumns.First().IsChecked = true;

                this.DataWellRows.First().IsChecked = true;

                this.DataWells.First().IsChecked = true;
            }
            else
            {
                // The BarChart category is assigned after InitializeBase returns, so it is the
                // value this constructor leaves in place for every mode that reaches this branch.
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutBarChartTableList, colorList, (int)mode, false);
                this.SelectedCellChartCategory = ECellChartCategory.BarChart;
            }
        }

        #endregion //Constructor.

        #region ICloneable ボンバー..

        public override object Clone()
        {
            var c = (TrackingStatsChartSettingViewModel)MemberwiseClone();
            base.CloneBase(c);
            return c;
        }

        #endregion
    }
}
