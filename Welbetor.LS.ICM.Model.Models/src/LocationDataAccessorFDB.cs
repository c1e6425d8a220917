/*
 * Reads per-object location features from a feature database and turns them into location rows for
 * one well at a time. The constructor stores the parameters and builds a bottom-Z table per well
 * and area from the measurement protocol. OpenData must run before the other methods: it opens the
 * database, replaces the analysis protocol with the one stored there, resolves the link and gate
 * names, and builds the column lookup that GetWellData and CheckData read. GetWellData selects a
 * well's objects, has the well data compute averaged and, for large objects, min/max values under
 * fixed keys, then maps each object to an AnalyzedLocationData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Analysis.DBManager;
// Of the PF analysis model only these two: its MinMax would hide ModelData's, which ILocationDataAccessor names.
using AnalysisProtocol = Welbetor.LS.PFAnalysis.Model.AnalysisProtocol;
using AnalysisFeatureType = Welbetor.LS.PFAnalysis.Model.AnalysisFeatureType;

namespace Welbetor.LS.ICM.Model.Models
{
    internal class LocationDataAccessorFDB : ILocationDataAccessor
    {
        /// <summary>
        /// The key constants name the entries that CalcFeature passes to the well data and that
        /// CreateAnalyzedLocationData reads from each object's DataDic. Each list holds the source
        /// columns for one feature, kept only when their source object also has an Area or Volume
        /// column.
        /// </summary>
        public class ColumnAccessInfo
        {
            public const string Center_X_Well_Key = "/CQV_SEQ_CentroidWellX/";
            public const string Center_Y_Well_Key = "/CQV_SEQ_CentroidWellY/";
            public const string Center_Z_Key = "/CQV_SEQ_CentroidZ/";
            public const string Min_X_Key = "/CQV_SEQ_MinX/";
            public const string Min_Y_Key = "/CQV_SEQ_MinY/";
            public const string Max_X_Key = "/CQV_SEQ_MaxX/";
            public const string Max_Y_Key = "/CQV_SEQ_MaxY/";

            /// <summary>
            /// One entry per SourceObject. Area columns are added before Volume columns, so an
            /// object with both keeps its Area column.
            /// </summary>
            public Dictionary<string, ColumnInfo> DataCheckColumnInfoDic { get; set; }
            public List<ColumnInfo> CenterXWellColumnInfoList { get; set; }
            public List<ColumnInfo> CenterYWellColumnInfoList { get; set; }
            public List<ColumnInfo> CenterZColumnInfoList { get; set; }
            public List<ColumnInfo> MinXColumnInfoList { get; set; }
            public List<ColumnInfo> MinYColumnInfoList { get; set; }
            public List<ColumnInfo> MaxXColumnInfoList { get; set; }
            public List<ColumnInfo> MaxYColumnInfoList { get; set; }
        }

        private const string AnalysisProtocolColumnName = "AnalysisProtocol";

        private FeatureDBWithCPf db { get; set; }
        private AnalysisProtocol protocol { get; set; }
        /// <summary>
        /// Multiplies every raw CentroidZ value in CreateAnalyzedLocationData; the constructor
        /// always replaces the 1.0 default.
        /// </summary>
        private decimal reflectiveIndexOfMortor = 1.0M;
        /// <summary>
        /// The key is (well row, well column, 1-based area index), matching the AreaIndex that
        /// CreateAnalyzedLocationData looks up.
        /// </summary>
        private Dictionary<Tuple<int, int, int>, decimal> zBottomOffsetDic { get; set; }
        private MeasurementProtocol measurementProtocol;
        private DBDataSourceParameter dbDataSourceParameter { get; set; }
        private ColumnAccessInfo columnAccessInfo { get; set; }

        public LocationDataAccessorFDB(AnalysisProtocol analysisProtocol, MeasurementProtocol measurementProtocol, decimal reflectiveIndexOfMortor, DBDataSourceParameter dbDataSourceParameter)
        {
            this.protocol = analysisProtocol;
            this.measurementProtocol = measurementProtocol;
            this.reflectiveIndexOfMortor = reflectiveIndexOfMortor;

            if (dbDataSourceParameter != null)
            {
                // OpenData later writes the link and gate names into the stored parameter, which
                // is the Clone result rather than the passed object.
                this.dbDataSourceParameter = dbDataSourceParameter.Clone() as DBDataSourceParameter;
            }
            else
            {
                this.dbDataSourceParameter = DBDataSourceParameter.GenDefault();
            }

            // Built once here, so later changes to the measurement protocol are not seen by
            // ZBottom lookups.
            this.zBottomOffsetDic = GetZBottomOffsetDic(measurementProtocol);
        }

        public void OpenData(string path)
        {
            db = FeatureDBWithCPf.Open(path);
            // This must come before the link and gate lookups below, because they read whichever
            // protocol results from it.
            UpdateAnalysisProtocol(AnalysisProtocolColumnName);

            var linkSetting = TargetSearchProtocolValidator.GetTargetLinkSetting(
                this.protocol, this.dbDataSourceParameter);

            this.dbDataSourceParameter.LinkName = linkSetting.Name;
            this.dbDataSourceParameter.LinkCaption = linkSetting.Caption;

            var gateSetting = TargetSearchProtocolValidator.GetTargetGateSetting(
                this.protocol, this.dbDataSourceParameter);

            // The gate setting may be null, which leaves GateName and therefore db.TargetGate
            // null.
            this.dbDataSourceParameter.GateName = gateSetting?.Name;

            // TargetObject must be set before InitializeColumnAccessInfo, which reads this
            // object's columns; GetWellData also selects objects from it.
            db.TargetObject = this.dbDataSourceParameter.LinkName;
            db.TargetGate = this.dbDataSourceParameter.GateName;

            InitializeColumnAccessInfo();
        }

        /// <summary>
        /// Example: with UsesSameSettingParWell true and two shared areas, the well at row 2,
        /// column 3 gets keys (2,3,1) and (2,3,2). An area whose BottomAbs_um is null takes
        /// ZSetting.BottomAbs_um. Two wells with the same row and column would make Add throw.
        /// </summary>
        private Dictionary<Tuple<int, int, int>, decimal> GetZBottomOffsetDic(MeasurementProtocol protocol)
        {
            var dic = new Dictionary<Tuple<int, int, int>, decimal>();
            // Area指定がない場合、すべて同じになっても良いように、Wellレベルからで良い。
            var defBottom_um = protocol.ImagingProtocol.ZSetting.BottomAbs_um;
            var wells = protocol.ImagingProtocol.Wells;

            foreach (var well in wells)
            {
                var areaList = wells.UsesSameSettingParWell ? wells.SameSetting.Areas : well.Areas;

                for (var areaIdx = 0; areaIdx < areaList.Count; areaIdx++)
                {
                    var key = new Tuple<int, int, int>(well.Row, well.Column, areaIdx + 1);
                    var value = areaList[areaIdx].BottomAbs_um ?? defBottom_um;
                    dic.Add(key, value);
                }
            }

            return dic;
        }

        /// <summary>
        /// On any exception the error is only logged and protocol keeps its previous value, so
        /// OpenData continues with the constructor's protocol.
        /// </summary>
        private void UpdateAnalysisProtocol(string columnName = "AnalysisProtocol")
        {
            try
            {
                XElement xml = db.GetAnalysisProtocolXElement(columnName);
                protocol = AnalysisProtocol.GetInstance(xml);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog
                {
                    Information = "Failed to get analysis protocol from database :" + ex.ToString()
                });
            }
        }

        /// <summary>
        /// Example: if source object B has a CentroidZ column but neither an Area nor a Volume
        /// column, B is absent from DataCheckColumnInfoDic, so its CentroidZ column is left out of
        /// CenterZColumnInfoList.
        /// </summary>
        private void InitializeColumnAccessInfo()
        {
            var columnInfo = db.GetColumnInfo(db.TargetObject, false);

            columnAccessInfo = new ColumnAccessInfo();

            var dataCheckColumnInfoDic = new Dictionary<string, ColumnInfo>();
            var dataCheckColumnInfoList = GetColumnInfoList(columnInfo, AnalysisFeatureType.Area.ToString());
            dataCheckColumnInfoList.AddRange(GetColumnInfoList(columnInfo, AnalysisFeatureType.Volume.ToString()));
            foreach (var info in dataCheckColumnInfoList)
            {
                if (!dataCheckColumnInfoDic.ContainsKey(info.SourceObject))
                {
                    dataCheckColumnInfoDic.Add(info.SourceObject, info);
                }
            }

            columnAccessInfo.DataCheckColumnInfoDic = dataCheckColumnInfoDic;

            columnAccessInfo.CenterXWellColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.CentroidWellX.ToString(), dataCheckColumnInfoDic);

            columnAccessInfo.CenterYWellColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.CentroidWellY.ToString(), dataCheckColumnInfoDic);

            columnAccessInfo.CenterZColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.CentroidZ.ToString(), dataCheckColumnInfoDic);

            columnAccessInfo.MinXColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.MinX.ToString(), dataCheckColumnInfoDic);

            columnAccessInfo.MinYColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.MinY.ToString(), dataCheckColumnInfoDic);

            columnAccessInfo.MaxXColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.MaxX.ToString(), dataCheckColumnInfoDic);

            columnAccessInfo.MaxYColumnInfoList = GetColumnInfoList(columnInfo,
                AnalysisFeatureType.MaxY.ToString(), dataCheckColumnInfoDic);
        }

        /// <summary>
        /// Keeps columns of the given feature type whose GroupFunction is null. A null dictionary
        /// skips the source-object filter, which is how the Area and Volume columns themselves are
        /// collected.
        /// </summary>
        private List<ColumnInfo> GetColumnInfoList(List<ColumnInfo> columnInfo, string type, Dictionary<string, ColumnInfo> dataCheckColumnInfoDic = null)
        {
            return columnInfo.Where(info => info.FeatureType == type && info.GroupFunction == null &&
                (dataCheckColumnInfoDic == null || dataCheckColumnInfoDic.ContainsKey(info.SourceObject))).ToList();
        }

        public void CloseData()
        {
            if (db != null)
            {
                db.Dispose();
            }
        }

        /// <summary>
        /// SelectObjectInWell receives the column before the row.
        /// </summary>
        public AbstractWellData GetWellData(int wellRow, int wellColumn, bool isLargeObject)
        {
            var wellData = new WellDataFDB()
            {
                ColumnAccessInfo = this.columnAccessInfo,
                Source = db.SelectObjectInWell(db.TargetObject, 1, wellColumn, wellRow)
            };

            CalcFeature(wellData, isLargeObject);
            wellData.AnalyzedLocationDataList = CreateAnalyzedLocationData(wellData, wellRow, wellColumn, reflectiveIndexOfMortor, isLargeObject);

            return wellData;
        }
        /// <summary>
        /// Wellの集計（AreaSetting）
        /// </summary>
        private void CalcFeature(WellDataFDB data, bool isLargeObject)
        {
            // A null selection leaves the data unchanged. CreateAnalyzedLocationData then returns
            // null, so AnalyzedLocationDataList ends up null rather than empty.
            if (data == null || data.Source == null)
            {
                return;
            }

            var columnAccessInfo = data.ColumnAccessInfo;

            data.SetAverageValue(columnAccessInfo.CenterXWellColumnInfoList,
                columnAccessInfo.DataCheckColumnInfoDic,
                ColumnAccessInfo.Center_X_Well_Key);

            data.SetAverageValue(columnAccessInfo.CenterYWellColumnInfoList,
                columnAccessInfo.DataCheckColumnInfoDic,
                ColumnAccessInfo.Center_Y_Well_Key);

            data.SetAverageValue(columnAccessInfo.CenterZColumnInfoList,
                columnAccessInfo.DataCheckColumnInfoDic,
                ColumnAccessInfo.Center_Z_Key);

            // Min/max values are requested only for large objects, the same flag that
            // CreateAnalyzedLocationData checks before reading them.
            if (isLargeObject)
            {
                data.SetMinValue(columnAccessInfo.MinXColumnInfoList,
                    columnAccessInfo.DataCheckColumnInfoDic,
                    ColumnAccessInfo.Min_X_Key);

                data.SetMinValue(columnAccessInfo.MinYColumnInfoList,
                    columnAccessInfo.DataCheckColumnInfoDic,
                    ColumnAccessInfo.Min_Y_Key);

                data.SetMaxValue(columnAccessInfo.MaxXColumnInfoList,
                    columnAccessInfo.DataCheckColumnInfoDic,
                    ColumnAccessInfo.Max_X_Key);

                data.SetMaxValue(columnAccessInfo.MaxYColumnInfoList,
                    columnAccessInfo.DataCheckColumnInfoDic,
                    ColumnAccessInfo.Max_Y_Key);
            }
        }

        /// <summary>
        /// 画面に表示するLocationData(OrganelleLocation)算出
        /// </summary>
        private List<AnalyzedLocationData> CreateAnalyzedLocationData(
            WellDataFDB data, int wellRow, int wellColumn, decimal reflectiveIndexOfMortor, bool isLargeObject)
        {
            if (data == null || data.Source == null)
            {
                return null;
            }

            var dataList = new List<AnalyzedLocationData>();

            // Field単位の情報（ObjectData）からDataGridRow用のデータ生成
            foreach (var refData in data.Source)
            {
                var analyzedData = new AnalyzedLocationData()
                {
                    FieldIndex = refData.FieldIndex,
                    ObjectID = refData.ID
                };

                #region X,Y座標

                // X and Y are set only together; if either key is missing, both stay at their
                // defaults.
                if (refData.DataDic.ContainsKey(ColumnAccessInfo.Center_X_Well_Key) &&
                    refData.DataDic.ContainsKey(ColumnAccessInfo.Center_Y_Well_Key))
                {
                    analyzedData.CenterXWell = (decimal)refData.DataDic[ColumnAccessInfo.Center_X_Well_Key];
                    analyzedData.CenterYWell = (decimal)refData.DataDic[ColumnAccessInfo.Center_Y_Well_Key];
                }
                #endregion

                #region Z座標
                if (refData.DataDic.ContainsKey(ColumnAccessInfo.Center_Z_Key))
                {
                    // Example: a raw value of 10 with a factor of 1.2 gives 12. ZBottom is set
                    // only when Z exists and the object's AreaIndex matches a key built in
                    // GetZBottomOffsetDic.
                    analyzedData.CenterZ = (decimal)refData.DataDic[ColumnAccessInfo.Center_Z_Key] * reflectiveIndexOfMortor;

                    var key = new Tuple<int, int, int>(wellRow, wellColumn, refData.AreaIndex);
                    if (zBottomOffsetDic.ContainsKey(key))
                    {
                        analyzedData.ZBottom = zBottomOffsetDic[key];
                    }
                }
                #endregion

                #region Min/MaxXY ラージ専用
                // HasMinRect becomes true only when all four keys are present and the call is for
                // large objects.
                if (isLargeObject &&
                    refData.DataDic.ContainsKey(ColumnAccessInfo.Min_X_Key) &&
                    refData.DataDic.ContainsKey(ColumnAccessInfo.Min_Y_Key) &&
                    refData.DataDic.ContainsKey(ColumnAccessInfo.Max_X_Key) &&
                    refData.DataDic.ContainsKey(ColumnAccessInfo.Max_Y_Key))
                {
                    analyzedData.HasMinRect = true;
                    analyzedData.MinX = (decimal)refData.DataDic[ColumnAccessInfo.Min_X_Key];
                    analyzedData.MinY = (decimal)refData.DataDic[ColumnAccessInfo.Min_Y_Key];

                    analyzedData.MaxX = (decimal)refData.DataDic[ColumnAccessInfo.Max_X_Key];
                    analyzedData.MaxY = (decimal)refData.DataDic[ColumnAccessInfo.Max_Y_Key];
                }
                #endregion

                dataList.Add(analyzedData);
            }

            return dataList;
        }

        /// <summary>
        /// Example: wells at rows 2 and 5 give a row range of 2 to 5. A null or empty well list
        /// yields 1 to 1 for both ranges.
        /// </summary>
        public void GetWellRowColumn(out MinMax<int> row, out MinMax<int> column)
        {
            var wells = db.GetWellInfoList(1);

            if (wells != null && wells.Count > 0)
            {
                row = new MinMax<int>()
                {
                    Min = wells.Min(well => well.Row),
                    Max = wells.Max(well => well.Row)
                };

                column = new MinMax<int>()
                {
                    Min = wells.Min(well => well.Column),
                    Max = wells.Max(well => well.Column)
                };

                return;
            }

            row = new MinMax<int>()
            {
                Min = 1,
                Max = 1
            };

            column = new MinMax<int>()
            {
                Min = 1,
                Max = 1
            };
        }

        /// <summary>
        /// Requires OpenData to have run, because it reads columnAccessInfo. The dictionary only
        /// ever holds Area or Volume columns, so the first test amounts to its being non-empty.
        /// Min/max columns are required only for the ObjectCenter method with large objects.
        /// </summary>
        public void CheckData(AnalyzedAreaParameter analyzedAreaParameter)
        {
            var hasDataCheckFeature =
                columnAccessInfo.DataCheckColumnInfoDic.Where(item => item.Value.FeatureType == "Area").Count() > 0
                || columnAccessInfo.DataCheckColumnInfoDic.Where(item => item.Value.FeatureType == "Volume").Count() > 0;

            var hasCenterXYFeature = columnAccessInfo.CenterXWellColumnInfoList.Count > 0 && columnAccessInfo.CenterYWellColumnInfoList.Count > 0;
            var enableMinMaxArea = columnAccessInfo.MaxXColumnInfoList.Count > 0 &&
                columnAccessInfo.MinXColumnInfoList.Count > 0 &&
                columnAccessInfo.MaxYColumnInfoList.Count > 0 &&
                columnAccessInfo.MinYColumnInfoList.Count > 0;

            var enableAnalysisDataSource = hasDataCheckFeature && hasCenterXYFeature;
            var minMaxIsEnabled = true;

            if (analyzedAreaParameter.AreaDeterminationMethod == AreaDeterminationMethod.ObjectCenter)
            {
                minMaxIsEnabled = !analyzedAreaParameter.ObjectCenterParameter.IsLargeObjects || enableMinMaxArea;
            }

            if ((enableAnalysisDataSource && minMaxIsEnabled) == false)
            {
                var missList = new List<string>();
                if (enableAnalysisDataSource == false)
                {
                    missList.Add("MustFeature");
                }
                if (minMaxIsEnabled == false)
                {
                    missList.Add("MinMaxAreaFeature");
                }
                // Example: with center Y missing and min/max required but absent, the message ends
                // with "[MustFeature,MinMaxAreaFeature]".
                throw new Exception("Missing necessary data field in 1st pass analysis result. [" + string.Join(",", missList) + "]");
            }
        }
    }
}
