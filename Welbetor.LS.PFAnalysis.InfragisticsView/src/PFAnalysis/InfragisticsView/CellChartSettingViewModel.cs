/*
 * Builds the chart settings for the Cell screen by picking one of two default layout tables and an
 * eight-colour palette, then passing them to InitializeBase in ChartSettingViewModelBase.
 * ECellChartMode.Time selects the time-mode table, and every other mode selects the general table.
 * The mode is stored in ChartType as an int and also passed to InitializeBase. Clone makes a
 * memberwise copy and hands it to CloneBase, so the copy starts out sharing every reference-type
 * field with the original.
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
    /// Cell画面のチャートを実装しているViewModelクラス
    /// </summary>
    public class CellChartSettingViewModel : ChartSettingViewModelBase, ICloneable
    {
        #region Fields..

        /// <summary>
        /// Default layout table for every mode except Time. It has seventeen entries, and each one
        /// places both Time and Gate somewhere. In the first seven entries, DataElement1 is Time
        /// and DataElement2 is Gate, and the Col/Row pairs vary: for example WellCol by WellRow,
        /// Dose by Series, or one axis set to Unknown. In the remaining ten entries, Time or Gate
        /// takes the Col or Row slot, the other one moves to DataElement1, and DataElement2 is
        /// Unknown.
        /// </summary>
        private List<ChartTable> defalutCellChartTableList = new List<ChartTable>()
        {
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate  },
            new ChartTable(){ ColElement = EChartTableElement.Unknown, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Unknown,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Gate },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Dose, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.Series,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.WellCol, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown  },
            new ChartTable(){ ColElement = EChartTableElement.Time, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Gate, RowElement = EChartTableElement.WellRow,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Time,DataElement1 = EChartTableElement.Gate,DataElement2 = EChartTableElement.Unknown },
            new ChartTable(){ ColElement = EChartTableElement.Wells, RowElement = EChartTableElement.Gate,DataElement1 = EChartTableElement.Time,DataElement2 = EChartTableElement.Unknown  }
        };

        /// <summary>
        /// Default layout table for ECellChartMode.Time, with fourteen entries. None of them uses
        /// Time in any slot; Gate, Wells, the well row and column, Dose and Series fill the slots
        /// instead. Where Col or Row is Unknown, the element that would have been on that axis
        /// usually moves into DataElement1 or DataElement2.
        /// </summary>
        private List<ChartTable> defalutCellTimeChartTableList = new List<ChartTable>()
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
        /// Palette of eight fully opaque colours (A = 255) passed to InitializeBase. These values
        /// differ from the palette shared by the Stats and Tracking view models.
        /// </summary>
        private List<System.Windows.Media.Color> colorList = new List<System.Windows.Media.Color>()
        {
            new System.Windows.Media.Color() { A = 255, R = 254, G = 162, B = 0 },
            new System.Windows.Media.Color() { A = 255, R = 55, G = 149, B = 180 },
            new System.Windows.Media.Color() { A = 255, R = 136, G = 111, B = 169 },
            new System.Windows.Media.Color() { A = 255, R = 137, G = 227, B = 0 },
            new System.Windows.Media.Color() { A = 255, R = 255, G = 48, B = 25 },
            new System.Windows.Media.Color() { A = 255, R = 97, G = 97, B = 223 },
            new System.Windows.Media.Color() { A = 255, R = 109, G = 69, B = 0 },
            new System.Windows.Media.Color() { A = 255, R = 255, G = 34, B = 108 },
        };

        #endregion //Fields.

        #region Constructor..

        /// <summary>
        /// Cell画面のチャートを実装しているViewModelクラス
        /// </summary>
        /// <param name="currnetObjectDataSourceName"></param>
        /// <param name="featureDataBase"></param>
        /// <param name="mode"></param>
        /// <param name="contextMenuMode"></param>
        public CellChartSettingViewModel(string currnetObjectDataSourceName, FeatureDB featureDataBase, ECellChartMode mode, EChartContextMenuMode contextMenuMode,bool isGateRangeSetting = false)
        {
            // Field initializers run before this body, so both tables and the palette already
            // exist when InitializeBase receives them. The same int value of mode goes to both
            // ChartType and InitializeBase.
            this.ChartType = (int)mode;
            this.ChartContextMenuMode = contextMenuMode;

            // Time mode always passes false as the last argument, so the isGateRangeSetting
            // argument is ignored in that mode. Every other mode passes the caller's flag through
            // with the general table; the flag defaults to false when omitted.
            if (mode == ECellChartMode.Time)
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutCellTimeChartTableList, colorList, (int)mode, false);
            else
                base.InitializeBase(currnetObjectDataSourceName, featureDataBase, defalutCellChartTableList, colorList, (int)mode, isGateRangeSetting);
        }

        #endregion.

        #region ICloneable ボンバー..

        /// <summary>
        /// Returns a new CellChartSettingViewModel, typed as object. Because the method is declared
        /// override, ChartSettingViewModelBase must declare Clone as virtual or abstract.
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies the fields shallowly, so the copy and the original refer to
            // the same table lists and palette list. CloneBase then receives the copy to finish
            // its base-class state.
            var c = (CellChartSettingViewModel)MemberwiseClone();
            base.CloneBase(c);
            return c;
        }

        #endregion
    }
}
