/*
 * Builds legend labels and a caption for one chart cell. CellChartKey holds one list of values per
 * dimension. A static map, keyed by a pair of EChartTableElement values, picks a builder that
 * turns those lists into "Name value" labels; when two dimensions are set, the builder crosses
 * both lists. The three public legend methods all read the table's DataElement1 and DataElement2:
 * one looks the pair up directly, one also crosses the result with an extra dimension, and one
 * first turns Time into Unknown. ChartKeyBase holds the row and column CheckViewModel selections
 * and composes the caption from them. The lists are read only when a legend is built, so they must
 * be filled before that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Key for one chart cell: holds the value lists of each dimension from which legend labels are
    /// built. Labels come out in list order, so the order of these lists must match the order of
    /// the plotted series.
    /// </summary>
    public class CellChartKey : ChartKeyBase
    {
        /// <summary>
        /// All lists start empty rather than null, so every legend builder yields an empty list
        /// instead of throwing. A setter given null would make those builders throw.
        /// </summary>
        private List<DBManager.WellInfo> wellInfos = new List<DBManager.WellInfo>();
        private List<int> wellIDs = new List<int>();
        private List<DBManager.ReagentInfo> reagentInfos = new List<DBManager.ReagentInfo>();
        private List<int> wellGroupIDs = new List<int>();
        private List<string> gateNames = new List<string>();
        private List<string> gateCaptions = new List<string>();
        /// <summary>
        /// Only TimePoints, GateCaptions, Doses, Series, WellRows, WellCols and Wells feed the
        /// legend builders in this class; the other lists are only stored and exposed through their
        /// properties here.
        /// </summary>
        private List<int> timePoints = new List<int>();
        private List<decimal> doses = new List<decimal>();
        private List<int> series = new List<int>();
        private List<int> wellRows = new List<int>();
        private List<int> wellCols = new List<int>();
        private List<int> wells = new List<int>();
        /// <summary>
        /// The setters store the caller's list reference, not a copy. Changes the caller makes to
        /// that list afterwards show up in every legend built later.
        /// </summary>
        public List<DBManager.WellInfo> WellInfos { get { return wellInfos; } set { wellInfos = value; } }
        public List<int> WellIDs { get { return wellIDs; } set { wellIDs = value; } }
        public List<DBManager.ReagentInfo> ReagentInfos { get { return reagentInfos; } set { reagentInfos = value; } }
        public List<int> WellGroupIDs { get { return wellGroupIDs; } set { wellGroupIDs = value; } }
        public List<string> GateNames { get { return gateNames; } set { gateNames = value; } }
        public List<string> GateCaptions { get { return gateCaptions; } set { gateCaptions = value; } }
        public List<int> TimePoints { get { return timePoints; } set { timePoints = value; } }
        public List<decimal> Doses { get { return doses; } set { doses = value; } }
        public List<int> Series { get { return series; } set { series = value; } }
        public List<int> WellRows { get { return wellRows; } set { wellRows = value; } }
        public List<int> WellCols { get { return wellCols; } set { wellCols = value; } }
        public List<int> Wells { get { return wells; } set { wells = value; } }

        /// <summary>
        /// These string projections are lazy; they read the list held at enumeration time, not at
        /// call time.
        /// </summary>
        public IEnumerable<string> ConvertEnumerableStringDose() { return Doses.Select(item => item.ToString()); }
        public IEnumerable<string> ConvertEnumerableStringSeries() { return Series.Select(item => item.ToString()); }
        public IEnumerable<string> ConvertEnumerableStringWellRos() { return WellRows.Select(item => item.ToString()); }
        public IEnumerable<string> ConvertEnumerableStringWellCols() { return WellCols.Select(item => item.ToString()); }
        public IEnumerable<string> ConvertEnumerableStringWells() { return Wells.Select(item => item.ToString()); }
        public IEnumerable<string> ConvertEnumerableStringTimePoints() { return TimePoints.Select(item => item.ToString()); }
        /// <summary>
        /// This reads GateNames, while every Gate legend builder reads GateCaptions, so the two
        /// outputs differ whenever a gate's name and caption differ.
        /// </summary>
        public IEnumerable<string> ConvertEnumerableStringGates() { return GateNames.Select(item => item.ToString()); }
        /// <summary>
        /// Maps an unordered pair of data dimensions to its legend builder. Each pair is entered in
        /// both orders so the lookup does not depend on which of DataElement1 and DataElement2
        /// holds which dimension. A pair with no entry here (for example Dose with WellRow, or a
        /// dimension paired with itself) makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<CellChartKey, List<string>>> GetRegendDic = new Dictionary<Tuple<EChartTableElement, EChartTableElement>, Func<CellChartKey, List<string>>>()
        {
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Unknown),
                MakeColorDataLegend_Time },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Time),
                MakeColorDataLegend_Time },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Unknown),
                MakeColorDataLegend_Gate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Gate),
                MakeColorDataLegend_Gate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Dose, EChartTableElement.Unknown),
                MakeColorDataLegend_Dose },          
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Dose),
                MakeColorDataLegend_Dose },        
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Series, EChartTableElement.Unknown),
                MakeColorDataLegend_Series },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Series),
                MakeColorDataLegend_Series },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellCol, EChartTableElement.Unknown),
                MakeColorDataLegend_WellCol },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.WellCol),
                MakeColorDataLegend_WellCol },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellRow, EChartTableElement.Unknown),
                MakeColorDataLegend_WellRow },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.WellRow),
                MakeColorDataLegend_WellRow },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Wells, EChartTableElement.Unknown),
                MakeColorDataLegend_Wells },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Wells),
                MakeColorDataLegend_Wells },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Unknown, EChartTableElement.Unknown),
                MakeColorDataLegend_Unknown },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Dose, EChartTableElement.Gate),
                MakeColorDataLegend_DoseGate },          
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Dose),
                MakeColorDataLegend_DoseGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Series, EChartTableElement.Gate),
                MakeColorDataLegend_SeriesGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Series),
                MakeColorDataLegend_SeriesGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellCol, EChartTableElement.Gate),
                MakeColorDataLegend_WellColGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.WellCol),
                MakeColorDataLegend_WellColGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellRow, EChartTableElement.Gate),
                MakeColorDataLegend_WellRowGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.WellRow),
                MakeColorDataLegend_WellRowGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Wells, EChartTableElement.Gate),
                MakeColorDataLegend_WellsGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Wells),
                MakeColorDataLegend_WellsGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Dose, EChartTableElement.Time),
                MakeColorDataLegend_DoseTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Dose),
                MakeColorDataLegend_DoseTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Series, EChartTableElement.Time),
                MakeColorDataLegend_SeriesTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Series),
                MakeColorDataLegend_SeriesTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellCol, EChartTableElement.Time),
                MakeColorDataLegend_WellColTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.WellCol),
                MakeColorDataLegend_WellColTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellRow, EChartTableElement.Time),
                MakeColorDataLegend_WellRowTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.WellRow),
                MakeColorDataLegend_WellRowTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Wells, EChartTableElement.Time),
                MakeColorDataLegend_WellsTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Wells),
                MakeColorDataLegend_WellsTime },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Time, EChartTableElement.Gate),
                MakeColorDataLegend_TimeGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Gate, EChartTableElement.Time),
                MakeColorDataLegend_TimeGate },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Dose, EChartTableElement.Series),
                MakeColorDataLegend_DoseSeries },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.Series, EChartTableElement.Dose),
                MakeColorDataLegend_DoseSeries },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellCol, EChartTableElement.WellRow),
                MakeColorDataLegend_ColRow },
            {new Tuple<EChartTableElement, EChartTableElement>(EChartTableElement.WellRow, EChartTableElement.WellCol),
                MakeColorDataLegend_ColRow },
        };



        /// <summary>
        /// Builds one legend label per series for the table's two data dimensions. Throws
        /// KeyNotFoundException when the pair has no entry in the map.
        /// </summary>
        public static List<string> MakeColorDataLegend(CellChartKey chartkey, ChartTable chartTable)
        {
            // Tuple compares its components by value in Equals and GetHashCode, so this freshly
            // made tuple finds the entry that was built when the map was first initialized.
            var tuple = new Tuple<EChartTableElement, EChartTableElement>(chartTable.DataElement1, chartTable.DataElement2);
            // The builder reads its lists from chartkey, so a null chartkey throws a
            // NullReferenceException inside it. The Unknown/Unknown builder is the exception: it
            // never touches the key and still returns "Data".
            return GetRegendDic[tuple](chartkey);
        }
        /// <summary>
        /// Like the overload above, but crosses every label with each value of an extra dimension.
        /// The extra dimension is looked up paired with Unknown, so it must be a single dimension
        /// that has a builder; Unknown itself gives the single label "Data".
        /// </summary>
        public static List<string> MakeColorDataLegend(CellChartKey chartkey, ChartTable chartTable, EChartTableElement element)
        {
            // This is the same direct pair lookup as in the first overload, so an unmapped pair
            // throws before the extra dimension is looked at.
            var tuple = new Tuple<EChartTableElement, EChartTableElement>(chartTable.DataElement1, chartTable.DataElement2);

            List<string> results = GetRegendDic[tuple](chartkey);



            // The extra dimension is the outer loop: for 2 base labels and 3 of its values, the
            // output is base1 v1, base2 v1, base1 v2, base2 v2, base1 v3, base2 v3 (6 labels).
            var tuple2 = new Tuple<EChartTableElement, EChartTableElement>(element, EChartTableElement.Unknown);
            // With base labels ["Dose 1"] and element Time over TimePoints [0, 24], this yields
            // ["Time 0", "Time 24"], and the result is "Dose 1  Time 0" followed by "Dose 1  Time
            // 24". If element is Unknown, each base label simply gets the suffix "  Data".
            List<string> timeLabels = GetRegendDic[tuple2](chartkey);

            // The result has results.Count times timeLabels.Count entries, so an empty list on
            // either side gives an empty legend. The base list itself is only read and is returned
            // unchanged to no one.
            List<string> results2 = new List<string>();
            //result2をresult*timeRabelsにして返す
            foreach (var timeLabel in timeLabels)
            {
                // Inside each extra value, the base labels keep their original order, so series
                // for one extra value stay together in the output.
                foreach (var value2 in results)
                {
                    // Two spaces separate the base label from the extra label, unlike the " - "
                    // used inside paired labels.
                    results2.Add(value2 + "  " + timeLabel);
                }
            }

            // If element is also one of the table's data dimensions, nothing stops a label from
            // naming that dimension twice, for example "Time 0 - Gate g  Time 0".
            return results2;
        }

        /// <summary>
        /// For statistics with a time line, Time is dropped from the data dimensions, so the legend
        /// has no per-time entries. If both are Time, the result is the single label "Data".
        /// </summary>
        public static List<string> MakeColorDataLegendWithTimeLineInStats(CellChartKey chartkey, ChartTable chartTable)
        {
            // Only Time is replaced. For example, (Dose, Time) becomes (Dose, Unknown) and yields
            // plain "Dose d" labels, while (Time, Gate) becomes (Unknown, Gate).
            var d1 = chartTable.DataElement1;
            var d2 = chartTable.DataElement2;

            if (d1 == EChartTableElement.Time)
                d1 = EChartTableElement.Unknown;
            if (d2 == EChartTableElement.Time)
                d2 = EChartTableElement.Unknown;

            var tuple = new Tuple<EChartTableElement, EChartTableElement>(d1, d2);
            // Any pair without Time is looked up unchanged, so it gives the same labels as the
            // first MakeColorDataLegend overload, including its KeyNotFoundException for unmapped
            // pairs.
            return GetRegendDic[tuple](chartkey);
        }
        /// <summary>
        /// Each single-dimension builder gives one label per list entry, in list order, as the
        /// dimension name, one space, then the value. Duplicates are kept: TimePoints [0, 0] gives
        /// two "Time 0" labels.
        /// </summary>
        static private List<string> MakeColorDataLegend_Time(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.TimePoints)
                colorLegends.Add("Time " + item.ToString());
            return colorLegends;
        }
        /// <summary>
        /// Gate labels take the caption text as it is, so a null caption yields just "Gate "
        /// because concatenating null adds nothing.
        /// </summary>
        static private List<string> MakeColorDataLegend_Gate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.GateCaptions)
                colorLegends.Add("Gate " + item);
            return colorLegends;
        }
        /// <summary>
        /// decimal.ToString uses the current culture and keeps trailing zeros, so 0.50m becomes
        /// "Dose 0.50", or "Dose 0,50" under a culture that uses a comma for decimals.
        /// </summary>
        static private List<string> MakeColorDataLegend_Dose(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.Doses)
                colorLegends.Add("Dose " + item.ToString());
            return colorLegends;
        }
        /// <summary>
        /// Series, WellCol, WellRow and Wells labels follow the same pattern as Time, using each
        /// int's default string form.
        /// </summary>
        static private List<string> MakeColorDataLegend_Series(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.Series)
                colorLegends.Add("Series " + item.ToString());
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellCol(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.WellCols)
                colorLegends.Add("WellCol " + item.ToString());
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellRow(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.WellRows)
                colorLegends.Add("WellRow " + item.ToString());
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_Wells(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item in chartkey.Wells)
                colorLegends.Add("Wells " + item.ToString());
            return colorLegends;
        }
        /// <summary>
        /// Used when neither data dimension is set: one series, so one fixed label.
        /// </summary>
        static private List<string> MakeColorDataLegend_Unknown(CellChartKey chartkey)
        {
            // A new list is created on every call, so a caller can add to the returned list
            // without changing the labels other calls get.
            return new List<string>() { "Data" };
        }


        /// <summary>
        /// Paired builders put the first named dimension in the outer loop and the second in the
        /// inner loop. The count is the product of the two list lengths: 2 doses and 3 gates give 6
        /// labels, from "Dose d1 - Gate g1" through "Dose d2 - Gate g3". Either list empty gives no
        /// labels.
        /// </summary>
        static private List<string> MakeColorDataLegend_DoseGate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Doses)
            {
                foreach (var item2 in chartkey.GateCaptions)
                {
                    // A space, hyphen, space separates the two parts of a paired label. The
                    // extra-dimension overload appends its own part after two spaces instead.
                    colorLegends.Add("Dose " + item1.ToString() + " - Gate " + item2);
                }
            }
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_SeriesGate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Series)
            {
                foreach (var item2 in chartkey.GateCaptions)
                {
                    colorLegends.Add("Series " + item1.ToString() + " - Gate " + item2);
                }
            }
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellColGate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            // Well columns are the outer loop here: WellCols [1, 2] with captions ["a"] give
            // "WellCol 1 - Gate a" then "WellCol 2 - Gate a".
            foreach (var item1 in chartkey.WellCols)
            {
                foreach (var item2 in chartkey.GateCaptions)
                {
                    colorLegends.Add("WellCol " + item1.ToString() + " - Gate " + item2);
                }
            }
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellRowGate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            // The same shape as the WellCol/Gate builder, with WellRows as the outer list and
            // GateCaptions as the inner list.
            foreach (var item1 in chartkey.WellRows)
            {
                foreach (var item2 in chartkey.GateCaptions)
                {
                    colorLegends.Add("WellRow " + item1.ToString() + " - Gate " + item2);
                }
            }
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellsGate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Wells)
            {
                foreach (var item2 in chartkey.GateCaptions)
                {
                    colorLegends.Add("Wells " + item1.ToString() + " - Gate " + item2);
                }
            }
            return colorLegends;
        }

        /// <summary>
        /// Doses [1, 2] with TimePoints [0, 24] give "Dose 1 - Time 0", "Dose 1 - Time 24", "Dose 2
        /// - Time 0", "Dose 2 - Time 24". The time values vary fastest.
        /// </summary>
        static private List<string> MakeColorDataLegend_DoseTime(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Doses)
            {
                foreach (var item2 in chartkey.TimePoints)
                {
                    colorLegends.Add("Dose " + item1.ToString() + " - Time " + item2.ToString());
                }
            }
            return colorLegends;
        }
        /// <summary>
        /// In every pairing with Time except Time/Gate, time is the inner loop, so its values vary
        /// fastest within each Series, WellCol, WellRow or Wells value.
        /// </summary>
        static private List<string> MakeColorDataLegend_SeriesTime(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Series)
            {
                foreach (var item2 in chartkey.TimePoints)
                {
                    colorLegends.Add("Series " + item1.ToString() + " - Time " + item2.ToString());
                }
            }
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellColTime(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.WellCols)
            {
                foreach (var item2 in chartkey.TimePoints)
                {
                    colorLegends.Add("WellCol " + item1.ToString() + " - Time " + item2.ToString());
                }
            }
            return colorLegends;
        }
        static private List<string> MakeColorDataLegend_WellRowTime(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.WellRows)
            {
                foreach (var item2 in chartkey.TimePoints)
                {
                    colorLegends.Add("WellRow " + item1.ToString() + " - Time " + item2.ToString());
                }
            }
            return colorLegends;
        }

        /// <summary>
        /// Wells values come first and time points vary within each one, matching the other time
        /// pairings.
        /// </summary>
        static private List<string> MakeColorDataLegend_WellsTime(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Wells)
            {
                foreach (var item2 in chartkey.TimePoints)
                {
                    colorLegends.Add("Wells " + item1.ToString() + " - Time " + item2.ToString());
                }
            }
            return colorLegends;
        }
        /// <summary>
        /// Time is the outer loop here even when the map key is (Gate, Time), so the order of
        /// DataElement1 and DataElement2 never changes the label order.
        /// </summary>
        static private List<string> MakeColorDataLegend_TimeGate(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.TimePoints)
            {
                foreach (var item2 in chartkey.GateCaptions)
                {
                    colorLegends.Add("Time " + item1.ToString() + " - Gate " + item2);
                }
            }
            return colorLegends;
        }

        /// <summary>
        /// Doses are the outer loop whether the table lists Dose or Series first, following the
        /// rule of the other symmetric map entries.
        /// </summary>
        static private List<string> MakeColorDataLegend_DoseSeries(CellChartKey chartkey)
        {
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.Doses)
            {
                foreach (var item2 in chartkey.Series)
                {
                    colorLegends.Add("Dose " + item1.ToString() + " - Series " + item2.ToString());
                }
            }
            return colorLegends;
        }

        /// <summary>
        /// Columns are the outer loop, so 2 columns and 2 rows give Col1-Row1, Col1-Row2,
        /// Col2-Row1, Col2-Row2.
        /// </summary>
        static private List<string> MakeColorDataLegend_ColRow(CellChartKey chartkey)
        {
            // This builder is reached for both (WellCol, WellRow) and (WellRow, WellCol), so the
            // label order is always column-major.
            List<string> colorLegends = new List<string>();
            foreach (var item1 in chartkey.WellCols)
            {
                foreach (var item2 in chartkey.WellRows)
                {
                    colorLegends.Add("WellCol " + item1.ToString() + " - WellRow " + item2.ToString());
                }
            }
            return colorLegends;
        }

    }





    /// <summary>
    /// Holds the row and column selections of a chart cell and derives its caption from them.
    /// </summary>
    public abstract class ChartKeyBase
    {
        /// <summary>
        /// Both selections start null, and ChartCaption treats null as "this side is not set".
        /// </summary>
        private CheckViewModel checkViewModelRow;
        private CheckViewModel checkViewModelColumn;
        public CheckViewModel CheckViewModelRow { get { return checkViewModelRow; } set { checkViewModelRow = value; } }
        public CheckViewModel CheckViewModelColumn { get { return checkViewModelColumn; } set { checkViewModelColumn = value; } }
        /// <summary>
        /// The caption is "Element(Caption)" for each side that is set, column first, joined by "-"
        /// when both are set, and empty when neither is set.
        /// </summary>
        public string ChartCaption
        {
            get
            {
                // These start as null, so the null checks below tell which sides were set.
                // Appending to null with += yields just the appended text.
                string rowCaption = null;
                string colCaption = null;

                // Only the view model is checked for null. A null Caption still gives a part such
                // as "Element()", because concatenating null adds nothing.
                if (CheckViewModelRow != null)
                    rowCaption += CheckViewModelRow.CellChartRowColElement.ToString() + "(" + CheckViewModelRow.Caption + ")";
                if (CheckViewModelColumn != null)
                    colCaption += CheckViewModelColumn.CellChartRowColElement.ToString() + "(" + CheckViewModelColumn.Caption + ")";

                // Column text "A(x)" and row text "B(y)" give "A(x)-B(y)"; a row alone gives just
                // "B(y)". The caption is rebuilt on every get, so it follows any later change to
                // either selection.
                if (rowCaption == null && colCaption != null)
                    return colCaption;
                else if (rowCaption != null && colCaption == null)
                    return rowCaption;
                else if (rowCaption != null && colCaption != null)
                    return colCaption + "-" + rowCaption;
                else
                    return "";
            }
        }
        /// <summary>
        /// Only derived types such as CellChartKey construct this, so the caption is empty until a
        /// selection is set.
        /// </summary>
        protected ChartKeyBase() { }
    }




}
