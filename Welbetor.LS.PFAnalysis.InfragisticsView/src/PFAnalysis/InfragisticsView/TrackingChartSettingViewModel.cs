/*
 * Builds the chart settings for the Tracking screen. The same seven-entry default table and the
 * shared eight-colour palette are used whatever ETrakingChartMode value is given. The constructor
 * sets the gate-priority flags to false before calling InitializeBase with false as the final
 * argument. Clone makes a memberwise copy and passes it to CloneBase.
 */
using System;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.ModelCommon;
using GalaSoft.MvvmLight.Messaging;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Track画面のチャートを実装しているViewModelクラス
    /// </summary>
    public class TrackingChartSettingViewModel : ChartSettingViewModelBase, ICloneable
    {
        #region Fields..

        /// <summary>
        /// The Col/Row pairs match the first seven entries of the Cell general table, but no entry
        /// uses Time or Gate. When one axis is Unknown, the element that would sit on it moves into
        /// DataElement1. For example, Dose by Unknown carries Series in DataElement1. The final
        /// Wells entry leaves every other slot Unknown.
        /// </summary>
        private List<ChartTable> defalutCellChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Series,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Dose,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.WellRow,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.WellCol,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Unknown,DataElement2 = EChartTableElement.Unknown }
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

        #region Constructor..

        //------------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="currnetObjectDataSourceName"></param>
        /// <param name="featureDataBase"></param>
        /// <param name="mode"></param>
        /// <param name="contextMenuMode"></param>
        public TrackingChartSettingViewModel(string currnetObjectDataSourceName, FeatureDB featureDataBase, ETrakingChartMode mode, EChartContextMenuMode contextMenuMode)
        {
            // ChartType gets the int value of the mode, the same value later passed to
            // InitializeBase.
            this.ChartType = (int)mode;
            this.ChartContextMenuMode = contextMenuMode;
            // Both gate-priority flags are set to false before InitializeBase runs.
            this.IsPriorityToGate = false;
            this.IsPriorityToGateVisible = false;

            // There is no branch on mode here, so every tracking mode starts from the same table,
            // and the final argument is always false.
            base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutCellChartTableList, colorList, (int)mode,false);
        }

        #endregion.

        #region ICloneable ボンバー..

        public override object Clone()
        {
            var c = (TrackingChartSettingViewModel)MemberwiseClone();
            base.CloneBase(c);
            return c;
        }

        #endregion
    }
}
