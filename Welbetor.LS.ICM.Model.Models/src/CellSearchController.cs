/*
 * Validates a CellPathfinder analysis protocol before it is used for cell-search post-processing,
 * and reads center-coordinate columns from feature data. ValidationCellSearchPostProcess checks
 * that the executable and the protocol file exist. CheckProtocol then loads the protocol and runs
 * the field-mode check, the well-coordinate check and the feature-count check in that order,
 * stopping at the first failure so that its message is the one returned. GetObjectHasCenterInfo
 * lists objects whose columns include well-search X and Y features and pairs each with a caption.
 * The caption comes from the feature database's stored protocol or, failing that, from the column
 * captions. GetCenterColumnKey then resolves the X, Y and Position column names for one such
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.IO;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.ICM.Analysis.DBManager;
using System.Xml.Linq;
// Named in both the PF analysis model and ModelData; this file means the one below.
using FeatureSetting = Welbetor.LS.PFAnalysis.Model.FeatureSetting;
using GateSetting = Welbetor.LS.PFAnalysis.Model.GateSetting;
using AnalysisProtocol = Welbetor.LS.PFAnalysis.Model.AnalysisProtocol;

namespace Welbetor.LS.ICM.Model.Models
{
    public class CellSearchController : CellPathfinderController
    {
        private const string error_not_found_well_coordinate = "CoordinateInWell not found.\r\nPlease set to output with CellPathfinder.";
        private const string error_tile_analysis_with_manual = "Protocol with tile analysis set are not available when the field is in manual mode.";
        private const string error_not_set_sampling_feature = "The feature amount for sampling is not set.\r\nPlease set the feature amount with CellPathfinder.";
        /// <summary>
        /// Returns (true, null) when every check passes; otherwise it returns false with the
        /// message of the first check that failed. The protocol path comes from GetProtocolPath
        /// applied to the parameter.
        /// </summary>
        public Tuple<bool, string> ValidationCellSearchPostProcess(CellSearchPostProcess parameter)
        {
            if (!File.Exists(this.CellPathfinderPath))
            {
                return new Tuple<bool, string>(false, error_cellpathfinderl_does_not_exist);
            }
            var path = GetProtocolPath(parameter);
            // プロトコルのパスが見つからないか、パスが見つかってもディレクトリの場合はエラーとする。
            if (!File.Exists(path))
            {
                return new Tuple<bool, string>(false, error_protocol_does_not_exist);
            }

            return CheckProtocol(path, parameter);
        }

        /// <summary>
        /// プロトコルのチェック
        /// </summary>
        /// <param name="path">プロトコルのパス</param>
        /// <param name="parameter">プロトコルの情報</param>
        /// <returns>プロトコルのチェック結果</returns>
        private Tuple<bool, string> CheckProtocol(string path, CellSearchPostProcess parameter)
        {
            // LoadProtocol returns a success flag, a message and the protocol; when the flag is
            // false, all checks are skipped and its message is returned unchanged.
            var (result, message, analysisProtocol) = CellPathfinderController.LoadProtocol(path);
            
            if (result)
            {
                // Manual field mode cannot be combined with tile targeting. Failing here leaves
                // result false, so the && chain below never runs and this message survives.
                if(!parameter.MeasureParameter.IsAutoField && analysisProtocol.ChannelSetting.FTarget == FTargetEnum.Tile)
                {
                    result = false;
                    message = error_tile_analysis_with_manual;
                }

                // All three lookups key on parameter.LinkName; SingleOrDefault yields null when
                // nothing matches and throws when more than one entry matches.
                var objectLinkSettings = analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(list => list.Name == parameter.LinkName);
                var featureSettings = analysisProtocol.ImagingAnalysisProtocol.FeatureSettingList.SingleOrDefault(list => list.TargetNode == parameter.LinkName);
                var gateSettings = analysisProtocol.ImagingAnalysisProtocol.GateSettingList.SingleOrDefault(list => list.TargetNode == parameter.LinkName);


                var nodeList = TargetSearchProtocolValidator.GetOneToOneNodeList(objectLinkSettings);

                // Because && short-circuits, each check runs only if every earlier one passed, so
                // the out message that remains comes from the first failure.
                result = result && CheckObjectCenterFeature(nodeList, featureSettings, out message);
                result = result && CheckObjectFeatureCount(nodeList, featureSettings, gateSettings, out message);
            }
            return new Tuple<bool, string>(result, message);
        }

        /// <summary>
        /// 1:1のオブジェクトが抽出した特徴データに特徴座標があるかチェック
        /// </summary>
        /// <param name="nodeList">1ターゲットに1オブジェクトのオブジェクトリスト</param>
        /// <param name="featureList">特徴量設定情報</param>
        /// <param name="message">特徴量座標がない場合のエラーメッセージ</param>
        /// <returns>チェック結果</returns>
        private bool CheckObjectCenterFeature(HashSet<string> nodeList, FeatureSetting featureList, out string message)
        {
            // Fails by default: a null setting, or no qualifying feature, returns false with the
            // well-coordinate message.
            var result = false;
            message = error_not_found_well_coordinate;
            if (featureList != null)
            {
                foreach (var info in featureList.FeatureInfoList)
                {
                    // Only features of objects in the one-to-one list are considered; a
                    // CoordinateInWell feature on any other object is ignored.
                    if (nodeList.Contains(info.TargetObjectName))
                    {
                        // 領域特徴情報の場合
                        if (info.FeatureType == AnalysisFeatureType.CoordinateInWell && info.GroupFunction is null)
                        {
                            // 1ターゲットに1オブジェクトで領域座標の出力ありの場合
                            result = true;
                            message = null;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 領域特徴情報・拡張特徴量・選択オブジェクト回収で抽出する特徴量が１つ以上あることをチェック
        /// </summary>
        /// <param name="nodeList">1ターゲットに1オブジェクトのオブジェクトリスト</param>
        /// <param name="featureList">特徴量設定情報</param>
        /// <param name="gateSetting">選択オブジェクト回収設定情報</param>
        /// <param name="message">特徴量がない場合のエラーメッセージ</param>
        /// <returns>チェック結果</returns>
        private bool CheckObjectFeatureCount(HashSet<string> nodeList, FeatureSetting featureList, GateSetting gateSetting, out string message)
        {
            // Counts features that will produce sampling data across three sources; any positive
            // total passes.
            int count = 0;

            // 領域特徴情報 => Count込み、1ターゲットに1オブジェクトでは出力対象外
            if (featureList != null && null != featureList.FeatureInfoList)
            {
                count += featureList.FeatureInfoList.Count(item =>
                {
                    // For one-to-one objects, every feature except CoordinateInWell counts; for
                    // other objects, only features with a GroupFunction count. Example:
                    // CoordinateInWell and Area on a one-to-one object plus an ungrouped Area on
                    // another object give 1.
                    if (nodeList.Contains(item.TargetObjectName)) { return item.FeatureType != AnalysisFeatureType.CoordinateInWell; }
                    return item.GroupFunction.HasValue;
                });
            }

            // 拡張特徴量 => Count込み
            if (featureList != null && null != featureList.FeatureInfoList)
            {
                count += featureList.ExpressionFeatureInfoList.Count(item =>
                {
                    // An expression feature counts when its object is one-to-one or it carries a
                    // group function.
                    return nodeList.Contains(item.TargetObjectName) || item.GroupFunction.HasValue;
                });
            }

            // 選択オブジェクト回収 => Count専用、Measureでは出力対象外
            if (gateSetting != null && null != gateSetting.GateInfoList)
            {
                // Only gates whose analysis type is ObjectSorting add to the count.
                count += gateSetting.GateInfoList.Count(item => item.GateAnalysis == GateAnalysisType.ObjectSorting);
            }

            var result = count > 0;

            message = result ? null : error_not_set_sampling_feature;
            return result;
        }


        /// <summary>
        /// Returns (source object name, caption) pairs, one per object whose columns include
        /// exactly two entries typed well-search X or Y, in order of each object's first
        /// appearance.
        /// </summary>
        public List<Tuple<string, string>> GetObjectHasCenterInfo(FeatureDBWithCPf featureDB, List<ColumnInfo> columnInfo)
        {
            var objects = new List<Tuple<string, string>>();
            var objectNameAndCaption = GetObjectNameAndCaption(featureDB, columnInfo);
            foreach (var infos in columnInfo.GroupBy(info => info.SourceObject))
            {
                if (infos.Where(info => info.FeatureType == AnalysisFeatureType.WellSearchPostProcessX.ToString() ||
                                        info.FeatureType == AnalysisFeatureType.WellSearchPostProcessY.ToString()).Count() == 2)
                {
                    var xpos = infos.First();
                    // The caption lookup uses the dictionary indexer, so the source object must be
                    // a key in the caption map or a KeyNotFoundException is thrown.
                    objects.Add(new Tuple<string, string>(xpos.SourceObject, objectNameAndCaption[xpos.SourceObject]));
                }
            }
            return objects;


        }

        /// <summary>
        /// Prefers captions from the protocol stored in the feature database; a null database, or
        /// any exception while reading it, falls back to parsing column captions.
        /// </summary>
        private Dictionary<string, string> GetObjectNameAndCaption(FeatureDBWithCPf featureDB, List<ColumnInfo> columnInfo)
        {
            Dictionary<string, string> nameAndCaption;
            if(featureDB != null)
            {
                try
                {
                    nameAndCaption = GetObjectNameAndCaptionFromFeatureDB(featureDB);
                }
                catch
                {
                    // version 2.00のプロトコルは使用できないため、columninfoから取得する
                    nameAndCaption = GetObjectNameAndCaptionFromColumnInfo(columnInfo);
                }
            }
            else
            {
                nameAndCaption  = GetObjectNameAndCaptionFromColumnInfo(columnInfo);
            }
            return nameAndCaption;
        }

        private Dictionary<string, string> GetObjectNameAndCaptionFromFeatureDB(FeatureDBWithCPf featureDB)
        {
            // The protocol is stored as XML text; a parse failure or a missing link setting throws
            // here, and the caller handles it by falling back to column captions.
            var protocolText = XElement.Parse(featureDB.GetAnalysisProtocolStr());
            var analysisProtocol = AnalysisProtocol.GetInstance(protocolText, false);
            var objectLinkSetting = analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(list => list.Name == featureDB.TargetObject);
            Dictionary<string, string> nameAndCaption = new Dictionary<string, string>();
            // Maps each node of the link setting named by featureDB.TargetObject from node name to
            // caption.
            foreach (var nodeInfo in objectLinkSetting.GetNodeList())
            {
                if (!nameAndCaption.ContainsKey(nodeInfo.TrgetNode))
                {
                    nameAndCaption.Add(nodeInfo.Name, nodeInfo.Caption);
                }
            }
            return nameAndCaption;
        }

        private Dictionary<string, string> GetObjectNameAndCaptionFromColumnInfo(List<ColumnInfo> columnInfo)
        {
            var dic = new Dictionary<string, string>();
            foreach(var info in columnInfo)
            {
                // Only the first matching caption per source object is kept; if an earlier
                // column's caption did not match, later columns for the same object are still
                // tried.
                if (!dic.ContainsKey(info.SourceObject))
                {
                    // Takes the leading parenthesised text, so "(Nucleus) Area" gives "Nucleus".
                    // The .* is greedy, so the match runs to the last closing parenthesis in the
                    // caption.
                    var m = Regex.Match(info.Caption, @"^\((?<caption>.*)\)");
                    if (m.Success && m.Groups["caption"].Success)
                    {
                        dic.Add(info.SourceObject, m.Groups["caption"].Value);
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Returns the target object's column names for well-search X, well-search Y and Position,
        /// in that order; an item is null when no such column exists.
        /// </summary>
        public Tuple<string, string, string> GetCenterColumnKey(string targetObject, List<ColumnInfo> columnInfo, out bool isWellCenter)
        {
            isWellCenter = true;
            var featureType = new List<string>() { AnalysisFeatureType.WellSearchPostProcessX.ToString(),
                                                   AnalysisFeatureType.WellSearchPostProcessY.ToString(),
                                                   AnalysisFeatureType.Position.ToString()};
            // Slots follow the order of featureType, so IndexOf puts each column name into its X,
            // Y or Position slot; a later matching column overwrites an earlier one.
            string[] columnKey = new string[featureType.Count];
            foreach (var info in columnInfo)
            {
                if (info.SourceObject == targetObject && featureType.Contains(info.FeatureType))
                {
                    columnKey[featureType.IndexOf(info.FeatureType)] = info.Name;
                }
            }
            return new Tuple<string, string, string>(columnKey[0], columnKey[1], columnKey[2]);
        }
    }
}
