/*
 * Gathers one field's analysis results from a shared object dictionary and writes them to a
 * RegionDB. Results are found by key conventions. OneFieldAnalysisParameter holds the field's
 * position, and each detect setting's Name holds its image data. LinkTrees plus a name holds link
 * trees, UID plus a gate name holds the gate's member IDs, and TrackingParameter plus a node holds
 * tracking data. WriteRegion stores the location first and stamps its generated ID on every
 * detect, link and gate result before writing them. WriteRegionGate writes gates only, reading
 * link trees back from the database, and WriteTracking writes tracking results alone. Each item
 * processed is reported through sendMessageAction with the method name, a caption or node, and 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    class RegionWriter
    {
        /// <summary>
        /// 解析データをリージョンDBに書き込む
        /// </summary>
        /// <param name="objectDic"></param>
        /// <param name="regionDB"></param>
        public void WriteRegion(Dictionary<string, object> objectDic, RegionDB regionDB, AnalysisProtocol protocol,
                                Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;
            var analysisParameter = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            int wellID = analysisParameter.wellID;

            Location loc = new Location
            {
                Column = analysisParameter.ColumnIndex,
                Row = analysisParameter.RowIndex,
                FieldIndex = analysisParameter.FieldIndex,
                TimePoint = analysisParameter.TimePoint,
                ZIndex = analysisParameter.ZIndex,
            };
            // リージョン解析結果取得
            int startZIndex = (analysisParameter.ZIndex.HasValue) ? analysisParameter.ZIndex.Value : analysisParameter.zRange.Item1;
            int zStep = analysisParameter.zRange.Item3;
            // All three result lists are gathered before anything is written, so a missing
            // dictionary entry fails before the location row is created.
            var detectResults = GetDetectResultList(objectDic, protocol, startZIndex, zStep, sendMessageAction);

            // リンク解析結果取得
            var linkResults = GetLinkResult(objectDic, protocol, wellID, sendMessageAction);

            // ゲート結果取得
            var gateResults = GetGateResult(objectDic, protocol, wellID, sendMessageAction);

            WriteRegion(regionDB, loc, detectResults, linkResults, gateResults);
        }

        private List<DetectResult> GetDetectResultList(Dictionary<string, object> objectDic, AnalysisProtocol protocol, int beginZIndex, int zStep,
                                                       Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;

            List<DetectResult> ret = new List<DetectResult>();
            ZTargetEnum zTarget = protocol.ChannelSetting.ZTarget;

            // リージョン解析毎に処理
            foreach (var detectSetting in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
            {
                sendMessageAction.Invoke(this, funcName, detectSetting.Caption, 0);

                // The entry stored under the setting's Name is passed as IImageData, together with
                // the ZTarget enum name as text and the Z start and step.
                YRegions regionData = Welbetor.LS.PFAnalysis.ImageProcessing.ImageDataIO.ConvertYRegions(objectDic[detectSetting.Name] as IImageData,
                                                                        detectSetting.Name, detectSetting.Caption, zTarget.ToString(), beginZIndex, zStep, detectSetting.ReferenceChannel);
                ret.Add(new DetectResult() { Name = detectSetting.Name, Data = regionData });
            }

            return ret;
        }

        private List<LinkResult> GetLinkResult(Dictionary<string, object> objectDic, AnalysisProtocol protocol, int wellID,
                                               Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;

            var ret = new List<LinkResult>();

            foreach (var linkSetting in protocol.ImagingAnalysisProtocol.ObjectLinkSettingList)
            {
                sendMessageAction.Invoke(this, funcName, linkSetting.Caption, 0);

                // The LinkTrees object is taken from the dictionary and stamped with wellID in
                // place, so the same instance in objectDic carries the ID afterwards.
                var data = objectDic["LinkTrees" + linkSetting.Name] as LinkTrees;
                data.WellID = wellID;
                ret.Add(new LinkResult() { Name = linkSetting.Name, Data = data });
            }

            return ret;
        }

        private List<GateResult> GetGateResult(Dictionary<string, object> objectDic, AnalysisProtocol protocol, int wellID,
                                               Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;

            List<GateResult> ret = new List<GateResult>();

            foreach (var gateSetting in protocol.ImagingAnalysisProtocol.GateSettingList)
            {
                sendMessageAction.Invoke(this, funcName, gateSetting.TargetNode, 0);
                // Gates look up link trees under LinkTrees plus their TargetNode, the same key
                // form GetLinkResult uses with a link setting's Name.
                var data = objectDic["LinkTrees" + gateSetting.TargetNode] as LinkTrees;

                //データ含有体の解析結果オブジェクト
                var gateResult = GetGateTree(objectDic, gateSetting, data, wellID);

                ret.Add(new GateResult() { Name = gateSetting.TargetNode, Data = gateResult });
            }

            return ret;
        }

        /// <summary>
        /// ゲート情報生成
        /// </summary>
        /// <param name="objectDic"></param>
        /// <param name="gateSetting"></param>
        /// <param name="linkTrees"></param>
        /// <param name="wellID"></param>
        /// <returns></returns>
        private GateTree GetGateTree(Dictionary<string, object> objectDic, GateSetting gateSetting, LinkTrees linkTrees, int wellID)
        {
            // ルートIDとfeature_yのテーブル名を取得
            LinkNodeInfo linkNodeInfo = linkTrees.GetRootNodeInfo();
            // The root node of the link trees gives the name of the feature table that the gate
            // rows refer to.
            GateTree ret = new GateTree()
            {
                WellID = wellID,
                TargetTree = gateSetting.TargetNode,
                FeatureTargetTableName = linkNodeInfo.FeatureTargetTable,
            };

            //情報をまとめて保持
            foreach (var info in gateSetting.GateInfoList)
            {
                var objectInfo = new ObjectsInGate()
                {
                    GateName = info.Name,
                    GateCaption = info.Caption,
                    Parent = info.ParentNode,
                    GroupName = info.GraphName,
                    Indices = new List<Tuple<long, long>>()
                };

                // Each UID becomes an index pair with both ends equal to it, one entry per UID,
                // and consecutive values are not merged; with UIDs 5 and 6 the list holds (5, 5)
                // and (6, 6).
                var uids = objectDic["UID" + info.Name] as long[];
                foreach (var uid in uids)
                {
                    objectInfo.Indices.Add(new Tuple<long, long>(uid, uid));
                }
                ret.ObjectsInGateList.Add(objectInfo);
            }
            return ret;
        }

        private void WriteRegion(RegionDB rdb, Location location, List<DetectResult> regionList, List<LinkResult> linkList, List<GateResult> gateList)
        {
            // The location row is written first because its AutoSetID is the LocationID that every
            // result row needs.
            var resSetLocation = rdb.SetLocation(location);

            //ロケーション書き込み
            foreach (var regionResult in regionList)
            {
                regionResult.LocationID = (Int32)resSetLocation.AutoSetID.Value;
            }
            // Detect, link and gate results are written in that order, all under the same location
            // ID.
            rdb.SetDetectResult(regionList);

            foreach (var linkResult in linkList)
            {
                linkResult.LocationID = (Int32)resSetLocation.AutoSetID.Value;
            }
            rdb.SetLinkResult(linkList);

            WriteRegion(rdb, resSetLocation, gateList);
        }

        /// <summary>
        /// Shared by both write paths, so gate rows always receive the ID of the location row just
        /// set.
        /// </summary>
        private void WriteRegion(RegionDB rdb, Welbetor.LS.Utility.SQLite.ResultObj locResult, List<GateResult> gateList)
        {
            foreach (var gateResult in gateList)
            {
                gateResult.LocationID = (Int32)locResult.AutoSetID.Value;
            }
            rdb.SetGateResult(gateList);
        }

        /// <summary>
        /// リージョンゲート情報
        /// </summary>
        /// <param name="objectDic"></param>
        /// <param name="regionDB"></param>
        public void WriteRegionGate(Dictionary<string, object> objectDic, RegionDB regionDB, AnalysisProtocol protocol,
                                    Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;
            var analysisParameter = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];
            int wellID = analysisParameter.wellID;

            Location loc = new Location
            {
                Column = analysisParameter.ColumnIndex,
                Row = analysisParameter.RowIndex,
                FieldIndex = analysisParameter.FieldIndex,
                TimePoint = analysisParameter.TimePoint,
                ZIndex = analysisParameter.ZIndex,
            };

            // ゲート結果取得
            var gateResults = GetGateResult(regionDB, objectDic, protocol, sendMessageAction);

            // 処理
            Welbetor.LS.Utility.SQLite.ResultObj locResult = regionDB.SetLocation(loc);
            WriteRegion(regionDB, locResult, gateResults);
        }

        private List<GateResult> GetGateResult(RegionDB rdb, Dictionary<string, object> objectDic, AnalysisProtocol protocol,
                                               Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;
            OneFieldAnalysisParameter analysisParameter = (OneFieldAnalysisParameter)objectDic["OneFieldAnalysisParameter"];

            // ロケーションに紐づくリンク木情報の取得
            Dictionary<string, LinkTrees> linkTreesDic = rdb.GetLinkTrees(analysisParameter.ColumnIndex, analysisParameter.RowIndex, analysisParameter.FieldIndex, analysisParameter.TimePoint, analysisParameter.ZIndex);

            List<GateResult> ret = new List<GateResult>();
            foreach (var gateSetting in protocol.ImagingAnalysisProtocol.GateSettingList)
            {
                sendMessageAction.Invoke(this, funcName, gateSetting.TargetNode, 0);

                // Gate settings whose target node has no stored link tree at this location are
                // skipped rather than producing an empty result.
                if (linkTreesDic.ContainsKey(gateSetting.TargetNode))
                {
                    var linkTrees = linkTreesDic[gateSetting.TargetNode];

                    //データ含有体の解析結果オブジェクト
                    var gateTree = GetGateTree(objectDic, gateSetting, linkTrees, analysisParameter.wellID);

                    ret.Add(new GateResult() { Name = gateSetting.TargetNode, Data = gateTree });
                }
            }

            return ret;
        }


        /// <summary>
        /// トラッキングデータを生成しトラッキングDBに書き込む
        /// </summary>
        /// <param name="objectDic"></param>
        /// <param name="regionDB"></param>
        public void WriteTracking(Dictionary<string, object> objectDic, RegionDB regionDB, AnalysisProtocol protocol,
                                  Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;

            // トラッキング結果の取得
            var trackingResult = GetTrackingResult(objectDic, protocol, sendMessageAction);
            // The database is called only when at least one tracking result exists.
            if (trackingResult.Count > 0)
            {
                // 書き込み
                regionDB.SetTrackingResult(trackingResult);
            }
        }

        private List<TrackingResult> GetTrackingResult(Dictionary<string, object> objectDic, AnalysisProtocol protocol,
                                                       Action<object, string, string, int> sendMessageAction)
        {
            var funcName = MethodBase.GetCurrentMethod().Name;

            List<TrackingResult> ret = new List<TrackingResult>();

            foreach (var trackingSetting in protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList)
            {
                // Only settings of type Tracking contribute. Each one's result is the
                // TrackingResult held by the TrackingParameter stored under TrackingParameter plus
                // its target node.
                if (trackingSetting.TTarget == TimeAnalysisType.Tracking)
                {
                    sendMessageAction.Invoke(this, funcName, trackingSetting.TargetNode, 0);

                    TrackingParameter tParam = (TrackingParameter)objectDic["TrackingParameter" + trackingSetting.TargetNode];
                    ret.Add(tParam.TrackingResult);
                }
            }

            return ret;
        }
    }
}
