/*
 * Builds the chart view models for the selected feature table and fits their axis ranges.
 * CreateChart clears the current charts and runs FeatureDBAccess. FeatureDBAccess sets
 * Object/Tracking filters on featureDBChartManager and loads data. It then creates one view model
 * per cell key in tile modes, or a single merged one, and applies colours, legends, min/max
 * ranges, gates and time stamps in a fixed order before clearing the filters. Errors travel back
 * as returned strings, with null meaning success, and CreateChart puts them into ErrorMessage.
 * MinMaxChanged, subscribed on each axis view model, copies a range change to all axis view models
 * and their gate shapes.
 */
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.InfragisticsView.Lib;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// ChartViewModelBase は、各種チャート表示の差分を吸収するための基本クラスである。
    /// </summary>
    public abstract partial class ChartViewModelBase : ViewModelBase, ICloneable, IDisposable
    {
        #region Properties

        #region TimeStamp visibility: Left, Right, Top, Bottom

        /// <summary>
        /// 左側のTimeStamp
        /// </summary>
        public bool IsTimeStampVisibilityLeft
        {
            get
            {
                return isTimeStampVisibilityLeft;
            }
            set
            {
                // The setters in these regions store the value and raise a change notification
                // named after the property on every assignment, even when the value does not
                // change.
                isTimeStampVisibilityLeft = value;
                RaisePropertyChanged("IsTimeStampVisibilityLeft");
            }
        }

        /// <summary>
        /// 右側のTimeStamp
        /// </summary>
        public bool IsTimeStampVisibilityRight
        {
            get
            {
                return isTimeStampVisibilityRight;
            }
            set
            {
                isTimeStampVisibilityRight = value;
                RaisePropertyChanged("IsTimeStampVisibilityRight");
            }
        }

        /// <summary>
        /// 上側のTimeStamp
        /// </summary>
        public bool IsTimeStampVisibilityTop
        {
            get
            {
                return isTimeStampVisibilityTop;
            }
            set
            {
                isTimeStampVisibilityTop = value;
                RaisePropertyChanged("IsTimeStampVisibilityTop");
            }
        }

        /// <summary>
        /// 下側のTimeStamp
        /// </summary>
        public bool IsTimeStampVisibilityBottom
        {
            get
            {
                return isTimeStampVisibilityBottom;
            }
            set
            {
                isTimeStampVisibilityBottom = value;
                RaisePropertyChanged("IsTimeStampVisibilityBottom");
            }
        }

        #endregion

        #region TextBox visibility: Left, Right, Top, Bottom

        /// <summary>
        /// Comment text for the chart tab; like the flags around it, it raises a change
        /// notification on every set.
        /// </summary>
        public string ChartComment
        {
            get
            {
                return chartComment;
            }
            set
            {
                chartComment = value;
                RaisePropertyChanged("ChartComment");
            }
        }

        /// <summary>
        /// チャートタブのコメント設定
        /// 左側のコメント
        /// </summary>
        public bool IsTextBoxVisibilityLeft
        {
            get
            {
                return isTextBoxVisibilityLeft;
            }
            set
            {
                isTextBoxVisibilityLeft = value;
                RaisePropertyChanged("IsTextBoxVisibilityLeft");
            }
        }

        /// <summary>
        /// 右側のコメント
        /// </summary>
        public bool IsTextBoxVisibilityRight
        {
            get
            {
                return isTextBoxVisibilityRight;
            }
            set
            {
                isTextBoxVisibilityRight = value;
                RaisePropertyChanged("IsTextBoxVisibilityRight");
            }
        }

        /// <summary>
        /// 上側のコメント
        /// </summary>
        public bool IsTextBoxVisibilityTop
        {
            get
            {
                return isTextBoxVisibilityTop;
            }
            set
            {
                isTextBoxVisibilityTop = value;
                RaisePropertyChanged("IsTextBoxVisibilityTop");
            }
        }

        /// <summary>
        /// 下側のコメント
        /// </summary>
        public bool IsTextBoxVisibilityBottom
        {
            get
            {
                return isTextBoxVisibilityBottom;
            }
            set
            {
                isTextBoxVisibilityBottom = value;
                RaisePropertyChanged("IsTextBoxVisibilityBottom");
            }
        }

        #endregion

        #region Legends Margin: left, right, top, bottom

        /// <summary>
        /// レジェンドのマージン
        /// </summary>
        public Thickness LegendsMarginRight
        {
            get
            {
                return legendsMarginRight;
            }
            set
            {
                // Each legend side has its own Thickness, replaced as a whole value on every set.
                legendsMarginRight = value;
                RaisePropertyChanged("LegendsMarginRight");
            }
        }

        /// <summary>
        /// レジェンドのマージン
        /// </summary>
        public Thickness LegendsMarginTop
        {
            get
            {
                return legendsMarginTop;
            }
            set
            {
                legendsMarginTop = value;
                RaisePropertyChanged("LegendsMarginTop");
            }
        }

        /// <summary>
        /// レジェンドのマージン
        /// </summary>
        public Thickness LegendsMarginBottom
        {
            get
            {
                return legendsMarginBottom;
            }
            set
            {
                legendsMarginBottom = value;
                RaisePropertyChanged("LegendsMarginBottom");
            }
        }

        /// <summary>
        /// レジェンドのマージン
        /// </summary>
        public Thickness LegendsMarginLeft
        {
            get
            {
                return legendsMarginLeft;
            }
            set
            {
                legendsMarginLeft = value;
                RaisePropertyChanged("LegendsMarginLeft");
            }
        }

        #endregion

        /// <summary>
        /// Error Message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
                // CreateChart fills this with the text returned by a failed FeatureDBAccess;
                // ChartClear resets only IsErrorMessageShow, so the old text stays until
                // overwritten.
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Error message show
        /// </summary>
        public bool IsErrorMessageShow
        {
            get
            {
                return isErrorMessageShow;
            }
            set
            {
                isErrorMessageShow = value;
                RaisePropertyChanged("IsErrorMessageShow");
            }
        }

        /// <summary>
        /// Bar Showing &amp; Unshowing
        /// </summary>
        public bool IsBarShow
        {
            get
            {
                return isBarShow;
            }
            set
            {
                isBarShow = value;
                RaisePropertyChanged("IsBarShow");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// テーブルが切り替わるときに呼ばれ、ColumnInfoのリスト達をクリアする。
        /// </summary>
        public void ClearColumnList()
        {
            // Clearing each old list before replacing it also empties that instance for anything
            // still holding a reference to it; the table, X column and Y column lists all start
            // empty for the newly selected table.
            TableList.Clear();
            TableList = new List<TableInfo>();
            XColumnsList.Clear();
            XColumnsList = new List<ColumnInfo>();
            YColumnsList.Clear();
            YColumnsList = new List<ColumnInfo>();
        }

        /// <summary>
        /// チャート作成を行う。Updateボタンを押した時などに呼ばれる。
        /// 成功した場合、ChartConponentVMsにデータが積まれて画面に反映される。
        /// 失敗した場合、エラー内容がErrorMessageに積まれて画面に反映される。
        /// </summary>
        public void CreateChart()
        {
            // Clearing first means no view models from the previous build remain, whatever
            // FeatureDBAccess returns.
            ChartClear();

            // A null result means either success or that a precondition (database, settings,
            // selected table, axis check) was not met; any other value is an error message to
            // show.
            var accessResult = FeatureDBAccess();

            //dbからのデータが0件の場合、エラーを表示する
            if (accessResult != null)
            {
                // Clears again so view models built before the failure are dropped instead of
                // leaving a partial chart on screen.
                ChartClear();
                IsErrorMessageShow = true;
                ErrorMessage = accessResult.ToString();
            }
        }

        public void ChartClear()
        {
            // Undoes the wiring from MakeViewModels: MinMaxChanged is detached from axis view
            // models, and each chart's cleanup delegate runs once and is then nulled so a later
            // clear cannot call it again.
            foreach (var chart in ChartConponentVMs)
            {
                if (chart is ChartAxiesViewModelBase)
                {
                    (chart as ChartAxiesViewModelBase).MinMaxRect_Changed -= MinMaxChanged;
                }

                if (chart.ClearAllBindingsAndDelegate != null)
                {
                    chart.ClearAllBindingsAndDelegate();
                }
                chart.ClearAllBindingsAndDelegate = null;
            }

            // Empties the displayed list, the tile list and the merged view model; the next build
            // recreates all three.
            ChartConponentVMs.Clear();
            ChartConponentVMTileList.Clear();
            ChartConponentVMMerge = null;

            CaptionVMs.Clear();
            MyLegends.Clear();
            // With IsKeepGate set, gate shapes survive the clear and are handed to the rebuilt
            // axis view models.
            if (!IsKeepGate)
            {
                GateShapeViewModels.Clear();
            }

            IsErrorMessageShow = false;
        }

        /// <summary>
        /// FeatureDBからデータを取得して、表示する。
        /// 成功した場合、ChartConponentVMsにデータが積まれて画面に反映される。
        /// 失敗した場合、エラー内容がErrorMessageに積まれて画面に反映される。
        /// </summary>
        public object FeatureDBAccess()
        {
            try
            {
                // Returning null here makes CreateChart show neither a chart nor an error; the
                // finally block still runs UnsetFilters.
                if (FeatureDataBase == null || SettingBase == null || SelectedTableInfo == null || !CheckAxis())
                {
                    return null;
                }

                //featureDBへのアクセス前処理
                PreProcess();

                List<CellChartKey> cellChartKeys = null;
                // There is one key per tile cell; commonKey carries the wells, time points and
                // gate names used by the data loads below.
                cellChartKeys = SettingBase.GetCellChartKeys();

                CellChartKey commonKey = SettingBase.GetCommonKey();

                if (cellChartKeys == null || cellChartKeys.Count == 0)
                {
                    return "Data count is zero.";
                }//何かエラーがあったときは処理を中断してエラーメッセージを表示する

                if (!SettingBase.CheckAnyDataCheckViewModels())
                {
                    return "Please Open ViewSetting and There's no checked box.";
                }//FilteringXXXviewになにも選択がない状況だとエラーメッセージを表示する

                // Lattice, horizontal stack and vertical stack show one chart per cell key; any
                // other ShowMode merges everything into a single chart.
                var flagTile = (SettingBase.ShowMode == ShowMode.Lattice || SettingBase.ShowMode == ShowMode.HorizontalStack || SettingBase.ShowMode == ShowMode.VerticalStack);

                // Object mode loads object values and gate membership for the common key's well
                // IDs and time points. Tracking mode loads only tracking data per well, and other
                // modes load nothing here.
                if (ChartMode == EChartMode.Object)
                {
                    featureDBChartManager.SetObjectData(SelectedTableInfo.SourceName, commonKey.WellInfos.Select(item => item.ID).ToList(), commonKey.TimePoints);
                    featureDBChartManager.SetObjectGateData(SelectedTableInfo.SourceName, commonKey.WellInfos.Select(item => item.ID).ToList(), commonKey.TimePoints, commonKey.GateNames);
                }
                else if (ChartMode == EChartMode.Tracking)
                {
                    featureDBChartManager.SetTrackingObjectData(SelectedTableInfo.SourceName, commonKey.WellInfos.Select(item => item.ID).ToList());
                }

                //FeatureTile/Setting Tileの各CellChartKeyごとにViewModelを作る
                MakeViewModels(cellChartKeys, flagTile);

                SetDetailViewModel(chartType);

                if (GetMainGridSize != null)
                {
                    //Calc_Position関数を早めに呼ばないとTile化の時にフィットされないのでここに置いておく
                    Calc_Position();
                    Resize(GetMainGridSize());
                }//グリッドの大きさが取れない状態（セルの数がない）ときは計算をスキップする

                // The legend names collected now are passed to SetLegend after colours and brushes
                // are set.
                List<string> legendNames = SetIChartData();

                bool isGatePriorityLendegends = false;

                // SetColor decides through the ref flag whether gate-based legends take priority;
                // that flag then steers SetIChartData_ReMake and SetLegend.
                SetColor(SettingBase.SelectedColorMode, ref isGatePriorityLendegends);

                //Set Color, Label, Legend
                SetIChartData_ReMake(flagTile, SettingBase.SelectedColorMode, chartType, isGatePriorityLendegends);

                //Set Brush after re-make chack boxes with Color and Label created
                //Set Line, Histgram Color
                SetBrush(flagTile);

                SetAverageData(flagTile, SettingBase.SelectedColorMode, chartType);

                SetValicationData();

                SetLegend(flagTile, SettingBase.SelectedColorMode, legendNames, isGatePriorityLendegends);

                List<decimal> xTickList = null;
                List<decimal> yTickList = null;
                //グラフの最小値最大値を設定
                //何かエラーがあったときは処理を中断してエラーメッセージを表示する
                if (!CalcMinMax(cellChartKeys, commonKey, ref xTickList, ref yTickList))
                {
                    // CalcMinMax fills the X and Y tick lists; when it reports failure the build
                    // stops with the same zero-data message as an empty key list.
                    return "Data count is zero.";
                }

                double localMinX;
                double localMaxX;
                double localMinY;
                double localMaxY;

                // GetMinMax takes the first and last ticks as the range unless the user fixed the
                // bounds.
                GetMinMax(xTickList, yTickList, out localMinX, out localMinY, out localMaxX, out localMaxY, chartType);

                // set min max and range and postfix for each vm
                SetMinMax(localMinX, localMinY, localMaxX, localMaxY);

                SetCurveFitData(flagTile, SettingBase.SelectedColorMode, chartType);

                SetGateSetting(chartType);

                // Each view model in ChartConponentVMs, either the tile view models or the single
                // merged one, gets its points and is then updated, after ranges and gates are set.
                foreach (var cv in ChartConponentVMs)
                {
                    SetPoint(cv, chartType);
                    UpdateChart(cv, chartType);
                }

                //Time Stamp
                UpdateTimeStamp(commonKey);

                // PostProcess runs after the ranges are applied because it overrides the Y range
                // for histograms and bars.
                object postResult = PostProcess();
                if (postResult != null)
                {
                    //PostprocessがNot nullの時はError messageを返す
                    return postResult;
                }

                // Legend visibility is only updated when the whole build succeeded.
                SetLegendsVisibility();
            }
            catch (Exception ex)
            {
                // Any exception from the steps above becomes an error string that CreateChart
                // displays.
                return "Error! " + ex.Message;
            }
            finally
            {
                // Runs on every exit, including the early returns, so filters set by PreProcess do
                // not carry over into the next query.
                UnsetFilters();
            }

            //何事もなく処理が終われば、nullを返す
            return null;
        }

        /// <summary>
        /// featureDBへのアクセス前処理
        /// </summary>
        private void PreProcess()
        {
            // Filters are only set for Object and Tracking modes, the same modes UnsetFilters
            // clears.
            if (ChartMode == EChartMode.Object || ChartMode == EChartMode.Tracking)
            {
                //FeatureからのID絞込み
                if (ChartMode == EChartMode.Object)
                {
                    //CellChartViewModelの場合
                    CellChartViewModel vm = (CellChartViewModel)(object)this;

                    // The selected IDs are copied into a HashSet, so duplicates collapse before
                    // the filter is passed on.
                    if (vm.IsShowOnlySelectedObjectIDs)
                    {
                        HashSet<long> objectIDs = new HashSet<long>();
                        foreach (var item in vm.SelectedObjectIDs)
                        {
                            objectIDs.Add(item);
                        }
                        featureDBChartManager.SetSelectdObjectID(SelectedTableInfo.SourceName, objectIDs);
                    }
                    if (vm.IsShowOnlySelectedTrackingIDs)
                    {
                        HashSet<long> trackingIDs = new HashSet<long>();
                        foreach (var item in vm.SelectedTrackingIDs)
                        {
                            trackingIDs.Add(item);
                        }
                        featureDBChartManager.SetSelectdTrackingID(SelectedTableInfo.SourceName, trackingIDs);
                    }
                }

                //FeatureからのFiled絞込み
                var SelectedFields = SettingBase.DataField.Where(item => item.IsChecked == false);

                // A field filter is set only when at least one field is unchecked; with all fields
                // checked no filter applies. Example: fields 1, 2, 3 with 2 unchecked give the
                // filter {1, 3}. With IsCurrentField on, the filter is only the main window
                // cursor's field.
                if (SelectedFields.Any())
                {
                    HashSet<int> IDs = new HashSet<int>();
                    if (SettingBase.IsCurrentField)
                    {
                        IDs.Add(WindowItemProvider.MainWindowCursor.F);
                    }
                    else
                    {
                        foreach (CheckViewModel field in SettingBase.DataField)
                        {
                            if (field.IsChecked == true)
                            {
                                IDs.Add((int)field.Value);
                            }
                        }
                    }
                    featureDBChartManager.SetFiledFilter(IDs);
                }

                //FeatureからのZ絞込み
                var SelectedZ = SettingBase.DataZ.Where(item => item.IsChecked == false);

                // The same rule as the field filter is applied to Z values, with the cursor's Z
                // used when IsCurrentZ is on.
                if (SelectedZ.Any())
                {
                    HashSet<int> IDs = new HashSet<int>();
                    if (SettingBase.IsCurrentZ)
                    {
                        IDs.Add(WindowItemProvider.MainWindowCursor.Z);
                    }
                    else
                    {
                        foreach (CheckViewModel field in SettingBase.DataZ)
                        {
                            if (field.IsChecked == true)
                            {
                                IDs.Add((int)field.Value);
                            }
                        }
                    }
                    featureDBChartManager.SetZilter(IDs);
                }
            }
        }

        /// <summary>
        /// featureDBへのアクセス後処理
        /// </summary>
        public object PostProcess()
        {
            // ChartType 2 recalculates the histogram Y maximum, and ChartType 24 recalculates the
            // bar Y range and can return an error string; other types return null.
            if (ChartType == 2)//Histogram
            {
                ReCalcMinInHistogram();
            }
            else if (ChartType == 24)//BarChart
            {
                return ReCalcMinInBar();
            }

            return null;
        }

        /// <summary>
        /// Clears the filters that PreProcess sets on featureDBChartManager. FeatureDBAccess calls
        /// it from its finally block, so the filters are cleared on every way out.
        /// </summary>
        private void UnsetFilters()
        {
            // All four filters are cleared whenever the mode could have set any of them, including
            // ones PreProcess skipped.
            if (ChartMode == EChartMode.Object || ChartMode == EChartMode.Tracking)
            {
                featureDBChartManager.UnsetSelectdObjectID();
                featureDBChartManager.UnsetSelectdTrackingID();
                featureDBChartManager.UnSetFiledFilter();
                featureDBChartManager.UnSetZFilter();
            }
        }

        /// <summary>
        /// FeatureTile/Setting TileのCellChartKeyごとにViewModelを作る
        /// </summary>
        /// <param name="flagTile"></param>
        /// <param name="list"></param>
        public void MakeViewModels(List<CellChartKey> list, bool flagTile)
        {
            // Indices start at 1 and follow the order of the key list.
            int cnt = 1;
            //FeatureTileの各CellごとにViewModelを作る
            foreach (var key in list)
            {
                // Every cell key gets its own view model in the tile list even when only the
                // merged chart is shown, because the merge steps in SetIChartData_ReMake read line
                // data from the tile view models.
                var vm = CreateViewModel(key);
                chartConponentVMTileList.Add(vm);
                vm.Index = cnt;
                // Row and column positions come from the key's row and column check view models,
                // as resolved by SettingBase.
                vm.IndexRow = SettingBase.GetRowIndex(key.CheckViewModelRow);
                vm.IndexCol = SettingBase.GetColIndex(key.CheckViewModelColumn);
                cnt++;
            }

            // The merged view model is always created with a null key and Index 1, whether or not
            // tiles are shown.
            ChartConponentVMMerge = CreateViewModel(null);
            ChartConponentVMMerge.Index = 1;

            //それぞれTileごとにビューモデルの作成を行う
            //ここで作ったビューモデルはXAML上にRequestBringToTopとして表示される。
            if (flagTile)
            {
                // In tile mode only the tile view models are displayed. Each axis view model gets
                // this model's gate settings and reports range changes to MinMaxChanged, which
                // ChartClear detaches again.
                foreach (var s in chartConponentVMTileList)
                {
                    if (s is ChartAxiesViewModelBase)
                    {
                        (s as ChartAxiesViewModelBase).CanSetttingMultiGate = (ChartContextMenuMode == EChartContextMenuMode.Gate);
                        (s as ChartAxiesViewModelBase).GateShapeViewModels = GateShapeViewModels;
                        (s as ChartAxiesViewModelBase).GateAnalysisType = GateAnalysisType;
                        (s as ChartAxiesViewModelBase).MinMaxRect_Changed += MinMaxChanged;
                    }
                    ChartConponentVMs.Add(s);
                }
            }
            else
            {
                // In merged mode only the merged view model is displayed, wired the same way.
                if (ChartConponentVMMerge is ChartAxiesViewModelBase)
                {
                    (ChartConponentVMMerge as ChartAxiesViewModelBase).CanSetttingMultiGate = (ChartContextMenuMode == EChartContextMenuMode.Gate);
                    (ChartConponentVMMerge as ChartAxiesViewModelBase).GateShapeViewModels = GateShapeViewModels;
                    (ChartConponentVMMerge as ChartAxiesViewModelBase).GateAnalysisType = GateAnalysisType;
                    (ChartConponentVMMerge as ChartAxiesViewModelBase).MinMaxRect_Changed += MinMaxChanged;
                }
                ChartConponentVMs.Add(ChartConponentVMMerge);
            }
        }

        /// <summary>
        /// CellChartKeyを渡して、適切な種類のChartPositionColorViewModelBaseを返す。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ChartPositionColorViewModelBase CreateViewModel(CellChartKey key)
        {
            // ChartType selects the view model: 1, 21 and 22 give scatter, 2 histogram, 3 pie, 24
            // bar and 23 heat map; any other value gives null. A null key builds the merged view
            // model.
            if (ChartType == 1 || ChartType == 21 || ChartType == 22)//Scatter 'Planar' or Intra-well
                return new ScatterChartViewModel(key, SettingBase);
            if (ChartType == 2)//Histgram
                return new HistogramChartViewModel(key, SettingBase);
            if (ChartType == 3)//Pie
                return new PieChartViewModel(key, SettingBase);
            if (ChartType == 24)//Bar
                return new BarChartViewModel(key, SettingBase);
            if (ChartType == 23)//heatmap
                return new HeatMapViewModel(key, SettingBase);

            return null;
        }

        /// <summary>
        /// やめたい関数だけど、clone chart windowの生成のためやみくもに消せない
        /// </summary>
        /// <returns></returns>
        public ChartPositionColorViewModelBase CreateViewModel()
        {
            // Builds a view model of the matching kind without a key or settings; the cases cover
            // 1, 21, 22, 2, 3 and 23, and every other value gives null.
            switch(ChartType)
            {
                case 1:
                case 21:
                case 22:
                    return new ScatterChartViewModel();
                case 2:
                    return new HistogramChartViewModel();
                case 3:
                    return new PieChartViewModel();
                case 23:
                    return new HeatMapViewModel();
            }

            return null;
        }

        /// <summary>
        /// 各Chartの最大値と最小値が変更された時にこのイベントが発火される。
        /// </summary>
        /// <param name="minMaxRect"></param>
        /// <param name="windowRect"></param>
        public void MinMaxChanged(Rect minMaxRect, Rect windowRect)
        {
            // Converts the rectangle to bounds; for example Left 2, Top 1, Width 8, Height 4 give
            // X from 2 to 10 and Y from 1 to 5.
            var localMinX = minMaxRect.Left;
            var localMinY = minMaxRect.Top;
            var localMaxX = localMinX + minMaxRect.Width;
            var localMaxY = localMinY + minMaxRect.Height;

            //FeatureTileと通常版の両方を更新する
            //要望としては「Featureタブと設定タブで最大値、最小値を分けたい」というのもあるので個別に反映しているのかもしれない
            foreach (var item in ChartAxiesVMs)
            {
                // The rectangle is rebuilt from the bounds so it can be compared with each view
                // model's current range.
                var tmpRect = new Rect(localMinX, localMinY, localMaxX - localMinX, localMaxY - localMinY);
                
                // View models whose range and window already match are skipped, so a change raised
                // by one view model only rewrites those that differ.
                if (tmpRect != item.MinMaxRect || windowRect != item.WindowRect)
                {
                    //ゲートに保存されているグラフ座標をアップデート
                    foreach (var localItem in item.GateShapeViewModels)
                    {
                        // Gate shapes receive the new bounds as decimals, together with a linear
                        // or logarithmic type taken from this view model's axis scale modes.
                        var typeX = (item.ScaleModeX == NumericScaleMode.Log) ? GraphScaleType.Logarithmic : GraphScaleType.Linear;
                        var typeY = (item.ScaleModeY == NumericScaleMode.Log) ? GraphScaleType.Logarithmic : GraphScaleType.Linear;
                        localItem.SetGraphParameterMinMax((decimal)localMinX, (decimal)localMinY, (decimal)localMaxX, (decimal)localMaxY, typeX, typeY);
                    }

                    item.MinMaxRect = new Rect(localMinX, localMinY, localMaxX - localMinX, localMaxY - localMinY);

                    item.WindowRect = windowRect;
                }
            }
        }

        /// <summary>
        /// グラフの軸の設定を突っ込む
        /// </summary>
        /// <param name="localMinX"></param>
        /// <param name="localMinY"></param>
        /// <param name="localMaxX"></param>
        /// <param name="localMaxY"></param>
        public void SetMinMax(double localMinX, double localMinY, double localMaxX, double localMaxY)
        {
            //FeatureTile上のすべてのvmに処理を適用し、設定をセットしていく
            foreach (var vm in ChartConponentVMALLList)
            {
                // Only ChartAxiesViewModelBase instances take ranges; other view models in the
                // list are skipped.
                if (vm is ChartAxiesViewModelBase)
                {
                    var axisVM = vm as ChartAxiesViewModelBase;

                    //設定全体に最大最小桁数をセットする

                    axisVM.MinAxesX = (localMinX);
                    // The same bounds go to every axis view model, so all tiles show one common
                    // range.
                    axisVM.MinAxesY = (localMinY);
                    axisVM.MaxAxesX = (localMaxX);
                    axisVM.MaxAxesY = (localMaxY);

                    axisVM.IsPowAxisX = SettingBase.IsPowAxisX;
                    axisVM.IsPowAxisY = SettingBase.IsPowAxisY;

                    axisVM.AngleX = SettingBase.AngleX;
                    axisVM.AngleY = SettingBase.AngleY;

                    // With automatic intervals the view model's own interval is left unchanged.
                    if (!SettingBase.IsAutoIntervalX)
                    {
                        axisVM.IntervalX = SettingBase.IntervalX;
                    }
                    if (!SettingBase.IsAutoIntervalY)
                    {
                        axisVM.IntervalY = SettingBase.IntervalY;
                    }

                    //Scaleがlogかどうかでで取得する桁数を変える
                    if (SettingBase.IsLogScaleX)
                        axisVM.ScaleModeX = NumericScaleMode.Log;
                    else
                        axisVM.ScaleModeX = NumericScaleMode.Linear;

                    if (SettingBase.IsLogScaleY)
                        axisVM.ScaleModeY = NumericScaleMode.Log;
                    else
                        axisVM.ScaleModeY = NumericScaleMode.Linear;

                    //Histogramの場合最大最小が他の型のものと違うので専用の関数を使ってセットする
                    if (vm is HistogramChartViewModel)
                    {
                        ((HistogramChartViewModel)vm).SetHistogramViewModel(localMinX, localMaxX, SettingBase.Resolution);
                    }
                    //Barの場合最大最小が他の型のものと違うので専用の関数を使ってセットする
                    else if (vm is BarChartViewModel)
                    {
                        // Checks whether wells, or well rows and columns, appear among the table
                        // elements or the data elements of the selected chart table.
                        var isTableWell = SettingBase.SelectedChartTable.TableContains(EChartTableElement.Wells);
                        var isTableWellRow = SettingBase.SelectedChartTable.TableContains(EChartTableElement.WellCol, EChartTableElement.WellRow);
                        var isDataWell = SettingBase.SelectedChartTable.DataContains(EChartTableElement.Wells);
                        var isDataWellRow = SettingBase.SelectedChartTable.DataContains(EChartTableElement.WellCol, EChartTableElement.WellRow);
                        var isTableWellRowCol = isTableWell || isTableWellRow;
                        var isDataWellRowCol = isTableWell || isDataWell;
                        // When wells or well rows/columns are table elements, the bar view model
                        // is fed the table well selections, otherwise the data well selections;
                        // both calls take the list from GetWellInfoList(1).
                        if(isTableWellRowCol)
                             ((BarChartViewModel) vm).SetBarViewModel(isTableWellRowCol, isDataWellRowCol, SettingBase.TableWells, SettingBase.TableWellRows, SettingBase.TableWellColumns, FeatureDataBase.GetWellInfoList(1));
                         else
                             ((BarChartViewModel) vm).SetBarViewModel(isTableWellRowCol, isDataWellRowCol, SettingBase.DataWells, SettingBase.DataWellRows, SettingBase.DataWellColumns, FeatureDataBase.GetWellInfoList(1));
                    }
                }
            }
        }

        /// <summary>
        /// グラフの最大値、最小値を取得する
        /// </summary>
        /// <param name="xTickList"></param>
        /// <param name="yTickList"></param>
        /// <param name="MinX"></param>
        /// <param name="MinY"></param>
        /// <param name="MaxX"></param>
        /// <param name="MaxY"></param>
        public void GetMinMax(List<decimal> xTickList, List<decimal> yTickList, out double MinX, out double MinY, out double MaxX, out double MaxY, int chartType)
        {
            //最小値自動指定ならTickListから取った値を採用する
            if (SettingBase.IsAutoMinX && !IsAutoPlay)
            {
                // Auto bounds are not used during auto play, which keeps the stored setting
                // values. Example for X on a log scale: ticks running from -5 to 5 give MinX -5,
                // which is replaced by 0.1 because a log axis cannot start at or below zero.
                MinX = (double)xTickList.First();

                if (MinX <= 0 && SettingBase.IsLogScaleX)
                    MinX = 0.1;

                // Writing the automatic value back lets the settings show the bound actually used.
                SettingBase.MinX = MinX;
            }
            else
            {
                MinX = SettingBase.MinX;
            }

            //最大値自動指定ならTickListから取った値を採用する
            if (SettingBase.IsAutoMaxX && !IsAutoPlay)
            {
                MaxX = (double)xTickList.Last();

                SettingBase.MaxX = MaxX;
            }
            else
            {
                MaxX = SettingBase.MaxX;
            }

            //最小値自動指定ならTickListから取った値を採用する
            if (SettingBase.IsAutoMinY && !IsAutoPlay)
            {
                MinY = (double)yTickList.First();

                if (MinY <= 0 && SettingBase.IsLogScaleY)
                    MinY = 0.1;
                

                SettingBase.MinY = MinY;
            }
            else
            {
                MinY = SettingBase.MinY;
            }

            //Percent系のチャートならTickListから取った値にfixする
            //最大値自動指定ならTickListから取った値を採用する
            if (SettingBase.SelectedCellChartCategory.ToString().Contains("100"))
            {
                // Percent categories, whose names contain "100", always use the tick range for Y.
                // This overrides any MinY chosen above and leaves SettingBase.MinY and MaxY
                // untouched.
                MinY = (double)yTickList.First();
                MaxY = (double)yTickList.Last();
            }
            else if (SettingBase.IsAutoMaxY && !IsAutoPlay)
            {
                MaxY = (double)yTickList.Last();

                SettingBase.MaxY = MaxY;
            }
            else
            {
                MaxY = SettingBase.MaxY;
            }

            //最小値と最大値が同じである場合、maxが小さい数値になるので反転させる
            if (MinX > MaxX)
            {
                //どっちかの数値指定が手動なら自動のほうを手動の数値に合わせる
                if (SettingBase.IsAutoMinX)
                    MinX = MaxX;
                else if (SettingBase.IsAutoMaxX)
                    MaxX = MinX;
            }

            //最小値と最大値が同じである場合、maxが小さい数値になるので反転させる
            if (MinY > MaxY)
            {
                //どっちかの数値指定が手動なら自動のほうを手動の数値に合わせる
                if (SettingBase.IsAutoMinY)
                    MinY = MaxY;
                else if (SettingBase.IsAutoMaxY)
                    MaxY = MinY;
            }

            //最小値と最大値が同じである場合、maxが小さい数値になるので反転させる
            if (MinX == MaxX)
            {
                // When MinX exceeded MaxX, only an automatic side is moved, the minimum first.
                // Example: auto MinX 10 with manual MaxX 5 becomes MinX 5; the bounds are then
                // equal, so MaxX is raised by one to 6. If both X bounds are manual, neither is
                // changed.
                MaxX = MaxX + 1;
            }

            //最小値と最大値が同じである場合、maxが小さい数値になるので反転させる
            if (MinY == MaxY)
            {
                // Y follows the same rules; for example MinY and MaxY both 0 become 0 and 1.
                MaxY = MaxY + 1;
            }
        }

        /// <summary>
        /// ヒストグラムの最大値MinCountのみ再計算を行う。
        /// </summary>
        public void ReCalcMinInHistogram()
        {
            //タブ型表示でG,Hのどちらかのフィールドが0件の場合、except例外が発生してチャートが表示されないので回避する
            var MinCount = 0;
            // Runs only when the Y maximum is automatic; a manual maximum is left as set.
            if (SettingBase.IsAutoMaxY)
            {
                //Percent系のをtableは最大最小を触らないので、ここで設定をしない
                if (SettingBase.SelectedCellChartCategory.ToString().Contains("100"))
                    return;

                //StackedHistogram系のHistgramはWellにてTileを組む関係上、Binの数が多いものがMaxCoutにセットされる
                //通常のHistogramはBinの数がどこも入っていても、もっとも大きな数徐を使用しないといけない
                var MaxCount = 0;
                // Stacked categories compare the Count of each histogram feature, and other
                // categories compare the Count of every data entry inside them. The cast holds
                // because PostProcess calls this only for ChartType 2.
                if (SettingBase.SelectedCellChartCategory == ECellChartCategory.StackedBarChart
                    || SettingBase.SelectedCellChartCategory == ECellChartCategory.StackedLineChart)
                {
                    foreach (var vm in ChartConponentVMs)
                    {
                        foreach (var item in ((HistogramChartViewModel)vm).TmpHistFeatures)
                        {
                            if (item.Count > MaxCount)
                            {
                                MaxCount = item.Count;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var vm in ChartConponentVMs)
                    {
                        foreach (var item in ((HistogramChartViewModel)vm).TmpHistFeatures)
                        {
                            foreach (var data in item.Data)
                            {
                                if (data.Count > MaxCount)
                                {
                                    MaxCount = data.Count;
                                }
                            }
                        }
                    }
                }
                // A zero maximum stays zero; otherwise the value is passed through GetMax and
                // truncated to int.
                MaxCount = (MaxCount == 0) ? 0 : (int)GetMax(MaxCount);

                // The computed value becomes the new Y maximum for every axis view model and for
                // the settings.
                MinCount = MaxCount;

                //最大最小と設定の更新
                SetMinMaxHistogramYAxis(MinCount);
            }
        }

        public object ReCalcMinInBar()
        {
            // The flag ends true if any bar feature in any displayed view model has at least one
            // value; the casts hold because PostProcess calls this only for ChartType 24.
            var flag = false;

            foreach (var vm in ChartConponentVMs)
            {
                foreach (var item in ((BarChartViewModel)vm).TmpBarFeatures)
                {
                    if (item.Values.Count != 0)
                    {
                        flag = true;
                    }
                }
            }

            //視界に入っている中ではデータがない場合も考慮する必要がある
            //Barは初期状態にて0を含んでいるので、0か0以上しか見えない場合では意味がない
            if (!flag)
            {
                //WellMap等、上手く行かないときはエラーを返す
                return "Data Count is Zero";
            }

            // Nothing is recalculated when both Y bounds are manual.
            if (SettingBase.IsAutoMaxY || SettingBase.IsAutoMinY)
            {
                //Percent系のをtableは最大最小を触らないので、ここで設定をしない
                if (SettingBase.SelectedCellChartCategory.ToString().Contains("100"))
                    return null;

                // Both start at 0, so after the scan the maximum is never below 0 and the minimum
                // never above 0.
                double minCount = 0, maxCount = 0;

                // Stacked categories use each bar feature's PlusCount and MinusCount totals; other
                // categories scan individual values together with their error bars.
                if (SettingBase.SelectedCellChartCategory == ECellChartCategory.StackedBarChart || SettingBase.SelectedCellChartCategory == ECellChartCategory.StackedLineChart)
                {
                    ReCalcMinMaxInBarBase(ref minCount, ref maxCount);
                }
                else
                {
                    ReCalcMinMaxInStackedBarBase(ref minCount, ref maxCount);
                }

                if (SettingBase.IsLogScaleY)
                {
                    // On a log axis the minimum is fixed at 0.01, and a zero or negative maximum
                    // also becomes 0.01. A positive maximum goes through GetMax and is truncated
                    // to int, so a result of 12.5 becomes 12.
                    maxCount = (maxCount == 0) ? 0.01 : maxCount > 0 ? (int)GetMax(maxCount) : 0.01;
                    minCount = 0.01;
                }
                else
                {
                    // On a linear axis a positive maximum goes through GetMax directly, and a
                    // negative minimum goes through it by magnitude with the sign restored:
                    // minCount -3 becomes -GetMax(3).
                    maxCount = (maxCount == 0) ? 0 : maxCount > 0 ? GetMax(maxCount) : 0;
                    minCount = (minCount == 0) ? 0 : minCount < 0 ? -GetMax(-minCount) : 0;
                }

                //最大最小と設定の更新
                SetMinBarYAxis(minCount, maxCount, SettingBase.IsAutoMinY, SettingBase.IsAutoMaxY);
            }

            return null;
        }

        /// <summary>
        /// Widens the range with each bar feature's PlusCount for the top and MinusCount for the
        /// bottom, each only when the feature reports data on that side.
        /// </summary>
        private void ReCalcMinMaxInBarBase(ref double minCount, ref double maxCount)
        {
            foreach (var vm in ChartConponentVMs)
            {
                foreach (var item in ((BarChartViewModel)vm).TmpBarFeatures)
                {
                    if (item.HasPlusData)
                    {
                        var plusCount = item.PlusCount;
                        if (plusCount > maxCount)
                        {
                            maxCount = plusCount;
                        }
                    }

                    if (item.HasMinusData)
                    {
                        var minusCount = item.MinusCount;
                        if (minusCount < minCount)
                        {
                            minCount = minusCount;
                        }
                    }
                }
            }
        }

        private void ReCalcMinMaxInStackedBarBase(ref double minCount, ref double maxCount)
        {
            foreach (var vm in ChartConponentVMs)
            {
                foreach (var item in ((BarChartViewModel)vm).TmpBarFeatures)
                {
                    // Error values are added only when there is exactly one per value; otherwise
                    // bars are measured without them.
                    var isValid = item.Errors.Count == item.Values.Count;
                    for (int i = 0; i < item.Values.Count; i++)
                    {
                        var tmp = item.Values[i];
                        // Example: values 4 and -2 with errors 1 and 0.5 extend the range to 5 at
                        // the top and -2.5 at the bottom; a value of exactly 0 is ignored.
                        if (tmp > 0)
                        {
                            if (isValid)
                                tmp += item.Errors[i];

                            if (maxCount < tmp)
                            {
                                maxCount = tmp;
                            }
                        }
                        else if (tmp < 0)
                        {
                            if (isValid)
                                tmp -= item.Errors[i];

                            if (minCount > tmp)
                            {
                                minCount = tmp;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Histogram parameters
        /// </summary>
        /// <param name="maxCount"></param>
        public void SetMinMaxHistogramYAxis(double maxCount)
        {
            // Applies the histogram Y maximum to every axis view model; the Y minimum is not
            // touched.
            foreach (var item in ChartAxiesVMs)
            {
                item.MaxAxesY = maxCount;
            }

            // Also written to the settings so they show the computed maximum.
            SettingBase.MaxY = maxCount;
        }

        /// <summary>
        ///  Bar parameters
        /// </summary>
        /// <param name="minCount"></param>
        /// <param name="maxCount"></param>
        /// <param name="isMinAuto"></param>
        /// <param name="isMaxAuto"></param>
        public void SetMinBarYAxis(double minCount, double maxCount, bool isMinAuto, bool isMaxAuto)
        {
            // Only the automatic sides are overwritten, both in the view models and in the
            // settings.
            foreach (var item in ChartAxiesVMs)
            {
                //Minが自動設定なら
                if (isMinAuto)
                    item.MinAxesY = minCount;
                //Maxが自動設定なら
                if (isMaxAuto)
                    item.MaxAxesY = maxCount;
            }

            //自動計算したMinを設定UIに反映させる
            if (isMinAuto)
                SettingBase.MinY = minCount;

            //自動計算したMaxを設定UIに反映させる
            if (isMaxAuto)
                SettingBase.MaxY = maxCount;
        }

        /// <summary>
        /// Reworks colours and labels after SetColor. In tile mode it acts only when gate legends
        /// do not take priority and the colour mode is not Data. In merged mode it picks column or
        /// row colouring for gate-priority tables, data colouring for gate-priority data, or the
        /// colour-mode handler otherwise, and merges line data when the first tile is a line chart.
        /// </summary>
        public void SetIChartData_ReMake(bool flagTile, ColorMode colorMode, int chartType, bool isGatePriorityLendegends)
        {
            if (flagTile)
            {
                //Gate Priority LendegendでTile表示ならば、再度別な色分けを始めることになり
                //「他の合成系色分け基準がSetIChartData_BuildDataLater_Oneにて一時的にcolorMode == ColorMode.Noneで書き換えているので、本来の情報に書き換える」
                if (!isGatePriorityLendegends)
                {
                    //Setting Mode＋Onlyと Setting Mode＋Onlyの優先度があり、後者が優先される
                    if (colorMode != ColorMode.Data)
                    {
                        SetIChartData_ReMake_Tile_NotColorData();
                    }
                }
            }
            else
            {
                // The first tile view model decides whether the merged chart is a line chart, so
                // the tile list must hold at least one view model here.
                var firstData = ChartConponentVMTileList.First();
                var isLine = (firstData is ScatterChartViewModel) && ((firstData as ScatterChartViewModel).IsLine);

                //Gate Priority LendegendでMearge(通常)表示ならば
                if (isGatePriorityLendegends && (SettingBase.SelectedChartTable.UseColElementInGate || SettingBase.SelectedChartTable.UseRowElementInGate))
                {
                    // IsRowColChanged swaps the meaning of row and column: column colouring is
                    // used for a gate column when not swapped, or for a gate row when swapped.
                    if ((SettingBase.SelectedChartTable.UseColElementInGate == true && !settingBase.IsRowColChanged) ||
                        (SettingBase.SelectedChartTable.UseRowElementInGate && settingBase.IsRowColChanged))
                    {
                        SetIChartData_ReMake_Mearge_ColorTableCol();
                    }
                    else
                    {
                        SetIChartData_ReMake_Mearge_ColorTableRow();
                    }

                    if (isLine)
                    {
                        // Line charts under table-gate priority also need the tiles' line data in
                        // the merged chart.
                        SetIChartData_ReMake_LineMerge_GatePriority_TableGate();
                    }
                }
                else if (isGatePriorityLendegends && settingBase.SelectedChartTable.UseDataElementInGate)
                {
                    // Data-element gates colour the merged chart by data, and line charts then
                    // append all tiles' line data.
                    SetIChartData_ReMake_Mearge_ColorData();

                    if (isLine)
                    {
                        SetIChartData_ReMake_LineMerge_Simple();
                    }
                }
                else
                {
                    if (isLine)
                    {
                        SetIChartData_ReMake_LineMerge(flagTile, colorMode);
                    }
                    else
                    {
                        //行と列が入れ替わっている場合は、色分けの行と列も入れ替える
                        if (colorMode == ColorMode.TableRow && settingBase.IsRowColChanged)
                        {
                            // For example TableRow with swapped rows and columns becomes TableCol,
                            // and the reverse.
                            colorMode = ColorMode.TableCol;
                        }
                        else if (colorMode == ColorMode.TableCol && settingBase.IsRowColChanged)
                        {
                            colorMode = ColorMode.TableRow;
                        }
                        var xxxx = new Tuple<bool, ColorMode>(flagTile, colorMode);
                        // The handler is looked up by tile flag and adjusted colour mode; in this
                        // branch the tile flag is always false.
                        SetIChartData_ForScatterHistogramPie_ReMakeDic[xxxx]();
                    }
                }


            }
        }

        /// <summary>
        /// LineがTile、かつGatePriorityLendegends
        /// </summary>
        private void SetIChartData_ReMake_LineMerge_GatePriority_TableGate()
        {
            //グラフデータ統合のケアである
            if (ChartMode == EChartMode.Object)
            {
                // In Object mode the merged chart takes the first tile's LineData as it is; other
                // modes append every tile's line data instead.
                var firstData = (ChartConponentVMTileList.First()) as ScatterChartViewModel;
                (ChartConponentVMMerge as ScatterChartViewModel).LineData = firstData.LineData;
            }
            else
            {
                SetIChartData_ReMake_LineMerge_Simple();
            }
        }

        private void SetIChartData_ReMake_LineMerge_Simple()
        {
            // Appends every tile's LineData entries to the merged view model's LineData in tile
            // order, without clearing it first.
            foreach (var cellLineData in ChartConponentVMTileList)
            {
                foreach (var chartData in (cellLineData as ScatterChartViewModel).LineData)
                {
                    (ChartConponentVMMerge as ScatterChartViewModel).LineData.Add(chartData);
                }
            }
        }
        #endregion
    }
}
