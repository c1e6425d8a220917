/*
 * View model for one track-line region. It holds the tracking object and collection it draws from,
 * a parent track line of the same type, and drawing and timing settings. Every setter except
 * TimePointRange raises a change notification for bindings. TrackID is read-only and derived from
 * the current tracking object, so replacing that object also notifies TrackID.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TrackLineViewModel : RegionViewModelBase
    {
        private TrackingObject trackingObject;
        /// <summary>
        /// Region's TrackID
        /// </summary>
        public long TrackID
        {
            get 
            {
                // Returns -2 when no tracking object is assigned, so callers can tell an unset
                // line from a real ID.
                if (trackingObject == null) return -2;

                return trackingObject.TrackID;
            }
        }
        /// <summary>
        /// Region's TrackingObject
        /// </summary>
        public TrackingObject TrackingObject
        {
            get {
                return trackingObject;
            }
            set {
                trackingObject = value;
                RaisePropertyChanged("TrackingObject");
                // TrackID has no setter, so its change is announced here whenever its source
                // object is replaced.
                RaisePropertyChanged("TrackID");
            }
        }
        /// <summary>
        /// Setting a new collection announces only TrackingObjects itself; TrackingObject and
        /// TrackID are left as they are.
        /// </summary>
        private TrackingObjects trackingObjects;
        /// <summary>
        /// Region's trackingObjects
        /// </summary>
        public TrackingObjects TrackingObjects
        {
            get {
                return trackingObjects;
            }
            set {
                trackingObjects = value;
                RaisePropertyChanged("TrackingObjects");
            }
        }

        /// <summary>
        /// The parent is another TrackLineViewModel, so lines can chain; nothing here prevents a
        /// cycle or a null parent.
        /// </summary>
        private TrackLineViewModel parentViewModel;
        /// <summary>
        /// Parent ViewModel
        /// </summary>
        public TrackLineViewModel ParentViewModel
        {
            get {
                return parentViewModel;
            }
            set {
                parentViewModel = value;
                RaisePropertyChanged("ParentViewModel");
            }
        }

        /// <summary>
        /// Starts at 1; nothing here limits the range.
        /// </summary>
        private int priority = 1;
        /// <summary>
        /// Priority
        /// </summary>
        public int Priority
        {
            get
            {
                return priority;
            }
            set
            {
                priority = value;
                RaisePropertyChanged("Priority");
            }
        }

        /// <summary>
        /// The default of 0 to Int32.MaxValue covers every non-negative time point. Tuple is
        /// immutable, so the range is changed only by assigning a new one.
        /// </summary>
        private Tuple<int,int> timePointRange = new Tuple<int , int>(0, Int32.MaxValue);
        /// <summary>
        /// TrackLine in time point range(The range is written on TrackingObjects.xml)
        /// </summary>
        public Tuple<int, int> TimePointRange
        {
            get
            {
                return timePointRange;
            }
            set
            {
                // No change notification is raised, so bindings do not see a new range until
                // something else refreshes them.
                timePointRange = value;
            }
        }

        private int zIndex;
        /// <summary>
        /// ZIndex of tack line
        /// </summary>
        public int ZIndex
        {
            get {
                return zIndex;
            }
            set {
                zIndex = value;
                // Value is stored and announced as given; it is not checked against other lines.
                RaisePropertyChanged("ZIndex");
            }
        }

        private int timepoint;
        /// <summary>
        /// Timepoint of tack line
        /// </summary>
        public int Timepoint
        {
            get
            {
                return timepoint;
            }
            set
            {
                timepoint = value;
                RaisePropertyChanged("Timepoint");
            }
        }

        private bool isChangeColorWithZIndex;
        /// <summary>
        /// Wheter Tack line is change color in same id or not
        /// </summary>
        public bool IsChangeColorWithZIndex
        {
            get
            {
                return isChangeColorWithZIndex;
            }
            set
            {
                isChangeColorWithZIndex = value;
                RaisePropertyChanged("IsChangeColorWithZIndex");
            }
        }

        /// <summary>
        /// Defaults to 1; any int is accepted, including zero or negative values.
        /// </summary>
        private int pointRadius = 1;
        /// <summary>
        /// Radius of tack line
        /// </summary>
        public int PointRadius
        {
            get
            {
                return pointRadius;
            }
            set
            {
                pointRadius = value;
                RaisePropertyChanged("PointRadius");
            }
        }
    }
}
