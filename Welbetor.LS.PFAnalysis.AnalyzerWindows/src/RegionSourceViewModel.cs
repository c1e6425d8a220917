using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Threading;
using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using System.Runtime.CompilerServices;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Holds the position of one image (column, row, field, time point, Z) and the dictionaries of
    /// regions, link trees, gate trees and tracking objects that go with it.
    /// </summary>
    public class RegionSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// Column
        /// </summary>
        private int column;
        /// <summary>
        /// Column
        /// </summary>
        public int Column
        {
            get { return column; }
            // The position properties and IsSliceData raise no change notification; only the four
            // dictionaries do.
            set { column = value; }
        }

        /// <summary>
        /// Row
        /// </summary>
        private int row;
        /// <summary>
        /// Row
        /// </summary>
        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>
        /// FieldIndex
        /// </summary>
        private int fieldIndex;
        /// <summary>
        /// FieldIndex
        /// </summary>
        public int FieldIndex
        {
            get { return fieldIndex; }
            set { fieldIndex = value; }
        }

        /// <summary>
        /// TimePoint
        /// </summary>
        private int timePoint;
        /// <summary>
        /// TimePoint
        /// </summary>
        public int TimePoint
        {
            get { return timePoint; }
            set { timePoint = value; }
        }

        /// <summary>
        /// ZIndex
        /// </summary>
        private int zIndex;
        /// <summary>
        /// ZIndex
        /// </summary>
        public int ZIndex
        {
            get { return zIndex; }
            set { zIndex = value; }
        }

        /// <summary>
        /// タイル画像かどうか
        /// </summary>
        private bool isSliceData;
        /// <summary>
        /// タイル画像かどうか
        /// </summary>
        public bool IsSliceData
        {
            get { return isSliceData; }
            set { isSliceData = value; }
        }

        /// <summary>
        /// Dictionary(LinkName, YRegions)
        /// Link毎Region情報
        /// </summary>
        private Dictionary<string, YRegions> yRegionsDic;
        /// <summary>
        /// Dictionary(LinkName, YRegions)
        /// Link毎Region情報
        /// </summary>
        public Dictionary<string, YRegions> YRegionsDic
        {
            get { return yRegionsDic; }
            set 
            { 
                // Only replacing the dictionary raises a notification. Adding or removing entries
                // in place does not.
                yRegionsDic = value;
                RaisePropertyChanged("YRegionsDic");
            }
        }

        /// <summary>
        /// Dictionary(PFOID, LinkTrees)
        /// Link毎LinkTree情報
        /// </summary>
        private Dictionary<string, LinkTrees> linkTreesDic;
        /// <summary>
        /// Dictionary(PFOID, LinkTrees)
        /// Link毎LinkTree情報
        /// </summary>
        public Dictionary<string, LinkTrees> LinkTreesDic
        {
            get { return linkTreesDic; }
            set
            {
                linkTreesDic = value;
                RaisePropertyChanged("LinkTreesDic");
            }
        }

        /// <summary>
        /// Dictionary(PFOID, GateTree)
        /// Link毎GateTreeの辞書
        /// </summary>
        private Dictionary<string, GateTree> gateTreeDic;
        /// <summary>
        /// Dictionary(PFOID, GateTree)
        /// Link毎GateTreeの辞書
        /// </summary>
        public Dictionary<string, GateTree> GateTreeDic
        {
            get { return gateTreeDic; }
            set
            {
                gateTreeDic = value;
                RaisePropertyChanged("GateTreeDic");
            }
        }

        /// <summary>
        /// GridView用
        /// </summary>
        private Dictionary<string, TrackingObjects> trackingObjectsDic;
        /// <summary>
        /// GridView用
        /// </summary>
        public Dictionary<string, TrackingObjects> TrackingObjectsDic
        {
            get { return trackingObjectsDic; }
            set
            {
                trackingObjectsDic = value;
                RaisePropertyChanged("TrackingObjectsDic");
            }
        }

        /// <summary>
        /// 指定していた画像情報をクリアします。
        /// </summary>
        public void Reset()
        {
            // Only the dictionaries are cleared; the position values and IsSliceData keep theirs.
            // Each assignment raises its own notification.
            YRegionsDic = null;
            LinkTreesDic = null;
            GateTreeDic = null;
            TrackingObjectsDic = null;

        }
    }
}
