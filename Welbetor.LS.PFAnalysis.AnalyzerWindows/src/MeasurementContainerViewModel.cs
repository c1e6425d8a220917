/*
 * Holds the state behind a well-plate view: the sample container, its total row and column counts,
 * the wells that may be measured, and a grid of WellData whose CanSelect and Selected flags drive
 * selection. Initialize sets the container and clears the grid. SetMeasurementWell then attaches a
 * grid sized to the container, marks measurable wells selectable and applies any selection stored
 * before the grid existed. Messenger traffic links it to configuration toggles and slider moves.
 */
using System;
using Welbetor.LS.PFData.MetaData;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.MeasurementContainerControl;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementContainerViewModel : ViewModelBase
    {
        private bool _isUsedIn3DContext;
        private bool _isConfigEnabled;
        private SampleContainer _container;
        private System.Tuple<int, int> _rowColumnPair;
        private WellNameConvertor.ConvertMode _wellCaptionMode;

        private List<MeasurementWell> _measurementWellList = null;
        /// <summary>
        /// Selection handed in before a grid exists, as column (X) and row (Y) pairs;
        /// SetSelectedWell applies it and then clears it.
        /// </summary>
        private List<PointInt> _cacheSelectedWellList;
        private MeasurementContainerControl.WellData[,] _welldata;

        /// <summary>
        /// The minimum contrast range of the wells' auto contrast (minRange of AdjustmentOfContrast.GetContrastValueU16;
        /// 1, as the image views pass). RangeFieldsEachWellViewModel reads it.
        /// </summary>
        public const int AutoContrastAdjustParameter = 1;

        public static WellNameConvertor.ConvertMode GetWellCaptionMode(SampleContainer container)
        {
            // The caption mode depends only on the total row count, Row times HolderRow, and a
            // null container passes 0.
            return WellNameConvertor.GetConvertMode(container != null ? container.Row * container.HolderRow : 0);
        }

        public MeasurementContainerViewModel()
            :
            base()
        {
            // Keeps IsConfigEnabled in step with each ConfigureEnabled message sent through the
            // messenger.
            MessengerInstance.Register<ConfigureEnabled>(this, OnConfigureEnabled);
        }

        public bool IsUsedIn3DContext
        {
            get { return _isUsedIn3DContext; }
            set { _isUsedIn3DContext = value; RaisePropertyChanged(() => this.IsUsedIn3DContext); }
        }

        public bool IsConfigEnabled
        {
            get { return _isConfigEnabled; }
            set { _isConfigEnabled = value; RaisePropertyChanged(() => this.IsConfigEnabled); }
        }

        private void OnConfigureEnabled(ConfigureEnabled obj)
        {
            IsConfigEnabled = obj.Value;
        }


        /// <summary>
        /// F Pointのスライダが変更された際のコールバック関数
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <param name="isValueChanged"></param>
        public void OnF_CurrentSliderChanged(int fieldIndex, bool isValueChanged)
        {
            // Nothing is handled here: the field index and change flag go out as a message with
            // IsSliderChanged set to true.
            MessengerInstance.Send(new FCurrentSliderChanged() { Index = fieldIndex, IsValueChanged = isValueChanged, IsSliderChanged = true });
        }

        /// <summary>
        /// コンテナ情報
        /// </summary>
        public SampleContainer Container
        {
            get { return _container; }
            set { _container = value; RaisePropertyChanged(() => this.Container); }
        }

        /// <summary>
        /// 行列ペア
        /// </summary>
        public System.Tuple<int, int> RowColumnPair
        {
            get { return _rowColumnPair; }
            set { _rowColumnPair = value; RaisePropertyChanged(() => this.RowColumnPair); }
        }

        /// <summary>
        /// WellCaptionMode
        /// </summary>
        public WellNameConvertor.ConvertMode WellCaptionMode
        {
            get { return _wellCaptionMode; }
            set { _wellCaptionMode = value; RaisePropertyChanged(() => this.WellCaptionMode); }
        }

        // 測定WELLリスト
        public List<MeasurementWell> MeasurementWellList
        {
            get
            {
                return _measurementWellList;
            }

            set
            {
                _measurementWellList = value;
                RaisePropertyChanged(() => this.MeasurementWellList);
            }
        }
        /// <summary>
        /// 選択されているWell
        /// </summary>
        public List<PointInt> SelectedWellList
        {
            get
            {
                // Before a grid is attached, the getter returns the stored list unchanged, and
                // that list may be null.
                if (_welldata == null)
                {
                    return _cacheSelectedWellList;
                }
                var list = new List<PointInt>();

                WellData[,] data = _welldata;

                int utBound0 = data.GetUpperBound(0);
                int utBound1 = data.GetUpperBound(1);

                for (int i = data.GetLowerBound(0); i <= utBound0; i++)
                {
                    for (int j = data.GetLowerBound(1); j <= utBound1; j++)
                    {
                        WellData info = data[i, j];
                        // A well counts only when it is both selectable and selected, so a
                        // selected well outside the measurement list is left out.
                        if (info.CanSelect && info.Selected)
                        {
                            // Column and Row are copied straight from the WellData, so the list
                            // uses the cells' own numbering, with X as the column and Y as the
                            // row.
                            list.Add(new PointInt()
                            {
                                X = info.Column,
                                Y = info.Row
                            });
                        }
                    }
                }



                return list;
            }

            set
            {
                // The value is stored first so that SetSelectedWell can use it. If a grid is
                // attached, it is applied at once and the store is cleared; otherwise it waits for
                // SetMeasurementWell.
                _cacheSelectedWellList = value;
                SetSelectedWell();
                RaisePropertyChanged(() => this.SelectedWellList);
            }
        }



        /// <summary>
        /// WellData
        /// </summary>
        public WellData[,] Welldata
        {
            get
            {
                return _welldata;
            }

            set
            {
                _welldata = value;
                RaisePropertyChanged(() => this.MeasurementWellList);
            }
        }



        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="container"></param>
        /// <param name="measurementWellList"></param>
        public void Initialize(SampleContainer container, List<MeasurementWell> measurementWellList)
        {
            MeasurementWellList = measurementWellList;
            Container = container;
            WellCaptionMode = GetWellCaptionMode(container);
            // Clearing the grid makes SelectedWellList read and write the stored list until
            // SetMeasurementWell attaches a new grid.
            Welldata = null;
            int x = container != null ? container.Column * container.HolderColumn : 0;
            int y = container != null ? container.Row * container.HolderRow : 0;
            // The pair is (total rows, total columns). For example, Row 8, HolderRow 2, Column 12
            // and HolderColumn 1 give (16, 12), and a null container gives (0, 0).
            RowColumnPair = new Tuple<int, int>(y, x);
        }

        /// <summary>
        /// 測定Wellの設定
        /// </summary>
        /// <param name="welldata"></param>
        public bool SetMeasurementWell(WellData[,] welldata)
        {
            SampleContainer container = Container;
            int x = container != null ? container.Column * container.HolderColumn : 0;
            int y = container != null ? container.Row * container.HolderRow : 0;

            // The grid is accepted only when its cell count equals the container's total wells, so
            // 16 by 12 needs 192 cells. Only the count is compared, not the shape. On a mismatch
            // nothing changes and false is returned.
            bool result = welldata.Length == x * y;

            if (result)
            {
                Welldata = welldata;
                if (MeasurementWellList != null && welldata.Length > 0)
                {
                    foreach (var item in MeasurementWellList)
                    {
                        // Well positions are 1-based, hence the minus one. Each listed well
                        // becomes selectable, and CanSelect is not reset here for the others.
                        welldata[item.Well.Row - 1, item.Well.Column - 1].CanSelect = true;
                    }
                }
                // Applies any selection stored before the grid was attached.
                SetSelectedWell();
            }
            return result;
        }


        /// <summary>
        /// 選択状態の設定
        /// </summary>
        private void SetSelectedWell()
        {
            if (_welldata != null && _welldata.Length > 0)
            {

                WellData[,] data = _welldata;

                int utBound0 = data.GetUpperBound(0);
                int utBound1 = data.GetUpperBound(1);


                for (int i = data.GetLowerBound(0); i <= utBound0; i++)
                {
                    for (int j = data.GetLowerBound(1); j <= utBound1; j++)
                    {
                        // Every cell is deselected first, so the stored list replaces the previous
                        // selection rather than adding to it.
                        data[i, j].Selected = false;
                    }
                }

                if (_cacheSelectedWellList != null)
                {

                    int len0 = _welldata.GetLength(0);
                    int len1 = _welldata.GetLength(1);


                    foreach (var item in _cacheSelectedWellList)
                    {
                        // Entries whose row or column lies past the grid's end are skipped.
                        if ((item.Y - 1) < len0 && (item.X - 1) < len1)
                        {
                            _welldata[item.Y - 1, item.X - 1].Selected = true;
                    }
                    }
                    // Clearing the store means later reads of SelectedWellList come from the grid
                    // alone.
                    _cacheSelectedWellList = null;
                }
            }
        }
    }
}
