/*
 * Defines a time-stamped data point and an observable collection of them for real-time charts. The
 * collection adds nothing to ObservableCollection, and the point's properties raise no change
 * notifications.
 */
using System;
using System.Collections.ObjectModel;

namespace Welbetor.LS.ICM.Views.InfragisticsView.EngineeringTool
{
    #region ## Data Classes ##
    public class RealTimeDataCollection : ObservableCollection<RealTimeDataPoint>
    {
        #region ** Declarations **

        #endregion ** Declarations **

        #region ** Constructor **
        public RealTimeDataCollection()
        {
        }
        #endregion ** Constructor **

        #region ** Properties **

        #endregion ** Properties **

        #region ** Methods **

        #endregion ** Methods **

        #region ** Event handlers **

        #endregion ** Event handlers ***
    }

    public class RealTimeDataPoint
    {
        #region ** Declarations **

        #endregion ** Declarations **

        #region ** Constructor **
        public RealTimeDataPoint(DateTime date, double value)
        {
            Date = date;
            Value = value;
        }
        /// <summary>
        /// Falls back to a fixed date and value, leaving Index at 0 and Category null.
        /// </summary>
        public RealTimeDataPoint()
            : this(new DateTime(2010, 1, 1), 1000)
        {
        }
        /// <summary>
        /// Parsing with the invariant culture makes the accepted text independent of the machine
        /// locale. Text that DateTime.Parse cannot read throws instead of producing a point.
        /// </summary>
        public RealTimeDataPoint(string date, double value)
            : this(
            DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture), value)
        {
        }
        /// <summary>
        /// Copies Date, Value and Index but not Category, so the copy's Category is null.
        /// </summary>
        public RealTimeDataPoint(RealTimeDataPoint dataPoint)
        {
            Date = dataPoint.Date;
            Value = dataPoint.Value;
            Index = dataPoint.Index;
        }
        #endregion ** Constructor **

        #region ** Properties **
        public int Index { get; set; }
        public double Value { get; set; }
        public DateTime Date { get; set; }
        public string Category { get; set; }
        #endregion ** Properties **

        #region ** Methods **

        #endregion ** Methods **

        #region ** Event handlers **

        #endregion ** Event handlers ***
    }

    #endregion ## Data Classes ##
}
