/*
 * Builds the chart settings for the Stats screen. The EStatsChartMode value chooses one of four
 * default layout tables, which is passed with an eight-colour palette to InitializeBase. Scatter
 * and HeatMap share the same table. HeatMap then checks the first item of each dose, series and
 * well collection that InitializeBase leaves on the base class. Any mode other than Scatter, Dose,
 * Time or HeatMap falls through to the bar table and switches the category to BarChart. Clone
 * copies memberwise and passes the copy to CloneBase.
 */
using System;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.ModelCommon;
using GalaSoft.MvvmLight.Messaging;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Stat画面のチャートを実装しているViewModelクラス
    /// </summary>
    public class StatsChartSettingViewModel : ChartSettingViewModelBase, ICloneable
    {
        #region Fields..

        /// <summary>
        /// Backing field for StatsChartMode. It is written once in the constructor before any
        /// branch runs, and every branch test reads it through the property.
        /// </summary>
        private EStatsChartMode statsChartMode;

        /// <summary>
        /// Default table for Dose mode, with nine entries. It is the only list in these files that
        /// uses Compound. The first four entries leave Col as Unknown and put Series, Compound,
        /// Time or Gate on the row axis. The other five set Col to Gate or Time and leave
        /// DataElement2 Unknown.
        /// </summary>
        private List<ChartTable> defalutStatDoseChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Compound,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Time },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Compound,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.Compound,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Unknown }
        };

        /// <summary>
        /// Default table for Time mode. It holds the same fourteen entries, in the same order, as
        /// the time-mode table of CellChartSettingViewModel, so none of them uses Time.
        /// </summary>
        private List<ChartTable> defalutStatTimeChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.WellRow,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.WellRow,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.WellRow },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Wells,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Series }
        };

        /// <summary>
        /// Default table for both Scatter and HeatMap, with twelve entries. Neither Col nor Row is
        /// ever Unknown here, and every entry places both Time and Gate. For example, the first
        /// entry is Dose by Series with Time and Gate as the data elements, and the eighth moves
        /// Gate to the row and pushes Time to DataElement2.
        /// </summary>
        private List<ChartTable> defalutStatHeatmapChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.WellRow,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Time  },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Time },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.WellRow,DataElement2 = EChartTableElement.Time  },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.Time },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown  },
        };

        /// <summary>
        /// Default table for the fall-through bar case, with four entries. The first is Wells
        /// alone. The second is WellCol by WellRow. The last two put Gate or Time on Col and keep
        /// Wells in DataElement2.
        /// </summary>
        private List<ChartTable> defalutStatBarChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Wells  },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Wells }
        };

        /// <summary>
        /// Eight fully opaque colours. The same values and order appear in both Tracking view
        /// models, but not in the Cell palette.
        /// </summary>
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

        /// <summary>
        /// A plain get/set over statsChartMode. Setting it after construction raises no
        /// notification and does not reload the table that the constructor chose.
        /// </summary>
        public EStatsChartMode StatsChartMode
        {
            get { return statsChartMode; }
            set { statsChartMode = value; }
        }

        #endregion //Properties.

        #region Constructor..

        /// <summary>
        /// Unlike the Cell and Tracking constructors, this one does not assign ChartType. The mode
        /// is kept in StatsChartMode and reaches the base class only as the int passed to
        /// InitializeBase.
        /// </summary>
        public StatsChartSettingViewModel(string currnetObjectDataSourceName, FeatureDB featureDataBase, EStatsChartMode mode, EChartContextMenuMode contextMenuMode)
        {
            // Set first because the if/else chain below tests the property rather than the
            // parameter.
            StatsChartMode = mode;
            ChartContextMenuMode = contextMenuMode;

            // Scatter deliberately reuses the heatmap table, so both modes start with the same
            // twelve layouts.
            if (StatsChartMode == EStatsChartMode.Scatter)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatHeatmapChartTableList, colorList, (int)mode, false);
            }
            else if (StatsChartMode == EStatsChartMode.Dose)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatDoseChartTableList, colorList, (int)mode, false);
            }
            else if (StatsChartMode == EStatsChartMode.Time)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatTimeChartTableList, colorList, (int)mode, false);
            }
            else if (StatsChartMode == EStatsChartMode.HeatMap)
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatHeatmapChartTableList, colorList, (int)mode, false);

                // These checks run after InitializeBase, which is where the collections are read
                // from. Doses and series are checked for at least one item, so an empty dose or
                // series list simply leaves nothing checked.
                if (this.DataDoeses.Count > 0)
                    this.DataDoeses.First().IsChecked = true;

                if (this.DataSeries.Count > 0)
                    this.DataSeries.First().IsChecked = true;

                // The well column, well row and well collections are not count-checked. First()
                // throws InvalidOperationException on an empty sequence, so HeatMap construction
                // relies on each of these holding at least one item after InitializeBase.
                this.DataWellColumns.First().IsChecked = true;

                this.DataWellRows.First().IsChecked = true;

                this.DataWells.First().IsChecked = true;
            }
            else
            {
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutStatBarChartTableList, colorList, (int)mode, false);
                // This branch catches every mode not tested above. The BarChart category is
                // assigned after InitializeBase returns, so it is the value this constructor
                // leaves in place.
                this.SelectedCellChartCategory = ECellChartCategory.BarChart;
            }
        }

        #endregion //Constructor.

        #region ICloneable ボンバー..

        public override object Clone()
        {
            // This is a shallow copy, so the table lists, the palette and other reference fields
            // are shared with the original until CloneBase works on the copy. statsChartMode is an
            // enum, so its value is copied directly.
            var c = (StatsChartSettingViewModel)MemberwiseClone();
            base.CloneBase(c);
            return c;
        }

        #endregion
    }
}
