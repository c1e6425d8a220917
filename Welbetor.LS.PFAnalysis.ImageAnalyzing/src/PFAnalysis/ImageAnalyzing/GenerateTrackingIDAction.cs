/*
 * Assigns tracking IDs to segmented objects across the time points of one imaging field. It reads
 * its inputs from, and writes its results to, a shared string-keyed dictionary. Execution runs the
 * delegate picked by AnalysisType: that delegate either returns the objects' own UIDs or follows
 * the tracking path. On the tracking path, the first call creates a root track for each non-empty
 * object. Later calls score every object against every live track by size and distance, resolve
 * conflicts, detect two-way divisions and new arrivals, and drop stale or divided tracks. Motion
 * statistics and a result tree are then updated, and one track ID is returned per UID.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using System;
namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// オブジェクト画像のトラッキングIDを生成するアクションの機能を定義します。
    /// </summary>
    class GenerateTrackingIDAction : IUpdateObjectDicAction
    {
        #region プロパティ・フィールド
        /// <summary>
        /// オブジェクトの名前を取得または設定します。
        /// </summary>
        public string ObjectName
        {
            get { return objectName; }
            set { objectName = value; }
        }
        /// <summary>
        /// Key in objectDic of the IImageData that every feature function receives. The lookup uses
        /// as, so a value of another type reaches the functions as null, while a missing key throws
        /// from the dictionary indexer.
        /// </summary>
        private string objectName;
        /// <summary>
        /// ラベリング木の結合関係名を取得または設定します。
        /// </summary>
        public string LinkName
        {
            get { return linkName; }
            set { linkName = value; }
        }
        /// <summary>
        /// Passed unchanged as the string argument to LinkedSort for every feature array; nothing
        /// else in this class reads it.
        /// </summary>
        private string linkName;
        /// <summary>
        /// データの対象を取得または設定します。
        /// </summary>
        public string SourceName
        {
            get { return sourceName; }
            set
            {
                sourceName = value;
            }
        }
        /// <summary>
        /// Suffix appended to the "UID", "TrackingParameter", "LinkTrees" and "TrackingID" keys in
        /// objectDic. Instances with different SourceName values therefore read and write separate
        /// entries in the same dictionary. ToString reports it too.
        /// </summary>
        private string sourceName;
        /// <summary>
        /// 視野中に新しく出現する領域への追加を行うかどうかを取得または設定します。
        /// </summary>
        public bool IsNewRegionAddition
        {
            get { return isNewRegionAddition; }
            set { isNewRegionAddition = value; }
        }
        private bool isNewRegionAddition;
        /// <summary>
        /// 分裂するIDを結合するかどうかを取得または設定します。
        /// </summary>
        public bool IsDivision
        {
            get { return isDivision; }
            set { isDivision = value; }
        }
        private bool isDivision;
        /// <summary>
        /// 最大探索範囲を取得または設定します。
        /// </summary>
        public double MaximumSearchRange
        {
            get { return maximumSearchRange; }
            set { maximumSearchRange = value; }
        }
        /// <summary>
        /// Limit on the offset between a track's reference position and a candidate object, in the
        /// units of the centroid functions. CreateScore applies it twice: first as a strict box
        /// test on X and Y only, then to the full 3D distance. It also scales the distance part of
        /// the score. With zero or less, no object can pass the box test, so nothing is ever
        /// matched.
        /// </summary>
        private double maximumSearchRange;
        /// <summary>
        /// 最小一致类似比(座標一致度)を取得または設定します。
        /// </summary>
        public int MinimumMatchingRatioOfScore
        {
            get { return minimumMatchingRatioOfScore; }
            set { minimumMatchingRatioOfScore = value; }
        }
        /// <summary>
        /// Threshold for LookForMaxScore on an object's best score. CreateScore builds scores on a
        /// 0 to 100 scale when both weights are non-negative. An object whose best score falls
        /// below this value stays unassigned and may become a new-region candidate.
        /// </summary>
        private int minimumMatchingRatioOfScore;
        /// <summary>
        /// 最大一致類似比(Size一致度)を取得または設定します。
        /// </summary>
        public double MaximumMatchingRatioOfSize
        {
            get { return maximumMatchingRatioOfSize; }
            set { maximumMatchingRatioOfSize = value; }
        }
        /// <summary>
        /// Percentage that UpdateModel divides by 100 before calling CreateScore. There it caps
        /// candidate size relative to the track and scales the size deviation. For example, 200
        /// lets a track of size 100 match objects up to size 200. Apart from requiring a nonzero
        /// size, there is no lower bound.
        /// </summary>
        private double maximumMatchingRatioOfSize;
        /// <summary>
        /// 追跡失敗カウント数を取得または設定します。
        /// </summary>
        public int TimeOfTheFailedTracking
        {
            get { return timeOfTheFailedTracking; }
            set { timeOfTheFailedTracking = value; }
        }
        /// <summary>
        /// Number of time points a track may stay unmatched before DeleteFailedModel removes it.
        /// The test is strictly greater, so with 2 a track last matched at time point 5 survives at
        /// 7 and is removed at 8.
        /// </summary>
        private int timeOfTheFailedTracking;
        /// <summary>
        /// 分裂サイズ一致度を取得または設定します。
        /// </summary>
        public int MatchingRatioOfDividedSize
        {
            get { return matchingRatioOfDividedSize; }
            set { matchingRatioOfDividedSize = value; }
        }
        /// <summary>
        /// Percentage tolerance around half the parent's size for a division daughter. It is used
        /// both by the pre-check in UpdateModel and by DivisionCondition. A tolerance of 20 with a
        /// parent of size 200 accepts daughters of size 80 to 120.
        /// </summary>
        private int matchingRatioOfDividedSize;
        /// <summary>
        /// 次座標の推定を行うかどうかを取得または設定します。
        /// </summary>
        public bool IsEstimateNextPosition
        {
            get { return isEstimateNextPosition; }
            set { isEstimateNextPosition = value; }
        }
        /// <summary>
        /// When true, each live track keeps a short position history in StackTrackInfoDic, keyed by
        /// TrackID. CreateScore and JudgeAddTrackInfo then measure from the last stored position
        /// plus its predicted vector. Those lookups expect an entry for every live track, so the
        /// flag has to stay the same for a whole series.
        /// </summary>
        private bool isEstimateNextPosition;

        /// <summary>
        /// Gets or sets size function.
        /// </summary>
        public Func<IImageData, double[]> GetSize
        {
            get { return getSize; }
            set { getSize = value; }
        }
        /// <summary>
        /// Each feature function returns one value per object. InitializeTimePointAnalysisItems
        /// reorders every array with LinkedSort, and later steps index the results by position in
        /// the UID array. A size of exactly zero keeps an object from starting, continuing or being
        /// scored against a track.
        /// </summary>
        private Func<IImageData, double[]> getSize;

        /// <summary>
        /// Gets or sets centroid X-asis function.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidX
        {
            get { return getCentroidX; }
            set { getCentroidX = value; }
        }
        private Func<IImageData, double[]> getCentroidX;

        /// <summary>
        /// Gets or sets centroid Y-asis function.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidY
        {
            get { return getCentroidY; }
            set { getCentroidY = value; }
        }
        private Func<IImageData, double[]> getCentroidY;

        /// <summary>
        /// Gets or sets the centroid z-axis function.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidZ 
        {
            get { return getCentroidZ; }
            set { getCentroidZ = value; }
        }
        private Func<IImageData, double[]> getCentroidZ;
        /// <summary>
        /// Gets or sets the centroid X-asis function in pixel.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidX_pix
        {
            get { return getCentroidX_pix; }
            set { getCentroidX_pix = value; }
        }
        private Func<IImageData, double[]> getCentroidX_pix;
        /// <summary>
        /// Gets or sets the centroid Y-asis function in pixel.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidY_pix
        {
            get { return getCentroidY_pix; }
            set { getCentroidY_pix = value; }
        }
        private Func<IImageData, double[]> getCentroidY_pix;

        /// <summary>
        /// Gets or sets the centroid Z-asis function in pixel.
        /// </summary>
        public Func<IImageData, double[]> GetCentroidZ_pix
        {
            get { return getCentroidZ_pix; }
            set { getCentroidZ_pix = value; }
        }
        private Func<IImageData, double[]> getCentroidZ_pix;
        /// <summary>
        /// Gets or sets the diameter function.
        /// </summary>
        public Func<IImageData, double[]> GetDiameter
        {
            get { return getDiameter; }
            set { getDiameter = value; }
        }
        private Func<IImageData, double[]> getDiameter;
        /// <summary>
        /// Gets or sets the linking sort function.
        /// </summary>
        public Func<LinkTrees, string, double[], double[]> LinkedSort
        {
            get { return linkedSort; }
            set { linkedSort = value; }
        }
        /// <summary>
        /// Reorders a feature array using the link trees and LinkName. Its output needs one entry
        /// for every position of the UID array, since each tracking step indexes the sorted arrays
        /// with those positions.
        /// </summary>
        private Func<LinkTrees, string, double[], double[]> linkedSort;
        /// <summary>
        /// 時系列解析の種類を取得または設定します。
        /// </summary>
        public TimeAnalysisType AnalysisType
        {
            get { return analysisType; }
            set
            {
                analysisType = value;
                // The delegate chosen here is what Execution runs. TimeInSameRegion only forwards
                // to ObjectRegionTracking, so every type except TimeIndependent ends up on the
                // tracking path.
                switch (analysisType)
                {
                    // 時系列情報を持たないプロジェクト
                    case TimeAnalysisType.TimeIndependent:
                        ExecutionAction = TimeIndependent;
                        break;
                    // ROIループアクイジション
                    case TimeAnalysisType.TimeOrTimelapse:
                        ExecutionAction = ObjectRegionTracking;
                        break;
                    // 各ROIで各ユーザーインデックスを保持しているプロジェクト
                    default:
                        ExecutionAction = TimeInSameRegion;
                        break;
                }
            }
        }
        private TimeAnalysisType analysisType;
        /// <summary>
        /// アクションの実行関数を取得または設定します。
        /// </summary>
        public Func<Dictionary<string, object>, long[]> ExecutionAction
        {
            get { return executionAction; }
            private set { executionAction = value; }
        }
        /// <summary>
        /// Stays null until AnalysisType is assigned, because only that setter writes it;
        /// AnalysisType must therefore be set before Execution is first called.
        /// </summary>
        private Func<Dictionary<string, object>, long[]> executionAction;

        /// <summary>
        /// 個体を識別するIDを生成するクラスを取得または設定する。
        /// </summary>
        public IDGenerator TrackIDGenerator
        {
            get
            {
                return trackIDGenerator;
            }
            set
            {
                trackIDGenerator = value;
            }
        }

        /// <summary>
        /// Source of the TrackID for every new root and child track, separate from the
        /// TrackNumberGenerator held by each TrackingParameter. The ID becomes the key in
        /// TrackingDataDic, StackTrackInfoDic and TrackingObjectDic, and those dictionaries use
        /// Add. Each value it returns must therefore be new to them.
        /// </summary>
        private IDGenerator trackIDGenerator;
        #endregion

        #region Public関数
        /// <summary>
        /// オブジェクトの選別、削減, 生成などを実施します。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            // The delegate returns one ID per UID entry. The array then replaces whatever was
            // stored under the same TrackingID key, so the downstream steps always see the IDs for
            // the current time point.
            long[] updateobject = executionAction(objectDic);

            objectDic["TrackingID" + sourceName] = updateobject;
        }
        #endregion

        #region Private関数
        /// <summary>
        /// 時系列情報のない場合
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <returns>取得したIDの配列</returns>
        private long[] TimeIndependent(Dictionary<string, object> objectDic)
        {
            // Without time information, each object's UID serves as its tracking ID. The same
            // array instance is returned, and a stored value that is not a long[] becomes null.
            return objectDic["UID" + sourceName] as long[];
        }

        /// <summary>
        /// 撮像視野数の時系列で各ROI内にだけ１個体が存在している場合
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <returns>取得したIDの配列</returns>
        private long[] TimeInSameRegion(Dictionary<string, object> objectDic)
        {
            return ObjectRegionTracking(objectDic);
        }

        /// <summary>
        /// 撮像視野数の時系列で細胞核Targetの解析を行う
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <returns>取得したIDの配列</returns>
        private long[] ObjectRegionTracking(Dictionary<string, object> objectDic)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];

            // Initialize leaves IsInitializing true, so here the flag means the series has already
            // been set up. The first time point builds root tracks and the result header; every
            // later call on the same TrackingParameter matches against the existing tracks.
            if (trackParam.IsInitializing)
            {
                Tracking(objectDic);
            }
            else
            {
                Initialize(trackParam, oneFieldParam, objectDic);
                InitializeTrackingResult(trackParam, oneFieldParam, objectDic);
            }

            // SetTrackingData must run before UpdateTrackingResult, because the latter reads
            // FirstTimePoint from the TrackingDataDic record created here for each new track.
            // GetTrackIndices reads only the final track list, so it runs last.
            SetTrackingData(ref objectDic);
            UpdateTrackingResult(trackParam, oneFieldParam);

            return GetTrackIndices(objectDic);
        }

        /// <summary>
        /// 解析結果DBのWriteを行うかしないかの判定と、集めたデータを用意する。
        /// </summary>
        /// <param name="objectDic"> データ保管用のディクショナリー</param>

        private void SetTrackingData(ref Dictionary<string, object> objectDic)
        {
            var timePointAnalysisItemModel = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            // Only models stamped with the current time point are processed; tracks carried over
            // unmatched keep an older TimePoint and get no statistics this round. A track whose
            // CanWriteDB flag is still set gets a fresh record with zeroed statistics. Any other
            // current track has its existing record advanced.
            foreach (TimeObjectModel model in timePointAnalysisItemModel.InternalModelDictonaly.LatestTrackInfoDic)
            {
                //1 WriteするかどうかはAddTrackで判断する。
                if (model.TrackInfo.CanWriteDB == true && model.TimePoint == oneFieldAnalysisParameter.TimePoint)
                {
                    //2 ObjectTrackingData格納するための入れ物箱を作り出す。
                    ObjectTrackingData data = new ObjectTrackingData()
                    {
                        ID = model.TrackInfo.TrackID,
                        WellID = (int)model.TrackInfo.WellID,
                        AreaIndex = oneFieldAnalysisParameter.AreaIndex,
                        FieldIndex = oneFieldAnalysisParameter.FieldIndex,
                        RootID = model.TrackInfo.RootID,
                        ParentID = model.TrackInfo.ParentID,
                        Generation = model.TrackInfo.Generation,
                        TreePath = model.TrackInfo.ParentPath,
                        FirstTimePoint = oneFieldAnalysisParameter.TimePoint,
                        LastTimePoint = oneFieldAnalysisParameter.TimePoint,
                        StartTime = oneFieldAnalysisParameter.DateTimeOffset,
                        EndTime = oneFieldAnalysisParameter.DateTimeOffset,
                        TotalDistance = 0,
                        DurationTime = 0,
                        NetDistance = 0,
                        MaximumDistance = 0,
                        ConfinementRatio = 0,
                        Speed = new List<double>(),
                        AverageSpeed = 0.0,
                        MeanNetDistanceSpeed = 0.0,
                        LinearityOfForwardProgression = 0.0,
                        StartCenterX = model.CenterX,
                        StartCenterY = model.CenterY,
                        StartCenterZ = model.CenterZ,
                        LastCenterX = model.CenterX,
                        LastCenterY = model.CenterY,
                        LastCenterZ = model.CenterZ,
                        InstantaneaousSpeed = new Dictionary<int, double>() { { oneFieldAnalysisParameter.TimePoint, 0 } },
                        InstantaneaousMotionVectorX = new Dictionary<int, double>() { { oneFieldAnalysisParameter.TimePoint, 0 } },
                        InstantaneaousMotionVectorY = new Dictionary<int, double>() { { oneFieldAnalysisParameter.TimePoint, 0 } },
                        InstantaneaousMotionVectorZ = new Dictionary<int, double>() { { oneFieldAnalysisParameter.TimePoint, 0 } },
                        Description = null
                    };
                    // The ZIndex of the record keeps its default value when the field parameter
                    // has no Z index.
                    if (oneFieldAnalysisParameter.ZIndex != null)
                    {
                        data.ZIndex = (int)oneFieldAnalysisParameter.ZIndex; // ZStackで取得した画像の場合
                    }

                    //2 objectTrackingDataをtrackingparametrerに入れる
                    ((TrackingParameter)objectDic["TrackingParameter" + sourceName]).TrackingDataDic.Add(data.ID, data);

                    //データベースに書いた物をWriteFlagをfalseにする。つまり新しいオブジェクトの場合にfalseになる。
                    model.TrackInfo.CanWriteDB = false;
                }
                //3.重複して処理しないように timepointが同じだったら場合 
                else if (model.TimePoint == oneFieldAnalysisParameter.TimePoint)
                {
                    // The record exists because the track's first appearance went through the
                    // branch above and cleared CanWriteDB. A model replaced in UpdateModel reuses
                    // the same TrackInfo, so on later time points it lands here.
                    ObjectTrackingData trackdata = ((TrackingParameter)objectDic["TrackingParameter" + sourceName]).TrackingDataDic[model.TrackInfo.TrackID];

                    double Xsize = model.CenterX - trackdata.LastCenterX;
                    double Ysize = model.CenterY - trackdata.LastCenterY;
                    double Zsize = model.CenterZ - trackdata.LastCenterZ;
                    // Displacement from the last recorded center. Example: last center (0,0,0) at
                    // time point 2 and current center (3,4,0) at time point 4 give motionSize 5
                    // and timelength 2. nowSpeed below is then 2.5 per time point.
                    double motionSize = Math.Sqrt(Xsize * Xsize + Ysize * Ysize + Zsize * Zsize);

                    int timelength = oneFieldAnalysisParameter.TimePoint - trackdata.LastTimePoint;
                    double nowSpeed = (timelength > 0) ? motionSize / timelength : 0;

                    double netDistance = Math.Sqrt((model.CenterX - trackdata.StartCenterX) * (model.CenterX - trackdata.StartCenterX) +
                                                   (model.CenterY - trackdata.StartCenterY) * (model.CenterY - trackdata.StartCenterY) +
                                                   (model.CenterZ - trackdata.StartCenterZ) * (model.CenterZ - trackdata.StartCenterZ));
                    DateTimeOffset lastEndTime = trackdata.EndTime;

                    //最新座標に更新する
                    trackdata.LastTimePoint = oneFieldAnalysisParameter.TimePoint;
                    trackdata.EndTime = oneFieldAnalysisParameter.DateTimeOffset;
                    // DurationTime counts seconds from the track's first timestamp to the current
                    // one. TotalDistance sums every step, while NetDistance is the straight line
                    // from the start position. ConfinementRatio is therefore 1 on a straight
                    // one-way path and smaller on a winding one.
                    trackdata.DurationTime = (trackdata.EndTime - trackdata.StartTime).TotalSeconds;
                    trackdata.TotalDistance += motionSize;
                    trackdata.NetDistance = netDistance;
                    // MaximumDistance keeps the largest nowSpeed seen so far, which is a
                    // displacement per time point rather than a raw distance. In the example above
                    // it becomes 2.5 if the stored value is smaller.
                    trackdata.MaximumDistance = (nowSpeed > trackdata.MaximumDistance) ? nowSpeed : trackdata.MaximumDistance;
                    trackdata.ConfinementRatio = (trackdata.TotalDistance == 0) ? 0 : trackdata.NetDistance / trackdata.TotalDistance;  //もし総距離が０の場合、閉じ込め比は０である。
                    // nowTimeSpeed divides the same displacement by the seconds between the
                    // previous and the current timestamp, so 5 units over 10 seconds gives 0.5.
                    // Speed holds these per-second values, whereas InstantaneaousSpeed below
                    // stores the per-time-point nowSpeed.
                    double nowTimeSpeed = ((trackdata.EndTime - lastEndTime).TotalSeconds == 0) ? 0 : ((motionSize) / (trackdata.EndTime - lastEndTime).TotalSeconds); //もし間隔時間が０の場合、自分から見た瞬間速度は０である。
                    trackdata.Speed.Add(nowTimeSpeed); //自分から見た瞬間速度
                    if (trackdata.Speed.Count == 0)
                    {
                        trackdata.AverageSpeed = 0;     //もし、要素数が０の場合、平均速度は０である。
                    }
                    else
                    {
                        double totalSpeed = 0;
                        foreach (double timeSpeed in trackdata.Speed) totalSpeed += timeSpeed;

                        // AverageSpeed is the mean of every per-second speed recorded for the
                        // track so far, for example 0.5 and 1.5 give 1.0.
                        trackdata.AverageSpeed = totalSpeed / trackdata.Speed.Count;
                    }

                    // Net displacement divided by elapsed seconds since the track started.
                    // LinearityOfForwardProgression compares this with AverageSpeed, so a straight
                    // run at steady speed with equal intervals gives 1.
                    trackdata.MeanNetDistanceSpeed = trackdata.NetDistance / trackdata.DurationTime;

                    trackdata.LinearityOfForwardProgression = (trackdata.AverageSpeed == 0) ? 0 : trackdata.MeanNetDistanceSpeed / trackdata.AverageSpeed;

                    //最新の座標を格納する
                    trackdata.LastCenterX = model.CenterX;
                    trackdata.LastCenterY = model.CenterY;
                    trackdata.LastCenterZ = model.CenterZ;
                    // The per-time-point dictionaries are keyed by time point, so each key can be
                    // added to a record only once. The motion vector entries hold the raw X, Y and
                    // Z displacement of this step.
                    trackdata.InstantaneaousSpeed.Add(oneFieldAnalysisParameter.TimePoint, nowSpeed);
                    trackdata.InstantaneaousMotionVectorX.Add(oneFieldAnalysisParameter.TimePoint, Xsize);
                    trackdata.InstantaneaousMotionVectorY.Add(oneFieldAnalysisParameter.TimePoint, Ysize);
                    trackdata.InstantaneaousMotionVectorZ.Add(oneFieldAnalysisParameter.TimePoint, Zsize);
                }
            }
        }

        /// <summary>
        /// バイナリデータのレコードの行番号と一致するトラッキング番号を、バイナリデータの順に並べたを要素を保持するトラッキング番号配列を取得します。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <returns></returns>
        private long[] GetTrackIndices(Dictionary<string, object> objectDic)
        {
            long[] preIDList = objectDic["UID" + sourceName] as long[];
            // Every slot starts at -2, and the value stays there for any object with no track at
            // the current time point. Examples are zero-size objects, unmatched objects while
            // new-region addition is off, and rejected new-region candidates.
            long[] postIDList = new long[preIDList.Length];

            Dictionary<long, int> CellIndexDic = new Dictionary<long, int>();
            int idIndex = 0;
            foreach (long id in preIDList)
            {
                // Maps each UID to its position; Dictionary.Add throws if the UID array holds the
                // same value twice.
                CellIndexDic.Add(id, idIndex);
                postIDList[idIndex] = -2;
                idIndex++;
            }
            TrackingParameter trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            OneFieldAnalysisParameter oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];

            foreach (TimeObjectModel model in trackParam.InternalModelDictonaly.LatestTrackInfoDic)
            {
                if (model.TimePoint == oneFieldParam.TimePoint)
                {
                    // A model's CellIndex holds the UID rather than the position, so it is
                    // translated through the map. Example: UIDs [10, 11, 12] with current models
                    // for UID 10 (track 5) and UID 12 (track 7) give [5, -2, 7].
                    postIDList[CellIndexDic[model.CellIndex]] = model.TrackInfo.TrackID;
                }
            }
            return postIDList;
        }

        /// <summary>
        /// 指定したパラメータを使用して各個体の初期インスタンスを作成する。
        /// </summary>
        /// <param name="trackParam"></param>
        /// <param name="oneFieldParam"></param>
        /// <param name="objectDic"></param>
        public void Initialize(TrackingParameter trackParam, OneFieldAnalysisParameter oneFieldParam, Dictionary<string, object> objectDic)
        {
            // The flag is cleared while the internal track store is reset and refilled, and is set
            // again once the first time point's tracks exist.
            trackParam.IsInitializing = false;
            trackParam.InternalModelDictonaly.Initialize();
            InitializeTimepoint(trackParam, oneFieldParam, objectDic);
            trackParam.IsInitializing = true;
        }

        // トラッキング対象オブジェクトの初期化処理
        private void InitializeTimepoint(TrackingParameter trackParam, OneFieldAnalysisParameter oneFieldParam, Dictionary<string, object> objectDic)
        {
            InitializeTimePointAnalysisItems(objectDic);
            
            long[] target = objectDic["UID" + sourceName] as long[];

            for (int i = 0; i < target.Length; i++)
            {
                // Each nonzero-size object at the first time point becomes a new root track,
                // appended in object order to LatestTrackInfoDic. Zero-size objects get no track
                // and come out as -2 in GetTrackIndices.
                if (trackParam.TimePointAnalysisItemDic.Size[i] != 0)
                {
                    TrackInfoModel trackInfo = AddTrackInfo(objectDic);

                    var model = CreateTimeObjectModel(objectDic, trackInfo, oneFieldParam.TimePoint, target[i], i);
                    trackParam.InternalModelDictonaly.LatestTrackInfoDic.Add(model);
                    // The prediction stack starts with the single observed position. Later scoring
                    // uses this point plus a zero predicted vector until PredictMotionVector sets
                    // one.
                    if (isEstimateNextPosition)
                    {
                        var posList = new List<PredictObjectModel>();
                        var pos = new PredictObjectModel();
                        pos.TimePoint = model.TimePoint;
                        pos.CenterX = model.CenterX;
                        pos.CenterY = model.CenterY;
                        pos.CenterZ = model.CenterZ;
                        posList.Add(pos);
                        trackParam.InternalModelDictonaly.StackTrackInfoDic.Add(model.TrackInfo.TrackID, posList);
                    }
                }
            }
        }
        /// <summary>
        /// トラッキングを行う
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        private void Tracking(Dictionary<string, object> objectDic)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];

            InitializeTimePointAnalysisItems(objectDic);

            // Feature arrays are refreshed first because both UpdateModel and AllNewEntry read
            // them. With live tracks, the objects are matched. With no tracks left, for example
            // after every track failed, objects only become tracks again when new-region addition
            // is on.
            if (trackParam.InternalModelDictonaly.LatestTrackInfoDic.Count != 0)
            {
                UpdateModel(objectDic);
                return;
            }

            if (isNewRegionAddition)
            {
                AllNewEntry(objectDic);
            }

        }

        private void InitializeTimePointAnalysisItems(Dictionary<string, object> objectDic)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var image = objectDic[objectName] as IImageData;
            var linkTree = objectDic["LinkTrees" + sourceName] as LinkTrees;
            //各ROI個数分の重心と面積を回す
            trackParam.TimePointAnalysisItemDic.CenterX = linkedSort(linkTree, linkName, getCentroidX(image));
            trackParam.TimePointAnalysisItemDic.CenterY = linkedSort(linkTree, linkName, getCentroidY(image));
            trackParam.TimePointAnalysisItemDic.CenterZ = linkedSort(linkTree, linkName, getCentroidZ(image));
            trackParam.TimePointAnalysisItemDic.Size = linkedSort(linkTree, linkName, getSize(image));
            trackParam.TimePointAnalysisItemDic.CenterX_pix = linkedSort(linkTree, linkName, getCentroidX_pix(image));
            trackParam.TimePointAnalysisItemDic.CenterY_pix = linkedSort(linkTree, linkName, getCentroidY_pix(image));
            trackParam.TimePointAnalysisItemDic.CenterZ_pix = linkedSort(linkTree, linkName, getCentroidZ_pix(image));
            trackParam.TimePointAnalysisItemDic.Diameter = linkedSort(linkTree, linkName, GetDiameter(image));
        }

        /// <summary>
        /// trackInfoModelListを更新する
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        private void UpdateModel(Dictionary<string, object> objectDic)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            long[] target = objectDic["UID" + sourceName] as long[];
            int timePoint = oneFieldParam.TimePoint;

            // preIDCounter fixes how many tracks existed before this time point. Child and
            // new-region tracks appended later get indices at or above it, and this round neither
            // scores nor deletes them.
            int preIDCounter = trackParam.InternalModelDictonaly.LatestTrackInfoDic.Count;
            Dictionary<int, List<int>> preMatch = new Dictionary<int, List<int>>();
            int scoreMaxIndex = 0;
            bool Errorflag = false;

            //領域名（見え方や識別している個体名）が0だった場合
            if (target.Length == 0)
            {
                // With no objects, preMatch is still empty. DeleteFailedModel then removes every
                // track older than the failure limit without looking at candidates.
                DeleteFailedModel(trackParam, preMatch, preIDCounter, timePoint);
                return;
            }

            // matchingArray holds, for each object position, the index of its assigned track, or
            // -1 if none. scoreDic maps each object position to a map from track index to score.
            // matchCount stays at 0 or 1 through LookForCandidateDiv and Delater, and is raised
            // for accepted division daughters in DivisionJudge.
            int[] matchingArray = new int[target.Length];
            Dictionary<long, Dictionary<long, double>> scoreDic = new Dictionary<long, Dictionary<long, double>>();
            for (int i = 0; i < target.Length; i++)
            {
                scoreDic.Add(i, new Dictionary<long, double>());
            }
            int[] matchCount = new int[target.Length];
            for (int i = 0; i < target.Length; i++)
            {
                matchingArray[i] = -1;
            }
            for (int preCellIndex = 0; preCellIndex < preIDCounter; preCellIndex++)
            {
                // Each track's list keeps a candidate count in slot 0 and, from slot 1 on, the
                // object positions assigned to it. LookForCandidateDiv and Delater keep that count
                // equal to the list length minus one.
                preMatch.Add(preCellIndex, new List<int>());
                preMatch[preCellIndex].Add(0);
            }

            // Create the Dictionary for scores.
            double maxSizeRatio = maximumMatchingRatioOfSize / 100;
            // maxSizeRatio turns the percentage into a factor, so 150 becomes 1.5. CreateScore
            // receives it through a parameter with the same name as the field, so inside
            // CreateScore the name means the factor.
            for (int preCellIndex = 0; preCellIndex < preIDCounter; preCellIndex++)
            {
                TimeObjectModel trackModel = trackParam.InternalModelDictonaly.LatestTrackInfoDic[preCellIndex];
                CreateScore(objectDic, target, trackModel, maxSizeRatio, maximumSearchRange, scoreDic, preCellIndex);
            }

            // First pass: each object independently takes its highest-scoring track, so one track
            // can collect several objects. The steps below cut each track down to one object, or
            // two when a division is accepted.
            for (int i = 0; i < target.Length; i++)
            {
                LookForMaxScore(scoreDic, minimumMatchingRatioOfScore, i, preIDCounter, ref scoreMaxIndex, ref Errorflag);
                LookForCandidateDiv(ref matchingArray, i, ref matchCount, preMatch, scoreMaxIndex, Errorflag);
            }

            //精査モード
            if (isDivision)//分割考慮→分割を探してから、分割以外
            {
                // 1.分裂を探す
                for (int preCellIndex = 0; preCellIndex < preIDCounter; preCellIndex++)
                {
                    Errorflag = false;
                    List<int> scoreconf = preMatch[preCellIndex];
                    // scoreconf is the track's candidate list and evacuation its candidate count.
                    // The scan below visits slots 1 through evacuation-1, so the most recently
                    // appended candidate is not part of it.
                    int evacuation = scoreconf.Count - 1;
                    double MaxScore = 0;//分裂を複数あった際にあるscore以上かつ、一番スコアの高い位置に格納する。
                    int MaxScoreCont = 0; //分裂を複数あった際にあるscore以上かつ、一番スコアの高い位置に格納する。
                    int TargetGeneration = 0;//分裂を複数あった際にあるscore以上かつ、一番スコアの高い位置に格納する。
                    bool DividedJudge = false;//分裂を複数あった際にあるscore以上かつ、一番スコアの高い位置に格納する。
                    for (int cont = 1; cont < evacuation; cont++)
                    {
                        // Keeps the highest score above 90 among the scanned candidates.
                        // MaxScoreCont is only tested for being nonzero, and TargetGeneration
                        // holds the object position of that best candidate.
                        if (scoreDic[scoreconf[cont]][preCellIndex] > MaxScore && scoreDic[scoreconf[cont]][preCellIndex] > 90)
                        {
                            MaxScore = scoreDic[scoreconf[cont]][preCellIndex];
                            MaxScoreCont++;
                            TargetGeneration = scoreconf[cont];
                        }
                    }
                    if (MaxScoreCont != 0)
                    {
                        double halfParentSize = (double)trackParam.InternalModelDictonaly.LatestTrackInfoDic[preCellIndex].Size / 2;
                        double candidateSize = trackParam.TimePointAnalysisItemDic.Size[TargetGeneration];
                        // Uses the same half-parent size band as DivisionCondition. With a parent
                        // size of 200 and a tolerance of 20, the candidate must lie between 80 and
                        // 120.
                        if (candidateSize >= halfParentSize * (100 - matchingRatioOfDividedSize) / 100.0 && candidateSize <= halfParentSize * (100 + matchingRatioOfDividedSize) / 100.0)
                        {
                            DividedJudge = true;
                        }
                    }
                    // A candidate scoring above 95 whose size fits the half-parent band sends the
                    // track to GetRidOfRedundant, which leaves a single object. Every other track
                    // goes to DivisionJudge, which may keep two. hoge restarts the recursion depth
                    // at 0 for each track.
                    if (MaxScore > 95 && DividedJudge)
                    {
                        int hoge = 0;
                        GetRidOfRedundant(preIDCounter, ref matchingArray, ref scoreDic, minimumMatchingRatioOfScore, ref matchCount, preCellIndex, preMatch, scoreMaxIndex, Errorflag, ref hoge);
                        continue;
                    }

                    {
                        int hoge = 0;
                        DivisionJudge(objectDic, target, preIDCounter, ref matchingArray, ref scoreDic, minimumMatchingRatioOfScore, matchingRatioOfDividedSize,
                            ref matchCount, preCellIndex, preCellIndex, preMatch, ref scoreMaxIndex, ref Errorflag, ref hoge);
                    }
                }
            }
            else//分裂を考慮しない場合
            {
                // Without division, every track holding several candidates is cut down to its best
                // one. Errorflag is reset first because the first pass leaves the value from the
                // last object it examined.
                for (int preCellIndex = 0; preCellIndex < preIDCounter; preCellIndex++)
                {
                    Errorflag = false;
                    int hoge = 0;
                    GetRidOfRedundant(preIDCounter, ref matchingArray, ref scoreDic, minimumMatchingRatioOfScore, ref matchCount, preCellIndex, preMatch, scoreMaxIndex, Errorflag, ref hoge);
                }
            }


            List<int> newRegionCandidateList = new List<int>();
            for (int targetCellIndex = 0; targetCellIndex < target.Length; targetCellIndex++)
            {
                // Zero-size objects are skipped here. An object still at -1 after conflict
                // resolution found no acceptable track and is a candidate for a new track.
                if (trackParam.TimePointAnalysisItemDic.Size[targetCellIndex] != 0)
                {
                    //候補が立ってなかった時は新視野追加用の個体群だと判別し、リストに挿入する。
                    if (matchingArray[targetCellIndex] == -1)
                    {
                        if (isNewRegionAddition)
                        {
                            newRegionCandidateList.Add(targetCellIndex);
                        }
                        continue;
                    }

                    // An object raised to two or more assignments by DivisionJudge becomes a child
                    // of its matched track. CreateTimeObjectModel only carries childInfo here;
                    // Entry appends the child's own model at the end of the list.
                    if (matchCount[targetCellIndex] >= 2 && isDivision)//分裂のための条件。
                    {
                        var parentInfo = trackParam.InternalModelDictonaly.LatestTrackInfoDic[matchingArray[targetCellIndex]].TrackInfo;
                        var childInfo = AddTrackInfoChild(objectDic, parentInfo);
                        TimeObjectModel childitem = CreateTimeObjectModel(objectDic, childInfo, timePoint, target[targetCellIndex], targetCellIndex);
                        Entry(objectDic, childInfo, timePoint, targetCellIndex, target);

                        ChangeParentInfo(parentInfo, childitem.TrackInfo);  //先にTimeObjectModelの親InfoのChildModelに子供を追加する部分 
                    }
                    else
                    {
                        //新しく作成したTarget情報に対して新しいTimeObjectModelを作成し、trackParam.TrackInfoModelListのProperty(matchingArray[targetCellIndex])に格納する。
                        TimeObjectModel timeObjectModel = CreateTimeObjectModel(objectDic, trackParam.InternalModelDictonaly.LatestTrackInfoDic[matchingArray[targetCellIndex]].TrackInfo, timePoint, target[targetCellIndex], targetCellIndex);
                        // A single match replaces the track's model in place with the current
                        // observation, reusing its TrackInfo. The TrackID therefore carries
                        // forward, and SetTrackingData updates the existing statistics.
                        trackParam.InternalModelDictonaly.LatestTrackInfoDic[matchingArray[targetCellIndex]] = timeObjectModel;
                        if (isEstimateNextPosition)
                        {
                            var pos = new PredictObjectModel();
                            pos.TimePoint = timeObjectModel.TimePoint;
                            pos.CenterX = timeObjectModel.CenterX;
                            pos.CenterY = timeObjectModel.CenterY;
                            pos.CenterZ = timeObjectModel.CenterZ;
                            trackParam.InternalModelDictonaly.StackTrackInfoDic[timeObjectModel.TrackInfo.TrackID].Add(pos);
                        }
                    }
                }
            }

            if (isNewRegionAddition)
            {
                // New-region candidates are judged only after matching is finished, against tracks
                // that were not observed at this time point.
                JudgeAddTrackInfo(objectDic, newRegionCandidateList);
            }
            // Failed tracks are removed before parents, and only the tracks known at the start of
            // the time point are checked.
            int countBeforeDelete = trackParam.InternalModelDictonaly.LatestTrackInfoDic.Count;
            DeleteFailedModel(trackParam, preMatch, preIDCounter, oneFieldParam.TimePoint);
            // Example: with 5 tracks before this time point, 2 appended children and 1 failed
            // track removed, the count goes from 7 to 6. DeleteParentModel then checks the first 5
            // - (7 - 6) = 4 entries, which are exactly the surviving original tracks.
            DeleteParentModel(trackParam, preIDCounter - (countBeforeDelete - trackParam.InternalModelDictonaly.LatestTrackInfoDic.Count));

            if (isEstimateNextPosition)
            {
                // Unseen tracks first get a projected position for this time point. Then every
                // stack is trimmed and its next vector computed, ready for scoring at the next
                // call.
                UpdateEstimateNextPosition(trackParam, timePoint);

                PredictMotionVector(trackParam.InternalModelDictonaly.StackTrackInfoDic);
            }
        }

        /// <summary>
        /// 分裂した親のモデルを削除する。
        /// </summary>
        /// <param name="trackParam">objectDic["TrackingParameter"]</param>
        /// <param name="IDCount"> trackParam.InternalModelDictonaly.LatestTrackInfoDic.Countの値</param>
        private void DeleteParentModel(TrackingParameter trackParam, int IDCount)
        {

            // Walks backward so that RemoveAt does not shift entries not yet visited. A track with
            // exactly two children has been replaced by its daughters, so its model and its stack
            // entry are dropped.
            for (int i = IDCount - 1; i > -1; i--)
            {
                var preDictionary = trackParam.InternalModelDictonaly.LatestTrackInfoDic;
                if (preDictionary[i].TrackInfo.ChildrenModel.Count == 2)
                {
                    if (isEstimateNextPosition)
                    {
                        trackParam.InternalModelDictonaly.StackTrackInfoDic.Remove(preDictionary[i].TrackInfo.TrackID);
                    }
                    preDictionary.RemoveAt(i);
                    IDCount -= 1;
                }
            }
        }

        /// <summary>
        /// 追跡に失敗したモデルを削除する。
        /// </summary>
        /// <param name="trackParam">objectDic["TrackingParameter"]</param>
        /// <param name="preMatch">判別する前のターゲットのデータ</param>
        private void DeleteFailedModel(TrackingParameter trackParam, Dictionary<int, List<int>> preMatch, int IDCount, int timePoint)
        {

            for (int i = IDCount - 1; i > -1; i--)
            {
                var preDictionary = trackParam.InternalModelDictonaly.LatestTrackInfoDic;
                // A track is removed when it has no candidate left (or the whole time point had no
                // objects) and it has gone more than TimeOfTheFailedTracking time points without a
                // match. A divided parent still counts its two daughters in slot 0, so it survives
                // here and DeleteParentModel removes it.
                if ((preMatch.Count == 0 || preMatch[i][0] == 0) && ((timePoint - preDictionary[i].TimePoint) > timeOfTheFailedTracking))
                {
                    if (isEstimateNextPosition)
                    {
                        trackParam.InternalModelDictonaly.StackTrackInfoDic.Remove(preDictionary[i].TrackInfo.TrackID);
                    }
                    preDictionary.RemoveAt(i);
                    IDCount -= 1;
                }
            }
        }

        /// <summary>
        /// 予測するためのスタックに次TP時の計測点の格納を行う。
        /// </summary>
        /// <param name="trackParam">objectDic["TrackingParameter"]</param>
        /// <param name="timePoint">現在のTP</param>
        private void UpdateEstimateNextPosition(TrackingParameter trackParam, int timePoint)
        {
            foreach (KeyValuePair<long, List<PredictObjectModel>> model in trackParam.InternalModelDictonaly.StackTrackInfoDic)
            {
                int count = model.Value.Count;

                // A track not observed now has its last position moved by its predicted vector and
                // appended at the current time point, so it coasts until matched or deleted. For
                // example, last position (10,10,0) with vector (2,-1,0) gives (12,9,0).
                if (model.Value[count - 1].TimePoint != timePoint)
                {
                    var latestSize = model.Value[count - 1];
                    var pos = new PredictObjectModel();
                    pos.TimePoint = timePoint;
                    pos.CenterX = latestSize.CenterX + latestSize.PredictedMotionVectorX;
                    pos.CenterY = latestSize.CenterY + latestSize.PredictedMotionVectorY;
                    pos.CenterZ = latestSize.CenterZ + latestSize.PredictedMotionVectorZ;
                    model.Value.Add(pos);
                }
            }
        }

        /// <summary>
        /// 視野中に新規現れる領域の追加を判定して、本当に追加するか否かをする。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <param name="newRegionCandidateList">候補点のlist</param>
        private void JudgeAddTrackInfo(Dictionary<string, object> objectDic, List<int> newRegionCandidateList)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            long[] target = objectDic["UID" + sourceName] as long[];
            int timePoint = oneFieldParam.TimePoint;

            // 現在保持してはいない個体
            List<TimeObjectModel> JudgePreMatch = new List<TimeObjectModel>();
            // すでに保持している個体の中から選択する
            foreach (TimeObjectModel model in trackParam.InternalModelDictonaly.LatestTrackInfoDic)
            {
                // Only tracks absent from this time point and not already divided are compared.
                // The list is built before the loop below appends new tracks, so newly added
                // tracks do not affect later candidates.
                if ((model.TimePoint != oneFieldParam.TimePoint) && model.TrackInfo.ChildrenModel.Count != 2)
                {
                    JudgePreMatch.Add(model);
                }
            }

            foreach (int cellIndex in newRegionCandidateList)
            {
                var centerXdiff = 0.0;
                var centerYdiff = 0.0;
                var centerZdiff = 0.0;
                int ZofDiminishment = 0;
                int skip = 0;
                foreach (var preModel in JudgePreMatch)
                {
                    if (preModel.TimePoint != oneFieldParam.TimePoint)
                    {
                        if (isEstimateNextPosition)
                        {
                            var wsList = trackParam.InternalModelDictonaly.StackTrackInfoDic[preModel.TrackInfo.TrackID];
                            int count = wsList.Count;
                            var latestSize = wsList[count - 1];
                            // 値の差を距離の2乗で求める
                            centerXdiff = trackParam.TimePointAnalysisItemDic.CenterX[cellIndex] - latestSize.CenterX - latestSize.PredictedMotionVectorX;
                            centerYdiff = trackParam.TimePointAnalysisItemDic.CenterY[cellIndex] - latestSize.CenterY - latestSize.PredictedMotionVectorY;
                            centerZdiff = trackParam.TimePointAnalysisItemDic.CenterZ[cellIndex] - latestSize.CenterZ - latestSize.PredictedMotionVectorZ;
                        }
                        else
                        {
                            // 値の差を距離の2乗で求める
                            centerXdiff = trackParam.TimePointAnalysisItemDic.CenterX[cellIndex] - preModel.CenterX;
                            centerYdiff = trackParam.TimePointAnalysisItemDic.CenterY[cellIndex] - preModel.CenterY;
                            centerZdiff = trackParam.TimePointAnalysisItemDic.CenterZ[cellIndex] - preModel.CenterZ;
                        }
                        var sumSquared = (centerXdiff * centerXdiff + centerYdiff * centerYdiff + centerZdiff * centerZdiff);
                        var rSquared = (trackParam.TimePointAnalysisItemDic.Diameter[cellIndex] * trackParam.TimePointAnalysisItemDic.Diameter[cellIndex]);
                        // A lost track counts as nearby when its reference position lies closer
                        // than the candidate's diameter. With diameter 10, an offset of (6,8,0)
                        // gives 100, which is not below 100, so that track does not count.
                        if (sumSquared < rSquared)
                        {
                            ZofDiminishment++;
                        }
                    }
                }
                // A candidate within reach of two or more lost tracks is not added; with fewer, it
                // starts a new root track and gets the next index in LatestTrackInfoDic.
                if (ZofDiminishment < 2 && skip == 0)
                {
                    TrackInfoModel childInfo = AddTrackInfo(objectDic);
                    Entry(objectDic, childInfo, timePoint, cellIndex, target);
                }
            }
        }

        /// <summary>
        /// 視野中見初めて出現した物をリストに積み込む。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー </param>
        private void AllNewEntry(Dictionary<string, object> objectDic)
        {
            long[] target = objectDic["UID" + sourceName] as long[];
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            int timePoint = oneFieldParam.TimePoint;
            var linkTree = objectDic["LinkTrees" + sourceName] as LinkTrees;
            var image = objectDic[objectName];

            // 撮像時系列の0番目だったら
            for (int cellIndex = 0; cellIndex < target.Length; cellIndex++)
            {
                // Runs when no tracks remain: every nonzero-size object starts its own root track
                // in object order, with a prediction stack if estimation is on.
                if (trackParam.TimePointAnalysisItemDic.Size[cellIndex] != 0)
                {
                    TrackInfoModel trackInfo = AddTrackInfo(objectDic);
                    Entry(objectDic, trackInfo, timePoint, cellIndex, target);
                }
            }
        }

        /// <summary>
        /// TimeObjectModelのインスタンスの作成を行う。
        /// </summary>
        /// <param name="objectDic">データを保持しているディクショナリ</param>
        /// <param name="model">InterModel</param>
        /// <param name="timePoint">タイムポイント</param>
        /// <param name="cellIndex">现在位置</param>
        /// <param name="featureIndex">linkTrees内部での行数</param>
        private TimeObjectModel CreateTimeObjectModel(Dictionary<string, object> objectDic, TrackInfoModel model, int timePoint, long cellIndex, int featureIndex)
        {
            // cellIndex receives the UID from the UID array and featureIndex its position.
            // Features are read by position, while CellIndex and FeatureDataID store the UID that
            // GetTrackIndices and UpdateTrackingResult later use.
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            // 実際に一致した指定の個体の親parentの情報が必要なのでinterModelを呼び出してやって、
            // tppointのコレクションの中の指定のindexのオブジェクトに newModelの値を新たに割り当てる。
            TimeObjectModel returnModel = new TimeObjectModel()
            {
                TrackInfo = model,
                TimePoint = timePoint,
                CellIndex = cellIndex,
                CenterX = trackParam.TimePointAnalysisItemDic.CenterX[featureIndex],
                CenterY = trackParam.TimePointAnalysisItemDic.CenterY[featureIndex],
                CenterZ = trackParam.TimePointAnalysisItemDic.CenterZ[featureIndex],
                Size = trackParam.TimePointAnalysisItemDic.Size[featureIndex],
                CenterX_pix = trackParam.TimePointAnalysisItemDic.CenterX_pix[featureIndex],
                CenterY_pix = trackParam.TimePointAnalysisItemDic.CenterY_pix[featureIndex],
                CenterZ_pix = trackParam.TimePointAnalysisItemDic.CenterZ_pix[featureIndex],
                FeatureDataID = cellIndex // 他の解析結果DBと結びつけるor TimeObjectModelでインデックスとして使用する場合は必須なIndex
            };

            return returnModel;
        }


        /// <summary>
        /// 親から見たparetntModelの対応を行う。
        /// </summary>
        /// <param name="parentInfo">親のInfoModel</param>
        /// <param name="childInfo">子のInfoModel</param>
        private void ChangeParentInfo(TrackInfoModel parentInfo, TrackInfoModel childInfo)
        {
            // Clearing EndFlag marks the parent as continued in children. ChildrenModel.Count
            // reaching 2 is what DeleteParentModel and JudgeAddTrackInfo test.
            parentInfo.ChildrenModel.Add(childInfo);
            parentInfo.EndFlag = false;
        }

        /// <summary>
        /// TimeObjectModelを作成し、最新のリストに積み込む。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <param name="trackInfo">個体のInfoModel</param>
        /// <param name="timePoint">タイムポイント</param>
        /// <param name="cellIndex">行数</param>
        /// <param name="target">UIDLeafの配列</param>
        private void Entry(Dictionary<string, object> objectDic, TrackInfoModel trackInfo, int timePoint, int cellIndex, long[] target)
        {
            // Appends rather than replaces, so the new track gets the next index in
            // LatestTrackInfoDic. With prediction on, it also starts a one-entry stack under the
            // new TrackID.
            TimeObjectModel model = CreateTimeObjectModel(objectDic, trackInfo, timePoint, target[cellIndex], cellIndex);
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            trackParam.InternalModelDictonaly.LatestTrackInfoDic.Add(model);
            if (isEstimateNextPosition)
            {
                var posList = new List<PredictObjectModel>();
                var pos = new PredictObjectModel();
                pos.TimePoint = model.TimePoint;
                pos.CenterX = model.CenterX;
                pos.CenterY = model.CenterY;
                pos.CenterZ = model.CenterZ;
                posList.Add(pos);
                trackParam.InternalModelDictonaly.StackTrackInfoDic.Add(model.TrackInfo.TrackID, posList);
            }
        }

        /// <summary>
        /// preMatch内の分裂を行わない解消を行う
        /// //preMatch内の一致しているやつ全てからscoreの値字相対的に低いものを切り捨てるように動作する。
        /// </summary>
        /// <param name="IDCount">trackParam.InternalModelDictonaly.LatestTrackInfoDic.countの値</param>
        /// <param name="matchingArray">今回IDに一致したターゲットのデータリスト　一次元配列</param>
        /// <param name="scoreDic">scoreを格納したディクショナリ</param>
        /// <param name="minimumMatchingRatioOfFigure">最小一致類似比</param>
        /// <param name="matchCount">合致した数</param>
        /// <param name="trackNumber">判別を行う数字</param>
        /// <param name="preMatch">判別する前のターゲットのデータ</param>
        /// <param name="Errorflag">異常を返す為のフラグ</param>
        private void GetRidOfRedundant(int IDCount, ref int[] matchingArray, ref Dictionary<long, Dictionary<long, double>> scoreDic, int minimumMatchingRatioOfFigure, ref int[] matchCount, int trackNumber, Dictionary<int, List<int>> preMatch, int scoreMaxIndex, bool Errorflag, ref int hierarchyCount)
        {
            // hierarchyCount tracks nesting depth: it rises on entry, falls on every exit, and
            // deeper calls are skipped once it reaches 500. An Errorflag from a failed re-search
            // ends the call before trackNumber, which may then be -1, is used.
            hierarchyCount++;
            if (Errorflag) { hierarchyCount--; return; }

            while (true)
            {
                // Each pass removes one of the track's candidates and restarts the scan. The loop
                // stops when fewer than two candidates remain or a pass removes nothing.
                if (preMatch[trackNumber][0] < 2) break;

                bool retry = false;
                for (int i = 0; i < preMatch[trackNumber].Count - 2; i++)
                {
                    // The last-listed candidate is compared with the one before it. Example: the
                    // list [2, 4, 7] with object 4 scoring 80 and object 7 scoring 70 removes
                    // object 7. On equal scores, the last-listed object is kept.
                    int cellIndex = preMatch[trackNumber][preMatch[trackNumber].Count - 1];
                    double InitialValue = scoreDic[cellIndex][trackNumber];
                    int evacuationInitial = cellIndex;

                    for (int j = preMatch[trackNumber].Count - 2; j > 0 && preMatch[trackNumber].Count - 1 > 1; j--)
                    {
                        if (preMatch[trackNumber].Count - 1 >= j && preMatch[trackNumber][j] != evacuationInitial)
                        {
                            int evacuationFirst = evacuationInitial;
                            int evacuationSecond = preMatch[trackNumber][j];
                            if (InitialValue < scoreDic[evacuationSecond][trackNumber])
                            {
                                Delater(ref scoreDic, ref matchingArray, ref matchCount, evacuationFirst, trackNumber, preMatch[trackNumber].Count - 1, preMatch);
                                InitialValue = scoreDic[evacuationSecond][trackNumber];
                                evacuationInitial = evacuationSecond;
                                // The removed object searches again among its remaining scores.
                                // Delater deleted its score for this track, so it cannot come back
                                // here; it joins its next-best track, and that track is then
                                // resolved recursively.
                                LookForMaxScore(scoreDic, minimumMatchingRatioOfFigure, evacuationFirst, IDCount, ref scoreMaxIndex, ref Errorflag);

                                LookForCandidateDiv(ref matchingArray, evacuationFirst, ref matchCount, preMatch, scoreMaxIndex, Errorflag);
                                if (hierarchyCount < 500)
                                {
                                    GetRidOfRedundant(IDCount, ref matchingArray, ref scoreDic, minimumMatchingRatioOfFigure, ref matchCount, matchingArray[evacuationFirst], preMatch, scoreMaxIndex, Errorflag, ref hierarchyCount);
                                    Errorflag = false;
                                }
                                retry = true;
                                break;
                            }
                            else
                            {
                                Delater(ref scoreDic, ref matchingArray, ref matchCount, evacuationSecond, trackNumber, j, preMatch);
                                LookForMaxScore(scoreDic, minimumMatchingRatioOfFigure, evacuationSecond, IDCount, ref scoreMaxIndex, ref Errorflag);

                                LookForCandidateDiv(ref matchingArray, evacuationSecond, ref matchCount, preMatch, scoreMaxIndex, Errorflag);
                                if (hierarchyCount < 500)
                                {
                                    GetRidOfRedundant(IDCount, ref matchingArray, ref scoreDic, minimumMatchingRatioOfFigure, ref matchCount, matchingArray[evacuationSecond], preMatch, scoreMaxIndex, Errorflag, ref hierarchyCount);
                                    Errorflag = false;
                                }
                                retry = true;
                                break;
                            }
                        }
                    }
                    if (retry) break;
                }
                if (!retry) break;

            }
            hierarchyCount--;
        }

        /// <summary>
        /// hsTableに、afterListの要素と同一値の要素が含まれていることを調べる关数です。
        /// </summary>
        private bool CheckIDList(System.Collections.Generic.HashSet<int> hsTableBefore, List<int> afterList)
        {
            // Returns true only when both collections have the same count and every list element
            // is in the set; with no duplicates in the list, this means they hold the same
            // members.
            if (hsTableBefore.Count == afterList.Count)
            {
                for (int check = 0; check < hsTableBefore.Count; check++)
                {
                    if (hsTableBefore.Contains(afterList[check]) == false) return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 分裂へ移行するための関数。再帰呼び出しする事で視野４視点を維持した儘分裂チック子台する。
        /// </summary>
        /// <param name="objectDic">objicDicクラスそのもの</param>
        /// <param name="target">対象</param>
        /// <param name="IDCount">preMatchのカウント</param>
        /// <param name="matchingArray">今回のIDに一致したポイント</param>
        /// <param name="scoreDic">点数格納ドック</param>
        /// <param name="minimumMatchingRatioOfFigure">最小一致類似比</param>
        /// <param name="dividedAreaPermissibleRatio">分裂サイズ一致度。</param>
        /// <param name="matchCount">合致した数</param>
        /// <param name="trackNumber">判定中の点数</param>
        /// <param name="invariableTrackID">IDに一致した不動の点数</param>
        /// <param name="preMatch">判別する前のターゲットのデータ</param>
        /// <param name="Errorflag">フラグ</param>
        private void DivisionJudge(Dictionary<string, object> objectDic, long[] target, int IDCount, ref int[] matchingArray, ref Dictionary<long, Dictionary<long, double>> scoreDic, int minimumMatchingRatioOfFigure, int dividedAreaPermissibleRatio, ref int[] matchCount, int trackNumber, int invariableTrackID, Dictionary<int, List<int>> preMatch, ref int scoreMaxIndex, ref bool Errorflag, ref int hierarchyCount)
        {
            hierarchyCount++;
            if (Errorflag) { hierarchyCount--; return; }
            // Runs only for tracks with two or more candidates. Each loop pass re-evaluates the
            // size band, removes at most one candidate and restarts, until a pass removes nothing.
            if (preMatch[trackNumber][0] >= 2)
            {
                while (true)
                {
                    // Slot 0 of judgeArray counts candidates inside the half-parent band, and slot
                    // i flags the candidate at list slot i.
                    int[] judgeArray = DivisionCondition(objectDic, trackNumber, dividedAreaPermissibleRatio, preMatch);
                    bool Saftyflag = true;
                    var timePointAnalysisItemModel = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
                    var oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
                    bool judge = false;
                    bool retry = false;
                    if (judgeArray[0] == 2)
                    {
                        double[] xxx = new double[2];
                        int num = preMatch[trackNumber].Count;
                        int countit = 0;
                        for (int reset = 1; reset < num; reset++)
                        {
                            if (judgeArray[reset] == 1)
                            {
                                xxx[countit] = timePointAnalysisItemModel.TimePointAnalysisItemDic.Size[preMatch[trackNumber][reset]];
                                countit++;
                            }

                        }
                        double divievastatus = 0;
                        // Exactly two in-band candidates must also be similar to each other: the
                        // ratio of the smaller size to the larger must exceed 0.6. Sizes 40 and 55
                        // (about 0.73) pass, while 30 and 60 (0.5) do not.
                        if (xxx[0] > xxx[1])
                        {
                            divievastatus = xxx[1] / xxx[0];
                        }
                        else
                        {
                            divievastatus = xxx[0] / xxx[1];
                        }
                        if (0.6 < divievastatus)
                        {
                            judge = true;
                        }
                    }


                    if (judgeArray[0] == 2 && judge)
                    {
                        // Accepted division: scanning from the end, the first out-of-band
                        // candidate is removed and re-homed, then the pass restarts. In-band
                        // candidates get matchCount raised so UpdateModel makes them children. At
                        // the first of them, this track's score is deleted for every object, so
                        // re-homed objects cannot choose this parent.
                        for (int reset = preMatch[trackNumber].Count - 1; reset > 0; reset--)
                        {
                            int evacuation = preMatch[trackNumber][reset];
                            if (judgeArray[reset] != 1)
                            {
                                Delater(ref scoreDic, ref matchingArray, ref matchCount, evacuation, trackNumber, reset, preMatch);
                                LookForMaxScore(scoreDic, minimumMatchingRatioOfFigure, evacuation, IDCount, ref scoreMaxIndex, ref Errorflag);
                                LookForCandidateDiv(ref matchingArray, evacuation, ref matchCount, preMatch, scoreMaxIndex, Errorflag);
                                // Recursion only follows an object to a track at or below
                                // invariableTrackID, the outer loop's current track. Tracks with
                                // higher indices are still handled later by that loop.
                                if (hierarchyCount < 500 && matchingArray[evacuation] <= invariableTrackID)
                                {
                                    DivisionJudge(objectDic, target, IDCount, ref matchingArray, ref scoreDic, minimumMatchingRatioOfFigure, dividedAreaPermissibleRatio, ref matchCount, matchingArray[evacuation], invariableTrackID, preMatch, ref scoreMaxIndex, ref Errorflag, ref hierarchyCount);
                                    Errorflag = false;
                                }
                                retry = true;
                                break;
                            }
                            else
                            {
                                matchCount[evacuation]++;
                                if (Saftyflag)
                                {
                                    for (int MatchIndex = 0; MatchIndex < target.Length; MatchIndex++)
                                    {
                                        scoreDic[MatchIndex].Remove(trackNumber);
                                    }
                                }
                                Saftyflag = false;
                            }
                        }

                    }
                    else
                    {
                        // No acceptable pair: the same best-score reduction as GetRidOfRedundant,
                        // with recursion limited as in the branch above.
                        for (int i = 0; i < preMatch[trackNumber].Count - 2; i++)
                        {
                            int cellIndex = preMatch[trackNumber][preMatch[trackNumber].Count - 1];
                            double InitialValue = scoreDic[cellIndex][trackNumber];
                            int evacuationInitial = cellIndex;

                            for (int j = preMatch[trackNumber].Count - 2; j > 0 && preMatch[trackNumber].Count - 1 > 1; j--)
                            {
                                if (preMatch[trackNumber].Count - 1 >= j && preMatch[trackNumber][j] != evacuationInitial)
                                {
                                    int evacuationFirst = evacuationInitial;
                                    int evacuationSecond = preMatch[trackNumber][j];
                                    if (InitialValue < scoreDic[evacuationSecond][trackNumber])
                                    {
                                        Delater(ref scoreDic, ref matchingArray, ref matchCount, evacuationFirst, trackNumber, preMatch[trackNumber].Count - 1, preMatch);
                                        InitialValue = scoreDic[evacuationSecond][trackNumber];
                                        evacuationInitial = evacuationSecond;
                                        LookForMaxScore(scoreDic, minimumMatchingRatioOfFigure, evacuationFirst, IDCount, ref scoreMaxIndex, ref Errorflag);
                                        LookForCandidateDiv(ref matchingArray, evacuationFirst, ref matchCount, preMatch, scoreMaxIndex, Errorflag);
                                        if (hierarchyCount < 500 && matchingArray[evacuationFirst] <= invariableTrackID)
                                        {
                                            DivisionJudge(objectDic, target, IDCount, ref matchingArray, ref scoreDic, minimumMatchingRatioOfFigure, dividedAreaPermissibleRatio, ref matchCount, matchingArray[evacuationFirst], invariableTrackID, preMatch, ref scoreMaxIndex, ref Errorflag, ref hierarchyCount);
                                            Errorflag = false;
                                        }
                                        retry = true;
                                        break;
                                    }
                                    else
                                    {
                                        Delater(ref scoreDic, ref matchingArray, ref matchCount, evacuationSecond, trackNumber, j, preMatch);
                                        LookForMaxScore(scoreDic, minimumMatchingRatioOfFigure, evacuationSecond, IDCount, ref scoreMaxIndex, ref Errorflag);
                                        LookForCandidateDiv(ref matchingArray, evacuationSecond, ref matchCount, preMatch, scoreMaxIndex, Errorflag);
                                        if (hierarchyCount < 500 && matchingArray[evacuationSecond] <= invariableTrackID)
                                        {
                                            DivisionJudge(objectDic, target, IDCount, ref matchingArray, ref scoreDic, minimumMatchingRatioOfFigure, dividedAreaPermissibleRatio, ref matchCount, matchingArray[evacuationSecond], invariableTrackID, preMatch, ref scoreMaxIndex, ref Errorflag, ref hierarchyCount);
                                            Errorflag = false;
                                        }
                                        retry = true;
                                        break;
                                    }
                                }
                            }
                            if (retry) break;
                        }
                    }
                    if (!retry) break;
                }
            }
            hierarchyCount--;
        }
        /// <summary>
        /// 行削除を行いscoregridtmp,matchingarray,matchcount,prematchの値変更を行います。
        /// </summary>
        /// <param name="scoreDic">点数が詰まったやつ</param>
        /// <param name="matchingArray">今回のIDに一致したポイント</param>
        /// <param name="matchCount">合致した数</param>
        /// <param name="cellIndex">行数</param>
        /// <param name="trackNumber">判定中の点数</param>
        /// <param name="preMatch">像情報</param>
        private void Delater(ref Dictionary<long, Dictionary<long, double>> scoreDic, ref int[] matchingArray, ref int[] matchCount, int cellIndex, int trackNumber, int j, Dictionary<int, List<int>> preMatch)
        {
            // cellIndex is the object position and j its slot in the track's list, so callers must
            // pass a matching pair. The object's score for this track is deleted, so later
            // searches skip this pairing.
            scoreDic[cellIndex].Remove(trackNumber);
            matchingArray[cellIndex] = -1;
            preMatch[trackNumber].RemoveAt(j);
            preMatch[trackNumber][0]--;
            matchCount[cellIndex]--;
        }

        /// <summary>
        /// RemoveDicOnce 関数の中身
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <param name="parentIndex">親の番号</param>
        /// <param name="dividedAreaPermissibleRatio">分裂サイズ一致度。</param>
        /// <param name="preMatch">像情報</param>
        /// <returns>判別結果の入った汎用配列</returns>
        private int[] DivisionCondition(Dictionary<string, object> objectDic, int parentIndex, int dividedAreaPermissibleRatio, Dictionary<int, List<int>> preMatch)
        {
            int candidateCount = preMatch[parentIndex].Count;
            int[] judgeArray = new int[candidateCount];
            var timePointAnalysisItemModel = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            // halfParentSize uses the size from the track's last matched model. Slot 0 ends up as
            // the number of in-band candidates; a parent of size 200 with a tolerance of 30
            // accepts sizes 70 to 130.
            double halfParentSize = (double)timePointAnalysisItemModel.InternalModelDictonaly.LatestTrackInfoDic[parentIndex].Size / 2;
            for (int i = 1; i < candidateCount; i++)
            {
                double candidateSize = timePointAnalysisItemModel.TimePointAnalysisItemDic.Size[preMatch[parentIndex][i]];
                if (candidateSize >= halfParentSize * (100 - dividedAreaPermissibleRatio) / 100.0 && candidateSize <= halfParentSize * (100 + dividedAreaPermissibleRatio) / 100.0)
                {
                    judgeArray[0]++;
                    judgeArray[i]++;
                }
            }
            return judgeArray;
        }

        /// <summary>
        /// 最大素分を探す为の関数。
        /// </summary>
        /// <param name="scoreDic">score格納ディクショナリ</param>
        /// <param name="minimumMatchingRatioOfScore">最小一致候補</param>
        /// <param name="cellIndex">行数</param>
        /// <param name="maxUpdateLoop">隣り合う最大検索数</param>
        /// <param name="scoreMaxIndex">最大スコアの番号</param>
        private void LookForMaxScore(Dictionary<long, Dictionary<long, double>> scoreDic, double minimumMatchingRatioOfScore, int cellIndex, int maxUpdateLoop, ref int scoreMaxIndex, ref bool Errorflag)
        {
            // An object with no scores left is an error. Otherwise, track indices 0 to
            // maxUpdateLoop-1 are scanned, and because the comparison is strict, the lowest index
            // wins a tie.
            if (scoreDic[cellIndex].Count == 0) { Errorflag = true; return; }
            Errorflag = false;
            double MaxScore = 0;
            scoreMaxIndex = -1;
            for (int i = 0; i < maxUpdateLoop; i++)
            {
                if (scoreDic[cellIndex].ContainsKey(i) && MaxScore < scoreDic[cellIndex][i])
                {
                    MaxScore = scoreDic[cellIndex][i];
                    scoreMaxIndex = i;
                }
            }
            // A best score of 0, a best score below the minimum, or no score found at all sets
            // Errorflag. Callers then skip LookForCandidateDiv, which leaves the object
            // unassigned.
            if (MaxScore == 0 || MaxScore < minimumMatchingRatioOfScore || scoreMaxIndex == -1) { Errorflag = true; return; }
        }

        /// <summary>
        /// matchingArray,matchCount,prematchの値変更を行います。
        /// </summary>
        /// <param name="matchingArray">今回のIDに一致したポイント</param>
        /// <param name="cellIndex">行数</param>
        /// <param name="matchCount">合致した数</param>
        /// <param name="preMatch">像情報</param>
        private void LookForCandidateDiv(ref int[] matchingArray, int cellIndex, ref int[] matchCount, Dictionary<int, List<int>> preMatch, int scoreMaxIndex, bool Errorflag)
        {
            // Records the assignment on both sides: the object is appended to the track's list,
            // and both the track's count and the object's matchCount rise by one. Nothing changes
            // when Errorflag is set.
            if (Errorflag == false)
            {
                preMatch[scoreMaxIndex].Add(cellIndex);     //マッチする
                matchingArray[cellIndex] = scoreMaxIndex;     //マッチング対象の番号、候補をマッチング対象と変える。
                preMatch[scoreMaxIndex][0]++;    //検出候補の個数を増やす
                matchCount[cellIndex]++;
            }
        }

        /// <summary>
        /// CreateScore関数
        /// </summary>
        /// <param name="objectDic"></param>
        /// <param name="target"></param>
        /// <param name="trackmodel"></param>
        /// <param name="maximumMatchingRatioOfSize"></param>
        /// <param name="maximumSearchRange"></param>
        /// <param name="scoreDic"></param>
        /// <param name="index"></param>
        private void CreateScore(Dictionary<string, object> objectDic, long[] target, TimeObjectModel trackmodel, double maximumMatchingRatioOfSize, double maximumSearchRange, Dictionary<long, Dictionary<long, double>> scoreDic, int index)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];

            double Xsize = 0;
            double Ysize = 0;
            double Zsize = 0;

            // Scores every object against one track. The reference point is the last stack
            // position plus its predicted vector when prediction is on, otherwise the track's last
            // observed center.
            for (int targetCellIndex = 0; targetCellIndex < target.Length; targetCellIndex++)
            {
                if (isEstimateNextPosition)
                {
                    var wsList = trackParam.InternalModelDictonaly.StackTrackInfoDic[trackmodel.TrackInfo.TrackID];
                    int count = wsList.Count;
                    var latestSize = wsList[count - 1];
                    Xsize = trackParam.TimePointAnalysisItemDic.CenterX[targetCellIndex] - latestSize.CenterX - latestSize.PredictedMotionVectorX;
                    Ysize = trackParam.TimePointAnalysisItemDic.CenterY[targetCellIndex] - latestSize.CenterY - latestSize.PredictedMotionVectorY;
                    Zsize = trackParam.TimePointAnalysisItemDic.CenterZ[targetCellIndex] - latestSize.CenterZ - latestSize.PredictedMotionVectorZ;
                }
                else
                {
                    Xsize = trackParam.TimePointAnalysisItemDic.CenterX[targetCellIndex] - trackmodel.CenterX;
                    Ysize = trackParam.TimePointAnalysisItemDic.CenterY[targetCellIndex] - trackmodel.CenterY;
                    Zsize = trackParam.TimePointAnalysisItemDic.CenterZ[targetCellIndex] - trackmodel.CenterZ;
                }

                // Before the exact 3D distance is tested against the same range, the object needs
                // a nonzero size, X and Y offsets strictly within the range, and a size no larger
                // than the track's size times the ratio.
                if (trackParam.TimePointAnalysisItemDic.Size[targetCellIndex] != 0&&Xsize < maximumSearchRange && -Xsize < maximumSearchRange && Ysize < maximumSearchRange && -Ysize < maximumSearchRange &&
                    trackParam.TimePointAnalysisItemDic.Size[targetCellIndex] <= (trackmodel.Size * maximumMatchingRatioOfSize))
                {
                    double Distance = Math.Sqrt(Xsize * Xsize + Ysize * Ysize + Zsize * Zsize);
                    if (Distance <= maximumSearchRange)
                    {
                        // The score is a size part plus a distance part. Example: weights 35 and
                        // 65, ratio 2.0, range 20, track size 100, object size 120 at distance 5.
                        // The size deviation 0.2 gives 35 x 0.9 = 31.5, the distance gives 65 x
                        // 0.75 = 48.75, for a total of 80.25; an equal-sized object at zero
                        // distance scores 100.
                        double sizeCounter = trackParam.TimePointAnalysisItemDic.Size[targetCellIndex] / trackmodel.Size;
                        sizeCounter--;
                        if (sizeCounter < 0)
                        {
                            sizeCounter = -sizeCounter;
                        }
                        double CalculationScore = 0;
                        CalculationScore += weightOfAreaScore * (1 - sizeCounter / maximumMatchingRatioOfSize);
                        CalculationScore += weightOfDistanceScore * (1 - Distance / maximumSearchRange);
                        // Keyed by track index, which is the range LookForMaxScore scans.
                        scoreDic[targetCellIndex].Add(index, CalculationScore);
                    }

                }
            }
        }
        /// <summary>
        /// scoreの点数が多い時に切り捨てるように動く。
        /// </summary>
        /// <param name="scoreDic">点数格納ディクショナリ</param>
        /// <param name="maxNumber">点数上限値</param>
        private void RefinementCreateScore(Dictionary<long, Dictionary<long, double>> scoreDic, int maxNumber)
        {
            // Keeps only the maxNumber highest scores for each object. The copy shares its inner
            // dictionaries with scoreDic, so only the outer key set is protected while the loop
            // runs.
            Dictionary<long, Dictionary<long, double>> evacurationDic = new Dictionary<long, Dictionary<long, double>>(scoreDic);
            //1キーに対するディクショナリーのカウント数が指定した値以上だったら
            foreach (long pi in evacurationDic.Keys)
            {
                if (scoreDic[pi].Count() > maxNumber)
                {
                    // ToList materializes the sorted pairs before Clear empties that same inner
                    // dictionary, which the refill loop then reads from the list.
                    List<KeyValuePair<long, double>> myList = evacurationDic[pi].OrderByDescending(x => x.Value).ToList();
                    scoreDic[pi].Clear();
                    for (int i = 0; i < maxNumber; i++)
                    {
                        scoreDic[pi].Add(myList[i].Key, myList[i].Value);
                    }
                }
            }
        }

        /// <summary>
        /// TrackInfoModelを作成し、リストに積み込む。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>

        private TrackInfoModel AddTrackInfo(Dictionary<string, object> objectDic)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            // TrackNumber comes from the parameter's own generator and TrackID from
            // TrackIDGenerator. A root track has ParentID and RootID equal to its own ID, a path
            // of just that ID, and generation 1. Because CanWriteDB is set, SetTrackingData
            // creates its statistics record at the current time point.
            long trackNumber = trackParam.TrackNumberGenerator.Create();
            long trackID = TrackIDGenerator.Create();

            TrackInfoModel tm = new TrackInfoModel()
            {   WellID = oneFieldParam.wellID,
                FieldIndex = oneFieldParam.FieldIndex,
                TrackID = trackID,
                TrackNumber = trackNumber,
                ParentID = trackID,
                RootID = trackID,
                ParentPath = trackID.ToString(),
                ChildrenModel = new List<TrackInfoModel>(),
                EndFlag = true,
                Generation = 1,
                CanWriteDB = true
            };
            trackParam.InternalModelDictonaly.TrackInfoModelList.Add(tm);
            return tm;
        }

        /// <summary>
        /// TrackInfoModelを作成し、リストに積み込む。
        /// </summary>
        /// <param name="objectDic">データ保管用のディクショナリー</param>
        /// <param name="parentInfo">親のInfoModel</param>
        private TrackInfoModel AddTrackInfoChild(Dictionary<string, object> objectDic, TrackInfoModel parentInfo)
        {
            var trackParam = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            var oneFieldParam = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            long trackNumber = trackParam.TrackNumberGenerator.Create();
            long trackID = TrackIDGenerator.Create();

            // A child inherits RootID, takes the parent's TrackID as ParentID and the parent's
            // generation plus one, and extends the path: parent path "5" and new ID 12 give
            // "5-12".
            TrackInfoModel tm = new TrackInfoModel()
            {
                WellID = oneFieldParam.wellID,
                FieldIndex = oneFieldParam.FieldIndex,
                TrackID = trackID,
                TrackNumber = trackNumber,
                ParentID = parentInfo.TrackID,
                RootID = parentInfo.RootID,
                ParentPath = parentInfo.ParentPath + "-" + trackID.ToString(),
                ChildrenModel = new List<TrackInfoModel>(),
                ParentModel = parentInfo,
                EndFlag = true,
                Generation = parentInfo.Generation + 1,
                CanWriteDB = true
            };
            trackParam.InternalModelDictonaly.TrackInfoModelList.Add(tm);

            return tm;
        }


        /// <summary>
        /// 次座標の推定を行うための关数
        /// </summary>
        /// <param name="stackTrackInfoDic">シングルトンのdictionaryのやつ</param>
        private void PredictMotionVector(Dictionary<long, List<PredictObjectModel>> stackTrackInfoDic)
        {
            foreach (KeyValuePair<long, List<PredictObjectModel>> model in stackTrackInfoDic)
            {
                int count = model.Value.Count;
                // A stack longer than three positions loses its oldest entry. Each time point adds
                // at most one entry, so one removal is enough. With fewer than three positions,
                // the vector is zero.
                if (count > 3)
                {
                    model.Value.RemoveAt(0);
                    count = model.Value.Count;
                }
                var TPnow = model.Value[count - 1];
                if (count < 3)
                {
                    TPnow.PredictedMotionVectorX = 0;
                    TPnow.PredictedMotionVectorY = 0;
                    TPnow.PredictedMotionVectorZ = 0;
                    continue;
                }

                // Z is extrapolated as the last Z step. For X and Y, (v1, v3) points from the
                // middle position to the oldest and (v2, v4) from the middle to the newest. cosv
                // is the cosine of the angle between them, clamped to [-1, 1], and the sign of the
                // cross product picks which side the rotated step goes to.
                var TPone = model.Value[count - 2];
                var TPtwo = model.Value[count - 3];
                double NormalZ = TPnow.CenterZ - TPone.CenterZ;
                TPnow.PredictedMotionVectorZ = NormalZ;
                double v1 = TPtwo.CenterX - TPone.CenterX;
                double v2 = TPnow.CenterX - TPone.CenterX;
                double v3 = TPtwo.CenterY - TPone.CenterY;
                double v4 = TPnow.CenterY - TPone.CenterY;

                var caluculationResult = v1 * v4 - v3 * v2;

                double denominator = Math.Sqrt((v1 * v1 + v3 * v3) * (v2 * v2 + v4 * v4));
                if (denominator == 0)
                {
                    TPnow.PredictedMotionVectorX = 0;
                    TPnow.PredictedMotionVectorY = 0;
                    continue;
                }
                // Example: positions (0,0), (1,0), (2,0) give v1 = -1, v2 = 1 and v3 = v4 = 0, so
                // cosv = -1 and sinv = 0. The vector is then (1, 0), which repeats the last step.
                // A repeated position makes the denominator 0, and the XY vector is then zero.
                double cosv = (v1 * v2 + v3 * v4) / denominator;
                cosv = (cosv > 1.0) ? 1.0 : ((cosv < -1.0) ? -1.0 : cosv);
                double vx2 = -v2;
                double vy2 = -v4;
                if (vx2 == 0)
                {
                    TPnow.PredictedMotionVectorX = 0;
                    TPnow.PredictedMotionVectorY = vy2 * cosv;
                    continue;
                }
                double sinv = Math.Sqrt(vx2 * vx2 * (1 - cosv * cosv));
                if (caluculationResult < 0)
                {
                    TPnow.PredictedMotionVectorX = (vx2 * cosv) - (vy2 / vx2) * sinv;
                    TPnow.PredictedMotionVectorY = (vy2 * cosv) + sinv;
                }
                else
                {
                    TPnow.PredictedMotionVectorX = (vx2 * cosv) + (vy2 / vx2) * sinv;
                    TPnow.PredictedMotionVectorY = (vy2 * cosv) - sinv;
                }
            }
        }
        #endregion
        #region 重み付けスコア　デフォルト値
        /// <summary>
        /// 距離に対しての重み付けスコアのデフォルト値を取得、または設定します。
        /// </summary>
        public int WeightOfDistanceScore
        {
            get
            {
                return weightOfDistanceScore;
            }
            set
            {
                weightOfDistanceScore = value;
                // The two weights always sum to 100, so CreateScore's maximum score is 100 while
                // the distance weight is between 0 and 100.
                weightOfAreaScore = 100 - weightOfDistanceScore;
            }
        }

        private int weightOfDistanceScore = 65;

        private int weightOfAreaScore = 35;
        #endregion
        
        #region トラック結果出力用
        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="trackParam"></param>
        /// <param name="oneFieldParam"></param>
        /// <param name="objectDic"></param>
        private void InitializeTrackingResult(TrackingParameter trackParam, OneFieldAnalysisParameter oneFieldParam, Dictionary<string, object> objectDic)
        {
            // Runs only when a series starts. It fills the result header from the field parameters
            // and creates the TrackingObjects container that UpdateTrackingResult fills; zRange is
            // read as start, end and step.
            var linkTrees = objectDic["LinkTrees" + sourceName] as LinkTrees;
            LinkNodeInfo rootNodeInfo = linkTrees.GetRootNodeInfo();
            TrackingResult trackingResultData = trackParam.TrackingResult;

            Tuple<int, int, int> zRange = oneFieldParam.zRange;

            trackingResultData.Column = oneFieldParam.ColumnIndex;
            trackingResultData.Row = oneFieldParam.RowIndex;
            trackingResultData.FieldIndex = oneFieldParam.FieldIndex;
            trackingResultData.ZIndex = oneFieldParam.ZIndex;
            trackingResultData.Name = sourceName;
            trackingResultData.Data = new TrackingObjects()
            {
                WellID = oneFieldParam.wellID,
                TargetTree = sourceName,
                BeginZIndex = zRange.Item1,
                EndZIndex = zRange.Item2,
                ZIndexStep = zRange.Item3,
                FeatureTargetTableName = rootNodeInfo.FeatureTargetTable,
            };
        }

        private void UpdateTrackingResult(TrackingParameter trackParam, OneFieldAnalysisParameter oneFieldParam)
        {
            int timePoint = oneFieldParam.TimePoint;
            TrackingObjects trackingObjects = trackParam.TrackingResult.Data;

            var zRange = oneFieldParam.zRange; // start、end、step
            foreach (TimeObjectModel model in trackParam.InternalModelDictonaly.LatestTrackInfoDic)
            {
                if (model.TimePoint == timePoint)
                {
                    TrackInfoModel trackInfo = model.TrackInfo;

                    TrackingObject trackingObject;
                    // A FirstTimePoint equal to the current time point means this call created the
                    // track's record, so a new TrackingObject starts, with a null ParentID for
                    // roots. Otherwise the existing object is extended by moving MaxTimepoint.
                    if (trackParam.TrackingDataDic[trackInfo.TrackID].FirstTimePoint == timePoint)
                    {
                        trackingObject = new TrackingObject() // 現在のモデルの存在する時間から始まる連続した時間を 開始してから終了するまでの個体 を生成し、これを orgDicに格納する(新規)
                        {
                            TrackID = trackInfo.TrackID,
                            ParentID = trackInfo.TrackID != trackInfo.ParentID ? (long?)trackInfo.ParentID : null,
                            MinTimepoint = timePoint,
                            MaxTimepoint = timePoint,
                        };
                        trackingObjects.TrackingObjectDic.Add(trackingObject.TrackID, trackingObject);
                        if (trackInfo.ParentModel != null)
                        {
                            // A child's parent was observed at an earlier time point and is
                            // already in TrackingObjectDic, so the child's ID is added to its
                            // Children.
                            trackingObjects.TrackingObjectDic[trackInfo.ParentID].Children.Add(trackInfo.TrackID);
                        }
                    }
                    else
                    {
                        trackingObject = trackingObjects.TrackingObjectDic[trackInfo.TrackID];
                        // 引数から渡された現在のポインタでトラッキング全体のどの部分を更新するかを選択し、存在する時間のデータまたは現在時間を格納する(継続)
                        trackingObject.MaxTimepoint = timePoint;
                    }

                    // Pixel centers are stored, and the Z pixel index is converted to a stack Z
                    // index: index 3 with start 10 and step 2 gives 16.
                    var timeObject = new TrackingTimeObject()
                    {
                        TimePoint = timePoint,
                        LinkTreeID = model.CellIndex,
                        FeatureDataID = model.FeatureDataID,
                        CenterX = model.CenterX_pix,
                        CenterY = model.CenterY_pix,
                        CenterZ = model.CenterZ_pix * zRange.Item3 + zRange.Item1,
                    };
                    // 生成した時系列情報を現在格納されている各個体の時間ディクショナリーに格納する。
                    trackingObject.TimeDataDic.Add(timeObject.TimePoint, timeObject);
                }
            }
        }
        #endregion

        #region ToString() function
        /// <summary>
        /// GenerateTrackingIDActionを文字列に変換します。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Identifies the action by its SourceName, the same suffix used for its dictionary
            // keys.
            return "GenerateTrackingIDAction Target:" + sourceName;
        }
        #endregion
    }
}
