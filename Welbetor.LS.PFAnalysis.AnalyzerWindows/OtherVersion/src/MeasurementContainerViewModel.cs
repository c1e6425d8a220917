/*
 * Holds the well grid of a sample container for display. The grid's size per axis is the
 * container's row or column count times its holder row or column count. Initialize stores the
 * container and its measured wells, chooses the caption mode, clears the grid and publishes the
 * (rows, columns) pair. SetMeasurementWell then accepts a WellData grid only when its size
 * matches, marks the measured wells as selectable and applies the selection. A selection that is
 * set before any grid exists is kept in a cache and applied once, when a grid arrives.
 */
using System;
using System.Collections.Generic;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Region;

using static Welbetor.LS.PF.Utility.WellNameConvertor;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.MeasurementContainerControl;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementContainerViewModel : ViewModelBase
    {
        private SampleContainer container;
        private Tuple<int, int> rowColumnPair;
        private ConvertMode wellCaptionMode;
        private List<MeasurementWell> measurementWellList;
        /// <summary>
        /// Selection requested through SelectedWellList and not yet applied to a grid;
        /// SetSelectedWell sets it back to null once it has been written into welldata.
        /// </summary>
        private List<PointInt> cacheSelectedWellList;
        /// <summary>
        /// Null until SetMeasurementWell accepts a grid, and reset to null by each Initialize call.
        /// </summary>
        private WellData[,] welldata;

        /// <summary>
        /// サンプルコンテナに対したウェルの表記方法を返す
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static ConvertMode GetWellCaptionMode(SampleContainer container)
        {
            // A null container gives 0 rows; for example, Row 8 with HolderRow 2 gives 16 rows,
            // and that total row count decides the caption mode.
            int row = container?.Row * container?.HolderRow ?? 0;
            return WellNameConvertor.GetConvertMode(row);
        }

        public SampleContainer Container
        {
            get { return container; }
            set { container = value; RaisePropertyChanged("Container"); }
        }

        public Tuple<int, int> RowColumnPair
        {
            get { return rowColumnPair; }
            set { rowColumnPair = value; RaisePropertyChanged("RowColumnPair"); }
        }

        public ConvertMode WellCaptionMode
        {
            get { return wellCaptionMode; }
            set { wellCaptionMode = value; RaisePropertyChanged("WellCaptionMode"); }
        }

        public List<MeasurementWell> MeasurementWellList
        {
            get { return measurementWellList; }
            set { measurementWellList = value; RaisePropertyChanged("MeasurementWellList"); }
        }

        public List<PointInt> SelectedWellList
        {
            get
            {
                // データがまだ設定されてないときは、キャッシュしている値を返す
                if (welldata == null)
                {
                    // With no grid yet, the getter returns the pending list exactly as it was set,
                    // possibly null.
                    return cacheSelectedWellList;
                }

                // 指定されているWellを取得
                List<PointInt> ret = new List<PointInt>();
                // A foreach over a two-dimensional array visits the cells row by row, so the
                // result lists wells in row-major order and includes only wells that are both
                // selectable and selected.
                foreach (WellData w in welldata)
                {
                    if (w.CanSelect && w.Selected)
                    {
                        ret.Add(new PointInt()
                        {
                            X = w.Column,
                            Y = w.Row
                        });
                    }
                }
                return ret;
            }
            set
            {
                // The cache must be stored before SetSelectedWell runs, because that method reads
                // it; if no grid is present, the value stays cached.
                cacheSelectedWellList = value;
                SetSelectedWell();
                RaisePropertyChanged("SelectedWellList");
            }
        }

        public WellData[,] Welldata
        {
            get { return welldata; }
            set { welldata = value; RaisePropertyChanged("MeasurementWellList"); }
        }

        public void Initialize(SampleContainer container, List<MeasurementWell> measurementWellList)
        {
            this.MeasurementWellList = measurementWellList;
            this.Container = container;
            this.WellCaptionMode = GetWellCaptionMode(container);

            //指定したWellを表示するときは、正しい行列と合致しないWellを表示ことがある
            this.Welldata = null;
            // Item1 of the pair is the row count and Item2 is the column count, for example (16,
            // 24) for an 8×12 container with 2×2 holders.
            int col = container?.Column * container?.HolderColumn ?? 0;
            int row = container?.Row * container?.HolderRow ?? 0;
            this.RowColumnPair = new Tuple<int, int>(row, col);
        }

        /// <summary>
        /// 計測Wellを設定する
        /// </summary>
        /// <param name="welldata"></param>
        public bool SetMeasurementWell(WellData[,] welldata)
        {
            // Wellの行列数
            SampleContainer container = this.Container;
            // Width is the column total and height is the row total, each taken as 0 when no
            // container is set.
            int width = container?.Column * container?.HolderColumn ?? 0;
            int height = container?.Row * container?.HolderRow ?? 0;
            // 校正チェック
            bool checkframe = welldata.Length == (width * height);

            // ちゃんとしたデータだったら
            if (checkframe)
            {
                // Assigned before the measured wells are marked, so the cells are set on the same
                // array the view model now holds.
                Welldata = welldata;
                // 計測しているWellを設定する
                if (this.MeasurementWellList != null && welldata.Length != 0)
                {
                    foreach (MeasurementWell mw in this.MeasurementWellList)
                    {
                        // Measured wells use 1-based row and column numbers, so Row 1, Column 1
                        // maps to index [0, 0].
                        welldata[mw.Well.Row - 1, mw.Well.Column - 1].CanSelect = true;
                    }
                }

                // 選択しているWellを設定する
                SetSelectedWell();
            }

            // When the check fails, the stored grid and any cached selection are left as they
            // were.
            return checkframe;
        }

        #region ### Wellの選択・非選択

        /// <summary>
        /// Wellの選択を設定する
        /// </summary>
        private void SetSelectedWell()
        {
            // データが無いときは何もしない
            if (welldata == null || welldata.Length == 0)
                return;

            // 安全のため、選択状態をクリアしてから、選択状態をセット
            for (int y = welldata.GetLowerBound(0); y <= welldata.GetUpperBound(0); y++)
            {
                for (int x = welldata.GetLowerBound(1); x <= welldata.GetUpperBound(1); x++)
                {
                    // Every cell is reset, so a well that is missing from the requested list ends
                    // up unselected.
                    welldata[y, x].Selected = false;
                }
            }
            // The cache is consumed only once; after that, the getter reads the selection back
            // from the grid.
            if (cacheSelectedWellList != null)
            {
                int height = welldata.GetLength(0);
                int width = welldata.GetLength(1);
                foreach (PointInt p in cacheSelectedWellList)
                {
                    // Points are 1-based, so X = 3 and Y = 2 select cell [1, 2]; points beyond the
                    // grid's row or column count are skipped.
                    if (p.Y - 1 < height && p.X - 1 < width)
                    {
                        welldata[p.Y - 1, p.X - 1].Selected = true;
                    }
                }
                // キャッシュクリア
                this.cacheSelectedWellList = null;
            }
        }

        #endregion
    }
}
