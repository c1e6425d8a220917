/*
 * Plain data holder for one histogram feature: axis limits, a range with its middle, a count, a
 * column caption and the grouped feature data. Although it derives from ViewModelBase, none of its
 * setters raise PropertyChanged, so views bound to these properties do not refresh when values
 * change after binding. Values are only stored; nothing here computes or checks them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    using Welbetor.LS.PFAnalysis.DBManager;
    /// <summary>
    /// Hist Feature
    /// </summary>
    public class HistFeature : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// Axis Max Value
        /// </summary>
        private double axisMax;
        /// <summary>
        /// Axis Minimum Value
        /// </summary>
        private double axisMin;

        /// <summary>
        /// Hist Feature的坐标轴中底
        /// </summary>
        private double rangeMiddle;
        /// <summary>
        /// 大区间的左侧边界
        /// </summary>
        private double rangeMin;
        /// <summary>
        /// 大区间的右侧边界
        /// </summary>
        private double rangeMax;

        /// <summary>
        /// 这个Data的个数
        /// </summary>
        private int count;

        /// <summary>
        /// column
        /// </summary>
        private string xCaptionName;
        
        /// <summary>
        /// Treated data
        /// </summary>
        ObservableCollection<List<IFeatureData>> data = new ObservableCollection<List<IFeatureData>>();

        /// <summary>
        /// Leaves every number at 0, the caption null and Data as an empty collection.
        /// </summary>
        public HistFeature()
            : base()
        {

        }

        /// <summary>
        /// Axis Max Value
        /// </summary>
        public double AxisMax
        {
            get
            {
                return this.axisMax;
            }

            // AxisMax is not required to exceed AxisMin; the two can be set in any order.
            set
            {
                this.axisMax = value;
            }
        }

        /// <summary>
        /// Axis Minimum Value
        /// </summary>
        public double AxisMin
        {
            get
            {
                return this.axisMin;
            }

            set
            {
                this.axisMin = value;
            }
        }

        /// <summary>
        /// Hist Feature的坐标轴中底
        /// </summary>
        public double RangeMiddle
        {
            get
            {
                return this.rangeMiddle;
            }

            // RangeMiddle is stored, not computed from RangeMin and RangeMax, so nothing keeps the
            // three consistent.
            set
            {
                this.rangeMiddle = value;
            }
        }

        /// <summary>
        /// 大区间的左侧边界
        /// </summary>
        public double RangeMin
        {
            get
            {
                return this.rangeMin;
            }

            set
            {
                this.rangeMin = value;
            }
        }

        /// <summary>
        /// 大区间的右侧边界
        /// </summary>
        public double RangeMax
        {
            get
            {
                return this.rangeMax;
            }

            set
            {
                this.rangeMax = value;
            }
        }

        /// <summary>
        /// 这个Data的个数
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }

            // Count is separate from Data: setting one does not update the other.
            set
            {
                this.count = value;
            }
        }

        /// <summary>
        /// column
        /// </summary>
        public string XCaptionName
        {
            get
            {
                return this.xCaptionName;
            }

            set
            {
                this.xCaptionName = value;
            }
        }

        /// <summary>
        /// Treated Data
        /// </summary>
        public ObservableCollection<List<IFeatureData>> Data
        {
            get
            {
                return this.data;
            }

            // The setter accepts null, which replaces the default empty collection.
            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Example: RangeMiddle 2.5 and Count 10 give "RangeMiddle=2.5,Count=10". The double is
        /// formatted with the current culture, so the decimal separator may differ.
        /// </summary>
        public override string ToString()
        {
            return "RangeMiddle=" + this.RangeMiddle + ",Count=" + this.Count;
        }

    }
}
