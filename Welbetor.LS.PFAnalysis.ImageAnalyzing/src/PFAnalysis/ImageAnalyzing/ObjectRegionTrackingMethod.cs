using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// One object observed at one time point, carrying its centre in both μm and pixel units
    /// together with the tracking record it belongs to.
    /// </summary>
    public class TimeObjectModel
    {
        /// <summary>
        /// Imaging Time Point
        /// </summary>
        public int TimePoint { get; set; }
        /// <summary>
        /// MicroObject Table ObjectCellIndex
        /// </summary>
        public long CellIndex { get; set; }
        /// <summary>
        /// Tracking Number
        /// </summary>
        public TrackInfoModel TrackInfo { get; set; }
        /// <summary>
        /// Object center x[μm]
        /// </summary>
        public double CenterX { get; set; }
        /// <summary>
        /// Object center y[μm]
        /// </summary>
        public double CenterY { get; set; }
        /// <summary>
        /// Object center z[μm]
        /// </summary>
        public double CenterZ { get; set; }
        /// <summary>
        /// Object center x[pix]
        /// </summary>
        public double CenterX_pix { get; set; }
        /// <summary>
        /// Object center y[pix]
        /// </summary>
        public double CenterY_pix { get; set; }
        /// <summary>
        /// Object center z[slice]
        /// </summary>
        public double CenterZ_pix { get; set; }
        /// <summary>
        /// Area[μm2]
        /// </summary>
        public double Size { get; set; }
        /// <summary>
        /// FeatureData Table FeatureDataID
        /// </summary>
        public long FeatureDataID { get; set; }
    }

    /// <summary>
    /// Position of an object at a past time point plus its predicted motion vector. Note that the
    /// centre here is in pixels while the vector is in μm.
    /// </summary>
    public class PredictObjectModel
    {
        /// <summary>
        /// Imaging Time Point
        /// </summary>
        public int TimePoint { get; set; }
        /// <summary>
        /// Object center x[pix]
        /// </summary>
        public double CenterX { get; set; }
        /// <summary>
        /// Object center y[pix]
        /// </summary>
        public double CenterY { get; set; }
        /// <summary>
        /// Object center z[pix]
        /// </summary>
        public double CenterZ { get; set; }
        /// <summary>
        /// Predict Motion Vector x[μm]
        /// </summary>
        public double PredictedMotionVectorX { get; set; }
        /// <summary>
        /// Predict Motion Vector y[μm]
        /// </summary>
        public double PredictedMotionVectorY { get; set; }
        /// <summary>
        /// Predict Motion Vector z[μm]
        /// </summary>
        public double PredictedMotionVectorZ { get; set; }
    }

    /// <summary>
    /// ObjectRegionTrackingAnalysis Internal Model
    /// </summary>
    public class ObjectRegionTrackingAnalysisInternalModel
    {
        /// <summary>
        /// Cotr
        /// </summary>
        public ObjectRegionTrackingAnalysisInternalModel()
        {
            // All three collections are created here, so Initialize can call Clear on them without
            // null checks unless a setter later replaces them with null.
            TrackInfoModelList = new List<TrackInfoModel>();
            // Despite the name this is a List, not a dictionary; the latest objects are looked up
            // by position or by scanning.
            LatestTrackInfoDic = new List<TimeObjectModel>();
            // Keyed by a long identifier, with each value holding the history of predicted
            // positions for that key.
            StackTrackInfoDic = new Dictionary<long, List<PredictObjectModel>>();
        }

        /// <summary>
        /// Tracking InfoModel
        /// </summary>
        public List<TrackInfoModel> TrackInfoModelList { get; set; } 
        /// <summary>
        /// Latest Object Data
        /// </summary>
        public List<TimeObjectModel> LatestTrackInfoDic { get; set; } 
        /// <summary>
        /// Past Object Data
        /// </summary>
        public Dictionary<long, List<PredictObjectModel>> StackTrackInfoDic { get; set; }

        /// <summary>
        /// All Clear
        /// </summary>
        public void Initialize()
        {
            // Clears the collections in place rather than replacing them, so anyone holding
            // references to these lists sees them emptied.
            TrackInfoModelList.Clear();
            LatestTrackInfoDic.Clear();
            StackTrackInfoDic.Clear();
        }
    }

    /// <summary>
    /// Bundles the tracking state passed between calls: internal model, ID generator,
    /// per-time-point items, tracking data, result and the measurement/row/column location.
    /// </summary>
    public class TrackingParameter
    {
        private ObjectRegionTrackingAnalysisInternalModel internalModelDictonaly;
        private IDGenerator trackNumberGenerator;
        private bool isInitializing;
        private TimePointAnalysisItems timePointAnalysisItemDic;
        private Dictionary<long, ObjectTrackingData> trackingDataDic;
        private TrackingResult trackingResult;
        private int measurementID, row, column;

        public ObjectRegionTrackingAnalysisInternalModel InternalModelDictonaly
        {
            get { return internalModelDictonaly; }
            set { internalModelDictonaly = value; }
        }
        public IDGenerator TrackNumberGenerator
        {
            get { return trackNumberGenerator; }
            set { trackNumberGenerator = value; }
        }
        public bool IsInitializing
        {
            get { return isInitializing; }
            set { isInitializing = value; }
        }
        public TimePointAnalysisItems TimePointAnalysisItemDic
        {
            get { return timePointAnalysisItemDic; }
            set { timePointAnalysisItemDic = value; }
        }
        public Dictionary<long, ObjectTrackingData> TrackingDataDic
        {
            get { return trackingDataDic; }
            set { trackingDataDic = value; }
        }
        public TrackingResult TrackingResult
        {
            get { return trackingResult; }
            set { trackingResult = value; }
        }
        public int MeasurementID
        {
            get { return measurementID; }
            set { measurementID = value; }
        }
        public int Row
        {
            get { return row; }
            set { row = value; }
        }
        public int Column
        {
            get { return column; }
            set { column = value; }
        }
    }

    /// <summary>
    /// One node of a lineage tree. ParentModel and ChildrenModel link nodes in both directions,
    /// while ParentID and RootID hold the same relations as plain IDs.
    /// </summary>
    public class TrackInfoModel
    {
        public long WellID { get; set; }
        public long FieldIndex { get; set; }
        public long TrackID { get; set; }
        public long TrackNumber { get; set; }
        public long ParentID { get; set; }
        public long RootID { get; set; }
        /// <summary>
        /// Stored as given; its format is set by the code that fills it.
        /// </summary>
        public string ParentPath { get; set; }
        public bool EndFlag { get; set; }
        public int Generation { get; set; }
        public TrackInfoModel ParentModel { get; set; }
        public List<TrackInfoModel> ChildrenModel { get; set; }
        /// <summary>
        /// Read by the writer side to decide whether this record is persisted.
        /// </summary>
        public bool CanWriteDB { get; set; }
    }
}
