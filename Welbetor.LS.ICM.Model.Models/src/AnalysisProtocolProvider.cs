/*
 * Builds default analysis protocols and repairs a measurement protocol's analysis settings when
 * its imaging protocol changes, and wraps one MeasurementProtocol so that edits to it can be
 * applied and announced through events. The static channel helpers sort the enabled channels by
 * number and take the first one whose number is not below the requested one, falling back to the
 * highest. UpdateRefChannel uses that rule to build a map of SRCCH-prefixed names, then rewrites
 * image-type method parameters through it. The instance members read through Source, so
 * SetProtocol must run before any other instance member. Edits to the detect list or link setting
 * prune link nodes that no longer connect, then rebuild the region view list and give new entries
 * free palette colors.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Model.Models.Analysis;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Media;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AnalysisProtocolProvider
    {
        /// <summary>
        /// Null until Source or SetProtocol assigns it; the AnalysisProtocol and GateProtocol
        /// properties dereference it without a check.
        /// </summary>
        MeasurementProtocol source;
        public MeasurementProtocol Source
        {
            get { return source; }
            set { this.source = value; }
        }

        /// <summary>
        /// Pass-throughs with no caching, so reassigning Source changes what these return at once.
        /// </summary>
        public AnalysisProtocol AnalysisProtocol { get { return source.AnalysisProtocol; } }
        public GateAnalysisProtocol GateProtocol { get { return source.GateAnalysisProtocol; } }

        #region static method
        /// <summary>
        /// ObjectDetectSetting に含まれる参照すべき Ch を返す.
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static Channel GetRefChannel(ObjectDetectSetting setting, ImagingProtocol protocol)
        {
            // Overload for callers that only need the channel and not the exact-match flag.
            bool dummy;
            return GetRefChannel(setting, protocol, out dummy);
        }

        /// <summary>
        /// ObjectDetectSetting に含まれる参照すべき Ch を返す.
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static Channel GetRefChannel(ObjectDetectSetting setting, ImagingProtocol protocol, out bool isNotChangeChannel)
        {
            // The flag stays false on null input and on the fallback path, so only a real channel
            // match sets it true.
            isNotChangeChannel = false;
            if (protocol == null || setting == null)
            {
                return null;
            }

            // A copy of the enabled channels sorted ascending by Number, which the scan below
            // depends on.
            var chs = GetCanUseChannel_Base(protocol);

            if (chs.Count == 0)
            {
                return protocol.EnabledChannels.First();
            }

            // Seeded with the lowest channel; the loop always overwrites it, so after the loop it
            // is either the match or the highest channel.
            var ch = chs.First();

            // Returns the first channel whose number is at or above the reference. With enabled
            // {1,3,4}: reference 2 gives 3 (flag false), reference 3 gives 3 (flag true),
            // reference 5 runs off the end and gives 4 (flag false).
            foreach (var c in chs)
            {
                ch = c;
                if (setting.ReferenceChannel <= ch.Number)
                {
                    isNotChangeChannel = (setting.ReferenceChannel == ch.Number);
                    break;
                }
            }
            return ch;
        }

        /// <summary>
        /// 使用可能なチャンネルを返す.
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static List<Channel> GetCanUseChannel(ImagingProtocol protocol)
        {
            if (protocol == null)
            {
                return new List<Channel>();
            }

            var chs = GetCanUseChannel_Base(protocol);

            if (chs.Count == 0)
            {
                return new List<Channel>() { protocol.EnabledChannels.First() };
            }

            return chs;
        }

        /// <summary>
        /// Shared core: enabled channels in ascending number order, or an empty list for a null
        /// protocol.
        /// </summary>
        private static List<Channel> GetCanUseChannel_Base(ImagingProtocol protocol)
        {
            if (protocol == null)
            {
                return new List<Channel>();
            }

            return protocol.EnabledChannels.OrderBy(ch => ch.Number).ToList();
        }

        /// <summary>
        /// ObjectDetect の基準 CH が、使用可能なチャンネルから外れている場合の処理.
        /// </summary>
        /// <param name="protocol">測定プロトコル</param>
        public static void UpdateRefChannel(ref MeasurementProtocol protocol)
        {
            if (protocol == null || protocol.AnalysisProtocol == null)
            {
                return;
            }

            // Maps an old source name (SRCCH prefix plus the old channel number) to the new one;
            // the third loop uses it to rewrite parameter values.
            var chMapper = new Dictionary<string, string>();

            // 基準 Ch を更新、Mapper に登録
            foreach (var setting in protocol.AnalysisProtocol.ObjectDetectSettingList)
            {
                // Called before ReferenceChannel is overwritten below, so the map key uses the old
                // number and the value uses the chosen channel.
                var ch = AnalysisProtocolProvider.GetRefChannel(setting, protocol.ImagingProtocol);
                string referenceStr = AnalysisProtocolNameManager.SRCCH + setting.ReferenceChannel.ToString();
                // Settings that share an old reference resolve to the same channel, because
                // GetRefChannel gives the same answer for the same number and protocol, so keeping
                // the first entry loses nothing.
                if (!chMapper.ContainsKey(referenceStr))
                {
                    chMapper.Add(referenceStr, AnalysisProtocolNameManager.SRCCH + ch.Number.ToString());
                }

                setting.ReferenceChannel = ch.Number;
            }

            // 参照すべき使用可能なチャンネルを取得
            var chs = AnalysisProtocolProvider.GetCanUseChannel(protocol.ImagingProtocol);
            // 参照されているチャンネルを取得し、参照すべきチャンネルに更新
            foreach (var usedCh in AnalysisProtocolValidator.GetAnalysisUsedChannel(protocol.AnalysisProtocol))
            {
                string usedStr = AnalysisProtocolNameManager.SRCCH + usedCh.ToString();
                // Channels already mapped as reference channels are skipped, so a reference
                // mapping is never overwritten.
                if (!chMapper.ContainsKey(usedStr))
                {
                    Channel changeCh = chs.First();
                    // Same nearest-not-lower scan as GetRefChannel: with enabled {2,5}, used
                    // channel 1 maps to 2, 3 maps to 5, and 7 falls back to 5.
                    foreach (var ch in chs)
                    {
                        changeCh = ch;
                        if (usedCh <= changeCh.Number)
                        {
                            break;
                        }
                    }
                    chMapper.Add(usedStr, AnalysisProtocolNameManager.SRCCH + changeCh.Number.ToString());
                }
            }

            // Mapper に登録されたチャンネルパラメータを更新
            foreach (var setting in protocol.AnalysisProtocol.ObjectDetectSettingList)
            {
                // Third pass: rewrites every image parameter that names a source channel, using
                // the map built above.
                foreach (ImagingMethod method in setting.ImagingAlgorithm)
                {
                    // The dictionary indexer has no fallback, so every method name in the
                    // algorithm must be registered in MethodInfoDic.
                    var methodInfo = ImageAnalyzingInformation.MethodInfoDic[method.MethodName];
                    foreach (var param in method.ParameterList)
                    {
                        // Matches the parameter to its definition by name; SingleOrDefault
                        // requires the parameter names in one method's definition to be unique.
                        var info = methodInfo.ParamValueAndInfos.SingleOrDefault((item) => { return item.ParametaName == param.Name; });
                        if (info != null && info.ValueInfo is AnalysisObjectValueInfo
                             && (info.ValueInfo as AnalysisObjectValueInfo).ObjectType == EAnalysisObjectType.Image)
                        {
                            // Image-type parameters are expected to hold string values; only
                            // values with the SRCCH prefix are remapped, and any other object name
                            // is left as it is.
                            var Mapper = param as ValueData<string>;
                            if (Mapper.Value.StartsWith(AnalysisProtocolNameManager.SRCCH))
                            {
                                // The indexer has no fallback, so every prefixed value must
                                // already be a key, either as a reference channel or as a channel
                                // reported by GetAnalysisUsedChannel.
                                Mapper.Value = chMapper[Mapper.Value];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ZTSeries の基準が超えている場合の処理.
        /// </summary>
        /// <param name="protocol"></param>
        public static void UpdateSeriesSetting(ref MeasurementProtocol protocol)
        {
            if (protocol == null || protocol.AnalysisProtocol == null)
            {
                return;
            }

            // Z Series
            bool isChangeNull = false;
            // Keeps only Z indices inside 1..Slices. Intersect yields distinct values in range
            // order, so with Slices = 3 and items {5,2,2} the result is {2}.
            if (protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues != null)
            {
                var zRange = Enumerable.Range(1, protocol.ImagingProtocol.ZSetting.Slices);
                var zItems = protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues;
                protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.SetItemValues(zRange.Intersect(zItems).ToArray());
                // When the stack has a single slice, the trimmed selection is discarded and the
                // series is reset entirely.
                if (zRange.Count() == 1)
                {
                    isChangeNull = true;
                }
            }
            if (isChangeNull)
            {
                protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ResetItems();
            }

            // T Series
            isChangeNull = false;
            if (protocol.AnalysisProtocol.AnalysisSequenceSetting.TSeries.ItemValues != null)
            {
                // Same trimming for time points, bounded by SelectedIteration, but the
                // single-point case clears Items to an empty string and does not call ResetItems.
                var tRange = Enumerable.Range(1, protocol.ImagingProtocol.TimelapsSetting.SelectedIteration);
                var tItems = protocol.AnalysisProtocol.AnalysisSequenceSetting.TSeries.ItemValues;
                protocol.AnalysisProtocol.AnalysisSequenceSetting.TSeries.SetItemValues(tRange.Intersect(tItems).ToArray());
                if (tRange.Count() == 1)
                {
                    isChangeNull = true;
                }
            }
            if (isChangeNull)
            {
                protocol.AnalysisProtocol.AnalysisSequenceSetting.TSeries.Items = string.Empty;
            }
        }

        /// <summary>
        /// 指定したチャンネルを基準とした解析プロトコルを取得する.
        /// 反転なし、Source Ch・Object No には指定した Ch、2値化 Threshold は 150 とした 512x512 の画像を想定したフィルタリングを行う.
        /// Object 名は Object1, Object 2, ..., リンク名は TREE0, TREE1, ..., Feature 名は DetectResult, RawOpticalValueMin, ... を採用する.
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static AnalysisProtocol GetDefaultAnalysisProtocol(int ch)
        {
            // Builds one detect setting, a link tree rooted on it, and a feature set that targets
            // that link tree, so the three parts reference each other by name.
            var protocol = new AnalysisProtocol();

            // OjectDetectSetting
            var objectName = AnalysisProtocolNameManager.GetDetectObjectName(null, null);
            var objectCaption = AnalysisProtocolNameManager.GetDetectObjectCaption(null);
            protocol.ObjectDetectSettingList = new List<ObjectDetectSetting>()
            {
                GetDefaultObjectDetectSetting(objectName, objectCaption, ch),
            };

            // ObjectLinkSetting
            var linkTreeName = AnalysisProtocolNameManager.GetLinkTreeName(null);
            var linkTreeCaption = AnalysisProtocolNameManager.GetLinkTreeCaption(null);
            // The only detect setting becomes the root; no sublinks are added.
            protocol.ObjectLinkSetting = GetDefaultObjectLinkSetting(linkTreeName, linkTreeCaption, protocol.ObjectDetectSettingList.First());

            // FeatureSetting
            protocol.FeatureSetting = GetDefaultFeatureSetting(protocol.ObjectLinkSetting.Name, NodeType.Link);

            return protocol;
        }

        /// <summary>
        /// Four imaging methods are added in this order: MeanImage with maskSize 1, Threshold with
        /// 150, DivideEachRegion with no parameters, and SizeFilter with a range of Min 100 and Max
        /// 2000.
        /// </summary>
        public static ObjectDetectSetting GetDefaultObjectDetectSetting(string objectName, string objectCaption, int ch)
        {
            var maxMinM = new ImagingMethod()
            {
                MethodName = "MeanImage",
                MethodType = AnalysisMethodType.Contrast,
                ParameterList = new List<IValueData>() { new ValueData<double> { Name = "maskSize", Value = 1 } }
            };

            var thresholdM = new ImagingMethod()
            {
                MethodName = "Threshold",
                MethodType = AnalysisMethodType.Binarization,
                ParameterList = new List<IValueData>() { new ValueData<double> { Name = "threshold", Value = 150 } }
            };

            var divideEachRegionM = new ImagingMethod()
            {
                MethodName = "DivideEachRegion",
                MethodType = AnalysisMethodType.Lebel,
                ParameterList = new List<IValueData>()
            };

            var sizeFilter = new ImagingMethod()
            {
                MethodName = "SizeFilter",
                MethodType = AnalysisMethodType.FilterObject,
                ParameterList = new List<IValueData>() {
                        new ValueData<MinMax<decimal>>(){ Name = "range",Value=new MinMax<decimal>(){ Min=100,Max=2000} }
                                   }
            };

            // ReferenceChannel is stored as given and is not checked against any imaging protocol;
            // UpdateRefChannel or CheckRefChannel handle that later.
            var setting = new ObjectDetectSetting()
            {
                Name = objectName,
                ReferenceChannel = ch,
                Caption = objectCaption,
                ImagingAlgorithm = new ImagingAlgorithm()
                {
                    maxMinM,
                    thresholdM,
                    divideEachRegionM,
                    sizeFilter
                }
            };

            return setting;
        }

        public static ObjectLinkSetting GetDefaultObjectLinkSetting(string linkTreeName, string linkTreeCaption, ObjectDetectSetting rootTarget)
        {
            // Only the root is set; the sublink list is left as the ObjectLinkSetting constructor
            // creates it.
            var setting = new ObjectLinkSetting()
            {
                Name = linkTreeName,
                Caption = linkTreeCaption,
                Root = GetDefaultRootLinkSetting(rootTarget)
            };
            return setting;
        }

        public static RootLinkSetting GetDefaultRootLinkSetting(ObjectDetectSetting linkTarget)
        {
            // The root copies the target's name and caption, so it refers to the detect setting by
            // name.
            var setting = new RootLinkSetting()
            {
                Name = linkTarget.Name,
                Caption = linkTarget.Caption
            };
            return setting;
        }

        public static SubLinkSetting GetDefaultSubLinkSetting(string name, ObjectDetectSetting linkTarget)
        {
            // Looks up the registered Link-type method named JoinTouchingObject; SingleOrDefault
            // requires that at most one such definition exists.
            var methodInfoList = ImagingMethodInfoProvider.GetImagingMethodInfoDefines()
                .Where((methodInfo) => methodInfo.MethodType == AnalysisMethodType.Link
                            && methodInfo.MethodName == "JoinTouchingObject");
            // ParentNode is not set here and Relationship defaults to Parent, so callers must
            // attach the sublink to its parent themselves.
            var setting = new SubLinkSetting()
            {
                Name = name,
                LinkNode = linkTarget.Name,
                Caption = linkTarget.Caption,
                ImagingMethod = methodInfoList.SingleOrDefault().ToImagingMethod(),
                Relationship = RelationshipType.Parent
            };
            return setting;
        }

        public static FeatureSetting GetDefaultFeatureSetting(string itemName, NodeType nodeType)
        {
            // Seven features, each typed as double with two decimal places and an empty caption,
            // targeting the named node.
            var setting = new FeatureSetting()
            {
                TargetNode = itemName,
                TargetNodeType = nodeType,
                FeatureList = new List<FeatureInfo>() {
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.DetectResult],DataType = typeof(double).FullName, Caption = "",DecimalPlace=2},
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.RawOpticalValueMin],DataType = typeof(double).FullName,Caption = "",DecimalPlace=2},
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.RawOpticalValueMax],DataType = typeof(double).FullName,Caption = "",DecimalPlace=2},
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.RawOpticalValueMean],DataType = typeof(double).FullName,Caption = "",DecimalPlace=2},
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.RawOpticalValueStdDev],DataType = typeof(double).FullName,Caption = "",DecimalPlace=2},
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.RawOpticalValueMedian],DataType = typeof(double).FullName,Caption = "",DecimalPlace=2},
                    new FeatureInfo(){ FeatureType = FeatureValueType.TypeDic[FeatureValueType.TypeEnum.RawOpticalValueMode],DataType = typeof(double).FullName,Caption = "",DecimalPlace=2}
                }
            };
            return setting;
        }

        public static Dictionary<ObjectDetectSetting, HashSet<Tuple<int, ObjectDetectSetting>>> GetReferanceObjectList(List<ObjectDetectSetting> detectSettingList)
        {
            return AnalysisProtocolValidator.GetReferanceObjectList(detectSettingList);
        }

        public static bool ValidateObjectDetectReference(List<ObjectDetectSetting> detectSettingList, out string message)
        {
            return AnalysisProtocolValidator.ValidateObjectDetectReference(detectSettingList, out message);
        }

        public static Dictionary<ITargetNode, Tuple<bool, bool>> CheckRelationOfTargetNode(ObjectLinkSetting setting)
        {
            // Root and every sublink are collected into one set, so the validator checks the whole
            // tree together.
            HashSet<ITargetNode> nodeSet = new HashSet<ITargetNode>();
            nodeSet.Add(setting.Root);
            foreach (var item in setting.SubLinkList)
            {
                nodeSet.Add(item);
            }
            return AnalysisProtocolValidator.CheckRelationOfTargetNode(nodeSet);
        }

        /// <summary>
        /// GetTargetTableID はLinkTree全てを走査してしまうのでパフォーマンス低下が顕著.
        /// PFAmodelで使う分にはObojectNoからLinkTreeを知ることができるので、
        /// 指定するIDの目標が最初からわかるならLinkTreeを全走査する必要ない.
        /// </summary>
        /// <param name="linkTrees"></param>
        /// <param name="detectObjectName"></param>
        /// <param name="objectNo"></param>
        /// <param name="tagetUniqueID"></param>
        /// <param name="targetObjectID"></param>
        /// <returns></returns>
        public static bool GetTargetTableID(LinkTrees linkTrees, string detectObjectName, int objectNo, ref int tagetUniqueID, ref int targetObjectID)
        {
            if (linkTrees == null)
            {
                return false;
            }

            // detectNameのtreeが存在しなければ終了
            if (!linkTrees.LinkNameToDetectNameDic.ContainsValue(detectObjectName))
            {
                return false;
            }

            // Cannot fail, because ContainsValue has already confirmed that a matching entry
            // exists.
            var linkTreeName = linkTrees.LinkNameToDetectNameDic.Where(item => item.Value == detectObjectName).First().Key;
            var nodePath = linkTrees.NodePath[linkTreeName];
            // Return value: true only when objectNo is a known node in the chosen tree. The ref
            // outputs are written only in that case.
            bool isContain = linkTrees.TreeFromNodeOIDDic[linkTreeName].ContainsKey(objectNo);
            if (linkTrees.TreeFromNodeOIDDic[linkTreeName].ContainsKey(objectNo))
            {
                var linkTree = linkTrees.TreeFromNodeOIDDic[linkTreeName][objectNo];

                // For a Parent relationship, the target is the tree itself, so its own UniqueID
                // and ObjectID are returned.
                if (linkTree.GetNode(nodePath).Relationship == RelationshipType.Parent)
                {
                    tagetUniqueID = linkTree.UniqueID;
                    targetObjectID = linkTree.ObjectID;
                    return isContain;
                }

                // Otherwise objectNo's position in the node's ObjectIndices selects the matching
                // UniqueIndices entry; with ObjectIndices [7,9], UniqueIndices [20,21] and
                // objectNo 9, the index is 1, which gives unique ID 21 and object ID 9.
                var index = linkTree.GetNode(nodePath).ObjectIndices.IndexOf(objectNo);
                tagetUniqueID = linkTree.GetNode(nodePath).UniqueIndices[index];
                targetObjectID = linkTree.GetNode(nodePath).ObjectIndices[index];
            }
            return isContain;
        }

        #endregion static method

        #region method
        /// <summary>
        /// Order matters: Source must be set before the view list is rebuilt, and the view list is
        /// rebuilt before any event fires, so listeners see a consistent state.
        /// </summary>
        public void SetProtocol(MeasurementProtocol source)
        {
            Source = source;
            InitializeRegionViewSettingList();
            UpdateExcuteAnalysisFlagEvent();
            UpdateObjectDetectSettingListEvent();
            UpdateObjectLinkSettingEvent();
            UpdateAnalysisSequenceSettingEvent(false);
        }

        /// <summary>
        /// Each event starts with a no-op handler, so raising it never needs a null check; added
        /// subscribers run after the no-op.
        /// </summary>
        public event Action UpdateExcuteAnalysisFlagEvent = () => { };
        public void UpdateExcuteAnalysis(bool flag)
        {
            // Raises the event only on an actual change, so setting the same value twice notifies
            // once.
            if (AnalysisProtocol.DoAnalyze != flag)
            {
                AnalysisProtocol.DoAnalyze = flag;
                this.UpdateExcuteAnalysisFlagEvent();
            }
        }

        public event Action<bool> UpdateAnalysisSequenceSettingEvent = (bool isChangedOnlySeries) => { };
        public void UpdateUpdateAnalysisSequenceSetting(FiledAnalysisType field, ZTargetType z, string zitems, string titems, bool isChangedOnlySeries = false)
        {
            // The incoming field value is ignored and derived instead: ZT when either item string
            // is non-empty, F when both are null or empty. For example, zitems "1-3" with titems
            // "" gives ZT.
            if (!(string.IsNullOrEmpty(zitems) && string.IsNullOrEmpty(titems)))
            {
                field = FiledAnalysisType.ZT;
            }
            else
            {
                field = FiledAnalysisType.F;
            }
            AnalysisProtocol.AnalysisSequenceSetting.FiledAnalysis = field;
            AnalysisProtocol.AnalysisSequenceSetting.ZTarget = z;
            AnalysisProtocol.AnalysisSequenceSetting.ZSeries.Items = zitems;
            AnalysisProtocol.AnalysisSequenceSetting.TSeries.Items = titems;
            this.UpdateAnalysisSequenceSettingEvent(isChangedOnlySeries);
        }

        public event Action UpdateObjectDetectSettingListEvent = () => { };
        public void UpdateObjectDetectSettingList(List<ObjectDetectSetting> setting)
        {
            // Pruning must run before the view list is rebuilt, because the rebuild keeps only
            // detect settings that are still linked.
            AnalysisProtocol.ObjectDetectSettingList = setting;
            var result = RemoveNonConnectLinkSetting();
            InitializeRegionViewSettingList();

            UpdateObjectDetectSettingListEvent();
            // The link event is raised only when pruning actually changed the link setting.
            if (result)
            {
                UpdateObjectLinkSettingEvent();
            }
        }

        public event Action UpdateObjectLinkSettingEvent = () => { };
        public void UpdateObjectLinkSetting(ObjectLinkSetting linkSetting)
        {
            this.AnalysisProtocol.ObjectLinkSetting = linkSetting;
            // Features always follow the new link tree, which requires FeatureSetting to be
            // non-null.
            AnalysisProtocol.FeatureSetting.TargetNode = linkSetting.Name;
            AnalysisProtocol.FeatureSetting.TargetNodeType = NodeType.Link;
            InitializeRegionViewSettingList();
            UpdateObjectLinkSettingEvent();
        }

        /// <summary>
        /// Returns true when the link setting changed: it was nulled, its root was reset, or one or
        /// more sublinks were removed.
        /// </summary>
        private bool RemoveNonConnectLinkSetting()
        {
            if (AnalysisProtocol == null || AnalysisProtocol.ObjectDetectSettingList == null || AnalysisProtocol.ObjectLinkSetting == null)
            {
                return false;
            }

            if (AnalysisProtocol.ObjectDetectSettingList.Count == 0)
            {
                // With no detect settings nothing can be linked, so the whole link setting is
                // dropped.
                AnalysisProtocol.ObjectLinkSetting = null;
                return true;
            }

            bool isRemoved = false;
            // ObjectDetectSettingList が変更された場合、リンクされている Node かどうかを確認
            // Root が無かった場合は、Linkﾙｰﾙを初期化し、SubLink を削除
            // SubLink が無かった場合は、その SubLink を削除
            // SubLink の子リンクリストを末端まで SubLink を削除
            var nodeList = AnalysisProtocol.ObjectDetectSettingList;
            var linkSetting = AnalysisProtocol.ObjectLinkSetting;
            // SingleOrDefault requires detect setting names to be unique; if the root's node is
            // gone, the root is reset to the first detect setting and every sublink is cleared.
            if (nodeList.SingleOrDefault(setting => setting.Name == linkSetting.Root.TrgetNode) == null)
            {
                linkSetting.Root = AnalysisProtocolProvider.GetDefaultRootLinkSetting(nodeList.First());
                linkSetting.SubLinkList.Clear();
                isRemoved = true;
            }
            else
            {
                var delSubList = new HashSet<SubLinkSetting>();
                foreach (var subNode in linkSetting.SubLinkList)
                {
                    if (nodeList.SingleOrDefault(setting => setting.Name == subNode.TrgetNode) == null)
                    {
                        delSubList.Add(subNode);
                    }
                }

                isRemoved = (delSubList.Count > 0);

                // Worklist removal: each removed sublink queues the sublinks whose ParentNode is
                // its name. If A's node is missing, B's parent is A and C's parent is B, then A, B
                // and C are removed in turn.
                while (delSubList.Count > 0)
                {
                    var removeTarget = delSubList.First();
                    linkSetting.SubLinkList.Remove(removeTarget);

                    // Iterates the sublink list without changing it; the HashSet ignores a child
                    // that is already queued.
                    foreach (var node in linkSetting.SubLinkList)
                    {
                        if (removeTarget.Name == node.ParentNode)
                        {
                            delSubList.Add(node);
                        }
                    }
                    delSubList.Remove(removeTarget);
                }
            }

            return isRemoved;
        }

        /// <summary>
        /// Returns false when any detect setting's reference channel is not exactly an enabled
        /// channel, stopping at the first one. It also returns false when AnalysisProtocol is null,
        /// and returns true for an empty list.
        /// </summary>
        public bool CheckRefChannel()
        {
            if (AnalysisProtocol == null)
            {
                return false;
            }

            var isEnabled = true;
            foreach (var setting in AnalysisProtocol.ObjectDetectSettingList)
            {
                // GetRefChannel also reports false for a null imaging protocol, so a missing
                // imaging protocol counts as not enabled.
                AnalysisProtocolProvider.GetRefChannel(setting, Source.ImagingProtocol, out isEnabled);
                if (!isEnabled)
                {
                    break;
                }
            }
            return isEnabled;
        }

        public List<string> GetLinkedObjectDetectList()
        {
            // ObjectDetectSettings のうち、ObjectLink に登録されているもののみを返す.

            var objectList = new List<string>();
            if (AnalysisProtocol == null)
            {
                return objectList;
            }

            var linkedName = new HashSet<string>();
            // Without a link setting, the set stays empty and the result is empty.
            if (AnalysisProtocol.ObjectLinkSetting != null)
            {
                linkedName.Add(AnalysisProtocol.ObjectLinkSetting.Root.TrgetNode);
                foreach (var subLink in AnalysisProtocol.ObjectLinkSetting.SubLinkList)
                {
                    linkedName.Add(subLink.TrgetNode);
                }
            }

            // Names are returned in detect-list order, not link-tree order.
            foreach (var objSetting in this.AnalysisProtocol.ObjectDetectSettingList)
            {
                if (linkedName.Contains(objSetting.Name))
                {
                    objectList.Add(objSetting.Name);
                }
            }
            return objectList;
        }

        /// <summary>
        /// 全項目基本紐付けが解析手法デフォルト.
        /// Object 名は ObjectDetectSettingList の Count、リンク名は ObjectLinkSetting.SubLinkList の Count を利用.
        /// 二値化閾値は 150 .
        /// </summary>
        /// <param name="objectCaption"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public ObjectDetectSetting GetDefaultObjectDetectSetting(string objectCaption, int ch)
        {
            // The instance overload derives the object name from the current protocol, so each
            // call can yield a different name as the list grows.
            return GetDefaultObjectDetectSetting(AnalysisProtocolNameManager.GetDetectObjectName(AnalysisProtocol, null), objectCaption, ch);
        }

        public SubLinkSetting GetDefaultSubLinkSetting(ObjectDetectSetting linkTarget)
        {
            // The sublink name is likewise derived from the current protocol.
            return GetDefaultSubLinkSetting(AnalysisProtocolNameManager.GetLinkName(AnalysisProtocol), linkTarget);
        }

        public void InitializeRegionViewSettingList()
        {
            if (AnalysisProtocol == null || AnalysisProtocol.ObjectDetectSettingList == null)
            {
                // 何かの理由で画像出力設定が行われていない場合は初期化しない.
                return;
            }

            // The value records whether the view entry was newly created, which tells
            // SetRegionViewColor which entries need a color.
            var newViewSetting = new Dictionary<RegionViewSetting, bool>();
            var linkNode = GetLinkedObjectDetectList();
            var linkSetting = AnalysisProtocol.ObjectLinkSetting;
            var name2Settting = new Dictionary<string, RegionViewSetting>();

            foreach (var viewSetting in AnalysisProtocol.ViewSetting.RegionViewSettingList)
            {
                // Add throws on duplicate names, so view setting names must be unique.
                name2Settting.Add(viewSetting.Name, viewSetting);
            }

            foreach (var objectSetting in AnalysisProtocol.ObjectDetectSettingList)
            {
                // With no link setting, every detect setting gets a view; otherwise only linked
                // ones do. Views for dropped or unlinked objects are not carried over.
                if ((linkSetting == null) || (linkNode.Contains(objectSetting.Name)))
                {
                    bool isAdded = !name2Settting.ContainsKey(objectSetting.Name);
                    // An existing entry is reused, keeping its color; only the caption is
                    // refreshed from the detect setting.
                    var viewSetting = isAdded ? new RegionViewSetting() { Name = objectSetting.Name } :
                                                        name2Settting[objectSetting.Name];
                    viewSetting.Caption = objectSetting.Caption;
                    newViewSetting.Add(viewSetting, isAdded);
                }
            }

            SetRegionViewColor(ref newViewSetting);

            AnalysisProtocol.ViewSetting.RegionViewSettingList = newViewSetting.Keys.ToList();
        }

        /// <summary>
        /// First removes the colors held by kept entries from the palette, then gives new entries
        /// the remaining colors in turn. If kept entries use DeepSkyBlue and Orange, two new
        /// entries get GreenYellow and Plum.
        /// </summary>
        private void SetRegionViewColor(ref Dictionary<RegionViewSetting, bool> viewSetting)
        {
            var colors = new List<Color>()
            {
                Colors.DeepSkyBlue,
                Colors.GreenYellow,
                Colors.Orange,
                Colors.Plum,
                Colors.Aquamarine,
                Colors.Lime,
                Colors.LightPink,
                Colors.DarkOrchid
            };

            foreach (var item in viewSetting)
            {
                if (item.Value == false)
                {
                    colors.Remove(item.Key.SingleColor);
                }
            }
            int index = 0;
            foreach (var item in viewSetting)
            {
                if (item.Value == true)
                {
                    // The modulo wraps around when there are more new entries than free colors;
                    // when every palette color is taken, Blue is used.
                    item.Key.SingleColor = colors.Count > 0 ? colors[index % colors.Count] : Colors.Blue;
                    index++;
                }
            }
        }

        public List<RegionViewSetting> GetRegionViewSettingList()
        {
            if (AnalysisProtocol == null || AnalysisProtocol.ObjectDetectSettingList == null)
            {
                return new List<RegionViewSetting>();
            }
            // Returns the protocol's own list, so changes made by callers affect the protocol
            // directly.
            return AnalysisProtocol.ViewSetting.RegionViewSettingList;
        }
        #endregion method
    }
}
