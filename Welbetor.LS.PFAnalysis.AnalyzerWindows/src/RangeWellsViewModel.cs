/*
 * Shows a protocol's well condition as a selection on the measurement container control, and
 * writes that selection back. Initialize feeds the container with the current measurement's wells
 * and marks the wells flagged for analysis as selected. It also indexes every AnalysisWell in a
 * grid by 1-based row and column. Both UpdateSource overloads set IsAnalysis on the Source wells
 * through that grid, so Initialize must run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 解析条件：Wells ウェル条件の設定のViewModel
    /// </summary>
    public class RangeWellsViewModel : ViewModelBase, IDisposable
    {
        private MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();

        /// <summary>
        /// Indexed as [Row - 1, Column - 1]. It holds the same AnalysisWell objects as Source, so
        /// writes through it change Source.
        /// </summary>
        private AnalysisWell[,] analysisWellArray;

        /// <summary>
        /// ログ出力用
        /// </summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>
        /// 外部アイテム提供アクセッサ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 検出条件
        /// </summary>
        private AnalysisWells source;
        /// <summary>
        /// 検出条件
        /// </summary>
        public AnalysisWells Source
        {
            get
            {
                return this.source;
            }
        }

        /// <summary>
        /// MeasurementContainerViewModel
        /// </summary>
        public MeasurementContainerViewModel ContainerViewModel
        {
            get
            {
                return this.containerViewModel;
            }
            set
            {
                this.containerViewModel = value;
                RaisePropertyChanged("ContainerViewModel");
            }
        }

        /// <summary>
        /// 検出条件からの初期化
        /// </summary>
        /// <param name="source">ウェル条件の設定</param>
        public void Initialize(AnalysisWells source, bool useClone = true)
        {
            // With useClone, selection edits go to a copy, and the caller's AnalysisWells object
            // is left unchanged.
            this.source = useClone ? source.Clone() as AnalysisWells : source;
            this.Initialize();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            var measurementDataProvider = this.WindowItemProvider.ViewMeasurement;
            // Without a loaded measurement nothing is set up: the container stays uninitialized
            // and the grid stays null.
            if (measurementDataProvider.Source == null)
            {
                return;
            }

            // 選択範囲
            this.containerViewModel.Initialize(measurementDataProvider.Source.SampleContainer, measurementDataProvider.MeasurementBlock.WellList);
            var selectedArea = new List<PointInt>();

            // View用読み込み
            var maxRow = this.source.Max(item => item.Row);
            var maxCol = this.source.Max(item => item.Column);

            analysisWellArray = new AnalysisWell[maxRow, maxCol];

            foreach (var well in this.source)
            {
                if (well.IsAnalysis == true)
                {
                    // Points use X for the column and Y for the row; UpdateSource reverses this
                    // mapping.
                    selectedArea.Add(new PointInt() { X = well.Column, Y = well.Row });
                }
                analysisWellArray[well.Row - 1, well.Column - 1] = well;
            }

            // 選択状況をセットする
            this.containerViewModel.SelectedWellList = selectedArea;
        }

        /// <summary>
        /// 表示可能な全ウェルに対して指定された値を代入
        /// </summary>
        /// <param name="val">代入する選択状態</param>
        public void ChangeAllValue(bool val)
        {
            // Walks the container's own well grid using its actual lower and upper bounds. Wells
            // that cannot be selected keep their current state.
            var welldatas = this.containerViewModel.Welldata;
            var upperRow = welldatas.GetUpperBound(0);
            var upperCol = welldatas.GetUpperBound(1);

            for (var row = welldatas.GetLowerBound(0); row <= upperRow; row++)
            {
                for (var col = welldatas.GetLowerBound(1); col <= upperCol; col++)
                {
                    var well = welldatas[row, col];
                    if (well.CanSelect == true)
                    {
                        well.Selected = val;
                    }
                }
            }
        }

        /// <summary>
        /// View上の値より解析プロトコルのウェル条件の設定を更新
        /// </summary>
        public void UpdateSource()
        {
            // Every well is cleared first so that deselected wells end up false, and then each
            // selected point is marked.
            foreach (var well in this.source)
            {
                well.IsAnalysis = false;
            }
            foreach (var well in this.containerViewModel.SelectedWellList)
            {
                this.analysisWellArray[well.Y - 1, well.X - 1].IsAnalysis = true;
            }
        }

        /// <summary>
        /// View上の値より解析プロトコルのウェル条件の設定を更新
        /// </summary>
        public void UpdateSource(MeasurementContainerControl.WellData well)
        {
            // Updates a single well from the control's data, with the same 1-based row and column
            // shift as the grid.
            this.analysisWellArray[well.Row - 1, well.Column - 1].IsAnalysis = well.Selected;
        }

        #region IDisposable メンバ

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            // Only drops references; the Source wells keep their IsAnalysis values.
            this.analysisWellArray = null;
            this.containerViewModel = null;
        }
        #endregion
    }
}
