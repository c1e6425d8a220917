/*
 * WPF value converters that turn the item under a chart tooltip, or a chart table, into display
 * text or a visibility. Each tooltip converter receives the chart library's DataContext for the
 * hovered item and checks that it has both an item and a series. It then reads formatting settings
 * from the view model set as the series' DataContext and builds a string from the item's fields.
 * When the input does not fit, most of them hand back the converter parameter unchanged. The last
 * converter maps a parameter key to a predicate over a ChartTable, and every ConvertBack throws
 * InvalidOperationException.
 */
using Infragistics.Controls.Charts;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Builds the multi-line tooltip for a scatter-chart point: identifying fields chosen by the
    /// concrete IFeatureData type and the view model's visibility settings, then the X and Y values
    /// formatted with the view model's captions, units and decimal places.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class InfraToolTipConverter : IValueConverter
    {
        /// <summary>
        /// ユーザーの選択オブジェクト情報。
        /// </summary>
        public string selectItem = null;

        /// <summary>
        /// Read from the application-wide provider on each access, so it reflects whatever window
        /// item is current at that moment.
        /// </summary>
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        /// <summary>
        /// 解析プロトコル。
        /// </summary>
        AnalysisProtocol analysisProtocol => WindowItemProvider.ViewMeasurement.Protocol.Source;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding's ConverterParameter doubles as the fallback text, returned whenever the
            // value is not a usable chart data context.
            string ret = parameter as string;

            var dataContext = value as Infragistics.Controls.Charts.DataContext;
            if (dataContext != null && dataContext.Item != null && dataContext.Series != null)
            {
                //選択したオブジェクト取得
                Infragistics.Controls.Charts.Series series = dataContext.Series as Infragistics.Controls.Charts.ScatterSeries;
                //Trackingの場合変換
                if (series == null)
                    series = dataContext.Series as Infragistics.Controls.Charts.Series;

                if (series == null)
                    return ret;

                // Only a series whose DataContext is the scatter view model carries the captions,
                // units and checklists used below; anything else falls back to the parameter.
                var context = series.DataContext as ScatterChartViewModel;
                if (context == null)
                    return ret;

                // The Z and field lines are shown only when at least one entry in the list is
                // unchecked; All returns true for an empty list, so an empty list hides them too.
                bool isZVisible = !context.SettingBase.DataZ.All(check => check.IsChecked);
                bool isFieldVisible = !context.SettingBase.DataField.All(check => check.IsChecked);
                bool isTrackVisible = context.SettingBase.IsCellTrackingLineVisible;

                string tooltip = "";
                // The cast throws if the item is not an IFeatureData, and the lookup below needs
                // an "ID" entry holding a boxed long: a missing key throws KeyNotFoundException
                // and a boxed int fails the unboxing cast.
                IFeatureData item = (IFeatureData)dataContext.Item;
                //データベースと紐づいてなければIDを表示しない
                long id = (long)item.DataDic["ID"];
                // For ObjectData the same id > 0 test is repeated below, so a point without a
                // database ID also gets no timepoint, track, field or Z lines.
                if (id > 0)
                {
                    tooltip += " ID=   " + id.ToString();
                    tooltip += Environment.NewLine;
                }

                // The type tests run in order and the first matching branch wins; any other
                // IFeatureData type adds no identifying lines and goes straight to X and Y.
                if (item is ObjectData)
                {
                    if (id > 0)
                    {
                        tooltip += "Timepoint= " + item.DataDic[ObjectData.GetTimePointColumnName()].ToString();
                        tooltip += Environment.NewLine;

                        // TrackID follows the cell-tracking-line setting rather than a checklist.
                        if (isTrackVisible)
                        {
                            tooltip += "TrackID= " + item.DataDic[ObjectData.GetTrackIDColumnName()].ToString();
                            tooltip += Environment.NewLine;
                        }
                        if (isFieldVisible)
                        {
                            tooltip += "Field= " + item.DataDic[ObjectData.GetFieldIndexColumnName()].ToString();
                            tooltip += Environment.NewLine;
                        }

                        if (isZVisible)
                        {
                            tooltip += "Z= " + item.DataDic[ObjectData.GetZIndexColumnName()].ToString();
                            tooltip += Environment.NewLine;
                        }
                    }
                }
                else if (item is TimeSTAData)
                {
                    tooltip += "Timepoint= " + item.DataDic[TimeSTAData.GetTimePointColmunName()].ToString();
                    tooltip += Environment.NewLine;
                }
                else if (item is GroupTimeSTAData)
                {
                    tooltip += "Timepoint= " + item.DataDic[GroupTimeSTAData.GetTimePointColmunName()].ToString();
                    tooltip += Environment.NewLine;
                }
                else if (item is ObjectTrackingData)
                {
                    //タグ：NoTrackは回避
                    if (isFieldVisible)
                    {
                        // Tracking data is read with ObjectData's column names for field and Z, so
                        // its DataDic must use the same keys.
                        tooltip += "Field= " + item.DataDic[ObjectData.GetFieldIndexColumnName()].ToString();
                        tooltip += Environment.NewLine;
                    }
                    if (isZVisible)
                    {
                        tooltip += "Z= " + item.DataDic[ObjectData.GetZIndexColumnName()].ToString();
                        tooltip += Environment.NewLine;
                    }
                }

                //Xメンバ
                if (item.DataDic.ContainsKey(context.XMemberName))
                {
                    // ChangeType accepts any IConvertible value such as int, float, decimal or a
                    // numeric string, so the dictionary need not hold doubles.
                    double x = (double)System.Convert.ChangeType(item.DataDic[context.XMemberName], typeof(double));
                    // A null, empty or whitespace-only unit counts as absent, so no empty brackets
                    // appear.
                    if (context.XUnit != null && context.XUnit.Trim() != "")
                    {
                        // With caption Area, unit µm², XDecimalPlace 2 and x = 1234.5, this yields
                        // " X=Area [µm²]   1,234.50" under an en-US current culture.
                        tooltip += " X=" + context.XCaptionName + " [" + context.XUnit + "]" + "   " + x.ToString("N" + context.XDecimalPlace);
                    }
                    else
                    {
                        tooltip += " X=" + context.XCaptionName + "   " + x.ToString("N" + context.XDecimalPlace);
                    }
                    tooltip += Environment.NewLine;
                }
                //Yメンバ
                if (item.DataDic.ContainsKey(context.YMemberName))
                {
                    // The Y line mirrors X but gets no trailing newline, so the tooltip ends on
                    // the Y value when Y is present.
                    double y = (double)System.Convert.ChangeType(item.DataDic[context.YMemberName], typeof(double));
                    if (context.YUnit != null && context.YUnit.Trim() != "")
                    {
                        tooltip += " Y=" + context.YCaptionName + " [" + context.YUnit + "]" + "   " + y.ToString("N" + context.YDecimalPlace);
                    }
                    else
                    {
                        tooltip += " Y=" + context.YCaptionName + "   " + y.ToString("N" + context.YDecimalPlace);
                    }
                }
                // X or Y members missing from DataDic are skipped; if nothing was added, an empty
                // string is returned rather than the parameter.
                return tooltip;
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
    }

    /// <summary>
    /// Tooltip for fitted-curve points: X and Y with the view model's decimal places, then the fit
    /// information and the averaged-data description on their own lines.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class InfraToolTipFitPointDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = parameter as string;

            var dataContext = value as Infragistics.Controls.Charts.DataContext;
            if (dataContext != null && dataContext.Item != null && dataContext.Series != null)
            {
                var viewModel = dataContext.Series.DataContext as ScatterChartViewModel;
                var param = dataContext.Item as FitPointData;

                // Both the scatter view model and a FitPointData item are required; otherwise the
                // parameter text is returned.
                if (viewModel != null && param != null)
                {
                    return "X= " + param.X.ToString("N" + viewModel.XDecimalPlace)
                            + Environment.NewLine
                            + "Y= " + param.Y.ToString("N" + viewModel.YDecimalPlace)
                            + Environment.NewLine + param.FitInfo + Environment.NewLine + param.AvgDataDescription;
                }
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }

    }

    /// <summary>
    /// Histogram bar tooltip whose content is picked by the converter parameter: "X" gives the bin
    /// caption and range, "Y" gives its count.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class InfraToolTipHistgramConverter : IValueConverter
    {
        /// <summary>
        /// ユーザーの選択オブジェクト情報。
        /// </summary>
        public string selectItem = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = parameter as string;

            var dataContext = value as Infragistics.Controls.Charts.DataContext;
            if (dataContext != null && dataContext.Item != null && dataContext.Series != null)
            {
                var item = dataContext.Item as HistFeature;
                // This is a hard cast, so a series of another type throws InvalidCastException
                // instead of falling back, and after it succeeds the null test below in effect
                // checks only the item.
                var series = (Infragistics.Controls.Charts.AnchoredCategorySeries)dataContext.Series;
                //系列情報取得
                if (item != null && series != null)
                {
                    // Any parameter other than "X" or "Y" is echoed back. With caption Size,
                    // RangeMin 10 and RangeMax 20, "X" yields "Size   10 - 20".
                    if (ret == "X")
                    {
                        return item.XCaptionName + "   " + item.RangeMin + " - " + item.RangeMax;
                    }
                    else if (ret == "Y")
                    {
                        return "Count   " + item.Count;
                    }
                }
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
    }

    /// <summary>
    /// Pie slice text, where each slice's item is a list of IFeatureData and its share is that
    /// list's count over the total count of every list in the view model's Data.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class InfraToolTipPieConverter : IValueConverter
    {
        /// <summary>
        /// ユーザーの選択オブジェクト情報。
        /// </summary>
        public string selectItem = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = parameter as string;

            var dataContext = value as Infragistics.Controls.Charts.DataContext;
            if (dataContext != null && dataContext.Item != null && dataContext.Series != null)
            {
                if (dataContext.Item is List<IFeatureData>)
                {
                    var viewModel = dataContext.Series.DataContext as PieChartViewModel;
                    if (viewModel != null)
                    {
                        var item = dataContext.Item as List<IFeatureData>;
                        int label = item.Count;
                        int sumLabel = viewModel.Data.Sum(list => list.Count);
                        // With slices of 30, 50 and 20 items, the 30-item slice gives 30 / 100 =
                        // 0.3, which P1 formats as 30.0%. A total of zero yields NaN or infinity
                        // from the double division, not an exception.
                        double percent = (double)label / sumLabel;

                        // "ToolTip" always shows both percent and count. "Label" shows only the
                        // parts enabled on the view model, joined by ", " when both are on, and
                        // both off gives an empty label.
                        if (parameter as string == "ToolTip")
                        {
                            return percent.ToString("P1") + ", Count=" + label.ToString();
                        }
                        else if (parameter as string == "Label")
                        {
                            string text = "";
                            if (viewModel.IsShowPercent)
                            {
                                text += percent.ToString("P1");
                            }
                            if (viewModel.IsShowCount)
                            {
                                if (text != "") text += ", ";
                                text += label.ToString();
                            }
                            return text;
                        }
                    }
                }
            }
            // Every unmatched case, including an unknown parameter, returns an empty string here
            // instead of the parameter text.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
    }

    /// <summary>
    /// Column-chart tooltip that finds the hovered bar from the mouse position rather than from the
    /// data context's item.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class InfraToolTipBarConverter : IValueConverter
    {
        /// <summary>
        /// ユーザーの選択オブジェクト情報。
        /// </summary>
        public string selectItem = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = parameter as string;

            var dataContext = value as Infragistics.Controls.Charts.DataContext;
            if (dataContext != null && dataContext.Item != null && dataContext.Series != null)
            {
                //縦棒グラフの場合
                var series = dataContext.Series as Infragistics.Controls.Charts.Series;
                // The position is taken relative to the series element; the cast throws if the
                // series is not an IInputElement.
                Point p = Mouse.GetPosition((IInputElement)series);

                // ItemsSource must be an IEnumerable<BarFeature>; otherwise item is null and
                // Count() throws ArgumentNullException.
                IEnumerable<BarFeature> item = series.ItemsSource as IEnumerable<BarFeature>;
                int count = item.Count();
                if (count == 0) return "";

                
                int index = -1;

                System.Windows.Rect window;
                System.Windows.Rect viewport;
                series.View.GetViewInfo(out window, out viewport);
                // xratio is the mouse x over the first rectangle's width, the second rectangle's
                // Left and Width rescale it, and dividing by w = 1/count picks the bar. Example: 4
                // bars, first width 400, mouse x 150, so xratio is 0.375 and w is 0.25. With Left
                // 0 and Width 1 the index is 0.375 / 0.25 = 1. With Left 0.5 and Width 0.5 it is
                // 0.6875 / 0.25 = 2.75, truncated to 2.
                double xratio = p.X / window.Width;
                double w = 1.0d / count;
                index = (int)((viewport.Left + viewport.Width * xratio) / w);

                // The items are copied to a list so the computed position can be indexed directly.
                BarFeature selectedItem = item.ToList()[index];

                //系列情報取得
                var categoryseries = (Infragistics.Controls.Charts.AnchoredCategorySeries)dataContext.Series;
                if (selectedItem != null && categoryseries != null)
                {
                    if (ret == "X")
                    {
                        return selectedItem.CategoryName;
                    }
                    else if (ret == "Y")
                    {
                        string content = "";
                        // A single-value bar shows whichever of the plus and minus counts exist,
                        // side by side. A multi-value bar lists each value on its own line, then
                        // the plus and minus totals. All numbers use the bar's YDecimalPlace, and
                        // a bar with no values yields an empty string.
                        if (selectedItem.Values.Count == 1)
                        {
                            if (selectedItem.HasPlusData)
                                content += selectedItem.PlusCount.ToString("N" + selectedItem.YDecimalPlace) + "    ";
                            if (selectedItem.HasMinusData)
                                content += selectedItem.MinusCount.ToString("N" + selectedItem.YDecimalPlace) + "    ";
                        }
                        else if (selectedItem.Values.Count > 1)
                        {
                            foreach (var val in selectedItem.Values)
                            {
                                content += val.ToString("N" + selectedItem.YDecimalPlace) + Environment.NewLine;
                            }
                            content += Environment.NewLine;
                            content += "Total Plus Count=" + selectedItem.PlusCount.ToString("N" + selectedItem.YDecimalPlace) + "    ";
                            content += Environment.NewLine;
                            content += "Total Minus Count=" + selectedItem.MinusCount.ToString("N" + selectedItem.YDecimalPlace) + "    ";
                        }
                        return content;
                    }
                }
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
    }

    /// <summary>
    /// Visibility converter for chart-table UI parts: the ConverterParameter names one of sixteen
    /// predicates, each asking whether a ChartTable includes one element, either in its table or in
    /// its data.
    /// </summary>
    [ValueConversion(typeof(ChartTable), typeof(Visibility))]
    public class CellChartTableVisiblityConverter : IValueConverter
    {
        /// <summary>
        /// ユーザーの選択オブジェクト情報。
        /// </summary>
        public string selectItem = null;

        /// <summary>
        /// ChartTableとパラメータの関連付けされたマップ(TableがOR条件)
        /// </summary>
        Dictionary<string, Func<ChartTable, bool>> dic = new Dictionary<string, Func<ChartTable, bool>>();

        /// <summary>
        /// The map is filled once per converter instance, and Dictionary.Add throws on a repeated
        /// key, so each name may appear only once across AddTable and AddData.
        /// </summary>
        public CellChartTableVisiblityConverter()
        {
            AddTable();
            AddData();
        }

        private void AddTable()
        {
            // Table-prefixed keys test TableContains; the Reagent key is tied to the Compound
            // element.
            dic.Add("TableDose", item => item.TableContains(EChartTableElement.Dose));
            dic.Add("TableSeries", item => item.TableContains(EChartTableElement.Series));
            dic.Add("TableWellCol", item => item.TableContains(EChartTableElement.WellCol));
            dic.Add("TableWellRow", item => item.TableContains(EChartTableElement.WellRow));
            dic.Add("TableWells", item => item.TableContains(EChartTableElement.Wells));
            dic.Add("TableTime", item => item.TableContains(EChartTableElement.Time));
            dic.Add("TableGate", item => item.TableContains(EChartTableElement.Gate));
            dic.Add("TableReagent", item => item.TableContains(EChartTableElement.Compound));
        }

        private void AddData()
        {
            // Data-prefixed keys mirror the Table ones but test DataContains.
            dic.Add("DataDose", item => item.DataContains(EChartTableElement.Dose));
            dic.Add("DataSeries", item => item.DataContains(EChartTableElement.Series));
            dic.Add("DataWellCol", item => item.DataContains(EChartTableElement.WellCol));
            dic.Add("DataWellRow", item => item.DataContains(EChartTableElement.WellRow));
            dic.Add("DataWells", item => item.DataContains(EChartTableElement.Wells));
            dic.Add("DataTime", item => item.DataContains(EChartTableElement.Time));
            dic.Add("DataGate", item => item.DataContains(EChartTableElement.Gate));
            dic.Add("DataReagent", item => item.DataContains(EChartTableElement.Compound));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The hard cast lets null through, handled below, but throws for a value that is not a
            // ChartTable; a null parameter throws at ToString.
            var table = (ChartTable)value;

            if (table == null)
            {
                return Visibility.Collapsed;
            }
            //文字列に対応するフィルタがない場合、非表示。
            if (!dic.ContainsKey(parameter.ToString()))
            {
                return Visibility.Collapsed;
            }
            // Keys must match exactly and case-sensitively; for example "TableTime" shows the
            // element only when the table contains Time.
            return
                dic[parameter.ToString()].Invoke(table)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
    }
}
