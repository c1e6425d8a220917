/*
 * View model for one region class. It holds display settings (visibility, label, color), a well
 * position given by column and row, the T and F values, a Z target, and a list of PolygonInfo
 * entries. The Z summary, tooltip, region count and existence flag have no backing fields and are
 * recomputed from that list on every read. For this reason the list and ZTarget setters also raise
 * notifications for those derived properties. DisplayUpdate raises the same kind of notifications
 * without changing any value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    public class RegionClassViewModel : ViewModelBase, IDisposable {
        /// <summary>
        /// Defaults to true, so a new region class is displayed until this flag is cleared.
        /// </summary>
        private bool isDisplay = true;
        private RegionAnalysisType regionAnalysis;
        private ZTargetEnum zTarget;
        private int label;
        private Color color;
        private int t;
        private int column;
        private int row;
        private int f;

        public RegionAnalysisType RegionAnalysis {
            get { return regionAnalysis; }
            set {
                regionAnalysis = value;
                RaisePropertyChanged("RegionAnalysis");
            }
        }

        /// <summary>
        /// ZDisp and Z_Tooltip branch on the TwoD target, so they are notified together with it.
        /// </summary>
        public ZTargetEnum ZTarget {
            get { return zTarget; }
            set {
                zTarget = value;
                RaisePropertyChanged("ZTarget");
                RaisePropertyChanged("ZDisp");
                RaisePropertyChanged("Z_Tooltip");
            }
        }

        public bool IsDisplay {
            get { return isDisplay; }
            set {
                isDisplay = value;
                RaisePropertyChanged("IsDisplay");
            }
        }

        public int Label {
            get { return label; }
            set {
                label = value;
                RaisePropertyChanged("Label");
            }
        }

        public Color Color {
            get { return color; }
            set {
                color = value;
                RaisePropertyChanged("Color");
            }
        }

        public int T {
            get { return t; }
            set {
                t = value;
                RaisePropertyChanged("T");
            }
        }

        /// <summary>
        /// WellName is derived from both Column and Row, so each of these setters also notifies
        /// WellName.
        /// </summary>
        public int Column {
            get { return column; }
            set {
                column = value;
                RaisePropertyChanged("Column");
                RaisePropertyChanged("WellName");
            }
        }

        public int Row {
            get { return row; }
            set {
                row = value;
                RaisePropertyChanged("Row");
                RaisePropertyChanged("WellName");
            }
        }

        public string WellName {
            get { return WellNameConvertor.ColRowToWellName(Column, Row); }
        }


        public int F {
            get { return f; }
            set {
                f = value;
                RaisePropertyChanged("F");
            }
        }

        /// <summary>
        /// Each access builds a new sorted, distinct list. ZDisp and Z_Tooltip read this property
        /// several times, so each of those reads repeats the work.
        /// </summary>
        public List<int> ZList {
            get { return GetZList(); }
        }

        /// <summary>
        /// A TwoD target always shows "1". Otherwise an empty list shows "-", a single Z shows that
        /// value, and several show a range. For example, Z values 3, 1, 3, 5 give the distinct list
        /// [1,3,5] and the text "1-5".
        /// </summary>
        public string ZDisp {
            get {
                if (zTarget == ZTargetEnum.TwoD) {
                    return "1";
                }
                else {
                    string zStr = "-";
                    if (ZList.Count == 1)
                        zStr = ZList[0].ToString();
                    else if (ZList.Count > 1)
                        zStr = ZList.Min().ToString() + "-" + ZList.Max().ToString();
                    return zStr;
                }
            }
        }

        /// <summary>
        /// Shows every distinct Z instead of a range. For example, [1,3,5] is built up as "1,3,5,"
        /// and then becomes "1,3,5".
        /// </summary>
        public string Z_Tooltip {
            get {
                if (zTarget == ZTargetEnum.TwoD) {
                    return "1";
                }
                else {
                    string zStr = "-";
                    if (ZList.Count == 1)
                        zStr = ZList[0].ToString();
                    else if (ZList.Count > 1) {
                        zStr = "";
                        ZList.ForEach(item => { zStr += item.ToString() + ","; });
                        // Drops the comma appended after the last item. Count > 1 guarantees the
                        // string is not empty at this point.
                        zStr = zStr.Remove(zStr.Length - 1, 1);
                    }
                    return zStr;
                }
            }
        }


        private List<PolygonInfo> polygonInfoList;

        /// <summary>
        /// Every derived property reads this field, so replacing the list notifies all of them.
        /// Editing the existing list in place does not pass through this setter.
        /// </summary>
        public List<PolygonInfo> PolygonInfoList {
            get { return polygonInfoList; }
            set {
                polygonInfoList = value;
                RaisePropertyChanged("PolygonInfoList");
                RaisePropertyChanged("ZDisp");
                RaisePropertyChanged("Z_Tooltip");
                RaisePropertyChanged("RegionCount");
                RaisePropertyChanged("IsExist");
            }
        }

        public bool IsExist {
            get {
                return RegionCount > 0;
            }
        }

        /// <summary>
        /// A null list counts as zero regions, so IsExist is false.
        /// </summary>
        public int RegionCount {
            get {
                return polygonInfoList != null ? polygonInfoList.Count : 0;
            }
        }

        private List<int> GetZList() {
            List<int> result = new List<int>();
            // SortedSet removes duplicate Z values and orders them ascending. A null list yields
            // an empty result.
            SortedSet<int> zHashSet = new SortedSet<int>();
            if (polygonInfoList != null) {
                polygonInfoList.ForEach(item => { zHashSet.Add(item.Z); });
            }
            result.AddRange(zHashSet);
            return result;
        }


        /// <summary>
        /// RegionClassに含まれるRegionID_LIST取得
        /// </summary>
        public List<int> GetRegionIDList() {
            // Keeps the list's order and keeps duplicate RegionIDs, unlike the HashSet returned by
            // the shape base class. A null list gives an empty list.
            List<int> result = new List<int>();
            if (polygonInfoList != null) {
                foreach (var item in polygonInfoList) {
                    result.Add(item.RegionID);
                }
            }
            return result;
        }

        /// <summary>
        /// Refreshes the display and Z-derived bindings, for example after the polygon list is
        /// changed in place. It does not notify T, Column, Row, WellName or F.
        /// </summary>
        public void DisplayUpdate() {
            RaisePropertyChanged("IsDisplay");
            RaisePropertyChanged("Label");
            RaisePropertyChanged("Color");
            RaisePropertyChanged("ZDisp");
            RaisePropertyChanged("Z_Tooltip");

            RaisePropertyChanged("RegionCount");
            RaisePropertyChanged("IsExist");
        }

        public void Dispose() {

        }
    }
}
