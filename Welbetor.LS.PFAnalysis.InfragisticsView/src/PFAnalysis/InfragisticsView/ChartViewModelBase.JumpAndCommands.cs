/*
 * Lays out and exports a grid of chart components, and provides the chart's context-menu commands.
 * Layout helpers add one rotated caption per component to CaptionVMs and size each component for
 * its axis strips. AdjustMinMax rounds an axis range outward to round step values. Jump helpers
 * group plotted features into JumpInfoItem records and then fill in their tree and node names from
 * the database table and link info, so MakeJumpInfoItemsBase runs before
 * SetTreeNameAndNodeNameForJumpInfoItems. Commands are created lazily and cached in backing
 * fields; several depend on SelectedTableInfo, ChartType, gate shapes on ChartAxiesVMs, or a hit
 * test of ContextMenuOpenPoint against ChartConponentVMs.
 */
using Microsoft.Win32;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView.Controls;
using Welbetor.LS.PFAnalysis.InfragisticsView.Trend3DPlot;
using Welbetor.LS.PFAnalysis.Model;
using Infragistics.Controls.Charts;
using Infragistics.Controls.Charts.Shapes;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Media3D;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public abstract partial class ChartViewModelBase : ViewModelBase, ICloneable, IDisposable
    {
        #region "Layout計算"
        /// <summary>
        /// Appends one caption label per chart component to CaptionVMs and does not clear the list
        /// first, so each call adds a full set. Row and Col are used as 1-based grid positions.
        /// Example: chartWidth 200, offset1 20, offset2 10, offset3 5, Col 1 gives PositionX =
        /// 200*1 + 10*0 + 5 + 20*1 = 225; with chartHeight 150 and Row 2, PositionY = 150*1 + 10*1
        /// = 160.
        /// </summary>
        private void ResizeSetCaptionVertical(double offset1, double offset2, double offset3, double chartWidth, double chartHeight)
        {
            foreach (var chartComponentVm in this.ChartConponentVMs)
            {
                // Each part reads "(element)Caption", or is empty when that row or column key is
                // absent.
                var viewModelColumn = (chartComponentVm.ChartKey.CheckViewModelColumn != null) ? "(" +
                    chartComponentVm.ChartKey.CheckViewModelColumn.CellChartRowColElement.ToString() + ")" +
                    chartComponentVm.ChartKey.CheckViewModelColumn.Caption : "";
                var viewModelRow = (chartComponentVm.ChartKey.CheckViewModelRow != null) ? "(" +
                    chartComponentVm.ChartKey.CheckViewModelRow.CellChartRowColElement.ToString() + ")" +
                    chartComponentVm.ChartKey.CheckViewModelRow.Caption : "";

                // The label is chartWidth long and offset1 thick. Rotation 90 turns it upright, so
                // it fills the strip offset1 wide beside the chart.
                var vm = new ChartLabelViewModel()
                {
                    ViewWidth = chartWidth,
                    ViewHeight = offset1,
                    PositionX = chartWidth * chartComponentVm.Col + offset2 * (chartComponentVm.Col - 1) + offset3 + offset1 * chartComponentVm.Col,
                    PositionY = chartHeight * (chartComponentVm.Row - 1) + offset2 * (chartComponentVm.Row - 1),

                    Moji = (viewModelColumn != "" && viewModelRow != "") ? viewModelColumn + "-" + viewModelRow : viewModelColumn + viewModelRow,
                    Rotation = 90,
                    ColIndex = chartComponentVm.Col,
                    RowIndex = chartComponentVm.Row,
                };

                this.CaptionVMs.Add(vm);
            }
        }

        /// <summary>
        /// Only the left column (Col 1) gets a vertical axis strip and only the bottom row (Row ==
        /// rowCount) gets a horizontal one; the bottom-left cell gets both. When IsUnnessesaryAxies
        /// is true, no cell gets either. Example with rowCount 3: (Row 1, Col 1) gets AxeWidth
        /// only, (Row 3, Col 2) gets AxeHeight only, (Row 3, Col 1) gets both, and (Row 2, Col 2)
        /// gets neither.
        /// </summary>
        private void ResizeSetAxesViewWidth(int rowCount, double chartWidth, double chartHeight)
        {
            foreach (var chartComponentVm in this.ChartConponentVMs)
            {
                if (IsUnnessesaryAxies())
                {
                    chartComponentVm.AxesWidth = 0;
                    chartComponentVm.AxesHeight = 0;
                }
                else if (chartComponentVm.Col == 1 && chartComponentVm.Row != rowCount)
                {
                    chartComponentVm.AxesWidth = AxeWidth;
                    chartComponentVm.AxesHeight = 0;
                }
                else if (chartComponentVm.Row == rowCount && chartComponentVm.Col != 1)
                {
                    chartComponentVm.AxesWidth = 0;
                    chartComponentVm.AxesHeight = AxeHeight;
                }
                else if (chartComponentVm.Row == rowCount && chartComponentVm.Col == 1)
                {
                    chartComponentVm.AxesWidth = AxeWidth;
                    chartComponentVm.AxesHeight = AxeHeight;
                }
                else
                {
                    chartComponentVm.AxesWidth = 0;
                    chartComponentVm.AxesHeight = 0;
                }

                // View size includes the axis strips, so the hit tests below count a click on an
                // axis as a click on that component.
                chartComponentVm.ViewWidth = chartWidth + chartComponentVm.AxesWidth;
                chartComponentVm.ViewHeight = chartHeight + chartComponentVm.AxesHeight;
            }
        }

        /// <summary>
        /// Turns a zero-based index into spreadsheet-style column letters: 0 → "A", 25 → "Z", 26 →
        /// "AA", 27 → "AB". Each pass takes the last letter from index % 26, then index / 26 - 1
        /// moves to the next higher letter. The loop stops at -1, not 0, so 0 still produces "A"
        /// and 26 continues to a second letter.
        /// </summary>
        private string GetColumnName(int index)
        {
            string name = "";
            do
            {
                // 65 is the character code of 'A', so remainders 0–25 map to 'A'–'Z'. Each new
                // letter is put in front of the ones already built.
                name = Convert.ToChar(index % 26 + 65) + name;
                index = index / 26 - 1;
            }
            while (index != -1);
            return name;
        }
        #endregion

        /// <summary>
        /// 軸のMaxMin調整を行います。
        /// </summary>
        /// <param name="chartMin">軸の最小値</param>
        /// <param name="chartMax">軸の最大値</param>
        /// <returns>[0]：調整済みの軸の最小値、[1]：調整済みの軸の最大値</returns>
        public List<decimal> AdjustMinMax(decimal chartMin, decimal chartMax)
        {
            // Each bound is moved outward to a round value. A positive max is raised by GetMax. A
            // negative max is negated, shrunk in magnitude by GetMin, and negated back, which also
            // moves it up. Zero bounds stay as they are. Example: AdjustMinMax(12, 80): GetMax(80)
            // = 100, GetMin(12) = 10, and since 100 > 10*3 the min becomes 0, giving [0, 100].
            if (chartMax != 0)
            {
                if (chartMax > 0)
                {
                    chartMax = (decimal)GetMax((double)chartMax);
                }
                else
                {
                    chartMax = -(decimal)GetMin((double)(-chartMax));
                }
            }
            if (chartMin != 0)
            {
                if (chartMin > 0)
                {
                    chartMin = (decimal)GetMin((double)chartMin);
                }
                else
                {
                    // A negative min grows in magnitude through GetMax and is negated back, so it
                    // moves further down.
                    chartMin = -(decimal)GetMax((double)(-chartMin));
                }
            }

            // Keeps the range non-empty. For example, both bounds at 0 give [-1, 1].
            if (chartMax == chartMin)
            {
                chartMin -= 1;
                chartMax += 1;
            }

            // For an all-positive range whose max is more than three times its min, the axis
            // starts at zero instead.
            if (chartMax > 0 && chartMin > 0)
            {
                if (chartMax > chartMin * 3)
                { chartMin = 0; }
            }

            return new List<decimal>() { chartMin, chartMax };
        }

        #region Max値、Min値を取得
        /// <summary>
        /// Expects a positive value; AdjustMinMax passes only positive magnitudes. It adds a 5%
        /// margin, rounds log10 to the nearest integer to get a power of ten, and picks a step of
        /// 0.2, 0.5 or 1 times that power from the rounded leading digit. It then returns one step
        /// above the rounded step count. Example: 30 → 31.5, log10 ≈ 1.50 rounds to 1, decade 10,
        /// leading digit 3, step 5, round(6.3) + 1 = 7, result 35.
        /// </summary>
        public double GetMax(double d2)
        {
            double d1 = 0;
            d1 = d2 * 1.05;
            double exponent = Math.Log10(d1);
            // Math.Round uses to-even rounding at midpoints by default, which also applies to the
            // rounded digit and the step count below.
            double decade = Math.Pow(10, Math.Round(exponent, 0));
            double leadingDigit = Math.Round(d1 / decade, 0);
            double step;
            if (leadingDigit < 2)
            { step = decade * 0.2; }
            else if (leadingDigit < 5)
            { step = decade * 0.5; }
            else
            { step = decade; }
            // The extra step puts the result above the value. Example: 80 → 84, decade 100,
            // leading digit 1, step 20, round(4.2) + 1 = 5, result 100.
            double stepCount = Math.Round(d1 / step, 0) + 1;
            return step * stepCount;
        }

        /// <summary>
        /// Same step choice as GetMax, but returns one step below the rounded count, for use as a
        /// lower bound. Example: 12 → 12.6, decade 10, leading digit 1, step 2, round(6.3) - 1 = 5,
        /// result 10.
        /// </summary>
        public double GetMin(double d2)
        {
            double d1 = 0;
            d1 = d2 * 1.05;
            double exponent = Math.Log10(d1);
            double decade = Math.Pow(10, Math.Round(exponent, 0));
            double leadingDigit = Math.Round(d1 / decade, 0);
            double step;
            if (leadingDigit < 2)
            { step = decade * 0.2; }
            else if (leadingDigit < 5)
            { step = decade * 0.5; }
            else
            { step = decade; }
            double stepCount = Math.Round(d1 / step, 0) - 1;
            return step * stepCount;
        }
        #endregion

        /// <summary>
        /// Uses the stored ContextMenuOpenPoint rather than the argument. It returns the first
        /// component, in list order, whose view rectangle strictly contains that point. Points
        /// exactly on an edge miss, and null is returned when nothing matches.
        /// </summary>
        public ChartPositionColorViewModelBase GetChartComponentByHitTest(object ctl)
        {
            Point xy = this.ContextMenuOpenPoint;

            foreach (ChartPositionColorViewModelBase axiesvm in ChartConponentVMs)
            {
                if (xy.X > axiesvm.PositionX &&
                    xy.X < axiesvm.PositionX + axiesvm.ViewWidth &&
                    xy.Y > axiesvm.PositionY &&
                    xy.Y < axiesvm.PositionY + axiesvm.ViewHeight)
                {
                    return axiesvm;
                }
            }
            return null;
        }

        /// <summary>
        /// Boolean form of the same strict rectangle test. The copy-under-mouse commands use it as
        /// their CanExecute, so they are enabled only while GetChartComponentByHitTest would find a
        /// component.
        /// </summary>
        public bool GetHitTestToChart(object ctl)
        {
            Point xy = this.ContextMenuOpenPoint;

            foreach (ChartPositionColorViewModelBase axiesvm in ChartConponentVMs)
            {
                if (xy.X > axiesvm.PositionX &&
                    xy.X < axiesvm.PositionX + axiesvm.ViewWidth &&
                    xy.Y > axiesvm.PositionY &&
                    xy.Y < axiesvm.PositionY + axiesvm.ViewHeight)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any axes view model of the given chart holds at least one gate shape.
        /// The jump and clear-region commands enable on it.
        /// </summary>
        public bool IsDefinedGate(ChartViewModelBase vm)
        {
            foreach (var item in vm.ChartAxiesVMs)
            {
                if (item.GateShapeViewModels.Count > 0)
                { return true; }
            }
            return false;
        }

        /// <summary>
        /// 次にまた同じ選択肢を選んだときに値が重複する
        /// </summary>
        protected void ResetColumn()
        {
            // Empties the table and column lists and clears the three selections, so the next fill
            // starts from empty lists and no selection.
            TableList.Clear();
            XColumnsList.Clear();
            YColumnsList.Clear();
            SelectedTableInfo = null;
            SelectedXColumnInfo = null;
            SelectedYColumnInfo = null;
        }

        #region Jump
        /// <summary>
        /// Produces one JumpInfoItem per distinct (well, time point, field, Z) combination, where a
        /// null Z counts as 0. The anonymous-type key compares by value, and groups come out in
        /// order of first appearance. Example: two features in well 1 at T0 F0 and one in well 2
        /// give two items, the first holding two object IDs. An empty list gives an empty result.
        /// </summary>
        public List<JumpInfoItem> MakeJumpInfoItemsBase(List<IFeatureData> objectDatas)
        {
            List<JumpInfoItem> jumpInfoItems = new List<JumpInfoItem>();

            // TF/WF/Zで分類する
            var tfwfGroupings = from feature in objectDatas
                                group feature by new
                                {
                                    // These are unboxing casts, so each stored value must be a
                                    // boxed int; any other boxed type throws InvalidCastException.
                                    Well = (int)feature.DataDic[ObjectData.GetWellIDColumnName()],
                                    Time = (int)feature.DataDic[ObjectData.GetTimePointColumnName()],
                                    Field = (int)feature.DataDic[ObjectData.GetFieldIndexColumnName()],
                                    Z = (feature.DataDic[ObjectData.GetZIndexColumnName()] == null)
                                    ? 0 : (int)feature.DataDic[ObjectData.GetZIndexColumnName()]
                                } into grouping
                                select grouping;

            foreach (var grouping in tfwfGroupings)
            {
                var jumpInfoItem = new JumpInfoItem()
                {
                    F = grouping.Key.Field,
                    T = grouping.Key.Time,
                    Z = grouping.Key.Z,
                    WellID = grouping.Key.Well
                };
                foreach (var feature in grouping)
                {
                    // Every feature contributes its ID. Track IDs are added only when present, and
                    // repeated track IDs within a group are added again.
                    long objectID = (long)feature.DataDic[ObjectData.GetIDColumnName()];
                    jumpInfoItem.ObjectIDs.Add(objectID);

                    if (feature.DataDic[ObjectData.GetTrackIDColumnName()] != null)
                    {
                        jumpInfoItem.TrackIDs.Add((long)feature.DataDic[ObjectData.GetTrackIDColumnName()]);
                    }
                }
                jumpInfoItems.Add(jumpInfoItem);
            }

            return jumpInfoItems;
        }

        /// <summary>
        /// Requires SelectedTableInfo to be set. The object table case and the derived table case
        /// fill SourceName, TreeName and NodeName differently.
        /// </summary>
        public void SetTreeNameAndNodeNameForJumpInfoItems(List<JumpInfoItem> jumpInfoItems)
        {
            var tableInfoList = FeatureDataBase.GetTableInfo();
            var linkInfoList = FeatureDataBase.GetLinkInfo();
            // A link-data (ObectLinkData) table with the same source name as the selection marks a derived table.
            // Without one, the selection is treated as the object table itself. SingleOrDefault
            // throws if more than one such table matches.
            var parentTableInfo = tableInfoList.SingleOrDefault(item => item.OriginalType == EOriginalTableType.ObectLinkData
                                                                       && item.SourceName == SelectedTableInfo.SourceName);

            // Object table: the tree is the table's own source and there is no node. Tracking
            // charts also expand each track ID into the IDs of all objects on that track in the
            // same well.
            if (parentTableInfo == null)
            {
                // Objectテーブル
                foreach (var jumpInfoItem in jumpInfoItems)
                {
                    jumpInfoItem.SourceName = SelectedTableInfo.SourceName;
                    jumpInfoItem.TreeName = SelectedTableInfo.SourceName;
                    jumpInfoItem.NodeName = null;
                    if (this is TrackingChartViewModel)
                    {
                        foreach (var trackID in jumpInfoItem.TrackIDs)
                        {
                            // Objects are looked up per track in the item's well. A null result
                            // contributes nothing.
                            var objectDatas = featureDBChartManager.GetObjectDataInTrackingNumber(jumpInfoItem.SourceName, trackID, jumpInfoItem.WellID);
                            if (objectDatas != null)
                            {
                                foreach (var objectData in objectDatas)
                                {
                                    long ObjectID = (long)objectData.DataDic[ObjectData.GetIDColumnName()];
                                    jumpInfoItem.ObjectIDs.Add(ObjectID);
                                }
                            }

                        }

                    }
                }
            }
            else
            {
                // Objectテーブル以外(追跡テーブルも含む)

                var parentObjectTableName = linkInfoList
                    .Where(item => item.ObjectLinkTableName == parentTableInfo.Name)
                    .First().TargetObjectTableName;

                // Single throws unless exactly one table has that name. Its source name becomes
                // the tree, and the selected table becomes the node.
                var tree = tableInfoList.Single(item => item.Name == parentObjectTableName).SourceName;
                var node = SelectedTableInfo.SourceName;

                foreach (var jumpInfoItem in jumpInfoItems)
                {
                    jumpInfoItem.SourceName = node;
                    jumpInfoItem.TreeName = tree;
                    jumpInfoItem.NodeName = node;
                    // Track IDs are dropped for derived tables, so only object IDs travel with
                    // these items.
                    jumpInfoItem.TrackIDs.Clear();
                }
            }
        }
        #endregion

        /// <summary>
        /// 指定軸範囲でクリップされたデータ集合を得る
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
        public List<IFeatureData> GetClipedFeatures(ChartAxiesViewModelBase vm)
        {
            // gate無かったら処理終了
            if (vm.GateShapeViewModels == null || vm.GateShapeViewModels.Count == 0) { return null; }

            // 現在プロットされているグラフが対象
            List<IFeatureData> currentData = new List<IFeatureData>();
            // Each Data entry is one plotted series; all series are merged into one list before
            // gating.
            foreach (var item in vm.Data)
            {
                currentData.AddRange(item);
            }

            // Only the first source of the first gate shape is applied; any further gates or
            // sources are ignored here.
            IGateParameter gateParameter = vm.GateShapeViewModels[0].Sources[0];

            // Filtering is delegated to the gate previewer, which uses the chart's X and Y value
            // names to read each feature's coordinates.
            return WindowItemProvider.GatePreviewer.GetGatedChartData(currentData, gateParameter, XValueName, YValueName);
        }
        #region 範囲設定・範囲Jump
        #region region Command
        /// <summary>
        /// All command properties here follow one pattern: the RelayCommand is built on first get
        /// and cached in its backing field, so bindings always receive the same instance. This one
        /// clears GateAnalysisType and is always enabled.
        /// </summary>
        public ICommand ChangeMouseToolUnknownShotCommand
        {
            get
            {
                if (this.changeMouseToolUnknownShotCommand == null)
                {
                    this.changeMouseToolUnknownShotCommand =
                    new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () => this.GateAnalysisType = null,
                        () => true);
                }

                return this.changeMouseToolUnknownShotCommand;
            }
        }

        /// <summary>
        /// Linear gating is offered only while the chart is in histogram mode.
        /// </summary>
        public ICommand ChangeMouseLinearXShotCommand
        {
            get
            {
                if (this.changeMouseToolLinearXCommand == null)
                {
                    this.changeMouseToolLinearXCommand =
                    new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () => this.GateAnalysisType = Model.GateAnalysisType.Linear,
                        () => this.ChartType == (int)ECellChartMode.Histogram);
                }

                return this.changeMouseToolLinearXCommand;
            }
        }

        /// <summary>
        /// Rectangle, polygon and both quadtree tools are offered only while the chart is in
        /// scatter mode.
        /// </summary>
        public ICommand ChangeMouseToolRectangleCommand
        {
            get
            {
                if (this.changeMouseToolRectangleCommand == null)
                {
                    this.changeMouseToolRectangleCommand =
                    new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () => this.GateAnalysisType = Model.GateAnalysisType.Rectangle,
                        () => this.ChartType == (int)ECellChartMode.Scatter);
                }

                return this.changeMouseToolRectangleCommand;
            }
        }

        public ICommand ChangeMouseToolPolygonCommand
        {
            get
            {
                if (this.changeMouseToolPolygonCommand == null)
                {
                    this.changeMouseToolPolygonCommand =
                    new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () => this.GateAnalysisType = Model.GateAnalysisType.Polygon,
                        () => this.ChartType == (int)ECellChartMode.Scatter);
                }

                return this.changeMouseToolPolygonCommand;
            }
        }

        public ICommand ChangeMouseToolQuadtreeCommand
        {
            get
            {
                if (this.changeMouseToolQuadtreeCommand == null)
                {
                    this.changeMouseToolQuadtreeCommand =
                    new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () => this.GateAnalysisType = Model.GateAnalysisType.Quadtree,
                        () => this.ChartType == (int)ECellChartMode.Scatter);
                }

                return this.changeMouseToolQuadtreeCommand;
            }
        }

        public ICommand ChangeMouseToolQuadtreeWithHingeCommand
        {
            get
            {
                if (this.changeMouseToolQuadtreeWithHingeCommand == null)
                {
                    this.changeMouseToolQuadtreeWithHingeCommand =
                        new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                            () => this.GateAnalysisType = Model.GateAnalysisType.QuadtreeWithHinge,
                            () => this.ChartType == (int)ECellChartMode.Scatter);
                }

                return this.changeMouseToolQuadtreeWithHingeCommand;
            }
        }
        #region Clone Chart To another windows

        /// <summary>
        /// 自分が表示しているグラフを他のウィンドウにグラフを登録する
        /// </summary>
        public ICommand CopyToAnotherChartCommand
        {
            get
            {
                if (this.copyToAnotherChartCommand == null)
                {
                    // Clones this view model. If a CloneChartToAnotherTab handler is attached, the
                    // clone goes there with a tab number parsed from the command parameter, and
                    // int.Parse throws on non-numeric text. Otherwise the clone builds its own
                    // chart and is shown in a new bare window.
                    this.copyToAnotherChartCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            var enableTabVm = Clone() as ChartViewModelBase;
                            if (this.CloneChartToAnotherTab != null)
                            {
                                this.CloneChartToAnotherTab(enableTabVm, int.Parse(para.ToString()));
                            }
                            else
                            {
                                enableTabVm.CreateChart();
                                var cellCtl = new CellChartControl(this.ChartType);
                                cellCtl.DataContext = enableTabVm;

                                Window win = new System.Windows.Window()
                                {
                                    Content = cellCtl,
                                };
                                win.Show();
                            }
                        },
                        (para) =>
                        {
                            // Enabled only once a table is selected.
                            return this.SelectedTableInfo != null;
                        }
                        );
                }

                return this.copyToAnotherChartCommand;
            }
        }



        /// <summary>
        /// 自分が表示しているグラフをマウスカーソルが指し示すグラフを他のウィンドウにグラフを登録する
        /// </summary>
        public ICommand CopyUnderMouserChartTorAnotherChartCommand1
        {
            get
            {
                if (this.copyUnderMouserChartTorAnotherChartCommand1 == null)
                {
                    // The four CopyUnderMouser commands differ only in the fixed tab number (1–4)
                    // they pass, instead of parsing the parameter.
                    this.copyUnderMouserChartTorAnotherChartCommand1 = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            CopyUnderMouseChartToAnotherChartBase(para, 1);
                        },
                        (para) =>
                        {
                            return this.GetHitTestToChart(para);
                        }
                        );
                }

                return this.copyUnderMouserChartTorAnotherChartCommand1;
            }
        }
        /// <summary>
        /// 自分が表示しているグラフをマウスカーソルが指し示すグラフを他のウィンドウにグラフを登録する
        /// </summary>
        public ICommand CopyUnderMouserChartTorAnotherChartCommand2
        {
            get
            {
                if (this.copyUnderMouserChartTorAnotherChartCommand2 == null)
                {
                    this.copyUnderMouserChartTorAnotherChartCommand2 = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            CopyUnderMouseChartToAnotherChartBase(para, 2);
                        },
                        (para) =>
                        {
                            return this.GetHitTestToChart(para);
                        }
                        );
                }

                return this.copyUnderMouserChartTorAnotherChartCommand2;
            }
        }
        /// <summary>
        /// 自分が表示しているグラフをマウスカーソルが指し示すグラフを他のウィンドウにグラフを登録する
        /// </summary>
        public ICommand CopyUnderMouserChartTorAnotherChartCommand3
        {
            get
            {
                if (this.copyUnderMouserChartTorAnotherChartCommand3 == null)
                {
                    this.copyUnderMouserChartTorAnotherChartCommand3 = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            CopyUnderMouseChartToAnotherChartBase(para, 3);
                        },
                        (para) =>
                        {
                            return this.GetHitTestToChart(para);
                        }
                        );
                }

                return this.copyUnderMouserChartTorAnotherChartCommand3;
            }
        }
        /// <summary>
        /// 自分が表示しているグラフをマウスカーソルが指し示すグラフを他のウィンドウにグラフを登録する
        /// </summary>
        public ICommand CopyUnderMouserChartTorAnotherChartCommand4
        {
            get
            {
                if (this.copyUnderMouserChartTorAnotherChartCommand4 == null)
                {
                    this.copyUnderMouserChartTorAnotherChartCommand4 = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            CopyUnderMouseChartToAnotherChartBase(para, 4);
                        },
                        (para) =>
                        {
                            return this.GetHitTestToChart(para);
                        }
                        );
                }

                return this.copyUnderMouserChartTorAnotherChartCommand4;
            }
        }
        /// <summary>
        /// Unlike CopyToAnotherChartCommand, the clone is narrowed to the single component under
        /// the context-menu point before display. It relies on the hit test finding a component,
        /// which the commands' CanExecute checks.
        /// </summary>
        void CopyUnderMouseChartToAnotherChartBase(object para, int intdex)
        {
            var enableTabVm = Clone() as ChartViewModelBase;

            var chart = GetChartComponentByHitTest(para);
            // The hit component's key must be a CellChartKey, otherwise the cast throws.
            enableTabVm.SettingBase.SetTableOnlyOneChartComponent((CellChartKey)chart.ChartKey);

            if (this.CloneChartToAnotherTab != null)
            {
                this.CloneChartToAnotherTab(enableTabVm, intdex);
            }
            else
            {
                enableTabVm.CreateChart();
                var cellCtl = new CellChartControl(this.ChartType);
                cellCtl.DataContext = enableTabVm;

                Window win = new System.Windows.Window()
                {
                    Content = cellCtl,
                };
                win.Show();
            }
        }
        #endregion

        /// <summary>
        /// 現在のゲートにクリップされたデータセットを新たなレイヤに表示する
        /// </summary>
        public ICommand JumpClipedAreaUnderMouserChartCommand
        {
            get
            {
                if (this.jumpClipedAreaUnderMouserChartCommand == null)
                {
                    // Hands this chart to the jump-execution method, which handles the data
                    // clipped by the current gate. The command is enabled only while some gate is
                    // defined.
                    this.jumpClipedAreaUnderMouserChartCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            JumpClipedAreaUnderMouserChartCommand_Exec(this);
                        },
                        (para) =>
                        {
                            return IsDefinedGate(this);
                        }
                        );
                }

                return this.jumpClipedAreaUnderMouserChartCommand;
            }
        }

        /// <summary>
        /// マウスのGate領域をクリアする
        /// </summary>
        public ICommand ClearChartRegionCommand
        {
            get
            {
                if (this.clearChartRegionCommand == null)
                {
                    this.clearChartRegionCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>(
                        (para) =>
                        {
                            // Removes gates from every axes view model. Afterwards IsDefinedGate
                            // is false, so both this command and the jump command disable.
                            foreach (var item in ChartAxiesVMs)
                            {
                                item.GateShapeViewModels.Clear();
                            }
                        },
                        (para) =>
                        {
                            return IsDefinedGate(this);
                        }
                        );
                }

                return this.clearChartRegionCommand;
            }
        }
        #endregion
        #endregion

        #region "データ保存　CSV"
        public ICommand SaveCSVCommand
        {
            get
            {
                if (this.saveCSVCommand == null)
                {
                    this.saveCSVCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
#region UpdateSoftwareStatus
                            // The previous status is kept and Writing is shown while the export
                            // runs.
                            var currentStatus = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Writing;
#endregion

                            try
                            {
                                SaveCSVCommand_Exec();
                            }
                            catch (Exception ex)
                            {
                                // Any export failure is caught and logged with the analysis folder
                                // appended to the log text. Execution then continues, so the
                                // status is still restored.
                                var log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CSV_OUTPUT_ERROR, ex) as HandledException;
                                log.Information += WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder;
                                this.Logger.Write(this, log);
                            }

#region RestoreSoftwareStatus
                            StatusProvider.Status = currentStatus;
#endregion
                        },
                        () =>
                        {
                            return this.SelectedTableInfo != null;
                        }
                        );
                }

                return this.saveCSVCommand;
            }
        }
        #endregion

        #region HeatMap
        /// <summary>
        /// HeatMapのCSVファイルを保存しクリップボードに登録する
        /// </summary>
        public ICommand SaveHeatmapCommand
        {
            get
            {
                if (this.saveHeatmapCommand == null)
                {
                    this.saveHeatmapCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(
                        () =>
                        {
                            #region UpdateSoftwareStatus
                            var currentStatus = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Writing;
                            #endregion

                            SaveHeatMapCommand_Exec();

                            #region RestoreSoftwareStatus
                            StatusProvider.Status = currentStatus;
                            #endregion
                        },
                        () =>
                        {
                            // Enabled only for heatmap charts with a selected table.
                            return this.SelectedTableInfo != null && this.ChartType == ChartTypes.HeatMap;
                        }
                        );
                }

                return this.saveHeatmapCommand;
            }
        }

        /// <summary>
        /// 処理を共通化するために抽出
        /// </summary>
        public void SaveHeatMapCommand_Exec_Common()
        {
            // Without an X column there is nothing to export, so the clipboard receives an empty
            // string instead of stale content.
            if (this.SelectedXColumnInfo == null)
            {
                Clipboard.SetDataObject("");
                return;
            }

            //右下W：最大値、C：最大値　左上W：最小値、C：最小値
            var maxRow = this.ChartAxiesVMs.Max(item => item.IndexRow);
            var maxCol = this.ChartAxiesVMs.Max(item => item.IndexCol);
            var minRow = this.ChartAxiesVMs.Min(item => item.IndexRow);
            var minCol = this.ChartAxiesVMs.Min(item => item.IndexCol);

            Dictionary<int, string> colElements = new Dictionary<int, string>();
            SortedList<int, string> rowElements = new SortedList<int, string>();
            // Captions with a column index supply column headers and those with a row index supply
            // row labels. A later caption overwrites an earlier one with the same index.
            foreach (var item in CaptionVMs)
            {
                if (item.ColIndex.HasValue) { colElements[item.ColIndex.Value] = item.Moji; }
                if (item.RowIndex.HasValue) { rowElements[item.RowIndex.Value] = item.Moji; }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("Feature = ");
            sb.Append(SelectedXColumnInfo.Caption);
            sb.AppendLine();
            // The leading tab leaves the top-left corner empty, so headers line up above the value
            // columns. Tabs go only between columns, never after the last one.
            sb.Append("\t");
            for (int col = minCol; col <= maxCol; col++)
            {
                var text = colElements.ContainsKey(col) ? colElements[col] : "";
                sb.Append(text);
                if (col != maxCol) { sb.Append("\t"); }
            }
            sb.AppendLine();

            for (int row = minRow; row <= maxRow; row++)
            {
                var text = rowElements.ContainsKey(row) ? rowElements[row] : "";
                // The row label is always followed by a tab, matching the header's leading tab.
                sb.Append(text + "\t");

                for (int col = minCol; col <= maxCol; col++)
                {
                    // SingleOrDefault throws if two axes view models share a row and column. A
                    // missing cell or an empty first series leaves the cell blank.
                    var target = ChartAxiesVMs.SingleOrDefault(item => item.IndexRow == row && item.IndexCol == col);
                    if (target != null)
                    {
                        if (target.Data[0].Count != 0)
                        {
                            // Only the first feature of the first series is exported, as its
                            // X-column value converted to double. Example: 3.14159 with
                            // XDecimalPlace 2 is written as "3.14".
                            double? val = (double?)Convert.ChangeType(target.Data[0][0].DataDic[SelectedXColumnInfo.Name], typeof(Double));
                            sb.Append(val.Value.ToString("F" + target.XDecimalPlace));
                        }
                    }
                    if (col != maxCol) { sb.Append("\t"); }
                }
                sb.AppendLine();
            }
            // A blank line separates the grid from the ValidationInfo text appended at the end.
            sb.AppendLine();
            sb.Append(this.ValidationInfo);

            Clipboard.SetDataObject(sb.ToString());
        }
        #endregion
        #region ChartScatter2
        public ICommand SaveFitPointDataCommand
        {
            get
            {
                if (this.saveFitPointDataCommand == null)
                {
                    // The string parameter selects which fit export runs. It is enabled for fit
                    // and plot-fit charts with a selected table.
                    this.saveFitPointDataCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<string>(
                        (param) =>
                        {
                            #region UpdateSoftwareStatus
                            var currentStatus = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Writing;
                            #endregion

                            SaveFitPointDataCommand_Exec(param);

                            #region RestoreSoftwareStatus
                            StatusProvider.Status = currentStatus;
                            #endregion
                        },
                        (param) =>
                        {
                            return this.SelectedTableInfo != null
                                  && (this.ChartType == ChartTypes.FitChart || this.ChartType == ChartTypes.PlotFitChart);
                        }
                        );
                }

                return this.saveFitPointDataCommand;
            }
        }
        /// <summary>
        /// Matches the parameter exactly against "Average", "Curve" and "CurveInfo". Any other
        /// value, including null, does nothing.
        /// </summary>
        private void SaveFitPointDataCommand_Exec(string param)
        {
            if (param == "Average")
            { SaveFitPointDataCommand_Exec_Average(); }
            else if (param == "Curve") { SaveFitPointDataCommand_Exec_CurveFit(); }
            else if (param == "CurveInfo") { SaveFitPointDataCommand_Exec_CurveInfo(); }
        }
        #endregion
    }
}
