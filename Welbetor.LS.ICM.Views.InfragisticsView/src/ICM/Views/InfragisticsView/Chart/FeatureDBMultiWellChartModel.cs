/*
 * Holds the chart mode enums and small data holders for the multi-well charts: histogram bins, pie
 * slices, and per-field and per-well counters of ObjectData. The two counters derive from
 * MvvmLight's ViewModelBase and announce only some property changes. HistFeature leaves all
 * notification to explicit OnPropertyChanged calls, and PieFeature has none. In every class here
 * Count is set on its own and is not computed from the object list it sits beside.
 */
using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// Values are numbered 0 to 2 in declaration order, so reordering the members changes any
    /// stored numeric value.
    /// </summary>
    public enum ThumbnailMode
    {
        Scatter,
        Pie,
        Histogram
    }
    public enum ColorMode
    {
        SameColor,
        EachColor,
    }

    public enum ShowMode
    {
        Marge,
        HorizontalStack,
        VerticalStack,
        Lattice
    }

    /// <summary>
    /// Property setters only store values, so a binding sees a change only after OnPropertyChanged
    /// is called with that property's name.
    /// </summary>
    public class HistFeature:ViewModelBase
    {
        double axisMax;
        double axisMin;
        double rangeMiddle;
        double rangeMin;
        double rangeMax;
        int count;
        string xCaptionName;

        public double AxisMax { get { return axisMax; } set { axisMax = value; } }
        public double AxisMin { get { return axisMin; } set { axisMin = value; } }
        public double RangeMiddle { get { return rangeMiddle; } set { rangeMiddle = value;  } }
        public double RangeMin { get { return rangeMin; } set { rangeMin = value;  } }
        public double RangeMax { get { return rangeMax; } set { rangeMax = value;  } }
        public int Count { get { return count; } set { count = value;  } }
        public string XCaptionName { get { return xCaptionName; } set { xCaptionName = value; } }
        /// <summary>
        /// Each element is a whole list of ObjectData rather than a single object.
        /// </summary>
        private ObservableCollection<List<ObjectData>>  data = new ObservableCollection<List<ObjectData>>();
        public ObservableCollection<List<ObjectData>> Data { get { return data; } set { data = value;  } }

        public override string ToString()
        {
            return "RangeMiddle=" + RangeMiddle.ToString() + ",Count=" + Count.ToString();
        }

        public void OnPropertyChanged(string name)
        {
            // On a background thread the notification goes to the UI dispatcher, and Invoke blocks
            // until it has been raised there. The UI thread, a foreground worker thread, or a run
            // with no Application raises it directly on the current thread.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action action = () => this.RaisePropertyChanged(name);
                Application.Current.Dispatcher.Invoke(action, null);
            }
            else
            {
                this.RaisePropertyChanged(name);
            }
        }
    }

    /// <summary>
    /// Plain holder with no change notification; Datas starts as an empty list and accepts objects
    /// of any type.
    /// </summary>
    public class PieFeature
    {
        string label;
        int count;
        List<object> datas = new List<object>();
        public string Label { get { return label; } set { label = value; } }
        public int Count { get { return count; } set { count = value; } }
        public List<object> Datas { get { return datas; } set { datas = value; } }
    }


    /// <summary>
    /// Field Indexの計数クラス
    /// </summary>
    public class FieldIndexCounter : ViewModelBase
    {
        WellInfo wellInfo;
        int fIndex;
        int count;
        List<ObjectData> objectdata;

        /// <summary>
        /// Fieldインデックスカウンター
        /// </summary>
        public FieldIndexCounter()
        {
            // Starting with an empty list keeps Objectdatas non-null until a caller assigns null.
            this.Objectdatas = new List<ObjectData>();
        }

        /// <summary>
        /// WellInfo and Objectdatas do not raise PropertyChanged, so replacing them does not update
        /// bound views; only FIndex and Count do.
        /// </summary>
        public WellInfo WellInfo
        {
            get { return wellInfo; }
            set { wellInfo = value; }
        }

        /// <summary>
        /// Fieldインデックス
        /// </summary>
        public int FIndex
        {
            get { return fIndex; }
            set
            {
                fIndex = value;
                this.RaisePropertyChanged("FIndex");
            }
        }

        /// <summary>
        /// 細胞数
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                this.RaisePropertyChanged("Count");
            }
        }

        /// <summary>
        ///細胞のオブジェクトリスト
        /// </summary>
        public List<ObjectData> Objectdatas
        {
            get { return objectdata; }
            set { objectdata = value; }
        }
    }


    /// <summary>
    /// ウェルの計数クラス
    /// </summary>
    public class WellIndexCounter : ViewModelBase
    {
        WellInfo wellInfo;
        string wellNumber;
        int count;
        List<ObjectData> objectdata;

        /// <summary>
        /// ウェルインデックスカウンター
        /// </summary>
        public WellIndexCounter()
        {
            // Same pattern as FieldIndexCounter: the list starts empty, and only WellNumber and
            // Count raise PropertyChanged.
            this.Objectdatas = new List<ObjectData>();
        }

        public WellInfo WellInfo
        {
            get { return wellInfo; }
            set { wellInfo = value; }
        }

        /// <summary>
        /// ウェルインデックス
        /// </summary>
        public string WellNumber
        {
            get { return wellNumber; }
            set
            {
                wellNumber = value;
                this.RaisePropertyChanged("WellNumber");
            }
        }

        /// <summary>
        /// 細胞数
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                this.RaisePropertyChanged("Count");
            }
        }

        /// <summary>
        ///細胞のオブジェクトリスト
        /// </summary>
        public List<ObjectData> Objectdatas
        {
            get { return objectdata; }
            set { objectdata = value; }
        }

    }


}
