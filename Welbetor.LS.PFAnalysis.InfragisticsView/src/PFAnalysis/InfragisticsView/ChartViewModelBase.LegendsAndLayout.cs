/*
 * Builds a chart grid's colours, legend entries, timestamp and validation text, and lays out its
 * tiles, axes and captions. SetBrush turns each tile's Color list into brushes and, for scatter
 * line charts, gives each line a brush by cycling through them. SetLegend adds legend entries to
 * MyLegends from gate colours, data labels, table row or column keys, or a single entry, depending
 * on the colour mode. Calc_Position gives each tile a Row and Col, and Resize then uses those
 * indices to size square charts, place them and build captions for the current ShowMode. All of
 * these read shared state from SettingBase and the ChartConponentVMs and ChartConponentVMTileList
 * collections.
 */
namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    #region 使用している名前空間
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Media;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;
    using Infragistics.Controls.Charts;
    using Infragistics.Controls.Charts.Outdated;
    using Model;
    using Welbetor.LS.PF.ControlLibrary;
    using Welbetor.LS.PF.Model;
    using Welbetor.LS.PF.Model.Datas;
    using Welbetor.LS.PF.Utility;
    using Welbetor.LS.PF.Utility.Extensions;
    using Welbetor.LS.PFAnalysis.DBManager;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Provider;
    using Welbetor.LS.PF.ModelCommon;

    using Size = System.Windows.Size;
    using PFControlLibrary.DataTransferObject;
    using PFControlLibrary.Enum;
    using System.Windows;
#endregion

public abstract partial class ChartViewModelBase : Welbetor.LS.PF.ControlLibrary.ViewModelBase, ICloneable, IDisposable
{
    #region 色を設定
    /// <summary>
    /// 色を設定
    /// </summary>
    public void SetBrush(bool flagTile)
    {
        // Object mode and the other modes both give every tile a brush per colour; they differ in
        // how each line of a scatter chart picks its brush. Brushes are added to the existing
        // Brush and LineBrush lists without clearing them, so anything already there stays in
        // front.
        if (ChartMode == EChartMode.Object)
        {
            foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
            {
                // 色がある
                foreach (var color in item.Color)
                {
                    item.Brush.Add(new SolidColorBrush(color));
                }

                // 折れ線
                //ScatterChartの時
                if (item is ScatterChartViewModel)
                {
                    ScatterChartViewModel scatterChartViewModel = item as ScatterChartViewModel;
                    // The tracking-number flag is read from the first tile for every scatter tile,
                    // so one setting governs the whole grid.
                    bool isSetColorAccordingToTrackingNumber = (ChartConponentVMTileList.First() as ScatterChartViewModel).IsSetColorAccordingToTrackingNumber;
                    for (int i = 0; i < scatterChartViewModel.LineData.Count; i++)
                    {
                        if ((ChartMode == EChartMode.Object && isSetColorAccordingToTrackingNumber) || ChartMode == EChartMode.Stats || ChartMode == EChartMode.TrackingStats)
                        {
                            // Wraps the line index onto the brush list. With 3 brushes and 5
                            // lines, indices 0..4 map to brushes 0, 1, 2, 0, 1.
                            int num = i > item.Brush.Count - 1 ? i % item.Brush.Count : i;
                            scatterChartViewModel.LineBrush.Add(item.Brush[num]);
                        }
                        else
                        {
                            // When colours do not follow tracking numbers, every line gets the
                            // same light grey.
                            scatterChartViewModel.LineBrush.Add(Brushes.LightGray);
                        }
                    }
                }
            }
        }
        else
        {
            // With flagTile true, each tile colours its own lines from its own brushes. With
            // flagTile false, the tiles are combined into ChartConponentVMMerge, whose lines draw
            // from the brushes of all tiles.
            if (flagTile)
            {
                // タイル毎に表示
                foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
                {
                    // 色がある
                    foreach (var color in item.Color)
                    {
                        item.Brush.Add(new SolidColorBrush(color));
                    }

                    // 折れ線
                    //ScatterChartの時
                    if (item is ScatterChartViewModel)
                    {
                        ScatterChartViewModel scatterChartViewModel = item as ScatterChartViewModel;
                        // 一本ごとに別の色
                        // スタックチャートでは線の色は無し
                        if (scatterChartViewModel.IsLine)
                        {
                            int count = scatterChartViewModel.Brush.Count;
                            for (int i = 0; i < scatterChartViewModel.LineData.Count; i++)
                            {
                                // Lines cycle through the tile's brushes, so line i uses brush i %
                                // count. Only charts with IsLine set get line brushes.
                                scatterChartViewModel.LineBrush.Add(scatterChartViewModel.Brush[i % count]);
                            }
                        }
                    }
                }
            }
            else
            {
                // 集約モード
                // 全セルを作る
                List<Brush> allBrush = new List<Brush>();

                // 個別
                foreach (ChartPositionColorViewModelBase item in chartConponentVMTileList)
                {
                    // セルVMにも追加
                    foreach (var color in item.Color)
                    {
                        // The same SolidColorBrush instance goes to the tile and to the shared
                        // list, so tiles and the merged chart reference identical brush objects.
                        SolidColorBrush solidColorBrush = new SolidColorBrush(color);
                        item.Brush.Add(solidColorBrush);
                        allBrush.Add(solidColorBrush);
                    }
                }

                // 統合モード
                {
                    // 全部集める
                    ChartPositionColorViewModelBase item = ChartConponentVMMerge;
                    // allBrush holds brushes tile by tile, in colour order within each tile, and
                    // the merged chart gets them in that same order.
                    foreach (var brush in allBrush)
                    {
                        item.Brush.Add(brush);
                    }

                    // 折れ線
                    //ScatterChartの時
                    if (item is ScatterChartViewModel)
                    {
                        ScatterChartViewModel scatterChartViewModel = item as ScatterChartViewModel;
                        // 一本ごとに別の色
                        // スタックチャートでは線の色は無し
                        if (scatterChartViewModel.IsLine)
                        {
                            int count = allBrush.Count;
                            for (int i = 0; i < scatterChartViewModel.LineData.Count; i++)
                            {
                                scatterChartViewModel.LineBrush.Add(allBrush[i % count]);
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Picks which CellChartKey legend builder makes the per-data legend text, from the chart mode,
    /// chart type and table contents.
    /// </summary>
    public List<string> MakeColorDataLegend(CellChartKey chartkey, ChartTable chartTable)
    {
        // A Stats-mode line chart with the stats time line enabled takes the time-line builder,
        // which is checked before the table contents.
        if(ChartMode == EChartMode.Stats && ChartType == (int)ESpectrumChartType.Line && SettingBase.IsStatsTimeLine)
        {
            return CellChartKey.MakeColorDataLegendWithTimeLineInStats(chartkey, chartTable);
        }
        
        // When the table contains Compound, the Series element is passed to the builder. Otherwise
        // the two-argument overload is used.
        if (chartTable.TableContains(EChartTableElement.Compound))
        {
            return CellChartKey.MakeColorDataLegend(chartkey, chartTable, EChartTableElement.Series);
        }

        return CellChartKey.MakeColorDataLegend(chartkey, chartTable);
    }

    #region 凡例を設定
    /// <summary>
    /// Fills MyLegends, or sets HeatMapBrush for heat maps, using the first rule that applies: heat
    /// map, then gate priority, then data legends, then table or single-colour legends chosen by
    /// colorMode. Entries are added to MyLegends without clearing it first.
    /// </summary>
    public void SetLegend(bool flagTile, ColorMode colorMode, List<string> legends, bool isGatePriorityLendegends)
    {
        // ヒートマップの場合は、HeatmapBrushに
        if (ChartType == (int)ESpectrumChartType.HeatMap)
        {
            // A heat map shows the selected heatmap brush in place of legend entries, so the rest
            // of the method is skipped.
            HeatMapBrush = SettingBase.SelectedHeatmapBrushViewModel;
            return;
        }
        // 優先モードの場合
        if (isGatePriorityLendegends)
        {
            // Gate-priority legends replace every colour-mode legend.
            SetLegendGatePriority();
            return;
        }

        #region 色モードで分岐する
        // データで独自の凡例を作る場合
        if (colorMode == ColorMode.Data)
        {
            // トラッキング表示は別に凡例を作る
            if (ChartMode != EChartMode.Object || !SettingBase.IsCellTrackingLine)
            {
                // In Object mode with cell tracking lines on, a Data colour mode does not return
                // here. It falls into the switch below, which has no Data case, so no legend
                // entries are added.
                SetLegendData(flagTile, legends);
                return;
            }
        }

        switch (colorMode)
        {
            case ColorMode.Table:
                SetLegendTable(flagTile);
                break;
            case ColorMode.TableRow:
            // TableRow and TableCol swap when SettingBase.IsRowColChanged is set. For example,
            // TableCol with the swap on builds row legends, and TableRow with the swap on builds
            // column legends.
            case ColorMode.TableCol:
                // 構成しを元に自中を入れ替えた場合
                if ((!SettingBase.IsRowColChanged && colorMode == ColorMode.TableRow)
                    || (SettingBase.IsRowColChanged && colorMode == ColorMode.TableCol))
                {
                    SetLegendTableRow(flagTile);
                }
                else
                {
                    SetLegendTableCol(flagTile);
                }
                break;
            case ColorMode.Same:
                SetLegendSame(flagTile);
                break;
            default:
                break;
        }
        #endregion
    }

    /// <summary>
    /// Adds one legend entry per checked gate that has a colour in GateColors. Data gates take
    /// precedence: table gates are used only when the chart table does not use a data element in
    /// gates.
    /// </summary>
    private void SetLegendGatePriority()
    {
        if (SettingBase.SelectedChartTable.UseDataElementInGate)
        {
            foreach (var gate in SettingBase.DataGates)
            {
                if (gate.IsChecked)
                {
                    string gateName = (string)gate.Value;
                    // Gates with no entry in GateColors are skipped, not given a default colour.
                    // The gate's Value is cast to string to serve as the key.
                    if (SettingBase.GateColors.ContainsKey(gateName))
                    {
                        Color color = SettingBase.GateColors[gateName];
                        MyLegendViewModel mylegend = new MyLegendViewModel(gate.Caption, color);
                        MyLegends.Add(mylegend);
                    }
                }
            }
            return;
        }

        // Table gates apply when either the column or the row element is used in gates.
        if (SettingBase.SelectedChartTable.UseColElementInGate || SettingBase.SelectedChartTable.UseRowElementInGate)
        {
            foreach (var gate in SettingBase.TableGates)
            {
                if (gate.IsChecked)
                {
                    string gateName = (string)gate.Value;
                    if (SettingBase.GateColors.ContainsKey(gateName))
                    {
                        Color color = SettingBase.GateColors[gateName];
                        MyLegendViewModel mylegend = new MyLegendViewModel(gate.Caption, color);
                        MyLegends.Add(mylegend);
                    }
                }
            }
        }
        return;
    }

    /// <summary>
    /// Pairs legends[i] with the first tile's Color[i] for each of that tile's data items. legends
    /// and Color must hold at least Data.Count items, because they are indexed directly.
    /// </summary>
    private void SetLegendData(bool flagTile, List<string> legends)
    {
        ChartPositionColorViewModelBase chartVM = ChartConponentVMTileList.First();

        for (int i = 0; i < chartVM.Data.Count; i++)
        {
            var value = legends[i];
            var color = chartVM.Color[i];
            MyLegendViewModel legend = new MyLegendViewModel(value, color);
            MyLegends.Add(legend);
        }
    }

    private void SetLegendDataTraking(bool flagTile, List<string> legends)
    {
    }

    /// <summary>
    /// Adds one entry per tile, labelled from its column and row keys and coloured with the tile's
    /// first colour.
    /// </summary>
    private void SetLegendTable(bool flagTile)
    {
        foreach (var chartVM in ChartConponentVMTileList)
        {
            string stringCheckViewModelRow = chartVM.ChartKey.CheckViewModelRow == null ? null : chartVM.ChartKey.CheckViewModelRow.CellChartRowColElement.ToString() + " " + chartVM.ChartKey.CheckViewModelRow.Caption;
            string stringCheckViewModelCol = chartVM.ChartKey.CheckViewModelColumn == null ? null : chartVM.ChartKey.CheckViewModelColumn.CellChartRowColElement.ToString() + " " + chartVM.ChartKey.CheckViewModelColumn.Caption;
            // Each key part is "Element Caption". With both keys present the label is "column -
            // row"; with one present it is that part alone. Tiles with neither key, or with no
            // colour, add no entry.
            string value = stringCheckViewModelCol != null && stringCheckViewModelRow != null ? stringCheckViewModelCol + " - " + stringCheckViewModelRow : stringCheckViewModelCol != null ? stringCheckViewModelCol : stringCheckViewModelRow;

            if (value != null && chartVM.Color.Count > 0)
            {
                var color = chartVM.Color[0];
                MyLegendViewModel mylegend = new MyLegendViewModel(value, color);
                MyLegends.Add(mylegend);
            }
        }
    }

    /// <summary>
    /// Adds one legend entry per distinct column index, taken from a tile in that column that has
    /// at least one colour. A column whose tiles have no colours, or no column key, adds nothing.
    /// </summary>
    private void SetLegendTableCol(bool flagTile)
    {
        HashSet<int> set = new HashSet<int>();
        foreach (var chartVM in ChartConponentVMTileList)
        {
            set.Add(chartVM.IndexCol);
        }

        foreach (int index in set)
        {
            // HashSet collects each IndexCol once, so several tiles in the same column produce a
            // single entry.
            var chartVM = ChartConponentVMTileList.Where(item => item.IndexCol == index && item.Color.Count() > 0).FirstOrDefault();

            if (chartVM != null)
            {
                string stringCheckViewModelCol = chartVM.ChartKey.CheckViewModelColumn == null ? null : chartVM.ChartKey.CheckViewModelColumn.CellChartRowColElement.ToString() + " " + chartVM.ChartKey.CheckViewModelColumn.Caption;

                if (stringCheckViewModelCol != null)
                {
                    var color = chartVM.Color[0];
                    MyLegendViewModel mylegend = new MyLegendViewModel(stringCheckViewModelCol, color);
                    MyLegends.Add(mylegend);
                }
            }
        }
    }



    /// <summary>
    /// Works like the column version, but groups tiles by IndexRow and labels them from the row
    /// key.
    /// </summary>
    private void SetLegendTableRow(bool flagTile)
    {
        HashSet<int> set = new HashSet<int>();
        foreach (var chartVM in ChartConponentVMTileList)
        {
            set.Add(chartVM.IndexRow);
        }

        foreach (int index in set)
        {
            var chartVM = ChartConponentVMTileList.Where(item => item.IndexRow == index && item.Color.Count() > 0).FirstOrDefault();

            if (chartVM != null)
            {
                string stringCheckViewModelRow = chartVM.ChartKey.CheckViewModelRow == null ? null : chartVM.ChartKey.CheckViewModelRow.CellChartRowColElement.ToString() + " " + chartVM.ChartKey.CheckViewModelRow.Caption;

                if (stringCheckViewModelRow != null && chartVM.Color.Count > 0)
                {
                    var color = chartVM.Color[0];
                    MyLegendViewModel mylegend = new MyLegendViewModel(stringCheckViewModelRow, color);
                    MyLegends.Add(mylegend);
                }
            }
        }
    }

    /// <summary>
    /// Adds a single "Data" entry coloured with the first colour of the first tile. At least one
    /// tile with at least one colour is required.
    /// </summary>
    private void SetLegendSame(bool flagTile)
    {
        var color = ChartConponentVMTileList.First().Color.First();
        MyLegendViewModel mylegend = new MyLegendViewModel("Data", color);
        MyLegends.Add(mylegend);
    }
    #endregion

    #region 凡例などの表示位置
    /// <summary>
    /// LegendViewModelの設定
    /// </summary>
    public void SetLegendsVisibility()
    {
        #region 色テーブルの場所
        // Each group of four flags has at most one true, the one matching the selected direction,
        // and a direction such as None leaves all four false.
        IsLegendsVisibilityLeft = SettingBase.SelectedLegendsDirection == ELegendsDirection.Left;
        IsLegendsVisibilityRight = SettingBase.SelectedLegendsDirection == ELegendsDirection.Right;
        IsLegendsVisibilityTop = SettingBase.SelectedLegendsDirection == ELegendsDirection.Top;
        IsLegendsVisibilityBottom = SettingBase.SelectedLegendsDirection == ELegendsDirection.Bottom;
        #endregion

        #region TimeStampの場所
        // The timestamp position uses the same direction enum as the legends.
        IsTimeStampVisibilityLeft = SettingBase.SelectedTimeStampDirection == ELegendsDirection.Left;
        IsTimeStampVisibilityRight = SettingBase.SelectedTimeStampDirection == ELegendsDirection.Right;
        IsTimeStampVisibilityTop = SettingBase.SelectedTimeStampDirection == ELegendsDirection.Top;
        IsTimeStampVisibilityBottom = SettingBase.SelectedTimeStampDirection == ELegendsDirection.Bottom;
        #endregion

        #region ユーザー入力欄の場所
        // The user text box follows the same rule of one flag per direction.
        IsTextBoxVisibilityLeft = SettingBase.SelectedTextBoxDirection == ELegendsDirection.Left;
        IsTextBoxVisibilityTop = SettingBase.SelectedTextBoxDirection == ELegendsDirection.Top;
        IsTextBoxVisibilityRight = SettingBase.SelectedTextBoxDirection == ELegendsDirection.Right;
        IsTextBoxVisibilityBottom = SettingBase.SelectedTextBoxDirection == ELegendsDirection.Bottom;
        #endregion

        //ユーザー入力欄の文字
        ChartComment = SettingBase.ChartComment;

    }
    #endregion

    #region From Subclass::ValidationParameter
    /// <summary>
    /// For heat maps only, computes a validation parameter per reagent from negative- and
    /// positive-control cell values and copies the text to every tile. ValidationInfo is reset to
    /// empty first, so any early return leaves it empty.
    /// </summary>
    private void SetValicationData()
    {
        ValidationInfo = "";
        // The calculation runs only when the table includes well row/column or dose/series
        // information.
        if (chartType == (int)ESpectrumChartType.HeatMap)
        {
            // Wellrow / WellColのどちらかが表記項目に入っているか？
            bool isTableIncludeWellInfo = SettingBase.SelectedChartTable.TableContains(EChartTableElement.WellRow, EChartTableElement.WellCol);
            // DoseもしくはSeriesが入っているか？
            bool isTableIncludeDoseOrSeries = SettingBase.SelectedChartTable.TableContains(EChartTableElement.Dose, EChartTableElement.Series);
            // 整合性パラメータ算出の前提条件
            if (isTableIncludeWellInfo || isTableIncludeDoseOrSeries)
            {
                // Negative- and positive-control values are grouped by reagent name. Both
                // dictionaries get the same keys, so a later lookup by a key from one always finds
                // a list in the other.
                Dictionary<string, List<double>> perReagentRegavValues = new Dictionary<string, List<double>>();
                Dictionary<string, List<double>> perReagentPosValues = new Dictionary<string, List<double>>();
                foreach (ChartPositionColorViewModelBase chartModel in ChartConponentVMTileList)
                {
                    int reagentInfoCount = chartModel.CellChartKey.ReagentInfos.Count;
                    // Every tile must carry exactly one reagent. One tile with zero or several
                    // reagents stops the whole calculation, and the tiles' own ValidationInfo is
                    // left unchanged.
                    if (reagentInfoCount == 0 || reagentInfoCount > 1)
                    {
                        return;
                    }
                    else
                    {
                        ReagentInfo reagentInfo = chartModel.CellChartKey.ReagentInfos.Single();
                        string reagentName = reagentInfo.ReagentName;
                        ControlType reagentControlType = reagentInfo.ControlType;

                        if (!perReagentRegavValues.ContainsKey(reagentName))
                        {
                            perReagentRegavValues.Add(reagentName, new List<double>());
                        }
                        if (!perReagentPosValues.ContainsKey(reagentName))
                        {
                            perReagentPosValues.Add(reagentName, new List<double>());
                        }

                        HeatMapViewModel heatMapViewModel = chartModel as HeatMapViewModel;

                        // Every tile is cast to HeatMapViewModel here. Null values and control
                        // types other than Negative or Positive are not collected.
                        double? value = heatMapViewModel.GetHeatmapValue();
                        if (value != null && reagentControlType == ControlType.Negative)
                        {
                            perReagentRegavValues[reagentName].Add(value.Value);
                        }
                        else if (value != null && reagentControlType == ControlType.Positive)
                        {
                            perReagentPosValues[reagentName].Add(value.Value);
                        }

                    }
                }

                StringBuilder validationStringBuilder = new StringBuilder();
                foreach (KeyValuePair<string, List<double>> perReagentRegavValuesByKey in perReagentRegavValues)
                {
                    string reagentName = perReagentRegavValuesByKey.Key;
                    List<double> classicalValues = perReagentRegavValuesByKey.Value;
                    List<double> modifiedValues = perReagentPosValues[reagentName];
                    // A reagent is reported only with at least three negative and three positive
                    // values. For example, 3 negatives and 2 positives produce no line.
                    if (classicalValues.Count > 2 && modifiedValues.Count > 2)
                    {
                        ValidationParameter validationParameter = new ValidationParameter(classicalValues, modifiedValues, reagentName);
                        validationStringBuilder.Append(validationParameter.GetParameterString());
                        validationStringBuilder.AppendLine();
                    }
                }
                // ToString(0, Length) yields the full text: one parameter string per qualifying
                // reagent, each followed by a newline, or empty if none qualify.
                ValidationInfo = validationStringBuilder.ToString(0, validationStringBuilder.Length);
                foreach (ChartPositionColorViewModelBase chartVM in ChartConponentVMTileList)
                {
                    (chartVM as HeatMapViewModel).ValidationInfo = ValidationInfo;
                }
            }
        }
    }
    #endregion

    #region CurrentTime convert

    /// <summary>
    /// Updates the time stamp.
    /// </summary>
    /// <param name="commanKey">The comman key.</param>
    private void UpdateTimeStamp(CellChartKey commanKey)
    {
        // With no timestamp direction selected, CurentTime is left as it was.
        if (SettingBase.SelectedTimeStampDirection == ELegendsDirection.None) return;

        try
        {
            var tsp = GetTimeStampInfo(commanKey);
            string format = SettingBase.CurrentTimeStringFormat;

            // A single-character custom TimeSpan format must be prefixed with "%" in .NET, or it
            // is read as a standard format; "h", for example, becomes "%h".
            if (format.Count() == 1) format = "%" + format;

            // A null timestamp, meaning not exactly one time point, shows "Error", and so does any
            // exception from the lookup or the formatting.
            CurentTime = tsp != null ? tsp.Value.ToString(format) : "Error";
        }
        catch (Exception)
        {
            CurentTime = "Error";
        }
    }

    /// <summary>
    /// Gets the time stamp info.
    /// </summary>
    /// <param name="commonChartkey">The common chartkey.</param>
    /// <returns></returns>
    private TimeSpan? GetTimeStampInfo(CellChartKey commonChartkey)
    {
        // A timestamp exists only when the key has exactly one time point. Zero or several return
        // null.
        if (commonChartkey.TimePoints.Count != 1) return null;

        return featureDBChartManager.GetTimeStampInfo(SelectedTableInfo.SourceName, commonChartkey.TimePoints.First());
    }

    /// <summary>
    /// TimeSpanの文字列変換
    /// </summary>
    /// <param name="format"></param>
    /// <returns></returns>
    private string TimeSpanStringConvert(string format)
    {
        // Example: "hh'h'mm" becomes "hh\hmm". The quotes are removed and the quoted h is escaped
        // so TimeSpan formatting prints it literally.
        bool isEscape = false;
        var text = new StringBuilder();
        for (int i = 0; i < format.Length; i++)
        {
            // Single quotes toggle literal mode and are dropped. Characters inside the quotes are
            // each prefixed with a backslash.
            if (format[i] == '\'')
            {
                isEscape = !isEscape;
            }
            else
            {
                if (isEscape)
                {
                    text.Append(@"\");
                }
                text.Append(format[i]);
            }
        }
        return text.ToString();
    }
    #endregion

    #region 全体の表示列数を変更
    /// <summary>
    /// Chartの位置をセットする
    /// </summary>
    public void Calc_Position()
    {
        // 格子モードによって列行のセット方法を変える
        if (settingBase.ShowMode == ShowMode.Lattice)
        {
            // Lattice mode takes row and column indices from the settings. VerticalStack fills
            // tiles column by column, and every other mode, including HorizontalStack, fills them
            // row by row.
            Calc_Position_Lattice();
        }
        else if (settingBase.ShowMode == ShowMode.VerticalStack)
        {
            Calc_Position_Stack(true);
        }
        else
        {
            Calc_Position_Stack(false);
        }
    }

    /// <summary>
    /// 格子モードのチャートの位置を決める
    /// </summary>
    public void Calc_Position_Lattice()
    {
        // GetMainGridSize runs before indexing. Each tile's Row and Col are then looked up from
        // its row and column keys.
        GetMainGridSize();

        foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
        {
            item.Row = SettingBase.GetRowIndex(item.ChartKey.CheckViewModelRow);
            item.Col = SettingBase.GetColIndex(item.ChartKey.CheckViewModelColumn);
        }
    }

    /// <summary>
    /// 積み重ねモードのチャートの位置を決める
    /// </summary>
    /// <param name="isVertical"></param>
    private void Calc_Position_Stack(bool isVertical)
    {
        // TileNumber is the number of tiles per run. It must be non-zero, because it is used as
        // the divisor.
        int chartsByPanelCount = 0;

        chartsByPanelCount = settingBase.TileNumber;

        for (int i = 0; i < ChartConponentVMs.Count(); i++)
        {
            // N is the 1-based position within a run and M the 1-based run number. With TileNumber
            // 3 and i = 4, N = 2 and M = 2. With i = 2, vertical gives Col 1, Row 3 and horizontal
            // gives Col 3, Row 1.
            int N = i % chartsByPanelCount + 1;
            int M = i / chartsByPanelCount + 1;

            if (isVertical)
            {
                ChartConponentVMs[i].Col = M;
                ChartConponentVMs[i].Row = N;
            }
            else
            {
                ChartConponentVMs[i].Col = N;
                ChartConponentVMs[i].Row = M;
            }
        }
    }
    #endregion

    #region #################### チャートサイズの変更 ####################
    /// <summary>
    /// タブの座標位置を全て再計算する
    /// </summary>
    public void Resize(Size size)
    {
        // Captions are rebuilt on every resize, so old ones are cleared first. With no charts, the
        // full size is applied directly.
        CaptionVMs.Clear();

        // チャートがない場合
        if (ChartConponentVMs.Count == 0)
        {
            this.SetChartSize(size.Width, size.Height);
            return;
        }

        //
        // 求めてあるデータ
        //
        double captionOffset = 20;
        // offset1 is the gap around each chart, captionOffset is the caption band, and offset2 is
        // the axis margin, dropped to 0 when axes are not needed.
        double offset1 = 5;
        double offset2 = 50;
        if (IsUnnessesaryAxies()) offset2 = 0;

        // The largest Col and Row give the grid size, so Calc_Position must have assigned indices
        // from 1 upward before this call.
        int columnCount = (int)ChartConponentVMs.Max(item => item.Col);
        int rowCount = (int)ChartConponentVMs.Max(item => item.Row);

        //
        // 計算
        //
        // 計算に使う情報
        double widthTotal;
        double heightTotal;

        // totalSizeからチャートを描けるスペースを推定する
        if ((IsShowCaption && settingBase.ShowMode == ShowMode.Lattice))
        {
            // The space left for charts is the size minus one gap more than the number of columns
            // (or rows), minus one caption band and the axis margin.
            widthTotal = size.Width - (columnCount + 1) * offset1 - captionOffset * 1 - offset2;
            heightTotal = size.Height - (rowCount + 1) * offset1 - captionOffset * 1 - offset2;
        }
        else if (IsShowCaption && settingBase.ShowMode == ShowMode.HorizontalStack)
        {
            //追加したキャプション分だけ縦方向の表示スペースを狭める
            widthTotal   = size.Width  - (columnCount + 1) * offset1 -                 offset2;
            // HorizontalStack has a caption band above each row, so every row costs captionOffset
            // plus the gap in height.
            heightTotal  = size.Height - (rowCount    + 1) * (captionOffset + offset1) - offset2;
        }
        else if (IsShowCaption && settingBase.ShowMode == ShowMode.VerticalStack)
        {
            //追加したキャプション分だけ横方向の表示スペースを狭める
            widthTotal = size.Width - (columnCount + 1) * captionOffset - offset2;
            // VerticalStack charges captionOffset per column in place of the gap, and the height
            // keeps plain gaps.
            heightTotal = size.Height - (rowCount + 1) * offset1        - offset2;
        }
        else
        {
            //キャプションを表示しない場合は主に今まで通り
            widthTotal = size.Width - (columnCount + 1) * offset1 - offset2;
            heightTotal = size.Height - (rowCount + 1) * offset1 - offset2;
        }

        // Total/列数 と 高さを比較して
        double baseChartWidth;
        double baseChartHeight;
        // Charts are square, with a side equal to the smaller of the per-column width and the
        // per-row height. For 1000x600, 3 columns, 2 rows, no captions and axes: widthTotal 930
        // (310 per column) and heightTotal 535 (267.5 per row), so the side is 267.5.
        if (widthTotal / columnCount < heightTotal / rowCount)
        {
            // 幅基準
            baseChartWidth = widthTotal / columnCount;
            baseChartHeight = baseChartWidth;
        }
        else
        {
            // 高さ基準
            baseChartHeight = heightTotal / rowCount;
            baseChartWidth = baseChartHeight;
        }

        // The area is the fixed overhead plus the charts. In the example, 1000 - 930 + 3 * 267.5 =
        // 872.5 wide, and 600 - 535 + 2 * 267.5 = 600 high.
        ChartAreaWidth = size.Width - widthTotal + columnCount * baseChartWidth;
        ChartAreaHeight = size.Height - heightTotal + rowCount * baseChartHeight;

        // The legend margins are the area minus the available size, negative when the charts are
        // narrower or shorter. In the example, the right margin's left value is -127.5.
        this.LegendsMarginRight = new Thickness(ChartAreaWidth - size.Width, 0, 0, 0);
        this.LegendsMarginBottom = new Thickness(0, ChartAreaHeight - size.Height, 0, 0);


        // グラフの軸のViewの幅が共通なのでここで設定する
        ResizeSetAxesViewWidth(rowCount, baseChartWidth, baseChartHeight);

        // 値をセットする
        ResizeSetPosition(captionOffset, offset1, offset2, rowCount, baseChartWidth, baseChartHeight);

        // キャプションをセットする
        ResizeSetCaption(captionOffset, offset1, offset2, baseChartWidth, baseChartHeight);

        // The order matters: axis widths, then chart positions, then captions that use the same
        // measures, and the chart size last.
        this.SetChartSize(ChartAreaWidth, ChartAreaHeight);
    }

    #region 表示位置の設定
    /// <summary>
    /// 数値で表示位置を設定する
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="rowCount"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetPosition(double offset1, double offset2, double offset3, int rowCount, double chartWidth, double chartHeight)
    {
        //格子モードでキャプション有りの場合は別の位置も修正する
        if (IsShowCaption && settingBase.ShowMode == ShowMode.Lattice)
        {
            // In the callees, offset1 receives the caption band (20), offset2 the gap (5) and
            // offset3 the axis margin (50 or 0), so the names are shifted against Resize's
            // variables.
            ResizeSetPositionLattice(offset1, offset2, offset3, rowCount, chartWidth, chartHeight);
        }
        else if (IsShowCaption && settingBase.ShowMode == ShowMode.HorizontalStack)
        {
            ResizeSetPositionHorizontal(offset1, offset2, offset3, rowCount, chartWidth, chartHeight);
        }
        else if (IsShowCaption && settingBase.ShowMode == ShowMode.VerticalStack)
        {
            ResizeSetPositionVertical(offset1, offset2, offset3, rowCount, chartWidth, chartHeight);
        }
        else
        {
            // キャプションを表示しない場合は主に今まで通り
            foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
            {
                // The four branches reduce to one rule. Column 1 sits at X = 0, and other columns
                // at (Col-1)*(width+gap) plus the axis margin. Y is (Row-1)*(height+gap) in every
                // branch.
                if (item.Col == 1 && item.Row != rowCount)
                {
                    // Row
                    item.PositionX = 0;
                    item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2;
                }
                else if (item.Row == rowCount && item.Col != 1)
                {
                    // Col
                    item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3;
                    item.PositionY = (rowCount - 1) * chartHeight + (rowCount - 1) * offset2;
                }
                else if (item.Row == rowCount && item.Col == 1)
                {
                    // (1,1)
                    item.PositionX = 0;
                    item.PositionY = (rowCount - 1) * chartHeight + (rowCount - 1) * offset2;
                }
                else
                {
                    // 普通
                    item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3;
                    item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2;
                }
            }
        }
    }

    /// <summary>
    /// 格子モードの設定
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="rowCount"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetPositionLattice(double offset1, double offset2, double offset3, int rowCount, double chartWidth, double chartHeight)
    {
        foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
        {
            if (item.Col == 1 && item.Row != rowCount)
            {
                // Row
                item.PositionX = 0;
                // Lattice adds one caption band to every Y, which leaves room for the column
                // captions across the top.
                item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2 + offset1;
            }
            else if (item.Row == rowCount && item.Col != 1)
            {
                // Col
                item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3;
                item.PositionY = (rowCount - 1) * chartHeight + (item.Row - 1) * offset2 + offset1;
            }
            else if (item.Row == rowCount && item.Col == 1)
            {
                // (1,1)
                item.PositionX = 0;
                item.PositionY = (rowCount - 1) * chartHeight + (item.Row - 1) * offset2 + offset1;
            }
            else
            {
                // 普通
                item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3;
                item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2 + offset1;
            }
        }
    }

    /// <summary>
    /// ウエルアレイ順・横並びモードの設定
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="rowCount"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetPositionHorizontal(double offset1, double offset2, double offset3, int rowCount, double chartWidth, double chartHeight)
    {
        foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
        {
            if (item.Col == 1 && item.Row != rowCount)
            {
                // Row
                item.PositionX = 0;
                // Each row carries its own caption band above it, so Y adds Row*caption. With
                // height 100, gap 5 and caption 20, row 2 starts at 105 + 40 = 145.
                item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2 + item.Row * offset1;
            }
            else if (item.Row == rowCount && item.Col != 1)
            {
                // Col
                item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3;
                item.PositionY = (rowCount - 1) * chartHeight + (rowCount - 1) * offset2 + rowCount * offset1;
            }
            else if (item.Row == rowCount && item.Col == 1)
            {
                // (1,1)
                item.PositionX = 0;
                item.PositionY = (rowCount - 1) * chartHeight + (rowCount - 1) * offset2 + rowCount * offset1;
            }
            else
            {
                // 普通
                item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3;
                item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2 + item.Row * offset1;
            }
        }
    }
    
    /// <summary>
    /// ウエルアレイ順・縦並びモードの設定
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="rowCount"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetPositionVertical(double offset1, double offset2, double offset3, int rowCount, double chartWidth, double chartHeight)
    {
        foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
        {
            if (item.Col == 1 && item.Row != rowCount)
            {
                // Row
                item.PositionX = 0;
                item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2;
            }
            else if (item.Row == rowCount && item.Col != 1)
            {
                // Col
                item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3 + (item.Col - 1) * offset1;
                // In vertical mode, X for columns after the first also adds (Col-1)*caption. Y
                // uses the plain row formula.
                item.PositionY = (rowCount - 1) * chartHeight + (rowCount - 1) * offset2;
            }
            else if (item.Row == rowCount && item.Col == 1)
            {
                // (1,1)
                item.PositionX = 0;
                item.PositionY = (rowCount - 1) * chartHeight + (rowCount - 1) * offset2;
            }
            else
            {
                // 普通
                item.PositionX = (item.Col - 1) * chartWidth + (item.Col - 1) * offset2 + offset3 + (item.Col - 1) * offset1;
                item.PositionY = (item.Row - 1) * chartHeight + (item.Row - 1) * offset2;
            }
        }
    }
    
    #endregion

    #region キャプションの設定

    /// <summary>
    /// キャプションを設定
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetCaption(double offset1, double offset2, double offset3, double chartWidth, double chartHeight)
    {
        // Only the three stacked or lattice modes get dedicated captions. Any other mode except
        // Marge gets per-chart labels when captions are shown, and no captions are made when
        // IsShowCaption is false.
        if (IsShowCaption && settingBase.ShowMode == ShowMode.Lattice)
        {
            ResizeSetCaptionLattice(offset1, offset2, offset3,  chartWidth, chartHeight);
        }
        else if (IsShowCaption && settingBase.ShowMode == ShowMode.HorizontalStack)
        {
            ResizeSetCaptionHorizontal(offset1, offset2, offset3, chartWidth, chartHeight);
        }
        else if (IsShowCaption && settingBase.ShowMode == ShowMode.VerticalStack)
        {
            ResizeSetCaptionVertical(offset1, offset2, offset3, chartWidth, chartHeight);
        }
        else if(settingBase.ShowMode != ShowMode.Marge && IsShowCaption)
        {
            foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
            {
                ChartLabelViewModel captionViewModel = new ChartLabelViewModel();

                captionViewModel.ViewWidth = chartWidth;
                captionViewModel.ViewHeight = offset1;
                // The label text joins GetColumnName of the zero-based row with the 1-based column
                // number.
                captionViewModel.PositionX = (item.Col - 1) * chartWidth + item.Col * offset2;
                captionViewModel.PositionY = (item.Col - 1) * chartHeight + (item.Row - 1) * offset1;
                captionViewModel.Moji = GetColumnName(item.Row - 1) + item.Col.ToString();

                captionViewModel.ColIndex = item.Col;
                captionViewModel.RowIndex = item.Row;

                CaptionVMs.Add(captionViewModel);
            }
        }
    }

    /// <summary>
    /// 格子モードのキャプション位置
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetCaptionLattice(double offset1, double offset2, double offset3, double chartWidth, double chartHeight)
    {
        // Column captions go along the top and row captions down the right side. The first chart's
        // keys decide whether each set is made at all.
        int columnCount = (int)ChartConponentVMs.Max(item => item.Col);
        int rowCount = (int)ChartConponentVMs.Max(item => item.Row);

        //一画面で表示するセルの数が1以上且つcolのチャートキーが有効
        if (ChartConponentVMs.First().ChartKey.CheckViewModelColumn != null)
        {
            // Each column index from 1 to columnCount needs at least one chart, because First()
            // picks the caption from that column.
            for (int i = 0; i < columnCount; i++)
            {
                ChartLabelViewModel captionViewModel = new ChartLabelViewModel();

                captionViewModel.ViewHeight = offset1;
                captionViewModel.ViewWidth = chartWidth;
                captionViewModel.PositionX = i * chartWidth + i * offset2 + offset3;
                captionViewModel.PositionY = 0;
                // The caption is the column key's caption of the first chart found with this Col.
                captionViewModel.Moji = ChartConponentVMs.Where(item => item.Col == i + 1).First().ChartKey.CheckViewModelColumn.Caption;
                captionViewModel.ColIndex = i + 1;

                CaptionVMs.Add(captionViewModel);
            }
        }

        //一画面で表示するセルの数が1以上で且つrowのチャートキーが有効
        if (ChartConponentVMs.First().ChartKey.CheckViewModelRow != null)
        {
            // Row captions are made only when the first chart has a row key.
            for (int i = 0; i < rowCount; i++)
            {
                ChartLabelViewModel captionViewModel = new ChartLabelViewModel();

                captionViewModel.ViewWidth = chartHeight;
                captionViewModel.ViewHeight = offset1;
                // Row captions sit one caption band to the right of the last column. With 3
                // columns, width 100, gap 5 and axis 50, that is 300 + 10 + 50 + 20 = 380.
                captionViewModel.PositionX = columnCount * chartWidth + (columnCount - 1) * offset2 + offset3 + offset1;
                captionViewModel.PositionY = i * chartHeight + offset1 + i * offset2;
                captionViewModel.Moji = ChartConponentVMs.Where(item => item.Row == i + 1).First().ChartKey.CheckViewModelRow.Caption;
                // The label is rotated 90 degrees, so its ViewWidth is the chart height and the
                // text runs along the row.
                captionViewModel.Rotation = 90;
                captionViewModel.RowIndex = i + 1;

                CaptionVMs.Add(captionViewModel);
            }
        }
    }

    /// <summary>
    /// ウエルアレイ順・横並びのキャプション位置
    /// </summary>
    /// <param name="offset1"></param>
    /// <param name="offset2"></param>
    /// <param name="offset3"></param>
    /// <param name="chartWidth"></param>
    /// <param name="chartHeight"></param>
    private void ResizeSetCaptionHorizontal(double offset1, double offset2, double offset3, double chartWidth, double chartHeight)
    {
        foreach (ChartPositionColorViewModelBase item in ChartConponentVMs)
        {
            //順にキャプションのテキストを作る
            var col_str = item.ChartKey.CheckViewModelColumn != null ? "(" + item.ChartKey.CheckViewModelColumn.CellChartRowColElement +")" + item.ChartKey.CheckViewModelColumn.Caption : "";
            // Each key part reads "(Element)Caption". A missing key gives an empty string.
            var row_str = item.ChartKey.CheckViewModelRow    != null ? "(" + item.ChartKey.CheckViewModelRow.CellChartRowColElement   +")" + item.ChartKey.CheckViewModelRow.Caption    : "";

            ChartLabelViewModel captionViewModel = new ChartLabelViewModel();

            captionViewModel.ViewWidth   = chartWidth;
            captionViewModel.ViewHeight  = offset1;
            captionViewModel.PositionX   = chartWidth  * (item.Col-1) + offset2 * (item.Col -1) + offset3;
            // The caption's Y is the chart's Y minus one caption band,
            // (Row-1)*(height+gap+caption), which puts it directly above the chart in the band
            // ResizeSetPositionHorizontal reserved.
            captionViewModel.PositionY   = chartHeight * (item.Row-1) + offset2 * (item.Row -1) + offset1 * (item.Row - 1);
            // With both parts present they are joined by "-". Otherwise whichever part exists is
            // used, or empty text if neither does.
            captionViewModel.Moji        = (col_str != "" && row_str != "") ? col_str + "-" + row_str : col_str + row_str;
            captionViewModel.Rotation    = 0d;
            captionViewModel.ColIndex    = item.Col;
            captionViewModel.RowIndex    = item.Row;

            CaptionVMs.Add(captionViewModel);
        }
    }

    #endregion
    #endregion
}
}
