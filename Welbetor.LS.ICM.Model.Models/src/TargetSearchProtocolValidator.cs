/*
 * Checks a target-search protocol provider's measurement jobs against the equipment and returns
 * validation codes. GetCkeckItemList turns each job into a ValidationData record whose lens list
 * also holds the lenses of every earlier job. Validate runs the list-level checks in checkListFunc
 * order and stops at the first non-Success code. ValidateAllError runs the per-job checks in
 * allCheckListFunc for each job and collects every failing code. The detection checks apply only
 * to jobs whose purpose is DetectingObject, and the feature and analysis-protocol checks also need
 * a FishEye analyzed-area source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.PFAnalysis.Model;
// Named in both the PF analysis model and ModelData; this file means the one below.
using PostProcess = Welbetor.LS.ICM.Models.ModelData.Schema.PostProcess;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Its only fields are the two check lists, which are never changed after construction, so one
    /// instance can validate any number of providers.
    /// </summary>
    public class TargetSearchProtocolValidator
    {
        /// <summary>
        /// Decides which checks apply: the analysis-protocol, feature, timelapse, ImageAF and
        /// 3D-range checks return Success at once for any value other than DetectingObject.
        /// </summary>
        public enum MeasurementPurpose
        {
            Single,
            DetectingObject,
            MeasureOfDetectedObject
        }

        /// <summary>
        /// One record per measurement job, built by GetCkeckItemList; MeasurementProtocol,
        /// AnalysisProtocol and PostProcess come straight from the job items and may be null.
        /// </summary>
        public class ValidationData
        {
            public MeasurementPurpose MeasurementPurpose { get; set; }
            public MeasurementJobSetting Setting { get; set; }
            public MeasurementProtocol MeasurementProtocol { get; set; }
            //使用しているObjectiveLensリスト
            public List<Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens> UsedObjectiveLensList { get; set; }
            /// <summary>
            /// Null means the job has no analysis protocol; the feature, ImageAF and 3D-range
            /// checks then pass, while CheckeAvailableAnalysisProtocol falls back to PostProcess.
            /// </summary>
            public Welbetor.LS.PFAnalysis.Model.AnalysisProtocol AnalysisProtocol { get; set; }

            /// <summary>
            /// This is the ModelData schema type chosen by the alias above;
            /// CheckeAvailableAnalysisProtocol reads it as a CVPPPostProcess.
            /// </summary>
            public PostProcess PostProcess { get; set; }
        }

        /// <summary>
        /// Flags for one one-to-one target node in CheckeFeatureSearchForMeasure, telling which
        /// feature types the link's feature setting defines for that node; CheckUseFeature combines
        /// them into a pass or fail.
        /// </summary>
        private class CheckFeatures
        {
            public bool HasSizeFeature { get; set; }
            public bool HasCenterWellFeature { get; set; }
            public bool HasCenterFeature { get; set; }
            public bool HasMinMaxAreaFeature { get; set; }
        }

        /// <summary>
        /// Success is 0 and every configuration error is 10000 or above, so any non-zero value is
        /// an error; the numeric order is not the order in which the checks run.
        /// </summary>
        public enum ValidationCode
        {
            #region Information
            Success = 0,
            #endregion

            #region Configuration
            NoRecordingJob = 10000,
            MeasurementProtocolNotFound = 10001,
            InvalidPlateID = 10002,
            LensNotFound = 10003,
            WaterToDryLens = 10004,
            RequiredFeatureNotSet = 10005,
            ZRangeMustBeGreaterThanZero = 10006,
            ProhibitedMultiTimepoint_SearchForMeasure = 10007,
            ProhibitedFastTimepoint_SearchForMeasure = 10008,
            ProhibitedImageAF_SearchForMeasure = 10009,
            AvailableAnalysisProtocolNotSet = 10010,
            Prohibited3DRangeAnalysis_SearchForMeasure = 10011,
            TooManyCellPathfinderAnalysis = 10012,
            #endregion
        }

        /// <summary>
        /// List-level checks run by Validate in this order, and only CheckLens uses the equipment
        /// argument. CheckJobCount comes first, so an empty job list reports NoRecordingJob.
        /// CheckMeasurementProtocol comes before the checks that read
        /// MeasurementProtocol.ImagingProtocol, so a job with a null protocol stops validation
        /// before anything dereferences it.
        /// </summary>
        private List<Func<List<ValidationData>, EquipmentProvider, ValidationCode>> checkListFunc = new List<Func<List<ValidationData>, EquipmentProvider, ValidationCode>>()
        {
            (list, equipment) => CheckJobCount(list),
            (list, equipment) => CheckPlateID(list),
            (list, equipment) => CheckMeasurementProtocol(list),
            (list, equipment) => CheckLens(list, equipment),
            (list, equipment) => CheckWaterToDryLens(list),
            (list, equipment) => CheckeAvailableAnalysisProtocol(list),
            (list, equipment) => CheckeFeatureSearchForMeasure(list),
            (list, equipment) => Check3DZRange(list),
            (list, equipment) => CheckTimelapseSettingSearchForMeasure(list),
        };

        //連続して設定エラーをチェックする項目と対応する関数
        //チェック関数の引数は上からValidationDataのリスト、装置情報
        public ValidationCode Validate(TargetSearchProtocolProvider protocolProvider, EquipmentProvider equipmentProvider)
        {
            // Rebuilt on every call, so each validation reflects the provider's jobs at that
            // moment.
            List<ValidationData> checkList = GetCkeckItemList(protocolProvider);

            ValidationCode returnCode = ValidationCode.Success;
            foreach(var item in checkListFunc)
            {
                // Each check scans every job and returns that job's failure, so the result is the
                // first failing check and, within it, the first failing job.
                returnCode = item(checkList, equipmentProvider);
                if(returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        //Validateとの違いは、検査をした際に、最初のエラーが発生した時点で検査を中止せず、検査続行し離散して設定エラーを通知
        //返却値としてTargetSearchSettingごとに、発生のあったエラーコードのリストを返却する
        public List<Tuple<MeasurementJobSetting, HashSet<ValidationCode>>> ValidateAllError(TargetSearchProtocolProvider protocolProvider, EquipmentProvider equipmentProvider)
        {
            List<Tuple<MeasurementJobSetting, HashSet<ValidationCode>>> returnList = new List<Tuple<MeasurementJobSetting, HashSet<ValidationCode>>>();

            // Each job is checked on its own. CheckJobCount is not in allCheckListFunc, so a
            // provider with no jobs yields an empty list instead of NoRecordingJob.
            foreach(var data in GetCkeckItemList(protocolProvider))
            {
                // A set, so each code appears at most once per job.
                HashSet<ValidationCode> errorCodeList = new HashSet<ValidationCode>();
                foreach(var item in allCheckListFunc)
                {
                    var errorCode = item(data, equipmentProvider);
                    if(errorCode != ValidationCode.Success)
                    {
                        errorCodeList.Add(errorCode);
                    }
                    // Ends this job's checks once its protocol is missing, because CheckLens and
                    // later checks read MeasurementProtocol.ImagingProtocol; an InvalidPlateID
                    // found earlier is still kept.
                    if(errorCode == ValidationCode.MeasurementProtocolNotFound)
                    {
                        break;
                    }
                }

                // One entry per job in source order; jobs that pass every check get an empty set.
                returnList.Add(new Tuple<MeasurementJobSetting, HashSet<ValidationCode>>(data.Setting, errorCodeList));
            }

            return returnList;
        }

        public List<ValidationData> GetCkeckItemList(TargetSearchProtocolProvider protocolProvider)
        {
            List<ValidationData> checkItemList = new List<ValidationData>();
            // Created once for the whole loop and never cleared, so lenses build up job by job.
            List<Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens> usedObjectiveLensList = new List<Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens>();

            foreach (var kvp in protocolProvider.Source.MeasurementJobSettingList)
            {
                var items = protocolProvider.MeasurementJobItemsDic[kvp];

                // A job without a protocol still gets a record, which CheckMeasurementProtocol
                // later rejects, but it adds no lenses.
                if (items.MeasurementProtocol != null)
                {
                    usedObjectiveLensList.AddRange(items.MeasurementProtocol.ImagingProtocol.ObjectiveList);
                }

                // UsedObjectiveLensList is a fresh copy of the list taken at this point. With jobs
                // A then B, A's record holds A's lenses and B's record holds A's plus B's, which
                // lets CheckWaterToDryLens compare lenses across jobs.
                ValidationData checkItem = new ValidationData()
                {
                    MeasurementPurpose = items.GetMeasurementPurpose(),
                    Setting = items.Setting,
                    MeasurementProtocol = items.MeasurementProtocol,
                    UsedObjectiveLensList = new List<Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens>(usedObjectiveLensList),
                    AnalysisProtocol = items.AnalysisProtocol,
                    PostProcess = items.PostProcess
                };
                checkItemList.Add(checkItem);
            }

            return checkItemList;
        }

        #region JobCount

        /// <summary>
        /// Passes when at least one job exists; a count of zero gives NoRecordingJob.
        /// </summary>
        public static ValidationCode CheckJobCount(List<ValidationData> checkList)
        {
            if (checkList.Count > 0)
            {
                return ValidationCode.Success;
            }

            return ValidationCode.NoRecordingJob;
        }
        #endregion

        #region PlateID

        /// <summary>
        /// Returns the code of the first job that fails, or Success for an empty list; each
        /// list-level wrapper below follows the same pattern.
        /// </summary>
        public static ValidationCode CheckPlateID(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach(var item in checkList)
            {
                returnCode = CheckPlateID(item);
                if(returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckPlateID(ValidationData checkItem)
        {
            ValidationCode returnCode = ValidationCode.Success;
            // A null or empty plate name is rejected; a name made only of spaces still passes.
            if (string.IsNullOrEmpty(checkItem.Setting.SaveMeasurementDataParameter.PlateName))
            {
                returnCode = ValidationCode.InvalidPlateID;
            }

            return returnCode;
        }

        #endregion

        #region MeasurementProtocol

        public static ValidationCode CheckMeasurementProtocol(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckMeasurementProtocol(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckMeasurementProtocol(ValidationData checkItem)
        {
            ValidationCode returnCode = ValidationCode.Success;
            // A null path or a null protocol object both count as not found.
            if (checkItem.Setting.ProtocolPath == null || checkItem.MeasurementProtocol == null)
            {
                returnCode = ValidationCode.MeasurementProtocolNotFound;
            }

            return returnCode;
        }

        #endregion

        #region Lens

        public static ValidationCode CheckLens(List<ValidationData> checkList, EquipmentProvider equipment)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckLens(item, equipment);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckLens(ValidationData checkItem, EquipmentProvider equipment)
        {
            var returnCode = ValidationCode.Success;
            // Read once per job and scanned again for each lens in the protocol.
            var equipmentLensList = equipment.Config.ObjectiveLenses;
            //使用レンズが装置にセットされているか
            foreach (var item in checkItem.MeasurementProtocol.ImagingProtocol.ObjectiveList)
            {
                // Matches on product name only, so one installed lens with that name satisfies any
                // number of protocol lenses of the same name.
                var findLens = equipmentLensList.Where(equipmentLens => 
                {
                    //自動変更不可能レンズ(通常照明用フィルター）を除く
                    if(!equipmentLens.RevolverPosition.HasValue)
                    {
                        return false;
                    }

                    return equipmentLens.ProductInformation.Name == item.ProductInformation.Name;
                });

                //一本もなければエラー
                if (findLens.Count() == 0)
                {
                    // Stops at the first protocol lens with no match; an empty ObjectiveList
                    // passes.
                    returnCode = ValidationCode.LensNotFound;
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckWaterToDryLens(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckWaterToDryLens(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Compares each lens only with the one just before it in the cumulative list. Example: [X,
        /// X, Y] with X and Y non-NIL and different fails at the third lens; [NIL, X] passes
        /// because a NIL predecessor is never compared.
        /// </summary>
        public static ValidationCode CheckWaterToDryLens(ValidationData item)
        {
            ValidationCode returnCode = ValidationCode.Success;
            //使用レンズの混在不可
            ImmersionType? pastImmersion = null;
            foreach (var lens in item.UsedObjectiveLensList)
            {
                // The first lens only sets pastImmersion.
                if (pastImmersion != null)
                {
                    if (pastImmersion != ImmersionType.NIL &&
                        pastImmersion != lens.Immersion)
                    {
                        returnCode = ValidationCode.WaterToDryLens;
                        break;
                    }
                }

                // Updated even when the lens is NIL, so the next lens is then compared with
                // nothing.
                pastImmersion = lens.Immersion;
            }

            return returnCode;
        }

        #endregion

        #region CheckAnalysisProtocol

        //必須AnalysisProtocoleが存在するか
        //検出観察の場合必ず必要(運用を単一観察にいて検出観察ジョブで登録はお断り)
        //魚眼の場合一つジョブにつき、一つ必須(魚眼 : ただし、隠れ細胞デバック用にジョブ格納する場合は除外してよさそう)
        public static ValidationCode CheckeAvailableAnalysisProtocol(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckeAvailableAnalysisProtocol(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }
        public static ValidationCode CheckeAvailableAnalysisProtocol(ValidationData item)
        {
            ValidationCode returnCode = ValidationCode.Success;
            // Jobs with other purposes need no analysis protocol.
            if (item.MeasurementPurpose != MeasurementPurpose.DetectingObject)
            {
                return returnCode;
            }

            //領域が記録内でFish Eyeを使用していない場合は必須としない(すでにジョブにモデルを保存している）
            var analyzedAreaDataSourceParameter = item.Setting.UpdateProtocolOption.AnalyzedAreaParameter.AnalyzedAreaDataSourceParameter;
            // Any data source other than FishEye passes.
            if (analyzedAreaDataSourceParameter.AnalyzedAreaDataSourceType != Welbetor.LS.ICM.Models.ModelData.Schema.AnalyzedAreaDataSourceType.FishEye)
            {
                return returnCode;
            }

            // When AnalysisProtocol is set the job passes, whatever PostProcess holds.
            if(item.AnalysisProtocol == null && item.PostProcess == null)
            {
                returnCode = ValidationCode.AvailableAnalysisProtocolNotSet;
            }
            else if(item.AnalysisProtocol == null && item.PostProcess != null)
            {
                // Exactly one entry in SendProtocolList passes: 0 gives
                // AvailableAnalysisProtocolNotSet, and 2 or more give
                // TooManyCellPathfinderAnalysis.
                if ((item.PostProcess as CVPPPostProcess).SendProtocolList.Count == 0)
                {
                    returnCode = ValidationCode.AvailableAnalysisProtocolNotSet;
                }
                else if ((item.PostProcess as CVPPPostProcess).SendProtocolList.Count > 1)
                {
                    returnCode = ValidationCode.TooManyCellPathfinderAnalysis;
                }
            }

            return returnCode;
        }

        //検出観察で必須設定が満たされているか
        public static ValidationCode CheckeFeatureSearchForMeasure(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckeFeatureSearchForMeasure(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckeFeatureSearchForMeasure(ValidationData item)
        {
            var returnCode = ValidationCode.Success;
            // Without an analysis protocol there are no feature settings to read, so this check
            // passes and leaves that case to CheckeAvailableAnalysisProtocol.
            if (
                item.MeasurementPurpose != MeasurementPurpose.DetectingObject ||
                item.AnalysisProtocol == null
                )
            {
                return returnCode;
            }
            // Same FishEye gate as in CheckeAvailableAnalysisProtocol; other sources pass.
            var analyzedAreaDataSourceParameter = item.Setting.UpdateProtocolOption.AnalyzedAreaParameter.AnalyzedAreaDataSourceParameter;
            if (analyzedAreaDataSourceParameter.AnalyzedAreaDataSourceType != Welbetor.LS.ICM.Models.ModelData.Schema.AnalyzedAreaDataSourceType.FishEye)
            {
                return returnCode;
            }

            // Its LinkName picks the link whose features are checked.
            var dbParm = analyzedAreaDataSourceParameter.DBDataSourceParameter;
            // GetTargetLinkSetting may return null when the list is empty, and then no nodes are
            // collected.
            Welbetor.LS.PFAnalysis.Model.ObjectLinkSetting link = GetTargetLinkSetting(item.AnalysisProtocol, dbParm);

            // Only the link's one-to-one target nodes are checked for features.
            HashSet<string> oneToOneList = link != null ? GetOneToOneNodeList(link) : new HashSet<string>();

            // SingleOrDefault throws InvalidOperationException if more than one feature setting
            // targets the same link.
            var searchSetting = item.AnalysisProtocol.ImagingAnalysisProtocol.FeatureSettingList
                .SingleOrDefault(setting => (setting.TargetNodeType == Welbetor.LS.PFAnalysis.Model.NodeType.Link && setting.TargetNode == link?.Name));

            //ただし特定条件のみ有効
            bool isNeedCheck = false;
            //Feature設定がない場合や設定を満たさない場合にエラー
            if(searchSetting != null)
            {
                // Succeeds as soon as one node meets CheckUseFeature. Example: with nodes A and B
                // and no MinMaxArea or Center rule in force, A having only Area fails, B having
                // Area and CenterWell passes, so the result is Success.
                foreach(var node in oneToOneList)
                {
                    var infos = searchSetting.FeatureInfoList.Where(feature => feature.TargetObjectName == node);

                    CheckFeatures features = new CheckFeatures()
                    {
                        HasSizeFeature = infos.Any(feature => feature.FeatureType == Welbetor.LS.PFAnalysis.Model.AnalysisFeatureType.Area),
                        HasCenterWellFeature = infos.Any(feature => feature.FeatureType == Welbetor.LS.PFAnalysis.Model.AnalysisFeatureType.CenterWell),
                        HasCenterFeature = infos.Any(feature => feature.FeatureType == Welbetor.LS.PFAnalysis.Model.AnalysisFeatureType.Center),
                        HasMinMaxAreaFeature = infos.Any(feature => feature.FeatureType == Welbetor.LS.PFAnalysis.Model.AnalysisFeatureType.MinMaxArea)
                    };
                    if(CheckUseFeature(item, features))
                    {
                        isNeedCheck = true;
                        break;
                    }
                }

            }

            // Still false when there is no matching feature setting, no one-to-one node, or no
            // node with the required features; all three give RequiredFeatureNotSet.
            if(isNeedCheck == false)
            {
                returnCode = ValidationCode.RequiredFeatureNotSet;
            }
            return returnCode;
        }

        public static Welbetor.LS.PFAnalysis.Model.ObjectLinkSetting GetTargetLinkSetting(Welbetor.LS.PFAnalysis.Model.AnalysisProtocol protocol, Welbetor.LS.ICM.Models.ModelData.Schema.DBDataSourceParameter parameter)
        {
            Welbetor.LS.PFAnalysis.Model.ObjectLinkSetting link = null;
            // A null or empty LinkName skips the name lookup; when several links share the name,
            // the last one wins.
            if (!string.IsNullOrEmpty(parameter.LinkName))
            {
                link = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.LastOrDefault(item => item.Name == parameter.LinkName);
            }
            // Falls back to the last link when the name is unset or unmatched; an empty list
            // leaves null.
            if (link == null)
            {
                link = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.LastOrDefault();
            }

            return link;
        }

        public static HashSet<string> GetOneToOneNodeList(Welbetor.LS.PFAnalysis.Model.ObjectLinkSetting linkSetting)
        {
            HashSet<string> nodeList = new HashSet<string>();
            foreach (var node in linkSetting.GetNodeList())
            {
                if (node.Relationship == Welbetor.LS.PFAnalysis.Model.RelationshipType.OneToOne)
                {
                    // The set drops duplicate target names.
                    nodeList.Add(node.TrgetNode);
                }
            }

            return nodeList;
        }

        public static Welbetor.LS.PFAnalysis.Model.GateInfo GetTargetGateSetting(Welbetor.LS.PFAnalysis.Model.AnalysisProtocol protocol, Welbetor.LS.ICM.Models.ModelData.Schema.DBDataSourceParameter parameter)
        {
            // Only the first gate setting whose target node equals LinkName is used.
            var gateSetting = protocol.ImagingAnalysisProtocol.GateSettingList
                .FirstOrDefault(item => item.TargetNode == parameter.LinkName);
            // Returns null when no setting matches or the setting has no gates.
            if (gateSetting == null || gateSetting.GateInfoList.Count() == 0)
            {
                return null;
            }

            List<(string Node, int Level)> levelList = GetGateLevelList(gateSetting.TargetNode, gateSetting.GateInfoList);
            // Every gate gets a level of 1 or more, so the root at level 0 is never picked; ties
            // at the deepest level go to the last gate in list order.
            var maxLevel = levelList.Max(item => item.Level);
            var targetList = levelList.Last(item => item.Level == maxLevel);

            // SingleOrDefault throws if two gates share that name.
            var result = gateSetting.GateInfoList.SingleOrDefault(item => item.Name == targetList.Node);

            return result;
        }

        /// <summary>
        /// Gives each gate its depth below the root. Example: root R; G1 with parent R gets 1; G2
        /// with parent G1 gets 2; G3 with parent R and calc node G2 gets max(0, 2) + 1 = 3.
        /// </summary>
        internal static List<ValueTuple<string, int>> GetGateLevelList(string root, List<GateInfo> infos)
        {
            var nodeList = new List<(string Node, int Level)>();
            nodeList.Add(new ValueTuple<string, int>(root, 0));

            //上からループ
            infos.ForEach(info =>
            {
                nodeList.Add(new ValueTuple<string, int>(info.Name, GetLevel(info.Name)));
            });

            //対象のノードレベルを検索するローカル関数
            int GetLevel(string node)
            {
                //親ノード
                var parent1 = (infos.Single(item => item.Name == node)).ParentNode;
                //演算ノード(なければnull)
                var parent2 = (infos.SingleOrDefault(item => item.Name == node)).LogicGateParameter?.CalcNode;

                // Without a calc node the level is one below the parent; with one, it is one below
                // whichever input is deeper.
                if (parent2 == null)
                {
                    return nodeList.Single(n => n.Node == parent1).Level + 1;
                }
                else
                {
                    return Math.Max(nodeList.Single(n => n.Node == parent1).Level,
                    nodeList.Single(n => n.Node == parent2).Level) + 1;
                }

            }

            return nodeList;
        }

        private static bool CheckUseFeature(ValidationData data, CheckFeatures features)
        {
            var imaging = data.MeasurementProtocol.ImagingProtocol;
            var measure = data.AnalysisProtocol;
            var analyzedAreaParameter = data.Setting.UpdateProtocolOption.AnalyzedAreaParameter;

            // Area and CenterWell are required in every case.
            bool isCenterWellOk = features.HasSizeFeature && features.HasCenterWellFeature;
            //ただし大物フラグだったら限定
            bool isMinMaxAreaOk = true;
            // For any other AreaDeterminationMethod, MinMaxArea is not required.
            if (analyzedAreaParameter.AreaDeterminationMethod == AreaDeterminationMethod.ObjectCenter)
            {
                // MinMaxArea is required only for object-centre areas with the large-objects flag set.
                isMinMaxAreaOk = analyzedAreaParameter.ObjectCenterParameter.IsLargeObjects ? features.HasMinMaxAreaFeature : true;
            }
            //ただし計測が3D、かつSingleZで計測することがある場合限定
            //ただし重心ズレ補正が無効限定
            bool isCenterOk = true;
            // Center is required only when imaging has more than one Z slice, the analysis Z
            // target is Slice, and the method is ObjectCenter.
            if (imaging.ZSetting.Slices > 1 && measure.ChannelSetting.ZTarget == Welbetor.LS.PFAnalysis.Model.ZTargetEnum.Slice &&
                analyzedAreaParameter.AreaDeterminationMethod == AreaDeterminationMethod.ObjectCenter)
            {
                isCenterOk = features.HasCenterFeature;
            }

            // Example: ObjectCenter, not large objects, 5 slices and Z target Slice, with Area and
            // CenterWell but no Center: isCenterWellOk and isMinMaxAreaOk are true, isCenterOk is
            // false, so the node fails.
            return isCenterWellOk && isMinMaxAreaOk && isCenterOk;
        }

        #endregion



        #region 3D Check

        public static ValidationCode Check3DZRange(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach(var item in checkList)
            {
                returnCode = Check3DZRange(item);
                if(returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode Check3DZRange(ValidationData item)
        {
            ValidationCode returnCode = ValidationCode.Success;
            var imagingProtocol = item.MeasurementProtocol.ImagingProtocol;
            // Runs for every purpose. With one slice or fewer the range is ignored; with several
            // slices the range must be positive, so a range of 0 fails.
            if (imagingProtocol.ZSetting.Slices > 1)
            {
                if (imagingProtocol.ZSetting.Range <= 0m)
                {
                    returnCode = ValidationCode.ZRangeMustBeGreaterThanZero;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckTimelapseSettingSearchForMeasure(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckTimelapseSettingSearchForMeasure(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckTimelapseSettingSearchForMeasure(ValidationData item)
        {
            ValidationCode returnCode = ValidationCode.Success;
            if(item.MeasurementPurpose != MeasurementPurpose.DetectingObject)
            {
                return returnCode;
            }

            var imagingProtocol = item.MeasurementProtocol.ImagingProtocol;
            var timelapseSetting = imagingProtocol.TimelapsSetting;
            // Fast fails outright and Normal fails only with more than one iteration, so Normal
            // with 1 iteration passes; any other select type passes.
            if (timelapseSetting.TimelapseSelectType == Welbetor.LS.ICM.Models.ModelData.Schema.R104.ETimelapseSelectType.Fast)
            {
                returnCode = ValidationCode.ProhibitedFastTimepoint_SearchForMeasure;
            }
            else if(timelapseSetting.TimelapseSelectType == Welbetor.LS.ICM.Models.ModelData.Schema.R104.ETimelapseSelectType.Normal)
            {
                //繰り返し回数が１複数指定の場合
                if (timelapseSetting.Iteration > 1)
                {
                    returnCode = ValidationCode.ProhibitedMultiTimepoint_SearchForMeasure;
                }
            }

            return returnCode;
        }

        //検出観察かつ ImageAFON＋CellPathFinderが問題
        public static ValidationCode CheckImageAFSearchForMeasure(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = CheckImageAFSearchForMeasure(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode CheckImageAFSearchForMeasure(ValidationData item)
        {
            ValidationCode returnCode = ValidationCode.Success;
            if (item.MeasurementPurpose != MeasurementPurpose.DetectingObject ||
                item.AnalysisProtocol == null)
            {
                return returnCode;
            }

            var imagingProtocol = item.MeasurementProtocol.ImagingProtocol;
            var analysisProtocol = item.AnalysisProtocol;
            // All three must hold: more than one Z slice, soft focus enabled, and an analysis Z
            // target of Slice.
            if (imagingProtocol.ZSetting.Slices > 1 &&
                imagingProtocol.FocusSetting.IsSoftFocusEnabled &&
                analysisProtocol.ChannelSetting.ZTarget == Welbetor.LS.PFAnalysis.Model.ZTargetEnum.Slice
                )
            {
                returnCode = ValidationCode.ProhibitedImageAF_SearchForMeasure;
            }

            return returnCode;
        }

        //検出観察かつ 解析Z方向設定の範囲選択で平均値に失敗した場合のみ
        public static ValidationCode Checke3DRangeAnalysisSearchForMeasure(List<ValidationData> checkList)
        {
            ValidationCode returnCode = ValidationCode.Success;
            foreach (var item in checkList)
            {
                returnCode = Checke3DRangeAnalysisSearchForMeasure(item);
                if (returnCode != ValidationCode.Success)
                {
                    break;
                }
            }

            return returnCode;
        }

        public static ValidationCode Checke3DRangeAnalysisSearchForMeasure(ValidationData item)
        {
            ValidationCode returnCode = ValidationCode.Success;
            if (item.MeasurementPurpose != MeasurementPurpose.DetectingObject ||
                item.AnalysisProtocol == null)
            {
                return returnCode;
            }

            var imagingProtocol = item.MeasurementProtocol.ImagingProtocol;
            var analysisProtocol = item.AnalysisProtocol;
            // Fails when a stack of more than one slice is analyzed with Z target Slice and a Z
            // stack target other than All.
            if (imagingProtocol.ZSetting.Slices > 1 &&
                analysisProtocol.ChannelSetting.ZTarget == Welbetor.LS.PFAnalysis.Model.ZTargetEnum.Slice &&
                analysisProtocol.AnalysisRangeSetting.AnalysisZStack.ZStackTarget != ZStackTargetType.All)
            {
                returnCode = ValidationCode.Prohibited3DRangeAnalysis_SearchForMeasure;
            }


            return returnCode;
        }


        #endregion

        /// <summary>
        /// Per-job checks used by ValidateAllError, in the same order as checkListFunc but without
        /// CheckJobCount. The order matters because ValidateAllError stops after
        /// MeasurementProtocolNotFound. Field initializers run before any method, so placing this
        /// after the methods changes nothing.
        /// </summary>
        private List<Func<ValidationData, EquipmentProvider, ValidationCode>> allCheckListFunc = new List<Func<ValidationData, EquipmentProvider, ValidationCode>>()
        {
            (item, equipment) => CheckPlateID(item),
            (item, equipment) => CheckMeasurementProtocol(item),
            (item, equipment) => CheckLens(item, equipment),
            (item, equipment) => CheckWaterToDryLens(item),
            (item, equipment) => CheckeAvailableAnalysisProtocol(item),
            (item, equipment) => CheckeFeatureSearchForMeasure(item),
            (item, equipment) => Check3DZRange(item),
            (item, equipment) => CheckTimelapseSettingSearchForMeasure(item),
        };

    }
}
