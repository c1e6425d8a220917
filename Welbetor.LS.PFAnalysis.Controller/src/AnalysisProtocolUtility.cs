/*
 * Keeps an analysis protocol consistent with the measurement data it will run on and with edits
 * made to any one of its sections, and also exposes thin static wrappers over the validator and
 * feature utilities. UpdateProtocol and the UpdateProtocolIn... entry points clone the protocol
 * and then run a chosen subset of steps in a fixed order: analysis range, channel setting, range
 * adjustments from the channel, the imaging sections (detect, link, feature, gate, tracking),
 * post-process and pre-process, each step reading what the earlier ones wrote. Channel renumbering
 * travels as a map from each channel the analysis uses to its replacement; GetChUpdateDic builds
 * it and it is applied to detect references, image parameters, feature channels, deep-image gates
 * and pre-process inputs. Each entry point ends by comparing the serialized sections of two
 * protocols to build a message naming what changed.
 */
using System.Text;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Controller
{
    using Welbetor.LS.PFAnalysis.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welbetor.LS.PFAnalysis.ImageAnalyzing;
    using Welbetor.LS.PFData.MetaData;
    using Welbetor.LS.PFData.MetaData.Ex;
    using Welbetor.LS.PFAnalysis.DBManager;
    using Welbetor.LS.PF.ModelCommon;
    using Channel = Welbetor.LS.PFData.MetaData.Channel;
    using ModelChannel = Welbetor.LS.PFAnalysis.Model.Channel;
    using GateInfo = Welbetor.LS.PFAnalysis.Model.GateInfo;

    /// <summary>
    /// This class is responsible for protocol processing.
    /// </summary>
    public class AnalysisProtocolUtility
    {
        /// <summary>
        /// Kinds of protocol change.
        /// </summary>
        public enum ProtocolChange
        {
            /// <summary>
            /// The numeric values double as indexes into the array CheckProtocols returns, whose
            /// length is the number of names here, so they must stay consecutive from 0; a new
            /// member also needs its own assignment in CheckProtocols, or its slot stays false.
            /// </summary>
            Range = 0,
            Channel = 1,
            Detect = 2,
            Link = 3,
            Tracking = 4,
            Feature = 5,
            Gate = 6,
            PostProcess = 7,
        }

        #region static method with analysis libarary

        /// <summary>
        /// Gets the analysis used channel.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns></returns>
        public static HashSet<int> GetAnalysisUsedChannel(AnalysisProtocol protocol)
        {
            // GetChUpdateDic relies on this set to decide which channel numbers get an entry in
            // the channel map.
            return AnalysisProtocolValidator.GetAnalysisUsedChannel(protocol);
        }

        /// <summary>
        /// Validates the object detect reference.
        /// </summary>
        /// <param name="detectSettingList">The detect setting list.</param>
        /// <param name="message">The message.</param>
        /// <param name="refObjectDic">The reference object dictionary.</param>
        /// <returns></returns>
        public static bool ValidateObjectDetectReference(List<ObjectDetectSetting> detectSettingList, out string message, out Dictionary<ObjectDetectSetting, ObjectDetectReference> refObjectDic)
        {
            return AnalysisProtocolValidator.ValidateObjectDetectReference(detectSettingList, out message, out refObjectDic);
        }

        /// <summary>
        /// Checks the relation of target node.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="linkSettingList">The link setting list.</param>
        /// <returns></returns>
        public static Dictionary<ITargetNode, LinkValidationResult> CheckRelationOfTargetNode(ObjectLinkSetting setting, ObjectLinkSettingList linkSettingList)
        {
            // The set gathers the root node and every sub-node of the link, so the validator
            // checks the whole tree under the link's own name; nodes that are equal under their
            // Equals are held once.
            HashSet<ITargetNode> nodeList = new HashSet<ITargetNode>();
            nodeList.Add(setting.RootLinkSetting);
            foreach (var node in setting.SubLinkSettingList)
            {
                nodeList.Add(node);
            }

            return AnalysisProtocolValidator.CheckRelationOfTargetNode(setting.Name, nodeList, linkSettingList);
        }

        /// <summary>
        /// Validates the user expression.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        public static bool ValidateUserExpression(ExpressionFeatureInfo info, out Exception exception)
        {
            return AnalysisProtocolValidator.ValidateUserExpression(info, out exception);
        }


        /// <summary>
        /// Gets the name of the mask size parameter of the texture feature.
        /// </summary>
        public static string TextureFeatureParameter_MaskSize
        {
            get { return "maskSize"; }
        }

        /// <summary>
        /// Gets the calculate feature dic.
        /// </summary>
        /// <value>
        /// The calculate feature dic.
        /// </value>
        public static Dictionary<Tuple<string, bool>, Dictionary<AnalysisFeatureType, FeatureInfo>> CalculateFeatureDic
        {
            // Returns the FeatureUtility dictionary instance itself, not a copy, so a change made
            // by one caller is seen by every other user, including GroupingOutputFeatureInfoList,
            // which builds its output groups from the same dictionary.
            get { return FeatureUtility.calculateFeatureDic; }
        }

        /// <summary>
        /// Gets the calculate group function of feature list.
        /// </summary>
        /// <value>
        /// The calculate group function of feature list.
        /// </value>
        public static List<GroupFunctionType> CalculateGroupFunctionOfFeatureList
        {
            // Like CalculateFeatureDic, this hands out the shared list held by FeatureUtility
            // rather than a copy.
            get { return FeatureUtility.calculateGroupFunctionOfFeatureList; }
        }

        /// <summary>
        /// Gets the well statistics group function list.
        /// </summary>
        /// <value>
        /// The well statistics group function list.
        /// </value>
        public static List<GroupFunctionType> WellStatisticsGroupFunctionList
        {
            get { return FeatureUtility.wellStatisticsGroupFunctionList; }
        }


        /// <summary>
        /// Gets the changed feature information dic.
        /// </summary>
        /// <value>
        /// The changed feature information dic.
        /// </value>
        public static Dictionary<AnalysisFeatureType, AnalysisFeatureType> OutputFeatureTypeToBaseFeatureTypeDic
        {
            // Also the shared FeatureUtility dictionary, returned by reference.
            get { return FeatureUtility.outputFeatureTypeToBaseFeatureTypeDic; }
        }

        /// <summary>
        /// Gets the feature information change item dic.
        /// </summary>
        /// <value>
        /// The feature information change item dic.
        /// </value>
        public static Dictionary<AnalysisFeatureType, Tuple<List<AnalysisFeatureType>, List<AnalysisFeatureType>>> FeatureInfoChangeItemDic
        {
            // Unlike the neighbouring properties, each read calls
            // FeatureUtility.ChangeOutputFeatureInfo again instead of returning a stored field.
            get { return FeatureUtility.ChangeOutputFeatureInfo(); }
        }

        /// <summary>
        /// Gets the object tables.
        /// </summary>
        /// <param name="linkSetting">The link setting.</param>
        /// <param name="detectList">The detect list.</param>
        /// <returns></returns>
        public static List<TableInfo> GetObjectTables(ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList)
        {
            return FeatureUtility.GetObjectTables(linkSetting, detectList);
        }

        /// <summary>
        /// Gets the object tables.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns></returns>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(AnalysisProtocol protocol)
        {
            return FeatureUtility.GetObjectTables(protocol);
        }

        /// <summary>
        /// Gets the object tables.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns></returns>
        public static Dictionary<TableInfo, List<Tuple<IFeatureInfo, ColumnInfo>>> GetObjectTablesPairs(AnalysisProtocol protocol)
        {
            // Pairs each feature with its column, where the GetObjectTables overload above returns
            // only the features per table.
            return FeatureUtility.GetObjectTablesPairs(protocol);
        }

        /// <summary>
        /// Gets the information of all the feature caption.
        /// </summary>
        /// <returns></returns>
        public static HashSet<string> GetAllFeatureCaptionList()
        {
            return FeatureUtility.GetAllFeatureCaptionList();
        }

        /// <summary>
        /// Gets the expression caption from user expression.
        /// </summary>
        /// <param name="featureInfo">The feature information.</param>
        /// <param name="nameToCaptionDic">The name to caption dic.</param>
        /// <returns></returns>
        public static string GetExpressionCaptionFromUserExpression(ExpressionFeatureInfo featureInfo, Dictionary<string, string> nameToCaptionDic)
        {
            // The caption text is built by ExpressionFeatureCalculator from the given
            // name-to-caption map, such as the one GetNameToCaptionDicForExpression builds.
            return ExpressionFeatureCalculator.GetExpressionCaption(featureInfo, nameToCaptionDic);
        }

        /// <summary>
        /// Gets the expression and parameter from caption.
        /// </summary>
        /// <param name="featureInfo">The feature information.</param>
        /// <param name="captionToFeatureInfoList">The caption to feature information list.</param>
        /// <returns></returns>
        public static Tuple<string, List<FeatureInfo>> GetExpressionAndParameterFromCaption(ExpressionFeatureInfo featureInfo, List<Tuple<string, FeatureInfo>> captionToFeatureInfoList)
        {
            return ExpressionFeatureCalculator.GetExpressionAndParameterFromCaption(featureInfo, captionToFeatureInfoList);
        }

        /// <summary>
        /// Gets the object name to caption dic.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetObjectNameToCaptionDic(ObjectDetectSettingList list)
        {
            // Detect names become keys through Add, so two detect settings with the same Name make
            // this throw ArgumentException; captions may repeat freely.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (ObjectDetectSetting setting in list)
            {
                dic.Add(setting.Name, setting.Caption);
            }

            return dic;
        }

        #endregion

        #region Channel

        #region Method about protocol object

        /// <summary>
        /// Gets the ref channel.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="protocol">The protocol.</param>
        /// <param name="metaChList">The meta channel list.</param>
        /// <returns></returns>
        public static AnalysisChannel GetRefChannel(ObjectDetectSetting setting, AnalysisProtocol protocol, List<Channel> metaChList)
        {
            // Overload that discards whether the detect's reference channel matched a channel
            // number exactly.
            bool isNotChangeChannel;
            return GetRefChannel(setting, protocol, metaChList, out isNotChangeChannel);
        }

        /// <summary>
        /// Gets the ref channel.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="protocol">The protocol.</param>
        /// <param name="metaChList">The meta channel list.</param>
        /// <param name="isNotChangeChannel">if set to <c>true</c> [is not change channel].</param>
        /// <returns></returns>
        public static AnalysisChannel GetRefChannel(ObjectDetectSetting setting, AnalysisProtocol protocol, List<Channel> metaChList, out bool isNotChangeChannel)
        {
            // Set before the null check so the out value is defined on every return path.
            isNotChangeChannel = false;
            if (protocol == null || setting == null)
            {
                return null;
            }

            // virtual channel List
            List<AnalysisChannel> vChList = GetCanUseChannel(protocol, metaChList);

            // Seeding with First means the channel setting must hold at least one channel; with
            // none, First throws InvalidOperationException before the scan starts.
            AnalysisChannel refChannel = vChList.First();
            // Picks the first channel, in ascending Number order, whose Number is at least
            // ReferenceChannel; if none is, the last channel remains. With numbers 1, 2 and 4:
            // reference 2 gives channel 2 with the flag true, reference 3 gives channel 4 with the
            // flag false, and reference 5 gives channel 4, also with the flag false.
            foreach (var vCh in vChList)
            {
                refChannel = vCh;
                if (setting.ReferenceChannel <= refChannel.VirtualCh.Number)
                {
                    isNotChangeChannel = (setting.ReferenceChannel == refChannel.VirtualCh.Number);
                    break;
                }
            }

            return refChannel;
        }


        /// <summary>
        /// Gets the can use channel.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="metaChList">The meta channel list.</param>
        /// <returns></returns>
        public static List<AnalysisChannel> GetCanUseChannel(AnalysisProtocol protocol, List<Channel> metaChList)
        {
            // A null protocol or a null metadata channel list gives an empty list rather than an
            // exception.
            if (protocol == null || metaChList == null)
            {
                return new List<AnalysisChannel>();
            }

            List<AnalysisChannel> result = new List<AnalysisChannel>();

            // Ordering by Number is what lets both GetRefChannel overloads treat the list as
            // ascending and stop at the first channel at or above the wanted number.
            foreach (ModelChannel virCh in protocol.ChannelSetting.OrderBy(ch => ch.Number))
            {
                // MetaCh is null when no metadata channel has the referenced index;
                // SingleOrDefault throws if two metadata channels share that index.
                Channel metaCh = metaChList.SingleOrDefault(item => item.Index == virCh.ReferenceChannel);
                var analysisCh = new AnalysisChannel
                {
                    VirtualCh = virCh,
                    MetaCh = metaCh
                };
                result.Add(analysisCh);
            }

            return result;
        }

        #endregion

        #region Method about target

        /// <summary>
        /// Gets the linked object detect list.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns></returns>
        public static List<string> GetLinkedObjectDetectList(ImagingAnalysisProtocol protocol)
        {
            // The result keeps the order of the detect list, not of the links, with one entry per
            // detect setting whose name any link node targets.
            List<string> linkedList = new List<string>();

            if (protocol == null)
            {
                return linkedList;
            }

            // Holds the target detect name of every root and sub-node across all links, so each
            // detect needs a single set lookup.
            var linkList = new HashSet<string>();
            // A null link list leaves the set empty, so the result is then empty too; the detect
            // list, by contrast, is read without a null check and must be set.
            if (protocol.ObjectLinkSettingList != null)
            {
                foreach (var link in protocol.ObjectLinkSettingList)
                {
                    linkList.Add(link.RootLinkSetting.TrgetNode);
                    foreach (var node in link.SubLinkSettingList)
                    {
                        linkList.Add(node.TrgetNode);
                    }
                }
            }

            foreach (var detect in protocol.ObjectDetectSettingList)
            {
                if (linkList.Contains(detect.Name))
                {
                    linkedList.Add(detect.Name);
                }
            }

            return linkedList;
        }

        /// <summary>
        /// Gets the link name to caption dic.
        /// </summary>
        /// <param name="linkSetting">The link setting.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetLinkNameToCaptionDic(ObjectLinkSetting linkSetting)
        {
            // Keys are the link's own name, its root node name and each sub-node name, all added
            // with Add, so any repeat among them throws ArgumentException.
            var dic = new Dictionary<string, string>();
            dic.Add(linkSetting.Name, linkSetting.Caption);
            dic.Add(linkSetting.RootLinkSetting.Name, linkSetting.RootLinkSetting.Caption);
            foreach (var node in linkSetting.SubLinkSettingList)
            {
                dic.Add(node.Name, node.Caption);
            }

            return dic;
        }

        /// <summary>
        /// Gets the name to caption dic for expression.
        /// </summary>
        /// <param name="linkSetting">The link setting.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetNameToCaptionDicForExpression(ObjectLinkSetting linkSetting)
        {
            // Unlike GetLinkNameToCaptionDic, the link's own name is left out; only node names,
            // and for one-to-many nodes their target names, are available to expression captions.
            var dic = new Dictionary<string, string>();
            dic.Add(linkSetting.RootLinkSetting.Name, linkSetting.RootLinkSetting.Caption);
            foreach (var node in linkSetting.SubLinkSettingList)
            {
                dic.Add(node.Name, node.Caption);

                // One-to-many (child) nodes also expose their target detect name. Its caption is left null
                // unless a node of that name supplies one.
                if (node.Relationship == RelationshipType.OneToMany && !dic.ContainsKey(node.TrgetNode))
                {
                    dic.Add(node.TrgetNode, null);
                }
            }

            return dic;
        }

        /// <summary>
        /// Gets the tracking setting and target caption list.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns></returns>
        public static List<Tuple<ObjectTrackingSetting, string>> GetTrackingSettingAndTargetCaptionList(AnalysisProtocol protocol)
        {
            // Returns null, not an empty list, when the tracking list is null, so callers must
            // handle both; the protocol and its ImagingAnalysisProtocol must be non-null.
            List<Tuple<ObjectTrackingSetting, string>> trackingCaptionList = new List<Tuple<ObjectTrackingSetting, string>>();
            if (protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList == null)
            {
                return null;
            }

            ObjectDetectSettingList detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            ObjectLinkSettingList linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            foreach (ObjectTrackingSetting setting in protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList)
            {
                string targetCaption = null;
                // Single-type settings take the caption of the detect setting with the same name;
                // every other case, including a Single type when the detect list is null, looks
                // the name up among the links.
                if (setting.TargetNodeType == NodeType.Single && detectList != null)
                {
                    var detect = detectList.SingleOrDefault(item => item.Name == setting.TargetNode);
                    if (detect != null)
                    {
                        targetCaption = detect.Caption;
                    }
                }
                else if (linkList != null)
                {
                    var link = linkList.SingleOrDefault(item => item.Name == setting.TargetNode);
                    if (link != null)
                    {
                        targetCaption = link.Caption;
                    }
                }

                // Each tracking setting gets exactly one entry, in list order, with a null caption
                // when nothing matched; SingleOrDefault throws if two detects or two links share
                // the name.
                trackingCaptionList.Add(new Tuple<ObjectTrackingSetting, string>(setting, targetCaption));
            }

            return trackingCaptionList;
        }

        #endregion

        #region Method about feature information

        /// <summary>
        /// Gets the ref channel.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="protocol">The protocol.</param>
        /// <param name="metaChList">The meta ch list.</param>
        /// <returns></returns>
        public static AnalysisChannel GetRefChannel(FeatureInfo info, AnalysisProtocol protocol, List<Channel> metaChList)
        {
            // A null TargetChannel returns null, so a feature without a channel has no reference
            // channel.
            if (protocol == null || info == null || info.TargetChannel == null)
            {
                return null;
            }

            // virtual channel List
            List<AnalysisChannel> vChList = GetCanUseChannel(protocol, metaChList);

            // Same ascending scan as the detect overload: with channel numbers 1, 3 and 5, a
            // TargetChannel of 4 yields channel 5, and 7 also yields channel 5 as the last one;
            // First needs at least one channel.
            AnalysisChannel refChannel = vChList.First();
            foreach (var vCh in vChList)
            {
                refChannel = vCh;
                if (info.TargetChannel <= refChannel.VirtualCh.Number)
                {
                    break;
                }
            }

            return refChannel;
        }

        #endregion
        #endregion

        #region Protocol Update

        /// <summary>
        /// Updates the protocol.
        /// </summary>
        /// <param name="newProtocol">The new protocol.</param>
        /// <param name="oldProtocol">The old protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="exMetaData">The ex meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static AnalysisProtocol UpdateProtocol(AnalysisProtocol newProtocol, AnalysisProtocol oldProtocol, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock measurementBlock, out string message)
        {
            // Every later step writes into this clone; newProtocol is still read below for the F
            // and Z target comparisons and as the pre-update side of the change message.
            AnalysisProtocol updatedProtocol = (AnalysisProtocol)newProtocol.Clone();
            // update analysis range
            updatedProtocol.AnalysisRangeSetting = UpdateAnalysisRangeSetting(updatedProtocol, oldProtocol, metaData, measurementBlock);
            // update channel setting
            updatedProtocol.ChannelSetting = UpdateChannelSetting(updatedProtocol, oldProtocol, metaData, exMetaData, measurementBlock);
            // Compares the F target requested in newProtocol with the old one, not the value
            // UpdateChannelSetting stored; oldProtocol.ChannelSetting must be non-null whenever
            // newProtocol's is.
            bool isChangeFTarget = newProtocol.ChannelSetting != null && newProtocol.ChannelSetting.FTarget != oldProtocol.ChannelSetting.FTarget;
            // Runs after UpdateChannelSetting because it reads the updated ZTarget, which is
            // forced to 2D for non-Z blocks.
            updatedProtocol.AnalysisRangeSetting = UpdateAnalysisRangeSettingFromChannel(updatedProtocol, metaData, measurementBlock, isChangeFTarget);

            // update imaging analysis
            bool isChangeZtarget = newProtocol.ChannelSetting != null && newProtocol.ChannelSetting.ZTarget != oldProtocol.ChannelSetting.ZTarget;
            // The Z change flag is passed as updateExpressionCaption, so expression captions are
            // rebuilt only when the Z target changed; all five imaging sections are reconciled
            // because no exclude flag is set.
            updatedProtocol.ImagingAnalysisProtocol = UpdateImagingAnalysisProtocol(updatedProtocol, metaData, measurementBlock, isChangeZtarget);

            // update nodatavalue output Feature
            if (updatedProtocol.PostProcessList == null)
            {
                // Generating a default list first means UpdatePostProcessList, which returns null
                // for a null list, gets a list to rebuild here; the default is made from the
                // already updated channel and imaging sections.
                updatedProtocol.PostProcessList = DefaultProtocolCreator.GenDefaultOutputFeatureSettingList(updatedProtocol);
            }

            // update post process
            updatedProtocol.PostProcessList = UpdatePostProcessList(updatedProtocol, metaData, measurementBlock);

            // update preprocess
            updatedProtocol.PreProcessList = UpdatePreprocessList(updatedProtocol, measurementBlock, isChangeZtarget, isChangeFTarget);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the measurement data.";
            // The updated clone is compared with the caller's newProtocol; the message is empty
            // when no compared section differs.
            message = CreateChangeProtocolMessage(newProtocol, updatedProtocol, messageBeforeDetail);
            return updatedProtocol;
        }

        /// <summary>
        /// Updates the protocol in channel.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="isChangeZtarget">if set to <c>true</c> [is change ztarget].</param>
        /// <param name="isChangeFTarget">if set to <c>true</c> [is change f target].</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInChannel(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, bool isChangeZtarget, bool isChangeFTarget, out string message)
        {
            // The snapshot is taken before any change; the range and imaging steps read it, while
            // the post- and pre-process steps read targetProtocol after those two sections have
            // been replaced, so the order of these four lines matters.
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            targetProtocol.AnalysisRangeSetting = UpdateAnalysisRangeSettingFromChannel(beforeUpdateProtocol, metaData, measurementBlock, isChangeFTarget);
            targetProtocol.ImagingAnalysisProtocol = UpdateImagingAnalysisProtocol(beforeUpdateProtocol, metaData, measurementBlock, isChangeZtarget);
            // Output features are rebuilt from the feature settings the imaging step has just
            // written.
            targetProtocol.PostProcessList = UpdatePostProcessList(targetProtocol, metaData, measurementBlock);
            // Reads the updated analysis range, which it copies into deep-image response groups
            // when the Z or F target changed.
            targetProtocol.PreProcessList = UpdatePreprocessList(targetProtocol, measurementBlock, isChangeZtarget, isChangeFTarget);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the channel.";
            // The protocol before the update is passed as the "new" side and the updated one
            // second, so a preprocess list dropped by the update is reported.
            message = CreateChangeProtocolMessage(beforeUpdateProtocol, targetProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in object detect.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInObjectDetect(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // Detect settings are taken as edited, since excludeDetect is true, while links,
            // features, gates and tracking are brought in line with them and expression captions
            // are rebuilt.
            targetProtocol.ImagingAnalysisProtocol = UpdateImagingAnalysisProtocol(beforeUpdateProtocol, metaData, measurementBlock, true, true);

            targetProtocol.PostProcessList = UpdatePostProcessList(targetProtocol, metaData, measurementBlock);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the detect setting.";
            // Here the updated protocol is the first argument and the snapshot the second; the
            // per-section comparisons give the same result in either order, but the null guards
            // for range, channel, post- and pre-process look only at the first argument.
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in link.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInLink(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // Detect and link settings are kept as edited; features, gates and tracking are
            // reconciled against the edited links, with expression captions rebuilt.
            targetProtocol.ImagingAnalysisProtocol = UpdateImagingAnalysisProtocol(beforeUpdateProtocol, metaData, measurementBlock, true, true, true);
            targetProtocol.PostProcessList = UpdatePostProcessList(targetProtocol, metaData, measurementBlock);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the link setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in object tracking setting list.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInObjectTrackingSettingList(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // Only tracking is reconciled; the other four imaging sections are excluded and
            // captions are not rebuilt.
            targetProtocol.ImagingAnalysisProtocol = UpdateImagingAnalysisProtocol(beforeUpdateProtocol, metaData, measurementBlock, false, true, true, true, true);
            // With excludeOutputFeature true, the existing output feature entries are kept and
            // only the output exclude setting is refreshed.
            targetProtocol.PostProcessList = UpdatePostProcessList(targetProtocol, metaData, measurementBlock, true);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the timelapse setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in feature setting list.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInFeatureSettingList(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // Feature settings are kept as edited; gates, which read the feature settings, and
            // tracking are reconciled, without rebuilding expression captions.
            targetProtocol.ImagingAnalysisProtocol = UpdateImagingAnalysisProtocol(beforeUpdateProtocol, metaData, measurementBlock, false, true, true, true);
            // This rebuild also refreshes output features, so output entries follow the edited
            // feature list.
            targetProtocol.PostProcessList = UpdatePostProcessList(targetProtocol, metaData, measurementBlock);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the feature setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in gate setting list.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInGateSettingList(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // No imaging section is touched; only the output exclude setting is refreshed, since
            // output features are excluded.
            targetProtocol.PostProcessList = UpdatePostProcessList(targetProtocol, metaData, measurementBlock, true);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the gate setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in post process setting list.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInPostProcessSettingList(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // No section is updated, so the message compares targetProtocol with the clone of
            // itself taken just above.
            string messageBeforeDetail = "Protocol has been changed to keep integrity with the post-process setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in pre process setting list.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInPreProcessSettingList(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // Same pattern as the post-process variant: nothing is updated before the comparison.
            string messageBeforeDetail = "Protocol has been changed to keep integrity with the pre-process setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        /// <summary>
        /// Updates the protocol in timepoint.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="message">The message.</param>
        public static void UpdateProtocolInTimepoint(ref AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, out string message)
        {
            AnalysisProtocol beforeUpdateProtocol = (AnalysisProtocol)targetProtocol.Clone();
            // The post-process list is built from the snapshot rather than from targetProtocol and
            // then stored on targetProtocol.
            targetProtocol.PostProcessList = UpdatePostProcessList(beforeUpdateProtocol, metaData, measurementBlock);

            string messageBeforeDetail = "Protocol has been changed to keep integrity with the analysis timepoint setting.";
            message = CreateChangeProtocolMessage(targetProtocol, beforeUpdateProtocol, messageBeforeDetail);
        }

        #region AnalysisRangeSetting

        /// <summary>
        /// Updates the analysis range setting.
        /// </summary>
        /// <param name="newProtocol">The new protocol.</param>
        /// <param name="oldProtocol">The old protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <returns></returns>
        public static AnalysisRangeSetting UpdateAnalysisRangeSetting(AnalysisProtocol newProtocol, AnalysisProtocol oldProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // Returns the old protocol's range object itself, not a copy; UpdateProtocol then
            // hands it to UpdateAnalysisRangeSettingFromChannel, which clones it before making
            // changes.
            return oldProtocol.AnalysisRangeSetting;
        }

        /// <summary>
        /// Updates the analysis range setting from channel.
        /// </summary>
        /// <param name="targetProtocol">The target protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="isChangeFTarget">if set to <c>true</c> [is change f target].</param>
        /// <returns></returns>
        public static AnalysisRangeSetting UpdateAnalysisRangeSettingFromChannel(AnalysisProtocol targetProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, bool isChangeFTarget)
        {
            // All changes go to the object returned by Clone, which is what the method returns;
            // storing it on the protocol is left to the caller.
            var analysisRangeSetting = (AnalysisRangeSetting)targetProtocol.AnalysisRangeSetting.Clone();

            // The Z target read here is the one already on targetProtocol.ChannelSetting, so the
            // channel setting must be updated before this call, as UpdateProtocol does.
            if (targetProtocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD)
            {
                // For the 3D target the Z list this setting selects within the block's ZMin..ZMax
                // must hold at least two slices; with fewer, the selection falls back to all
                // slices with step 1 and no range.
                if (analysisRangeSetting.AnalysisZStack.GetZList(measurementBlock.ZMin, measurementBlock.ZMax).Count() < 2)
                {
                    analysisRangeSetting.AnalysisZStack.ZStackTarget = ZStackTargetType.All;
                    analysisRangeSetting.AnalysisZStack.Step = 1;
                    analysisRangeSetting.AnalysisZStack.ZStackRange = null;
                }
            }
            else if (targetProtocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD)
            {
                // Under the 2D target, Z range selection is ignored, so it is reset to the whole
                // range.
                analysisRangeSetting.AnalysisZStack.ZStackTarget = ZStackTargetType.All;
                analysisRangeSetting.AnalysisZStack.Step = 1;
                analysisRangeSetting.AnalysisZStack.ZStackRange = null;
            }

            // A changed F target voids any field selection: the target becomes Is, the same-ignore
            // set is dropped and the per-field ignore entries held by AnalysisFields are cleared.
            if (isChangeFTarget)
            {
                analysisRangeSetting.AnalysisFields.FieldTarget = FieldTargetType.Is;
                analysisRangeSetting.AnalysisFields.SameIgnoreFields = null;
                analysisRangeSetting.AnalysisFields.Clear();
            }

            return analysisRangeSetting;
        }

        #endregion

        /// <summary>
        /// Updates the protocol with meta data.
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="measurement"></param>
        /// <param name="blockIndex"></param>
        /// <returns></returns>
        public static AnalysisRangeSetting UpdateAnalysisRangeSettingFromMeasurement(AnalysisProtocol protocol, MeasurementMetaData measurement, int blockIndex)
        {
            // A block index at or past the end of the block list falls back to block 0; with three
            // blocks an index of 5 uses block 0, and that fallback index is also what the result
            // stores.
            int blockIndexInAnalysis = blockIndex < measurement.MeasurementBlockList.Count ? blockIndex : 0;
            MeasurementBlock measurementBlock = measurement.MeasurementBlockList[blockIndexInAnalysis];
            List<MeasurementWell> measurementWellList = measurementBlock.WellList;
            List<Well> containerWellList = measurement.SampleContainer.WellList;

            AnalysisRangeSetting blockAnalysisRangeSetting = protocol.AnalysisRangeSetting;
            if (blockAnalysisRangeSetting == null)
            {
                // A protocol without a range gets a default one for the chosen block, which then
                // serves only for the well-count check and as the source of the field target.
                blockAnalysisRangeSetting = DefaultProtocolCreator.GenDefaultAnalysisRangeSetting(measurement, measurementBlock);
            }
            // Check difference in well count
            bool fieldDifferentFlag = false;
            // The flag matters only for an IsInclude field selection, which is then replaced by
            // Is.
            if (measurement.SampleContainer.WellList.Count != blockAnalysisRangeSetting.AnalysisWells.Count)
            {
                fieldDifferentFlag = true;
            }

            return UpdateAnalysisRangeSettingFromMeasurement(blockAnalysisRangeSetting, blockIndexInAnalysis, measurementWellList, containerWellList, fieldDifferentFlag);
        }

        /// <summary>
        /// Creates the analysis range setting for the wells of a measurement block.
        /// </summary>
        /// <param name="baseRangeSetting">The base range setting.</param>
        /// <param name="blockIndex">Index of the block.</param>
        /// <param name="wellList">The measured well list.</param>
        /// <param name="containerWellList">The container well list.</param>
        /// <param name="fieldDifferentFlag">if set to <c>true</c> the well count differs.</param>
        /// <returns></returns>
        public static AnalysisRangeSetting UpdateAnalysisRangeSettingFromMeasurement(AnalysisRangeSetting baseRangeSetting, int blockIndex, List<MeasurementWell> wellList, List<Well> containerWellList, bool fieldDifferentFlag)
        {
            // The result is built from scratch with StructVersion "1.0" and the block index; from
            // the base only the field target and same-ignore fields are taken, wells are rebuilt
            // from the container and the measurement, and time points and Z stack are reset to all
            // with step 1.
            AnalysisRangeSetting measurementAnalysisRangeSetting = new AnalysisRangeSetting() { StructVersion = "1.0", MeasurementBlockIndex = blockIndex };
            measurementAnalysisRangeSetting.AnalysisFields.FieldTarget = baseRangeSetting.AnalysisFields.FieldTarget;
            // Is is kept; IsInclude survives only with a same-ignore set and matching well counts,
            // and then only that set is copied, not the base's per-field ignore entries; any other
            // target becomes Is.
            switch (baseRangeSetting.AnalysisFields.FieldTarget)
            {
                case FieldTargetType.Is:
                    break;
                case FieldTargetType.IsInclude:
                    if (baseRangeSetting.AnalysisFields.SameIgnoreFields != null && !fieldDifferentFlag)
                    {
                        measurementAnalysisRangeSetting.AnalysisFields.SameIgnoreFields = new HashSet<int>(baseRangeSetting.AnalysisFields.SameIgnoreFields);
                    }
                    else
                    {
                        measurementAnalysisRangeSetting.AnalysisFields.FieldTarget = FieldTargetType.Is;
                    }
                    break;
                default:
                    measurementAnalysisRangeSetting.AnalysisFields.FieldTarget = FieldTargetType.Is;
                    break;
            }

            measurementAnalysisRangeSetting.AnalysisTimePoints.TimePointTarget = TimePointTargetType.All;
            measurementAnalysisRangeSetting.AnalysisTimePoints.Step = 1;

            measurementAnalysisRangeSetting.AnalysisZStack.ZStackTarget = ZStackTargetType.All;
            measurementAnalysisRangeSetting.AnalysisZStack.Step = 1;

            // index counts the measured wells matched so far and each search starts there, so
            // measured wells must come in the same relative order as the container wells; one that
            // appears out of order is not found.
            int index = 0;

            foreach (var well in containerWellList)
            {
                bool isWellData = false;

                // Trace with container IDs 1, 2, 3 and measured IDs 1, 3: well 1 matches at i = 0
                // and index becomes 1; well 2 is searched from 1, sees only 3 and is marked not
                // analysed; well 3 matches at i = 1 and index becomes 2.
                for (int i = index; i < wellList.Count; i++)
                {
                    if (wellList[i].Well.ID == well.ID)
                    {
                        isWellData = true;
                        index++;
                        break;
                    }
                }

                // Every container well gets one entry, analysed only when measured, so
                // AnalysisWells.Count equals the container's well count, which is what the
                // well-count check compares on a later call.
                measurementAnalysisRangeSetting.AnalysisWells.Add(new AnalysisWell()
                {
                    Number = well.ID,
                    Column = well.Column,
                    Row = well.Row,
                    IsAnalysis = isWellData
                });
            }

            return measurementAnalysisRangeSetting;
        }

        /// <summary>
        /// Updates the protocol with protocol.
        /// </summary>
        /// <param name="baseProtocol"></param>
        /// <param name="importProtocol"></param>
        /// <param name="metaData"></param>
        /// <returns></returns>
        public static AnalysisRangeSetting UpdateAnalysisRangeSettingFromProtocol(AnalysisProtocol baseProtocol, AnalysisProtocol importProtocol, MeasurementMetaData metaData)
        {
            // Keeps the base protocol's block index and the rest of its cloned range, but replaces
            // wells, fields, time points and Z stack with the imported settings fitted to that
            // block; the index must be valid for metaData's block list.
            var baseAnalysisRange = (AnalysisRangeSetting)baseProtocol.AnalysisRangeSetting.Clone();
            MeasurementBlock block = metaData.MeasurementBlockList[baseAnalysisRange.MeasurementBlockIndex];
            baseAnalysisRange.AnalysisWells = UpdateAnalysisRangeSettingFromProtocolWell(baseProtocol, importProtocol);
            baseAnalysisRange.AnalysisFields = UpdateAnalysisRangeSettingFromProtocolField(importProtocol, block);
            baseAnalysisRange.AnalysisTimePoints = UpdateAnalysisRangeSettingFromProtocolTime(importProtocol, block);
            baseAnalysisRange.AnalysisZStack = UpdateAnalysisRangeSettingFromProtocolZ(baseProtocol, importProtocol, block);

            return baseAnalysisRange;
        }

        private static AnalysisWells UpdateAnalysisRangeSettingFromProtocolWell(AnalysisProtocol baseProtocol, AnalysisProtocol importProtocol)
        {
            // Wells are matched by row and column, not by ID, so an imported selection applies by
            // plate position.
            HashSet<Tuple<int, int>> wellSet = new HashSet<Tuple<int, int>>();
            foreach (var well in importProtocol.AnalysisRangeSetting.AnalysisWells)
            {
                if (well.IsAnalysis)
                {
                    wellSet.Add(Tuple.Create(well.Row, well.Column));
                }
            }

            // Wells can only be switched off here: a well analysed in the base stays analysed only
            // when the import analyses the same position, and a well off in the base stays off.
            // With A1 and B1 on and C1 off in the base, and B1 and C1 on in the import, only B1
            // remains on.
            AnalysisWells wellList = (AnalysisWells)baseProtocol.AnalysisRangeSetting.AnalysisWells.Clone();
            foreach (var well in wellList)
            {
                if (well.IsAnalysis)
                {
                    well.IsAnalysis = wellSet.Contains(Tuple.Create(well.Row, well.Column));
                }
            }

            return wellList;
        }

        private static AnalysisFields UpdateAnalysisRangeSettingFromProtocolField(AnalysisProtocol importProtocol, MeasurementBlock block)
        {
            // Only IsInclude copies anything beyond the target itself; for any other target
            // nothing is added to the new AnalysisFields.
            var fieldSetting = new AnalysisFields();
            fieldSetting.FieldTarget = importProtocol.AnalysisRangeSetting.AnalysisFields.FieldTarget;
            if (fieldSetting.FieldTarget == FieldTargetType.IsInclude)
            {
                HashSet<int> sameFields = importProtocol.AnalysisRangeSetting.AnalysisFields.SameIgnoreFields;
                AnalysisFields fields = importProtocol.AnalysisRangeSetting.AnalysisFields;
                if (sameFields != null)
                {
                    fieldSetting.SameIgnoreFields = new HashSet<int>();
                    foreach (var field in sameFields)
                    {
                        // Same-ignore field numbers outside the block's FMin..FMax are dropped;
                        // with FMin 1 and FMax 4, the set {2, 6} becomes {2}. The IsInclude target
                        // is kept even if everything is filtered out.
                        if (block.FMin <= field && field <= block.FMax) fieldSetting.SameIgnoreFields.Add(field);
                    }
                }

                foreach (var field in fields)
                {
                    // A per-field ignore entry survives only when its well, found by row and
                    // column, exists in the block and has at least that many fields; with a
                    // FieldCount of 9, field 12 is dropped.
                    var wellData = block.WellList.Where(item => item.Well.Column == field.Column && item.Well.Row == field.Row).FirstOrDefault();
                    if (wellData != null && field.Number <= wellData.FieldCount)
                    {
                        fieldSetting.Add(new IgnoreField() { Row = field.Row, Column = field.Column, Number = field.Number });
                    }
                }
            }

            return fieldSetting;
        }

        private static AnalysisTimePoints UpdateAnalysisRangeSettingFromProtocolTime(AnalysisProtocol importProtocol, MeasurementBlock block)
        {
            var timeSetting = new AnalysisTimePoints();
            timeSetting.TimePointTarget = importProtocol.AnalysisRangeSetting.AnalysisTimePoints.TimePointTarget;
            // A Range target is clamped into the block: with TMin 1 and TMax 10, an imported range
            // 0..15 becomes 1..10 and a step of 20 becomes 10, the most allowed for ten time
            // points.
            if (timeSetting.TimePointTarget == TimePointTargetType.Range)
            {
                MinMax<int> timePointRange = importProtocol.AnalysisRangeSetting.AnalysisTimePoints.TimePointRange;
                int min = RoundValue(timePointRange.Min, block.TMin, block.TMax);
                int max = RoundValue(timePointRange.Max, block.TMin, block.TMax);
                timeSetting.TimePointRange = new MinMax<int>() { Min = min, Max = max };
                timeSetting.Step = RoundValue(importProtocol.AnalysisRangeSetting.AnalysisTimePoints.Step, 1, block.TMax - block.TMin + 1);
            }
            else if (timeSetting.TimePointTarget == TimePointTargetType.Selection)
            {
                List<int> timePointList = importProtocol.AnalysisRangeSetting.AnalysisTimePoints.SelectionTimePoint;
                timeSetting.SelectionTimePoint = new List<int>();

                // Selected time points outside TMin..TMax are dropped; if none remain, the target
                // falls back to all time points with step 1 and no range or selection.
                foreach (var tp in timePointList)
                {
                    if (block.TMin <= tp && tp <= block.TMax) timeSetting.SelectionTimePoint.Add(tp);
                }

                if (timeSetting.SelectionTimePoint.Count == 0)
                {
                    timeSetting.TimePointTarget = TimePointTargetType.All;
                    timeSetting.Step = 1;
                    timeSetting.TimePointRange = null;
                    timeSetting.SelectionTimePoint = null;
                }
            }

            return timeSetting;
        }

        private static AnalysisZStack UpdateAnalysisRangeSettingFromProtocolZ(AnalysisProtocol baseProtocol, AnalysisProtocol importProtocol, MeasurementBlock block)
        {
            var zSetting = new AnalysisZStack();
            // Only a Range target is adjusted; any other target is copied alone, with the
            // remaining fields as a new AnalysisZStack has them.
            zSetting.ZStackTarget = importProtocol.AnalysisRangeSetting.AnalysisZStack.ZStackTarget;
            if (zSetting.ZStackTarget == ZStackTargetType.Range)
            {
                // A single-slice block or the 2D target cannot use a partial Z range.
                if (baseProtocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD || block.ZMin == block.ZMax)
                {
                    zSetting.ZStackTarget = ZStackTargetType.All;
                }
                else if (baseProtocol.ChannelSetting.ZTarget == ZTargetEnum.Slice)
                {
                    MinMax<int> zRange = importProtocol.AnalysisRangeSetting.AnalysisZStack.ZStackRange;
                    // For the slice target, with ZMin 1 and ZMax 10, an imported range 0..12
                    // becomes 1..10 and a step of 15 becomes 10.
                    int min = RoundValue(zRange.Min, block.ZMin, block.ZMax);
                    int max = RoundValue(zRange.Max, block.ZMin, block.ZMax);
                    zSetting.ZStackRange = new MinMax<int>() { Min = min, Max = max };
                    // For the slice target, the range may collapse to one slice, and step is clamped
                    // to the stack size.
                    zSetting.Step = RoundValue(importProtocol.AnalysisRangeSetting.AnalysisZStack.Step, 1, block.ZMax - block.ZMin + 1);
                }
                else if (baseProtocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD)
                {
                    MinMax<int> zRange = importProtocol.AnalysisRangeSetting.AnalysisZStack.ZStackRange;
                    // For the 3D target the low end is clamped to ZMin..ZMax-1 and the high end to
                    // ZMin+1..ZMax, so a range at either edge keeps two slices: with ZMin 1 and
                    // ZMax 10, 10..10 becomes 9..10 and 0..0 becomes 1..2.
                    int min = RoundValue(zRange.Min, block.ZMin, block.ZMax - 1);
                    int max = RoundValue(zRange.Max, block.ZMin + 1, block.ZMax);
                    zSetting.ZStackRange = new MinMax<int>() { Min = min, Max = max };
                    // The step is bounded by the span of the clamped range; for 3..8 it can be at
                    // most 5.
                    zSetting.Step = RoundValue(importProtocol.AnalysisRangeSetting.AnalysisZStack.Step, 1, max - min);
                }
            }

            return zSetting;
        }

        #region channel setting

        /// <summary>
        /// Updates the channel setting.
        /// </summary>
        /// <param name="newProtocol">The new protocol.</param>
        /// <param name="oldProtocol">The old protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="exMetaData">The ex meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <returns></returns>
        public static ChannelSetting UpdateChannelSetting(AnalysisProtocol newProtocol, AnalysisProtocol oldProtocol, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock measurementBlock)
        {
            ChannelSetting chSetting = null;

            if (newProtocol.ChannelSetting != null)
            {
                // Works on a clone of the requested channel setting; the ZTarget assigned next is
                // read by the projection checks inside the loop, so it must be set before the
                // loop.
                chSetting = (ChannelSetting)newProtocol.ChannelSetting.Clone();
                // Only a Z block keeps the user's Z target; any other block type forces 2D.
                chSetting.ZTarget = GetUpdatedZTarget(newProtocol, measurementBlock);

                Dictionary<int, Channel> metaChDic = new Dictionary<int, Channel>();
                foreach (Channel ch in measurementBlock.ChannelList)
                {
                    // Metadata channels are keyed by Index with Add, so two metadata channels
                    // sharing an index make this throw.
                    metaChDic.Add(ch.Index, ch);
                }

                // Iterates over an array snapshot so channels can be removed from chSetting inside
                // the loop.
                foreach (ModelChannel ch in chSetting.ToArray())
                {
                    // A channel whose referenced metadata index is not in this block is removed;
                    // the others are checked and renumbered.
                    if (metaChDic.ContainsKey(ch.ReferenceChannel))
                    {
                        Channel metaCh = metaChDic[ch.ReferenceChannel];
                        CheckChInZSetting(ch, metaCh, chSetting, measurementBlock);
                        CheckChInTSetting(ch, measurementBlock);

                        // Numbers are positions in the list after earlier removals, so numbering
                        // closes gaps. With three channels referencing indexes 1, 5 and 2 and no
                        // index 5 in the block, the first gets Number 1, the second is removed and
                        // the third, now at position 1, gets Number 2.
                        int number = chSetting.IndexOf(ch);
                        ch.Number = number + 1;
                        // The name is regenerated only after Number has been reassigned.
                        ch.Name = DefaultProtocolCreator.GetChName(ch);

                        // A caption set by the user is kept; a null or empty caption is replaced
                        // by the default built from the metadata channel.
                        if (ch.Caption == null || ch.Caption == "")
                        {
                            ch.Caption = DefaultProtocolCreator.GetChCaption(ch, metaCh);
                        }
                    }
                    else
                    {
                        chSetting.Remove(ch);
                    }
                }

                // F and T targets are set after the loop and depend only on the extended metadata,
                // not on the channels.
                chSetting.FTarget = GetUpdatedFTarget(newProtocol, exMetaData);
                chSetting.TTarget = GetUpdatedTTarget(newProtocol, exMetaData);
            }

            // With no new channel setting, or with every channel removed, the old protocol's
            // setting is cloned as it is, with its own Z, F and T targets;
            // oldProtocol.ChannelSetting must then be non-null.
            if (chSetting == null || chSetting.Count == 0)
            {
                chSetting = (ChannelSetting)oldProtocol.ChannelSetting.Clone();
            }

            return chSetting;
        }

        /// <summary>
        /// ThreeD_Each_Z blocks fall into the TwoD case here, while CheckChInProjection gives their
        /// channels a projection whatever the Z target.
        /// </summary>
        private static ZTargetEnum GetUpdatedZTarget(AnalysisProtocol newProtocol, MeasurementBlock measurementBlock)
        {
            if (measurementBlock.Type == MeasurementBlockType.ThreeD_Same_Z)
            {
                return newProtocol.ChannelSetting.ZTarget;
            }

            return ZTargetEnum.TwoD;
        }

        private static FTargetEnum GetUpdatedFTarget(AnalysisProtocol newProtocol, ExMeasurementMetaData exMetaData)
        {
            if (exMetaData != null)
            {
                // Without extended metadata the F target is reset to Single, the only target the
                // base metadata serves (no tiles).
                return newProtocol.ChannelSetting.FTarget;
            }

            return FTargetEnum.Single;
        }

        /// <summary>
        /// The T target requested in newProtocol is kept only when extended metadata is present and
        /// its DBVersion is not the string "1.0"; otherwise it becomes None. DBInfo must be
        /// non-null whenever exMetaData is.
        /// </summary>
        private static TTargetEnum GetUpdatedTTarget(AnalysisProtocol newProtocol, ExMeasurementMetaData exMetaData)
        {
            if (exMetaData != null && exMetaData.DBInfo.DBVersion != "1.0")
            {
                return newProtocol.ChannelSetting.TTarget;
            }

            return TTargetEnum.None;
        }

        /// <summary>
        /// The projection check runs first because a projection change replaces AnalysisZStack and
        /// the Z projection parameter; the range clamp and parameter updates below then act on the
        /// replaced values.
        /// </summary>
        private static void CheckChInZSetting(ModelChannel ch, Channel metaCh, ChannelSetting setting, MeasurementBlock measurementBlock)
        {
            CheckChInProjection(ch, metaCh, setting, measurementBlock);

            // A Range selection is clamped per end into 1..ZScliceCount; with five slices, 0..9
            // becomes 1..5. Without a projection, or with another Z target, the channel's Z stack
            // is left alone.
            if (ch.ZProjection != ProjectionType.None && ch.AnalysisZStack != null && ch.AnalysisZStack.ZStackTarget == ZStackTargetType.Range)
            {
                if (ch.AnalysisZStack.ZStackRange.Min < 1)
                {
                    ch.AnalysisZStack.ZStackRange.Min = 1;
                }
                else if (ch.AnalysisZStack.ZStackRange.Min > metaCh.ZScliceCount)
                {
                    ch.AnalysisZStack.ZStackRange.Min = metaCh.ZScliceCount;
                }

                if (ch.AnalysisZStack.ZStackRange.Max < 1)
                {
                    ch.AnalysisZStack.ZStackRange.Max = 1;
                }
                else if (ch.AnalysisZStack.ZStackRange.Max > metaCh.ZScliceCount)
                {
                    ch.AnalysisZStack.ZStackRange.Max = metaCh.ZScliceCount;
                }
            }

            if (ch.ProjectionParameterDic.ContainsKey(ParameterTarget.Z))
            {
                var parameter = ch.ProjectionParameterDic[ParameterTarget.Z];
                // A parameter already preferring the file keeps that preference only if the file
                // offers a projection whose type name equals this channel's projection name; one
                // not preferring it switches to the file when the channel has no original data.
                if (parameter.IsPriorityToFile)
                {
                    string projectionStr = ch.ZProjection.ToString();
                    bool fileprojectionFlag = metaCh.ProjectionList.SingleOrDefault(item => item.ProjectionType == projectionStr) != null;
                    parameter.IsPriorityToFile = fileprojectionFlag;
                }
                else
                {
                    parameter.IsPriorityToFile = !metaCh.HasOriginalData;
                }

                // Runs for every Z parameter but returns at once unless the parameter is a
                // DPCParameter.
                UpdateDPCParameter(ch, parameter);
            }
        }

        /// <summary>
        /// Needs ch.AnalysisZStack and its ZStackRange to be set whenever the channel holds a DPC
        /// parameter, since both ends are read.
        /// </summary>
        private static void UpdateDPCParameter(ModelChannel ch, IProjectionParameter parameter)
        {
            if (!(parameter is DPCParameter))
            {
                return;
            }

            DPCParameter dpcParameter = parameter as DPCParameter;
            int max = ch.AnalysisZStack.ZStackRange.Max;
            int min = ch.AnalysisZStack.ZStackRange.Min;
            // A single-slice range switches DPC to Simple, resets the multi parameters and sets
            // Min to 1; a range 3..3 ends with Min 1 and Max 3.
            if (max == min)
            {
                dpcParameter.DPCMode = DPCModeType.Simple;
                dpcParameter.DPCMultiParameter = new DPCMultiParameter();
                ch.AnalysisZStack.ZStackRange.Min = 1;
            }
            else if (dpcParameter.DPCMode == DPCModeType.Multi)
            {
                // In Multi mode the Z step cannot exceed the span of the range: with range 2..5
                // and ZStep 4, ZStep becomes 3.
                int zStep = dpcParameter.DPCMultiParameter.ZStep;
                if (max - min < zStep)
                {
                    dpcParameter.DPCMultiParameter.ZStep = max - min;
                }
            }
        }

        private static void CheckChInProjection(ModelChannel ch, Channel metaCh, ChannelSetting setting, MeasurementBlock measurementBlock)
        {
            // The projection before any change is kept so the Z stack and parameter are replaced
            // only when the type actually changes.
            ProjectionType beforeType = ch.ZProjection;
            if (measurementBlock.Type == MeasurementBlockType.ThreeD_Same_Z)
            {
                // Z blocks analyzed in 2D need a projection; 3D and slice targets use
                // slices as they are.
                if (setting.ZTarget == ZTargetEnum.TwoD && ch.ZProjection == ProjectionType.None)
                {
                    ch.ZProjection = GetDefaultProjectionType(metaCh);
                }
                else if (setting.ZTarget == ZTargetEnum.ThreeD || setting.ZTarget == ZTargetEnum.Slice)
                {
                    ch.ZProjection = ProjectionType.None;
                }
            }
            else if (measurementBlock.Type == MeasurementBlockType.TwoD)
            {
                // For 2D blocks, a projection is needed only when there are several slices with
                // original data. Otherwise a single slice is used as is, or the file projection
                // when there is no original data.
                if (metaCh.ZScliceCount > 1 && metaCh.HasOriginalData)
                {
                    if (ch.ZProjection == ProjectionType.None)
                    {
                        ch.ZProjection = GetDefaultProjectionType(metaCh);
                    }
                }
                else
                {
                    ch.ZProjection = metaCh.HasOriginalData ? ProjectionType.None : GetDefaultProjectionType(metaCh);
                }
            }
            else if (measurementBlock.Type == MeasurementBlockType.ThreeD_Each_Z)
            {
                // Blocks of channels with their own Z ranges always need a projection.
                if (ch.ZProjection == ProjectionType.None)
                {
                    ch.ZProjection = GetDefaultProjectionType(metaCh);
                }
            }

            if (beforeType != ch.ZProjection)
            {
                // A changed projection gets default Z settings from DefaultProtocolCreator; the
                // old Z parameter is removed first and a new one is added only when the default
                // supplies one, so no earlier Z parameter remains.
                Tuple<AnalysisZStack, IProjectionParameter> zParameter = DefaultProtocolCreator.GetZProjectionParameter(ch, metaCh);
                ch.AnalysisZStack = zParameter.Item1;
                ch.ProjectionParameterDic.Remove(ParameterTarget.Z);
                if (zParameter.Item2 != null)
                {
                    ch.ProjectionParameterDic.Add(ParameterTarget.Z, zParameter.Item2);
                }
            }
        }

        private static ProjectionType GetDefaultProjectionType(Channel metaCh)
        {
            // MaxIP is used when the file offers no projection; otherwise the first file
            // projection's name is parsed into the enum, and Enum.Parse throws ArgumentException
            // if that name is not a member.
            ProjectionType result = ProjectionType.MaxIP;
            if (metaCh.ProjectionList.Count > 0)
            {
                result = (ProjectionType)Enum.Parse(typeof(ProjectionType), metaCh.ProjectionList.First().ProjectionType);
            }

            return result;
        }

        private static void CheckChInTSetting(ModelChannel ch, MeasurementBlock measurementBlock)
        {
            // Only a Range selection with a time projection is clamped, each end into the block's
            // TMin..TMax; with TMin 1 and TMax 20, 0..25 becomes 1..20.
            if (ch.TProjection != ProjectionType.None && ch.AnalysisTimePoints != null && ch.AnalysisTimePoints.TimePointTarget == TimePointTargetType.Range)
            {
                if (ch.AnalysisTimePoints.TimePointRange.Min < measurementBlock.TMin)
                {
                    ch.AnalysisTimePoints.TimePointRange.Min = measurementBlock.TMin;
                }
                else if (ch.AnalysisTimePoints.TimePointRange.Min > measurementBlock.TMax)
                {
                    ch.AnalysisTimePoints.TimePointRange.Min = measurementBlock.TMax;
                }


                if (ch.AnalysisTimePoints.TimePointRange.Max < measurementBlock.TMin)
                {
                    ch.AnalysisTimePoints.TimePointRange.Max = measurementBlock.TMin;
                }
                else if (ch.AnalysisTimePoints.TimePointRange.Max > measurementBlock.TMax)
                {
                    ch.AnalysisTimePoints.TimePointRange.Max = measurementBlock.TMax;
                }
            }
        }

        #endregion

        #region object detect

        /// <summary>
        /// Updates the imaging analysis protocol.
        /// </summary>
        /// <param name="newProtocol">The new protocol.</param>
        /// <param name="metaData">The meta data.</param>
        /// <param name="measurementBlock">The measurement block.</param>
        /// <param name="updateExpressionCaption">if set to <c>true</c> [update expression caption].</param>
        /// <returns></returns>
        public static ImagingAnalysisProtocol UpdateImagingAnalysisProtocol(AnalysisProtocol newProtocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, bool updateExpressionCaption, bool excludeDetect = false, bool excludeLink = false, bool excludeFeature = false, bool excludeGate = false, bool excludeTracking = false)
        {
            // The Z target is read from the protocol's channel setting, which must already be
            // updated; it chooses the direction of the 2D or 3D feature conversion below.
            ZTargetEnum ztarget = newProtocol.ChannelSetting.ZTarget;
            // Every step modifies this clone of the imaging section, which is returned for the
            // caller to store.
            ImagingAnalysisProtocol analysisProtocol = (ImagingAnalysisProtocol)newProtocol.ImagingAnalysisProtocol.Clone();

            // The channel map is built once from the protocol as passed in and shared by the
            // detect, feature and gate steps.
            var updateDic = GetChUpdateDic(newProtocol, newProtocol.ChannelSetting);

            // update about detect setting
            if (!excludeDetect)
            {
                // The order of the steps matters: links are pruned against the detect list,
                // features and gates are synced to the surviving links, and tracking reads the
                // same links.
                UpdateObjectDetect(analysisProtocol, updateDic);
            }

            // update Link Setting
            if (!excludeLink)
            {
                UpdateLinkSetting(analysisProtocol);
            }

            // update about feature setting
            if (!excludeFeature)
            {
                UpdateFeatureSettingList(ztarget, analysisProtocol, updateDic, updateExpressionCaption);
            }

            // update about Gate setting
            if (!excludeGate)
            {
                UpdateGateSettingList(ztarget, analysisProtocol, updateDic);
            }

            // update Tracking setting
            if (!excludeTracking)
            {
                UpdateTrackingList(analysisProtocol);
            }

            return analysisProtocol;
        }

        private static Dictionary<int, int> GetChUpdateDic(AnalysisProtocol protocol, ChannelSetting chList)
        {
            // The keys of the result are exactly the channels this set holds, so callers that
            // index the map with any other channel number throw.
            var analysisUsedChSet = AnalysisProtocolUtility.GetAnalysisUsedChannel(protocol);

            // Usable channels in ascending order
            var chListSet = chList.Select(item => item.Number).Distinct().OrderBy(item => item);
            // chListSet is a deferred LINQ query, so Min, Contains and the inner foreach each run
            // it again over chList; Min throws when the setting holds no channels.
            int usableChMin = chListSet.Min();

            // Keep a usable channel, otherwise change it to the nearest lower usable channel
            var changeChDic = new Dictionary<int, int>();
            foreach (var ch in analysisUsedChSet)
            {
                if (chListSet.Contains(ch))
                {
                    changeChDic.Add(ch, ch);
                }
                else
                {
                    // When no usable channel is lower, the smallest usable channel is used. With
                    // usable channels 1, 2 and 4, channel 3 maps to 2 because the loop stops at 4,
                    // channel 5 maps to 4 and channel 0 maps to 1.
                    int newCh = usableChMin;
                    foreach (var usableCh in chListSet)
                    {
                        if (ch <= usableCh)
                        {
                            break;
                        }

                        newCh = usableCh;
                    }

                    changeChDic.Add(ch, newCh);
                }
            }

            return changeChDic;
        }

        /// <summary>
        /// Updates the object detect.
        /// </summary>
        /// <param name="analysisProtocol">The analysis protocol.</param>
        /// <param name="changeChannelDic">The change channel dic.</param>
        private static void UpdateObjectDetect(ImagingAnalysisProtocol analysisProtocol, Dictionary<int, int> changeChannelDic)
        {
            // Image sources are named by appending the channel number to
            // AnalysisProtocolNameManager.SRCCH, so the channel map is turned into a map between
            // such names.
            var changeImagePathDic = new Dictionary<string, string>();
            foreach (var dic in changeChannelDic)
            {
                changeImagePathDic.Add(AnalysisProtocolNameManager.SRCCH + dic.Key, AnalysisProtocolNameManager.SRCCH + dic.Value);
            }

            foreach (var detectSetting in analysisProtocol.ObjectDetectSettingList)
            {
                // The indexer requires the detect's reference channel to be a key, that is, among
                // the channels GetAnalysisUsedChannel reported.
                detectSetting.ReferenceChannel = changeChannelDic[detectSetting.ReferenceChannel];

                foreach (var algorithm in detectSetting.ImagingAlgorithm)
                {
                    // Each algorithm's method must be registered in
                    // ImageAnalyzingInformation.MethodInfoDic under its name, or the indexer
                    // throws.
                    var info = ImageAnalyzingInformation.MethodInfoDic[algorithm.MethodName.ToString()];

                    foreach (var param in algorithm.ParameterList)
                    {
                        // Only parameters declared as image-type analysis objects are rewritten; a
                        // value starting with the source-channel prefix is replaced through the
                        // name map, which must contain it.
                        var detail = info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                        if (detail != null && detail.ValueInfo is AnalysisObjectValueInfo)
                        {
                            if ((detail.ValueInfo as AnalysisObjectValueInfo).ObjectType == AnalysisObjectType.Image)
                            {
                                var valueParam = param as ValueData<string>;
                                if (valueParam.Value.StartsWith(AnalysisProtocolNameManager.SRCCH))
                                {
                                    valueParam.Value = changeImagePathDic[valueParam.Value];
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region link Setting

        private static void UpdateLinkSetting(ImagingAnalysisProtocol protocol)
        {
            // RemoveLink runs first because resetting a broken root to the first detect can give
            // two links the same root, which RemoveTree then resolves.
            RemoveLink(protocol);
            RemoveTree(protocol);
        }

        private static void RemoveLink(ImagingAnalysisProtocol protocol)
        {
            ObjectDetectSettingList detectList = protocol.ObjectDetectSettingList;

            foreach (var objectLinkSetting in protocol.ObjectLinkSettingList)
            {
                // Determine existence of detect collection because there are link settings that are not included in rootNode.
                var rootNode = detectList.SingleOrDefault(setting => setting.Name == objectLinkSetting.RootLinkSetting.TrgetNode);
                if (rootNode == null)
                {
                    // A link whose root detect is gone is rebuilt around the first detect setting
                    // with no sub-nodes; First throws if the detect list is empty.
                    objectLinkSetting.RootLinkSetting = DefaultProtocolCreator.GetDefaultRootLinkSetting(detectList.First());
                    objectLinkSetting.SubLinkSettingList.Clear();
                    continue;
                }

                // Sub-nodes whose detect no longer exists seed a work set from which whole
                // subtrees are removed.
                var subList = new HashSet<SubLinkSetting>();
                foreach (var subNode in objectLinkSetting.SubLinkSettingList)
                {
                    var detect = detectList.SingleOrDefault(setting => setting.Name == subNode.TrgetNode);

                    if (detect == null)
                    {
                        subList.Add(subNode);
                    }
                }

                // Removing a node adds every remaining node whose ParentNode is its name, so
                // descendants go too. With root A, B under A and C under B, losing B's detect
                // removes B and then C.
                while (subList.Count > 0)
                {
                    var removeNode = subList.First();
                    objectLinkSetting.SubLinkSettingList.Remove(removeNode);
                    foreach (var node in objectLinkSetting.SubLinkSettingList)
                    {
                        if (removeNode.Name == node.ParentNode)
                        {
                            subList.Add(node);
                        }
                    }

                    subList.Remove(removeNode);
                }
            }
        }

        private static void RemoveTree(ImagingAnalysisProtocol protocol)
        {
            HashSet<string> targetSet = new HashSet<string>();

            // The first link for each root target node is kept and later links with the same root
            // are removed; the loop runs over an array so removal is allowed.
            foreach (var link in protocol.ObjectLinkSettingList.ToArray())
            {
                if (targetSet.Contains(link.RootLinkSetting.TrgetNode))
                {
                    protocol.ObjectLinkSettingList.Remove(link);
                }
                else
                {
                    targetSet.Add(link.RootLinkSetting.TrgetNode);
                }
            }
        }

        #endregion

        #region featurelist setting

        /// <summary>
        /// Updates the Feature Setting List
        /// </summary>
        /// <param name="analysisProtocol"></param>
        /// <param name="changeChannelDic">Channel conversion list</param>
        /// <param name="updateExpressionCaption">Update Expression Caption</param>
        private static void UpdateFeatureSettingList(ZTargetEnum ztarget, ImagingAnalysisProtocol analysisProtocol, Dictionary<int, int> changeChannelDic, bool updateExpressionCaption)
        {
            // Syncing first gives every link a feature setting and drops single-node settings
            // whose detect is gone, so the pairing below sees only current targets.
            SyncFeatureSetting(analysisProtocol);

            // Create a list of targets to link.
            var linkFeatureSettingList = new List<Tuple<ObjectLinkSetting, FeatureSetting>>();
            foreach (var setting in analysisProtocol.FeatureSettingList)
            {
                // A setting whose target node names no link is paired with null.
                ObjectLinkSetting linkSetting = analysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == setting.TargetNode);
                linkFeatureSettingList.Add(new Tuple<ObjectLinkSetting, FeatureSetting>(linkSetting, setting));
            }

            // Remove nonexistent features.
            foreach (var feature in linkFeatureSettingList)
            {
                // Every setting is pruned before any is updated; RemoveFeatureSetting returns at
                // once for Single settings, so a null link is not read there.
                RemoveFeatureSetting(feature.Item2, feature.Item1);
            }

            // Update each feature setting.
            ObjectDetectSettingList detectSettingList = analysisProtocol.ObjectDetectSettingList;
            foreach (var feature in linkFeatureSettingList)
            {
                // The caption map is built only when captions are to be rebuilt; otherwise null is
                // passed on.
                Dictionary<string, string> nameToCaptionDic = updateExpressionCaption ? GetNameToCaptionDicForExpression(feature.Item1) : null;

                UpdateFeatureSetting(ztarget, feature.Item2, feature.Item1, detectSettingList, changeChannelDic, updateExpressionCaption, nameToCaptionDic);
            }
        }

        private static void SyncFeatureSetting(ImagingAnalysisProtocol analysisProtocol)
        {
            // Settings are keyed by TargetNode with Add, so two feature settings for the same
            // target node make this throw.
            Dictionary<string, FeatureSetting> nodeFeatureDic = new Dictionary<string, FeatureSetting>();
            foreach (var setting in analysisProtocol.FeatureSettingList)
            {
                nodeFeatureDic.Add(setting.TargetNode, setting);
            }

            // The list is rebuilt in a fixed order: single-node settings whose detect still
            // exists, then one setting per link in link order, reusing the existing one or adding
            // an empty Link setting; settings for links that no longer exist are dropped.
            analysisProtocol.FeatureSettingList.Clear();
            foreach (var setting in nodeFeatureDic.Values.Where(item => item.TargetNodeType == NodeType.Single))
            {
                if (analysisProtocol.ObjectDetectSettingList.SingleOrDefault(item => item.Name == setting.TargetNode) != null)
                {
                    analysisProtocol.FeatureSettingList.Add(setting);
                }
            }

            foreach (var node in analysisProtocol.ObjectLinkSettingList)
            {
                if (nodeFeatureDic.ContainsKey(node.Name))
                {
                    analysisProtocol.FeatureSettingList.Add(nodeFeatureDic[node.Name]);
                }
                else
                {
                    analysisProtocol.FeatureSettingList.Add(new FeatureSetting() { TargetNode = node.Name, TargetNodeType = NodeType.Link });
                }
            }
        }

        /// <summary>
        /// Removes the nonexistent feature setting
        /// </summary>
        /// <param name="setting">Feature setting to be checked</param>
        /// <param name="linkSetting"></param>
        private static void RemoveFeatureSetting(FeatureSetting setting, ObjectLinkSetting linkSetting)
        {
            // Single-node settings are not checked against any tree.
            if (setting.TargetNodeType == NodeType.Single) return;

            RemoveFeatureSetting(setting, GetNameRelationDic(linkSetting), linkSetting.RootLinkSetting.Name);
        }

        /// <summary>
        /// Removes the nonexistent feature setting
        /// </summary>
        /// <param name="setting">Feature setting to be checked</param>
        /// <param name="nameRelationDic">Relationship of each node name</param>
        /// <param name="rootName">Name of the root node</param>
        private static void RemoveFeatureSetting(FeatureSetting setting, Dictionary<string, RelationshipType> nameRelationDic, string rootName)
        {
            // Remove nonexistent Feature Info
            foreach (var featureInfo in setting.FeatureInfoList.ToArray())
            {
                // A feature whose object is not in the tree is removed, and so is a group-function
                // feature on an object that is not one-to-many.
                if (!nameRelationDic.ContainsKey(featureInfo.TargetObjectName))
                {
                    setting.FeatureInfoList.Remove(featureInfo);
                }
                else if (featureInfo.GroupFunction.HasValue && nameRelationDic[featureInfo.TargetObjectName] != RelationshipType.OneToMany)
                {
                    setting.FeatureInfoList.Remove(featureInfo);
                }
            }

            // Remove nonexistent ExpressionFeatureInfo
            foreach (var expression in setting.ExpressionFeatureInfoList.ToArray())
            {
                // An expression is removed if its object is not in the tree, if it has a group
                // function on an object that is not one-to-many, if it sits on a one-to-one node
                // other than the root name, or on a one-to-many node that is the root; otherwise
                // it stays only if every object it references is in the tree.
                if (!nameRelationDic.ContainsKey(expression.TargetObjectName))
                {
                    setting.ExpressionFeatureInfoList.Remove(expression);
                }
                else if (expression.GroupFunction.HasValue && nameRelationDic[expression.TargetObjectName] != RelationshipType.OneToMany)
                {
                    setting.ExpressionFeatureInfoList.Remove(expression);
                }
                else if (nameRelationDic[expression.TargetObjectName] == RelationshipType.OneToOne && expression.TargetObjectName != rootName)
                {
                    setting.ExpressionFeatureInfoList.Remove(expression);
                }
                else if (nameRelationDic[expression.TargetObjectName] == RelationshipType.OneToMany && expression.TargetObjectName == rootName)
                {
                    setting.ExpressionFeatureInfoList.Remove(expression);
                }
                else
                {
                    foreach (var item in expression.FeatureInfoList)
                    {
                        // Entries with neither a feature type nor a group function carry no object
                        // reference to check.
                        if (item.FeatureType == null && item.GroupFunction == null)
                        {
                            continue;
                        }
                        if (!nameRelationDic.ContainsKey(item.TargetObjectName))
                        {
                            // Removing from the setting's list while iterating the expression's
                            // own list is allowed; the break stops the inner loop after the
                            // removal.
                            setting.ExpressionFeatureInfoList.Remove(expression);
                            break;
                        }
                    }
                }
            }
        }

        private static void UpdateFeatureSetting(ZTargetEnum ztarget, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, ObjectDetectSettingList detectSettingList, Dictionary<int, int> changeChannelDic, bool updateExpressionCaption, Dictionary<string, string> nameToCaptionDic)
        {
            // Update FeatureInfoList and ExpressionFeatureInfoList
            UpdateFeatureInfoList(ztarget, featureSetting, changeChannelDic);
            UpdateExpressionFeatureInfoList(ztarget, featureSetting, linkSetting, detectSettingList, changeChannelDic, updateExpressionCaption, nameToCaptionDic);
        }

        private static void UpdateFeatureInfoList(ZTargetEnum ztarget, FeatureSetting setting, Dictionary<int, int> changeChannelDic)
        {
            // A new name set per call means duplicates are found only within one feature setting,
            // and the first occurrence wins.
            HashSet<string> nameHashSet = new HashSet<string>();
            // Iterates a snapshot because failing entries are removed from the list inside the
            // loop.
            foreach (var featureInfo in setting.FeatureInfoList.ToArray())
            {
                // Update the contents of FeatureInfo
                if (!UpdateFeatureInfo(ztarget, featureInfo, changeChannelDic, ref nameHashSet))
                {
                    setting.FeatureInfoList.Remove(featureInfo);
                }
            }
        }

        private static bool UpdateFeatureInfo(ZTargetEnum ztarget, FeatureInfo feature, Dictionary<int, int> changeChannelDic, ref HashSet<string> nameHashSet)
        {
            // Update the contents of Feature
            bool isUpdate = UpdateExpressionFeatureInfoSubItem(ztarget, feature, changeChannelDic);

            // Delete duplicated addition of errors
            string name = isUpdate ? feature.ToName(feature.TargetObjectName) : null;
            // The feature has already been converted and channel-remapped in place, so two
            // features whose ToName results match after that change collapse to the first one.
            if (!isUpdate || nameHashSet.Contains(name))
            {
                return false;
            }

            nameHashSet.Add(name);
            return true;
        }

        private static void UpdateExpressionFeatureInfoList(ZTargetEnum ztarget, FeatureSetting setting, ObjectLinkSetting linkSetting, ObjectDetectSettingList detectSettingList, Dictionary<int, int> changeChannelDic, bool updateExpressionCaption, Dictionary<string, string> nameToCaptionDic)
        {
            // The clone drops the expressions so the tables built from it list only plain
            // features; each expression is then checked against those tables.
            var tempSetting = (FeatureSetting)setting.Clone();
            tempSetting.ExpressionFeatureInfoList.Clear();
            // Creation of feature list under input link node with respect to confirmation of ExpressionFeature
            Dictionary<TableInfo, List<IFeatureInfo>> outputDBInfo = FeatureUtility.GetObjectTables(ztarget, tempSetting, linkSetting, detectSettingList);
            // Single requires exactly one table whose SourceName is the link's name; that table is
            // the root feature list.
            List<IFeatureInfo> rootFeatureInfo = outputDBInfo.Single(item => item.Key.SourceName == linkSetting.Name).Value;
            var nameRelationDic = GetNameRelationDic(linkSetting);
            // The root target passed on is the root's detect name (TrgetNode), not the root node's
            // Name.
            UpdateExpressionFeatureInfoList(ztarget, setting, linkSetting.RootLinkSetting.TrgetNode, changeChannelDic, updateExpressionCaption, nameToCaptionDic, outputDBInfo, rootFeatureInfo, nameRelationDic);
        }

        private static void UpdateExpressionFeatureInfoList(ZTargetEnum ztarget, FeatureSetting setting, string rootTargetNode, Dictionary<int, int> changeChannelDic, bool updateExpressionCaption, Dictionary<string, string> nameToCaptionDic, Dictionary<TableInfo, List<IFeatureInfo>> outputDBInfo, List<IFeatureInfo> rootFeatureInfo, Dictionary<string, RelationshipType> nameRelationDic)
        {
            // Iterates a snapshot because unusable expressions are removed from the setting inside
            // the loop.
            var expressionInfoList = setting.ExpressionFeatureInfoList.ToArray();
            for (int i = 0; i < expressionInfoList.Length; i++)
            {
                var expression = expressionInfoList[i];
                bool isPossibleExpressionFeature = true;
                List<IFeatureInfo> targetObjectFeatureInfo = null;

                // If the target of expression's parent is link, set rootTarget to set
                if (nameRelationDic[expression.TargetObjectName] == RelationshipType.OneToOne)
                {
                    // The relationship lookup needs the expression's object in the tree;
                    // RemoveFeatureSetting runs before this in UpdateFeatureSettingList and
                    // removes expressions whose object is missing. An expression on a one-to-one
                    // node is moved onto the root target and checked against the root table only.
                    expression.TargetObjectName = rootTargetNode;
                }

                if (expression.TargetObjectName != rootTargetNode)
                {
                    // For a non-root target the table with that object's name is also searched; it
                    // is null when no such table exists.
                    targetObjectFeatureInfo = outputDBInfo.SingleOrDefault(item => item.Key.SourceName == expression.TargetObjectName).Value;
                }

                // Check if target expression can be used in target tree
                foreach (var feature in expression.FeatureInfoList)
                {
                    if (feature.FeatureType == null && feature.GroupFunction == null)
                    {
                        continue;
                    }
                    // Each referenced feature is converted and remapped in place; one that cannot
                    // be converted, or that is in neither the root table nor the target's table,
                    // makes the whole expression unusable.
                    if (!UpdateExpressionFeatureInfoSubItem(ztarget, feature, changeChannelDic))
                    {
                        isPossibleExpressionFeature = false;
                        break;
                    }

                    if (!rootFeatureInfo.Contains(feature))
                    {
                        if (targetObjectFeatureInfo == null || !targetObjectFeatureInfo.Contains(feature))
                        {
                            isPossibleExpressionFeature = false;
                            break;
                        }
                    }
                }

                // If it is not possible to use targeted ExpressionFeature expression, delete it.
                if (!isPossibleExpressionFeature)
                {
                    setting.ExpressionFeatureInfoList.Remove(expression);
                }
                else if (updateExpressionCaption)
                {
                    // Captions are rebuilt only for expressions that survived, and only when
                    // asked.
                    expression.ExpressionCaption = GetExpressionCaptionFromUserExpression(expression, nameToCaptionDic);
                }
            }
        }

        private static bool UpdateExpressionFeatureInfoSubItem(ZTargetEnum ztarget, FeatureInfo feature, Dictionary<int, int> changeChannelDic)
        {
            // Any Z target other than ThreeD converts toward 2D, the slice target included;
            // callers drop a feature when this returns false.
            bool isChange = ztarget == ZTargetEnum.ThreeD ? FeatureUtility.ChangeFeatureInfo2DTo3D(feature) : FeatureUtility.ChangeFeatureInfo3DTo2D(feature);

            if (isChange)
            {
                if (feature.TargetChannel != null)
                {
                    // Only converted features are remapped; the channel must be a key of the map
                    // or the indexer throws.
                    feature.TargetChannel = changeChannelDic[feature.TargetChannel.Value];
                }
            }

            return isChange;
        }

        private static Dictionary<string, RelationshipType> GetNameRelationDic(ObjectLinkSetting linkSetting)
        {
            var dic = new Dictionary<string, RelationshipType>();
            // Each node's own name and its target detect name map to the node's relationship; a
            // later node with the same key overwrites an earlier one, since the indexer is used
            // instead of Add.
            foreach (var node in linkSetting.GetNodeList())
            {
                dic[node.Name] = node.Relationship;
                dic[node.TrgetNode] = node.Relationship;
            }

            return dic;
        }
        #endregion

        #region gate setting

        private static void UpdateGateSettingList(ZTargetEnum zTarget, ImagingAnalysisProtocol analysisProtocol, Dictionary<int, int> changeChannelDic)
        {
            SyncGateSetting(analysisProtocol);

            // Each gate setting is paired with the link and feature setting of the same target
            // node, after syncing has given every link a gate setting.
            foreach (var setting in analysisProtocol.GateSettingList)
            {
                ObjectLinkSetting linkSetting = analysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == setting.TargetNode);
                FeatureSetting featureSetting = analysisProtocol.FeatureSettingList.SingleOrDefault(item => item.TargetNode == setting.TargetNode);

                UpdateGate(zTarget, setting, featureSetting, linkSetting, analysisProtocol.ObjectDetectSettingList, changeChannelDic);
            }
        }

        private static void SyncGateSetting(ImagingAnalysisProtocol analysisProtocol)
        {
            // Same rebuild as SyncFeatureSetting: keyed by TargetNode with Add, single-node gates
            // kept only if their detect exists, then one gate setting per link, new links getting
            // a default one.
            Dictionary<string, GateSetting> nodeGateDic = new Dictionary<string, GateSetting>();
            foreach (GateSetting setting in analysisProtocol.GateSettingList)
            {
                nodeGateDic.Add(setting.TargetNode, setting);
            }

            analysisProtocol.GateSettingList.Clear();
            foreach (GateSetting setting in nodeGateDic.Values.Where(item => item.TargetNodeType == NodeType.Single))
            {
                if (analysisProtocol.ObjectDetectSettingList.SingleOrDefault(item => item.Name == setting.TargetNode) != null)
                {
                    analysisProtocol.GateSettingList.Add(setting);
                }
            }

            foreach (var node in analysisProtocol.ObjectLinkSettingList)
            {
                if (nodeGateDic.ContainsKey(node.Name))
                {
                    analysisProtocol.GateSettingList.Add(nodeGateDic[node.Name]);
                }
                else
                {
                    analysisProtocol.GateSettingList.Add(DefaultProtocolCreator.GetDefaultGateSetting(node.Name, NodeType.Link));
                }
            }
        }

        private static void UpdateGate(ZTargetEnum zTarget, GateSetting setting, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList, Dictionary<int, int> changeChannelDic)
        {
            // Gates to drop are collected first because the gate list cannot change while it is
            // enumerated; removal happens after the logic-gate pass.
            List<GateInfo> removeList = new List<GateInfo>();
            Dictionary<string, RelationshipType> nameRelationDic = GetNameRelationDic(linkSetting);
            // The root table is built from the gate's feature setting including its expressions,
            // so gate axes may use expression features; Single requires exactly one table named
            // after the link.
            List<IFeatureInfo> rootFeatureInfo = FeatureUtility.GetObjectTables(zTarget, featureSetting, linkSetting, detectList).Single(item => item.Key.SourceName == linkSetting.Name).Value;

            foreach (GateInfo info in setting.GateInfoList)
            {
                if (info.GateAnalysis == GateAnalysisType.MLFeature)
                {
                    // Each gate kind has its own check; anything that is neither an ML feature
                    // gate nor a deep-image gate gets the basic axis check.
                    CheckMLFeatureGate(info, setting.GateInfoList, rootFeatureInfo, ref removeList);
                }
                else if (info.GateAnalysis == GateAnalysisType.DeepImage)
                {
                    CheckDeepImageGate(info, setting.GateInfoList, changeChannelDic, ref removeList);
                }
                else
                {
                    CheckGateBasic(info, zTarget, linkSetting, changeChannelDic, nameRelationDic, rootFeatureInfo, ref removeList);
                }
            }

            // Logic gates whose calculation node is being removed join the list before removal,
            // and the removal then takes descendants with their parents.
            CheckLogicGate(setting, ref removeList);

            if (removeList.Count > 0)
            {
                RemoveGateNode(setting, removeList);
            }
        }

        private static void CheckGateBasic(GateInfo info, ZTargetEnum zTarget, ObjectLinkSetting linkSetting, Dictionary<int, int> changeChannelDic, Dictionary<string, RelationshipType> nameRelationDic, List<IFeatureInfo> rootFeatureInfo, ref List<GateInfo> removeList)
        {
            // Gates without graph parameters pass unchecked.
            if (info.GateParamter != null && info.GateParamter.GraphParameter != null)
            {
                bool isValid = true;
                GraphParameter graphParameter = info.GateParamter.GraphParameter;
                // The Y axis is checked only if X passed; each check rewrites the axis feature
                // setting in place.
                if (isValid && graphParameter.XAxisFeature != null)
                {
                    isValid = UpdateGateFeatureSetting(zTarget, graphParameter.XAxisFeature, linkSetting, changeChannelDic, nameRelationDic, rootFeatureInfo);
                }

                if (isValid && graphParameter.YAxisFeature != null)
                {
                    isValid = UpdateGateFeatureSetting(zTarget, graphParameter.YAxisFeature, linkSetting, changeChannelDic, nameRelationDic, rootFeatureInfo);
                }

                if (!isValid)
                {
                    removeList.Add(info);
                }
            }
        }

        private static bool UpdateGateFeatureSetting(ZTargetEnum zTarget, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, Dictionary<int, int> changeChannelDic, Dictionary<string, RelationshipType> nameRelationDic, List<IFeatureInfo> rootFeatureInfo)
        {
            // The axis setting is pruned against the tree, converted and remapped, and then
            // reduced to the single feature GetIFeatureInfoForGate returns.
            RemoveFeatureSetting(featureSetting, nameRelationDic, linkSetting.RootLinkSetting.Name);
            UpdateFeatureInfoList(zTarget, featureSetting, changeChannelDic);

            var feature = featureSetting.GetIFeatureInfoForGate();
            featureSetting.FeatureInfoList.Clear();
            featureSetting.ExpressionFeatureInfoList.Clear();
            if (feature != null && rootFeatureInfo.Contains(feature))
            {
                // The root table's own instance replaces the axis feature, so the axis refers to
                // the same object the root table holds.
                var item = rootFeatureInfo.First(i => i.Equals(feature));
                if (item is FeatureInfo)
                {
                    featureSetting.FeatureInfoList.Add(item as FeatureInfo);
                }
                else if (item is ExpressionFeatureInfo)
                {
                    featureSetting.ExpressionFeatureInfoList.Add(item as ExpressionFeatureInfo);
                }
            }

            // Valid when the one feature was put back, which happens only when the gate feature is
            // found in the root table.
            return featureSetting.FeatureInfoList.Count + featureSetting.ExpressionFeatureInfoList.Count > 0;
        }

        private static void CheckMLFeatureGate(GateInfo info, List<GateInfo> gateInfoList, List<IFeatureInfo> rootFeatureInfo, ref List<GateInfo> removeList)
        {
            if (info.MLFeatureParameter == null)
            {
                return;
            }

            bool isVaild = true;

            // Plain ML features must be present in the root table; they are matched by equality
            // and not replaced.
            foreach (FeatureInfo feature in info.MLFeatureParameter.FeatureSetting.FeatureInfoList)
            {
                if (!rootFeatureInfo.Contains(feature))
                {
                    isVaild = false;
                    break;
                }
            }

            if (isVaild)
            {
                // Expression features must also be present, and each is swapped for the root
                // table's equal instance by index; the cast assumes that equal item is an
                // expression.
                for (int i = 0; i < info.MLFeatureParameter.FeatureSetting.ExpressionFeatureInfoList.Count; i++)
                {
                    ExpressionFeatureInfo feature = info.MLFeatureParameter.FeatureSetting.ExpressionFeatureInfoList[i];
                    if (!rootFeatureInfo.Contains(feature))
                    {
                        isVaild = false;
                        break;
                    }

                    ExpressionFeatureInfo exprFeature = (ExpressionFeatureInfo)rootFeatureInfo.First(item => item.Equals(feature));
                    info.MLFeatureParameter.FeatureSetting.ExpressionFeatureInfoList[i] = exprFeature;
                }
            }

            if (!isVaild)
            {
                // An invalid gate puts every gate sharing its GraphName on the remove list, itself
                // included.
                foreach (var item in gateInfoList)
                {
                    if (info.GraphName == item.GraphName)
                    {
                        removeList.Add(item);
                    }
                }
            }
        }

        private static void CheckDeepImageGate(GateInfo info, List<GateInfo> gateInfoList, Dictionary<int, int> changeChannelDic, ref List<GateInfo> removeList)
        {
            if (info.DeepImageParameter == null)
            {
                return;
            }

            bool isVaild = true;
            // The input channels are remapped in place; a channel that is not a key of the map is
            // left as it is.
            var channelList = info.DeepImageParameter.InputChannelList;
            for (int i = 0; i < channelList.Count && isVaild; i++)
            {
                if (changeChannelDic.ContainsKey(channelList[i]))
                {
                    channelList[i] = changeChannelDic[channelList[i]];
                    // A remapped channel equal to any earlier input invalidates the gate: with
                    // inputs [2, 3] and 3 mapped to 2, the list becomes [2, 2] and the gate is
                    // removed with the others on its graph.
                    for (int j = 0; j < i && isVaild; j++)
                    {
                        isVaild = channelList[i] != channelList[j];
                    }
                }
            }

            if (!isVaild)
            {
                foreach (var item in gateInfoList)
                {
                    if (info.GraphName == item.GraphName)
                    {
                        removeList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Every logic gate with a calculation node is considered, so LogicGateParameter must be
        /// set on each LogicGate entry.
        /// </summary>
        private static void CheckLogicGate(GateSetting setting, ref List<GateInfo> removeList)
        {
            // Delete a logic gate that includes a parent node that does not exist in the list of nodes.
            List<GateInfo> logicList = setting.GateInfoList.Where(item => item.GateAnalysis == GateAnalysisType.LogicGate && item.LogicGateParameter.CalcNode != null).ToList();
            HashSet<GateInfo> alreadySet = new HashSet<GateInfo>();
            bool isChanged;
            // The loop repeats because a logic gate added in one pass can be the calculation node
            // of another. If L2 depends on L1, L1 on a removed gate G, and L2 comes first in the
            // list, the first pass adds L1 and the second adds L2; it stops when a pass adds
            // nothing or every logic gate was added.
            do
            {
                isChanged = false;

                foreach (var info in logicList)
                {
                    if (!alreadySet.Contains(info) && removeList.Any(item => info.LogicGateParameter.CalcNode == item.Name))
                    {
                        removeList.Add(info);
                        alreadySet.Add(info);
                        isChanged = true;
                    }
                }
            }
            while (isChanged && alreadySet.Count < logicList.Count);
        }

        private static void RemoveGateNode(GateSetting target, List<GateInfo> removeList)
        {
            // Children who have a parent node deleted are also removed.
            Queue<GateInfo> removeQueue = new Queue<GateInfo>(removeList);

            while (removeQueue.Count > 0)
            {
                GateInfo node = removeQueue.Dequeue();
                // Remove returns false for a gate already gone, so a gate reached twice is handled
                // once; children are matched by ParentNode against the removed gate's name, so
                // whole subtrees go, level by level.
                if (target.GateInfoList.Remove(node))
                {
                    // Add child tag to remove queue
                    foreach (var child in target.GateInfoList.Where(item => item.ParentNode == node.Name))
                    {
                        removeQueue.Enqueue(child);
                    }
                }
            }
        }

        #endregion

        #region tracking

        private static void UpdateTrackingList(ImagingAnalysisProtocol analysisProtocol)
        {
            // Syncing gives every link a tracking setting and drops single-node ones whose detect
            // is gone.
            SyncTracking(analysisProtocol);

            foreach (var setting in analysisProtocol.ObjectTrackingSettingList)
            {
                ObjectLinkSetting link = analysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == setting.TargetNode);
                // Single-node settings return at once in UpdateTracking, so their null link is not
                // read.
                UpdateTracking(setting, link);
            }

            bool isChanged = false;
            var noTimelapseTracking = new List<ObjectTrackingSetting>();
            foreach (ObjectTrackingSetting setting in analysisProtocol.ObjectTrackingSettingList)
            {
                // isChanged here means at least one setting uses TimeOrTimelapse.
                if (setting.TTarget == TimeAnalysisType.TimeOrTimelapse) isChanged = true;
                else noTimelapseTracking.Add(setting);
            }

            // When any tracking uses timelapse, all the other trackings use timelapse too.
            if (isChanged && noTimelapseTracking.Count > 0)
            {
                foreach (ObjectTrackingSetting setting in noTimelapseTracking)
                {
                    // Switched settings also lose their region tracking parameters: with one
                    // TimeOrTimelapse setting and two Tracking settings, both Tracking ones become
                    // TimeOrTimelapse with null parameters.
                    setting.TTarget = TimeAnalysisType.TimeOrTimelapse;
                    setting.ObjectRegionTrackingParameter = null;
                }
            }
        }

        private static void SyncTracking(ImagingAnalysisProtocol analysisProtocol)
        {
            // Same rebuild as the feature and gate syncs: keyed by TargetNode with Add, current
            // single-node settings first, then one per link, with a default for new links.
            Dictionary<string, ObjectTrackingSetting> nodeTrackingDic = new Dictionary<string, ObjectTrackingSetting>();
            foreach (ObjectTrackingSetting setting in analysisProtocol.ObjectTrackingSettingList)
            {
                nodeTrackingDic.Add(setting.TargetNode, setting);
            }

            analysisProtocol.ObjectTrackingSettingList.Clear();
            foreach (ObjectTrackingSetting setting in nodeTrackingDic.Values.Where(item => item.TargetNodeType == NodeType.Single))
            {
                if (analysisProtocol.ObjectDetectSettingList.SingleOrDefault(item => item.Name == setting.TargetNode) != null)
                {
                    analysisProtocol.ObjectTrackingSettingList.Add(setting);
                }
            }

            foreach (ObjectLinkSetting node in analysisProtocol.ObjectLinkSettingList)
            {
                if (nodeTrackingDic.ContainsKey(node.Name))
                {
                    analysisProtocol.ObjectTrackingSettingList.Add(nodeTrackingDic[node.Name]);
                }
                else
                {
                    analysisProtocol.ObjectTrackingSettingList.Add(DefaultProtocolCreator.GetDefaultObjectTrackingSetting(node.Name, NodeType.Link));
                }
            }
        }

        private static void UpdateTracking(ObjectTrackingSetting setting, ObjectLinkSetting link)
        {
            if (setting.TargetNodeType == NodeType.Single) return;

            // Only Link settings in Tracking mode are adjusted; ObjectRegionTrackingParameter must
            // then be non-null.
            if (setting.TTarget == TimeAnalysisType.Tracking)
            {
                ObjectRegionTrackingParameter parameter = setting.ObjectRegionTrackingParameter;

                HashSet<string> nameHashSet = new HashSet<string>();
                foreach (ITargetNode target in link.GetNodeList())
                {
                    if (target.Relationship == RelationshipType.OneToOne)
                    {
                        nameHashSet.Add(target.TrgetNode);
                    }
                }

                // A tracking target that is no longer among the link's detect names is reset to
                // the root node's Name.
                if (!link.GetLinkDetectNameList().Contains(parameter.TargetObjectName))
                {
                    parameter.TargetObjectName = link.RootLinkSetting.Name;
                }
            }
        }

        #endregion

        #region postprocess

        private static PostProcessList UpdatePostProcessList(AnalysisProtocol protocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock, bool excludeOutputFeature = false, bool excludeOutputExcludeSetting = false)
        {
            // A null protocol or post-process list gives null, so the caller's list becomes null
            // too.
            if (protocol == null || protocol.PostProcessList == null)
            {
                return null;
            }

            // The result is a new list with the old StructVersion holding only OutputFeature
            // entries, each a clone whose output feature list is replaced by the result of
            // UpdateOutputFeatureSettingList; entries of other process types are not copied.
            var newProcessList = new PostProcessList();
            newProcessList.StructVersion = protocol.PostProcessList.StructVersion;

            for (int i = 0; i < protocol.PostProcessList.Count; i++)
            {
                var post = protocol.PostProcessList[i];

                // Only processed if it is output Feature
                if (post.ProcessType == PostProcessType.OutputFeature)
                {
                    var outputFeatureSettingList = UpdateOutputFeatureSettingList(protocol, post.OutputFeatureSettingList, metaData, measurementBlock, excludeOutputFeature, excludeOutputExcludeSetting);

                    var newPost = (PostProcess)post.Clone();
                    newPost.OutputFeatureSettingList = outputFeatureSettingList;
                    newProcessList.Add(newPost);
                }
            }

            return newProcessList;
        }

        private static OutputFeatureSettingList UpdateOutputFeatureSettingList(AnalysisProtocol protocol, OutputFeatureSettingList outputFeatureSettingList, MeasurementMetaData metaData, MeasurementBlock measurementBlock, bool excludeOutputFeature, bool excludeOutputExcludeSetting)
        {
            OutputFeatureSettingList outputData;
            if (outputFeatureSettingList == null)
            {
                outputData = new OutputFeatureSettingList();
            }
            else
            {
                // The clone keeps its existing output entries only when output features are
                // excluded from the update; otherwise it is emptied and refilled from the feature
                // settings.
                outputData = (OutputFeatureSettingList)outputFeatureSettingList.Clone();
                if (!excludeOutputFeature)
                {
                    outputData.Clear();
                }
            }

            // Directory.Exists returns false for a null, empty or missing path, so any such output
            // path switches the output to the analysis folder.
            if (!outputData.IsAnalysisFolder && !Directory.Exists(outputData.OutputPath))
            {
                outputData.IsAnalysisFolder = true;
            }

            FeatureSettingList featureSettingList = protocol.ImagingAnalysisProtocol.FeatureSettingList;

            if (!excludeOutputFeature)
            {
                // The original list, not the emptied clone, is the source of the IsOutput flags
                // carried over.
                UpdateOutputFeature(outputFeatureSettingList, featureSettingList, ref outputData);
            }

            if (!excludeOutputExcludeSetting)
            {
                // The exclude setting is rebuilt from the original list's exclude setting, keeping
                // only entries for files the protocol would still write.
                outputData.OutputExcludeSetting = UpdateOutputExcludeSetting(outputFeatureSettingList.OutputExcludeSetting, protocol, metaData, measurementBlock);
            }

            return outputData;
        }

        private static void UpdateOutputFeature(OutputFeatureSettingList outputFeatureSettingList, FeatureSettingList featureSettingList, ref OutputFeatureSettingList outputData)
        {
            // One output setting is made per feature setting, in feature list order, so output
            // settings for targets that no longer exist disappear.
            foreach (FeatureSetting featureSetting in featureSettingList)
            {
                // Generate Feature by default value
                OutputFeatureSetting defaultSetting = DefaultProtocolCreator.CreateDefaultOutputFeatureSetting(featureSetting);

                // Update if there is a matching targetNodetype and targetNode
                OutputFeatureSetting targetSetting = outputFeatureSettingList.SingleOrDefault(item => featureSetting.TargetNodeType == item.TargetNodeType && featureSetting.TargetNode == item.TargetNode);
                // The old setting is matched by node type and node name; SingleOrDefault throws if
                // two old output settings match.
                if (targetSetting != null)
                {
                    // Update IsOutput information of FeatureInfo corresponding to Feature before change
                    SyncOutputFeatureSetting(targetSetting, ref defaultSetting);
                }

                // The default setting carries the current feature list; only IsOutput flags come
                // from the old one.
                outputData.Add(defaultSetting);
            }
        }

        private static void SyncOutputFeatureSetting(OutputFeatureSetting oldFeatureSetting, ref OutputFeatureSetting outputFeatureSetting)
        {
            // New output infos are grouped per object and then per feature group, each entry
            // mapping an info to itself, so an old info can reach its equal new instance by key.
            Dictionary<string, Dictionary<string, Dictionary<OutputFeatureInfo, OutputFeatureInfo>>> featureGroupDic = GroupingOutputFeatureInfoList(outputFeatureSetting);

            // Records, per object and group, the new infos whose IsOutput was copied from an old
            // one; only these count as known choices in the steps below.
            Dictionary<string, Dictionary<string, HashSet<OutputFeatureInfo>>> outputFeatureDic = new Dictionary<string, Dictionary<string, HashSet<OutputFeatureInfo>>>();
            foreach (var objectItem in featureGroupDic)
            {
                outputFeatureDic.Add(objectItem.Key, new Dictionary<string, HashSet<OutputFeatureInfo>>());
                foreach (var groupFunc in objectItem.Value)
                {
                    outputFeatureDic[objectItem.Key].Add(groupFunc.Key, new HashSet<OutputFeatureInfo>());
                }
            }

            // Process in each table
            foreach (var sourceItem in oldFeatureSetting.OutputFeatureInfoList)
            {
                // Old infos for objects that no longer exist are ignored.
                if (featureGroupDic.ContainsKey(sourceItem.TargetObjectName))
                {
                    foreach (var featureItem in featureGroupDic[sourceItem.TargetObjectName])
                    {
                        // Equal infos are found through OutputFeatureInfo equality, and the first
                        // group holding one wins.
                        if (featureItem.Value.ContainsKey(sourceItem))
                        {
                            // Reflect the output information of sourceItem in featureItem of featureGroupDic
                            featureItem.Value[sourceItem].IsOutput = sourceItem.IsOutput;

                            // Collect the updated item by object and feature group
                            outputFeatureDic[sourceItem.TargetObjectName][featureItem.Key].Add(featureItem.Value[sourceItem]);
                            break;
                        }
                    }
                }
            }

            // Reflect IsOutput of the updated items to the other items in each feature group
            foreach (var objectItem in featureGroupDic)
            {
                foreach (var groupFunc in objectItem.Value)
                {
                    // New infos with no old counterpart first take their flag from carried infos
                    // of the same group, by channel and name.
                    ValidateChannelFromOutputFeatureSetting(outputFeatureDic[objectItem.Key][groupFunc.Key],
                        groupFunc.Value.Values.ToList());
                }
            }

            // Reflect IsOutput of group function to channel group
            foreach (var objectItem in featureGroupDic)
            {
                // Then group-function infos take their flag from the non-grouped info with the
                // same object, name and channel and from carried infos with the same group
                // function; this must follow the channel step, whose results it reads.
                HashSet<OutputFeatureInfo> parameterHash = new HashSet<OutputFeatureInfo>();
                foreach (var subfeature in outputFeatureDic[objectItem.Key])
                {
                    foreach (var feature in subfeature.Value)
                    {
                        parameterHash.Add(feature);
                    }
                }

                List<OutputFeatureInfo> parameterList = new List<OutputFeatureInfo>();

                foreach (var groupFunc in objectItem.Value)
                {
                    parameterList.AddRange(groupFunc.Value.Values);
                }

                ValidateGroupFuncFromOutputFeatureSetting(parameterHash, parameterList);
            }
        }

        private static void ValidateChannelFromOutputFeatureSetting(HashSet<OutputFeatureInfo> changeList, List<OutputFeatureInfo> parameterList)
        {
            Dictionary<int, bool> channelDic = new Dictionary<int, bool>();
            Dictionary<string, bool> nameDic = new Dictionary<string, bool>();
            // Only carried infos with a channel contribute; a channel or name counts as output if
            // any carried info with it is output.
            foreach (var item in changeList.Where(item => item.TargetChannel != null))
            {
                int channel = item.TargetChannel.Value;
                if (!channelDic.ContainsKey(channel))
                {
                    channelDic.Add(channel, false);
                }

                channelDic[channel] = channelDic[channel] || item.IsOutput;

                if (item.Name != null && item.Name != "")
                {
                    string name = item.Name;
                    if (!nameDic.ContainsKey(name))
                    {
                        nameDic.Add(name, false);
                    }

                    nameDic[name] = nameDic[name] || item.IsOutput;
                }
            }

            // Each new non-grouped info is output only when its name and its channel both count as
            // output, an unknown name or channel counting as output. With carried Area on ch1
            // true, Area on ch2 false and Mean on ch1 false, channels give {1: true, 2: false} and
            // names {Area: true, Mean: false}; a new Perimeter on ch1 becomes true and on ch2
            // false.
            foreach (var item in parameterList.Where(item => !changeList.Contains(item) && item.GroupFunction == null))
            {
                bool isNameOutput = true;
                bool isChannelOutput = true;
                if (item.Name != null && nameDic.ContainsKey(item.Name))
                {
                    isNameOutput = nameDic[item.Name];
                }

                if (item.TargetChannel != null)
                {
                    if (channelDic.ContainsKey(item.TargetChannel.Value))
                    {
                        isChannelOutput = channelDic[item.TargetChannel.Value];
                    }
                }

                item.IsOutput = isNameOutput && isChannelOutput;
            }
        }

        private static void ValidateGroupFuncFromOutputFeatureSetting(HashSet<OutputFeatureInfo> changeList, List<OutputFeatureInfo> parameterList)
        {
            Dictionary<GroupFunctionType, bool> groupDic = new Dictionary<GroupFunctionType, bool>();
            Dictionary<Tuple<string, string, int?>, bool> nameDic = new Dictionary<Tuple<string, string, int?>, bool>();
            // A group function counts as output if any carried info using it is output.
            foreach (OutputFeatureInfo item in changeList.Where(item => item.GroupFunction != null))
            {
                var groupType = item.GroupFunction.Value;
                if (!groupDic.ContainsKey(groupType))
                {
                    groupDic.Add(groupType, false);
                }

                groupDic[groupType] = groupDic[groupType] || item.IsOutput;
            }

            // Every non-grouped info of the object is keyed by object, name and channel with Add,
            // so two such infos sharing all three make this throw.
            foreach (OutputFeatureInfo item in parameterList.Where(item => item.GroupFunction == null))
            {
                var newKey = new Tuple<string, string, int?>(item.TargetObjectName, item.Name, item.TargetChannel);
                nameDic.Add(newKey, item.IsOutput);
            }

            // A new grouped info is output only when its base feature and its group function both
            // count as output; if the non-grouped Area on ch1 is off, a new group-function info
            // for Area on ch1 is off whatever its group function says.
            foreach (OutputFeatureInfo item in parameterList.Where(item => !changeList.Contains(item) && item.GroupFunction != null))
            {
                bool isNameOutput = true;
                bool isGroupOutput = true;
                var key = new Tuple<string, string, int?>(item.TargetObjectName, item.Name, item.TargetChannel);
                if (nameDic.ContainsKey(key))
                {
                    isNameOutput = nameDic[key];
                }

                if (groupDic.ContainsKey(item.GroupFunction.Value))
                {
                    isGroupOutput = groupDic[item.GroupFunction.Value];
                }

                item.IsOutput = isNameOutput && isGroupOutput;
            }
        }

        private static void UpdateGroupFuncFromOutputFeatureSetting(OutputFeatureInfo source, Dictionary<string, Dictionary<OutputFeatureInfo, OutputFeatureInfo>> featureGroupDic)
        {
            if (source.GroupFunction == null)
            {
                // IsOutput is updated if it is not a group function.
                return;
            }

            foreach (var outputTable in featureGroupDic)
            {
                foreach (var feature in outputTable.Value.Where(feature => feature.Key.GroupFunction == source.GroupFunction))
                {
                    feature.Value.IsOutput = source.IsOutput;
                }
            }
        }


        private static Dictionary<string, Dictionary<string, Dictionary<OutputFeatureInfo, OutputFeatureInfo>>> GroupingOutputFeatureInfoList(OutputFeatureSetting featureSetting)
        {
            var result = new Dictionary<string, Dictionary<string, Dictionary<OutputFeatureInfo, OutputFeatureInfo>>>();
            var outputGroupList = featureSetting.OutputFeatureInfoList.GroupBy(item => item.TargetObjectName);

            foreach (var outputList in outputGroupList)
            {
                var groupDic = new Dictionary<string, Dictionary<OutputFeatureInfo, OutputFeatureInfo>>();
                // Add group function at AnlysisFunction before other processing
                foreach (var item in FeatureUtility.calculateFeatureDic)
                {
                    // One group per calculateFeatureDic key string, plus Other, exists before any
                    // info is placed, so every group is present even when empty.
                    groupDic.Add(item.Key.Item1, new Dictionary<OutputFeatureInfo, OutputFeatureInfo>());
                }

                groupDic.Add("Other", new Dictionary<OutputFeatureInfo, OutputFeatureInfo>());

                foreach (var feature in outputList)
                {
                    bool isFound = false;

                    // Check if already existing group functions
                    foreach (var item in FeatureUtility.calculateFeatureDic)
                    {
                        // An info joins the first group whose feature types include one whose name
                        // equals the info's Name, otherwise Other; Add throws if equal infos fall
                        // into the same group.
                        if (item.Value.Any(item2 => item2.Key.ToString() == feature.Name))
                        {
                            groupDic[item.Key.Item1].Add(feature, feature);
                            isFound = true;
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        groupDic["Other"].Add(feature, feature);
                    }
                }

                result.Add(outputList.Key, groupDic);
            }

            return result;
        }

        private static OutputExcludeSetting UpdateOutputExcludeSetting(OutputExcludeSetting excludeSetting, AnalysisProtocol protocol, MeasurementMetaData metaData, MeasurementBlock measurementBlock)
        {
            // The scan data name is the last segment of BaseDirectory; the CSV file list is
            // computed for the block's TMin..TMax with isUniqueCell set.
            string scanDataName = new DirectoryInfo(metaData.BaseDirectory).Name;
            int tMin = measurementBlock.TMin;
            int tMax = measurementBlock.TMax;
            bool isUniqueCell = true;
            HashSet<string> filesSet = new HashSet<string>(CSVOutputController.GetCSVFileList(scanDataName, tMin, tMax, protocol, isUniqueCell));

            var newExculdeSetting = excludeSetting.Clone() as OutputExcludeSetting;
            newExculdeSetting.OutputExcludeInfoList.Clear();
            // Only exclusion entries whose file name is still among those CSV files are kept, each
            // as a clone.
            foreach (var oldInfo in excludeSetting.OutputExcludeInfoList)
            {
                if (filesSet.Contains(oldInfo.ExcludeFileName))
                {
                    newExculdeSetting.OutputExcludeInfoList.Add(oldInfo.Clone() as OutputExcludeInfo);
                }
            }

            return newExculdeSetting;
        }
        #endregion

        #region preprocess
        private static PreProcessList UpdatePreprocessList(AnalysisProtocol protocol, MeasurementBlock block, bool isChangeZtarget, bool isChangeFTarget)
        {
            // Without a pre-process list nothing is changed and null is returned.
            if (protocol.PreProcessList == null)
            {
                return null;
            }

            // The map is built from the protocol's current channel setting.
            var changeChannelDic = GetChUpdateDic(protocol, protocol.ChannelSetting);

            PreProcess deepImageResponse = protocol.PreProcessList.SingleOrDefault(pre => pre.ProcessType == PreProcessType.DeepImageResponse);
            if (deepImageResponse != null)
            {
                // Default value obtained from scandata that is not included in the analysis range
                if (!CheackDeepImageResponseGroupAnalysisRange(deepImageResponse.DeepImageResponseSetting, protocol.AnalysisRangeSetting, block))
                {
                    // A response group that no longer fits the range or block drops the whole
                    // pre-process list, not only this process; the threshold check below does the
                    // same.
                    return null;
                }

                // The input channels become the distinct replacement channels in the map's
                // enumeration order; a map {1→1, 2→2, 3→2} gives [1, 2].
                var inputlist = new List<int>();
                foreach (var dic in changeChannelDic.Values)
                {
                    if (!inputlist.Contains(dic))
                    {
                        inputlist.Add(dic);
                    }
                }

                deepImageResponse.DeepImageResponseSetting.InputChannelList = inputlist;

                if (isChangeZtarget)
                {
                    foreach (var responseGroup in deepImageResponse.DeepImageResponseSetting.ResponseGroupList)
                    {
                        // On a Z target change each response group takes a clone of the protocol's
                        // Z stack setting; on an F target change, a clone of its field setting.
                        responseGroup.AnalysisRangeSetting.AnalysisZStack = (AnalysisZStack)protocol.AnalysisRangeSetting.AnalysisZStack.Clone();
                    }
                }

                if (isChangeFTarget)
                {
                    foreach (var responseGroup in deepImageResponse.DeepImageResponseSetting.ResponseGroupList)
                    {
                        responseGroup.AnalysisRangeSetting.AnalysisFields = (AnalysisFields)protocol.AnalysisRangeSetting.AnalysisFields.Clone();
                    }
                }
            }

            PreProcess deepImageThreshold = protocol.PreProcessList.SingleOrDefault(pre => pre.ProcessType == PreProcessType.DeepImageThreshold);
            if (deepImageThreshold != null)
            {
                // Default value obtained from scandata that is not included in the analysis range
                if (!CheackDeepImageThresholdTimePointSetting(deepImageThreshold.DeepImageThresholdSetting, protocol, block))
                {
                    return null;
                }

                var inputlist = new List<int>();
                foreach (var dic in changeChannelDic.Values)
                {
                    if (!inputlist.Contains(dic))
                    {
                        inputlist.Add(dic);
                    }
                }

                deepImageThreshold.DeepImageThresholdSetting.InputChannelList = inputlist;
            }

            // The protocol's own list is returned after the in-place changes, not a copy.
            return protocol.PreProcessList;
        }

        /// <summary>
        /// Checks the deep image response group analysis range.
        /// </summary>
        /// <param name="deepImageResponseSetting">The deep image response setting.</param>
        /// <param name="analysisRangeSetting">The analysis range setting.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        public static bool CheackDeepImageResponseGroupAnalysisRange(DeepImageResponseSetting deepImageResponseSetting, AnalysisRangeSetting analysisRangeSetting, MeasurementBlock block)
        {
            // Check the analysis area deviation of response group
            bool isWellValid = CheackDeepImageResponseGroupAnalysisRangeWells(deepImageResponseSetting, analysisRangeSetting, block);
            bool isTimeValid = CheackDeepImageResponseGroupAnalysisRangeTimePoints(deepImageResponseSetting, analysisRangeSetting, block);
            bool isZValid = CheackDeepImageResponseGroupAnalysisRangeZStack(deepImageResponseSetting, analysisRangeSetting, block);
            bool isFieldValid = CheackDeepImageResponseGroupAnalysisRangeField(deepImageResponseSetting, analysisRangeSetting, block);

            // All four checks run before their results are combined, and the range is valid only
            // if each one passes.
            return isWellValid && isTimeValid && isZValid && isFieldValid;
        }

        /// <summary>
        /// Checks the deep image response group analysis range field.
        /// </summary>
        /// <param name="deepImageResponseSetting">The deep image response setting.</param>
        /// <param name="analysisRangeSetting">The analysis range setting.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        public static bool CheackDeepImageResponseGroupAnalysisRangeField(DeepImageResponseSetting deepImageResponseSetting, AnalysisRangeSetting analysisRangeSetting, MeasurementBlock block)
        {
            foreach (var responseGroup in deepImageResponseSetting.ResponseGroupList)
            {
                var fields = responseGroup.AnalysisRangeSetting.AnalysisFields;
                // Only IsInclude groups are checked; other field targets pass.
                if (fields.FieldTarget == FieldTargetType.IsInclude)
                {
                    if (fields.SameIgnoreFields != null && fields.SameIgnoreFields.Count > 0)
                    {
                        // Same-ignore fields require a block whose IsSameField is set and must lie
                        // within FMin..FMax; with FMin 1 and FMax 4, a set {2, 6} fails.
                        if (block.IsSameField)
                        {
                            if (block.FMax < fields.SameIgnoreFields.Max() || block.FMin > fields.SameIgnoreFields.Min()) { return false; }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    foreach (var ignoreField in fields)
                    {
                        // Each per-well ignore entry needs its well, by row and column, in the
                        // block with at least that many fields; SingleOrDefault throws if two
                        // block wells share a position.
                        var well = block.WellList.SingleOrDefault(w => (w.Well.Row == ignoreField.Row) && (w.Well.Column == ignoreField.Column));
                        if (well != null)
                        {
                            if (well.FieldCount < ignoreField.Number) { return false; }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the deep image response group analysis range z stack.
        /// </summary>
        /// <param name="deepImageResponseSetting">The deep image response setting.</param>
        /// <param name="analysisRangeSetting">The analysis range setting.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        public static bool CheackDeepImageResponseGroupAnalysisRangeZStack(DeepImageResponseSetting deepImageResponseSetting, AnalysisRangeSetting analysisRangeSetting, MeasurementBlock block)
        {
            foreach (ResponseGroup responseGroup in deepImageResponseSetting.ResponseGroupList)
            {
                // Only Range targets are checked; the range must lie within ZMin..ZMax.
                if (responseGroup.AnalysisRangeSetting.AnalysisZStack.ZStackTarget == ZStackTargetType.Range)
                {
                    var range = responseGroup.AnalysisRangeSetting.AnalysisZStack.ZStackRange;
                    if ((range.Max > block.ZMax) || (range.Min < block.ZMin))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the deep image response group analysis range time points.
        /// </summary>
        /// <param name="deepImageResponseSetting">The deep image response setting.</param>
        /// <param name="analysisRangeSetting">The analysis range setting.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        public static bool CheackDeepImageResponseGroupAnalysisRangeTimePoints(DeepImageResponseSetting deepImageResponseSetting, AnalysisRangeSetting analysisRangeSetting, MeasurementBlock block)
        {
            foreach (ResponseGroup responseGroup in deepImageResponseSetting.ResponseGroupList)
            {
                // Selected time points must all lie within TMin..TMax, and a Range must have both
                // ends there; other targets pass.
                if (responseGroup.AnalysisRangeSetting.AnalysisTimePoints.TimePointTarget == TimePointTargetType.Selection)
                {
                    foreach (var item in responseGroup.AnalysisRangeSetting.AnalysisTimePoints.SelectionTimePoint)
                    {
                        if ((item > block.TMax) || (item < block.TMin))
                        {
                            return false;
                        }
                    }
                }
                else if (responseGroup.AnalysisRangeSetting.AnalysisTimePoints.TimePointTarget == TimePointTargetType.Range)
                {
                    var range = responseGroup.AnalysisRangeSetting.AnalysisTimePoints.TimePointRange;
                    if ((range.Max > block.TMax) || (range.Min < block.TMin))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the deep image response group analysis range wells.
        /// </summary>
        /// <param name="deepImageResponseSetting">The deep image response setting.</param>
        /// <param name="analysisRangeSetting">The analysis range setting.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        public static bool CheackDeepImageResponseGroupAnalysisRangeWells(DeepImageResponseSetting deepImageResponseSetting, AnalysisRangeSetting analysisRangeSetting, MeasurementBlock block)
        {
            foreach (ResponseGroup responseGroup in deepImageResponseSetting.ResponseGroupList)
            {
                // Each response group must list as many wells as the protocol's range; then every
                // well a group analyses must exist in the block at the same row and column.
                if (responseGroup.AnalysisRangeSetting.AnalysisWells.Count != analysisRangeSetting.AnalysisWells.Count)
                {
                    return false;
                }
            }

            HashSet<Tuple<int, int>> hashsetNumbers = new HashSet<Tuple<int, int>>();
            foreach (var row in block.WellList)
            {
                hashsetNumbers.Add(new Tuple<int, int>(row.Well.Row, row.Well.Column));
            }

            foreach (ResponseGroup responseGroup in deepImageResponseSetting.ResponseGroupList)
            {
                foreach (AnalysisWell analysisWell in responseGroup.AnalysisRangeSetting.AnalysisWells)
                {
                    if (analysisWell.IsAnalysis)
                    {
                        if (!hashsetNumbers.Contains(new Tuple<int, int>(analysisWell.Row, analysisWell.Column)))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the deep image threshold dose setting.
        /// </summary>
        /// <param name="deepImageThresholdSetting">The deep image threshold setting.</param>
        /// <param name="protocol">The protocol.</param>
        /// <param name="experimentInfo">The experiment info.</param>
        /// <returns></returns>
        public static bool CheackDeepImageThresholdDoseSetting(DeepImageThresholdSetting deepImageThresholdSetting, AnalysisProtocol protocol, ExperimentInfo experimentInfo)
        {
            // Only Dose training is checked; it needs experiment info and at least two distinct
            // dose amounts among the analysed wells, matched by row and column. Doses 0, 0 and 10
            // give two distinct values and pass; a single dose fails.
            if (deepImageThresholdSetting.TrainType != DeepImageThresholdTrainType.Dose)
            {
                return true;
            }

            if (experimentInfo == null)
            {
                return false;
            }

            List<Tuple<int, int>> analysisWellsNumber = protocol.AnalysisRangeSetting.AnalysisWells.Where(w => w.IsAnalysis).Select(w => new Tuple<int, int>(w.Row, w.Column)).ToList();

            HashSet<Tuple<int, int>> hashsetNumbers = new HashSet<Tuple<int, int>>();
            analysisWellsNumber.ForEach(n => hashsetNumbers.Add(n));
            var doseList = experimentInfo.WellDataList.Where(w => hashsetNumbers.Contains(new Tuple<int, int>(w.Row, w.Column))).ToList().Select(w => w.DoseAmount).Distinct().ToList().OrderBy(d => d).ToList();

            if (doseList.Count <= 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the deep image threshold time point setting.
        /// </summary>
        /// <param name="deepImageThresholdSetting">The deep image threshold setting.</param>
        /// <param name="protocol">The protocol.</param>
        /// <param name="block">The block.</param>
        /// <returns></returns>
        public static bool CheackDeepImageThresholdTimePointSetting(DeepImageThresholdSetting deepImageThresholdSetting, AnalysisProtocol protocol, MeasurementBlock block)
        {
            // Only TimePoint training is checked; it needs at least two time points selected
            // within TMin..TMax.
            if (deepImageThresholdSetting.TrainType != DeepImageThresholdTrainType.TimePoint)
            {
                return true;
            }

            List<int> timePointsNumber = protocol.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(block.TMin, block.TMax).ToList();
            if (timePointsNumber.Count <= 1)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region update protocol

        /// <summary>
        /// Clamps value into min..max: with 1..5, 7 gives 5 and -2 gives 1. The min test comes
        /// first, so when min exceeds max, a value below min gives min and any other gives max.
        /// </summary>
        private static int RoundValue(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            else if (value > max)
            {
                return max;
            }

            return value;
        }

        #endregion

        private static string CreateChangeProtocolMessage(AnalysisProtocol newProtocol, AnalysisProtocol updatedProtocol, string changeMessage)
        {
            StringBuilder log = new StringBuilder();

            // Each section is compared by the string form of its GetElement result; the Z, channel
            // and post-process comparisons are skipped when the first protocol lacks that section,
            // and the second protocol must then have it, while a missing pre-process list on the
            // second side counts as a change.
            bool isZChange = newProtocol.AnalysisRangeSetting != null && newProtocol.AnalysisRangeSetting.AnalysisZStack != null && newProtocol.AnalysisRangeSetting.AnalysisZStack.GetElement().ToString() != updatedProtocol.AnalysisRangeSetting.AnalysisZStack.GetElement().ToString();
            bool isChChange = newProtocol.ChannelSetting != null && newProtocol.ChannelSetting.GetElement().ToString() != updatedProtocol.ChannelSetting.GetElement().ToString();

            var preData = newProtocol.ImagingAnalysisProtocol;
            var postData = updatedProtocol.ImagingAnalysisProtocol;
            // The imaging lists are compared without null checks, so both protocols need all five.
            bool isDetectChange = preData.ObjectDetectSettingList.GetElement(true).ToString() != postData.ObjectDetectSettingList.GetElement(true).ToString();
            bool isLinkChange = preData.ObjectLinkSettingList.GetElement().ToString() != postData.ObjectLinkSettingList.GetElement().ToString();
            bool isTrackingChange = preData.ObjectTrackingSettingList.GetElement().ToString() != postData.ObjectTrackingSettingList.GetElement().ToString();
            bool isFeatureChange = preData.FeatureSettingList.GetElement().ToString() != postData.FeatureSettingList.GetElement().ToString();
            bool isGateChange = preData.GateSettingList.GetElement(true).ToString() != postData.GateSettingList.GetElement(true).ToString();
            bool isPostProcessChange = newProtocol.PostProcessList != null && newProtocol.PostProcessList.GetElement().ToString() != updatedProtocol.PostProcessList.GetElement().ToString();
            bool isPreProcessChange = newProtocol.PreProcessList != null && (updatedProtocol.PreProcessList == null || newProtocol.PreProcessList.GetElement().ToString() != updatedProtocol.PreProcessList.GetElement().ToString());
            // The result is empty unless some section differs; then a header line is followed by
            // one indented line per changed section.
            if (isZChange || isChChange || isDetectChange || isLinkChange || isTrackingChange || isFeatureChange || isGateChange || isPostProcessChange || isPreProcessChange)
            {
                string message = changeMessage + Environment.NewLine + "Please review the following.";
                log.AppendLine(message);

                if (isZChange)
                {
                    log.AppendLine("   - Z Range");
                }

                if (isChChange)
                {
                    log.AppendLine("   - Channel");
                }

                if (isDetectChange)
                {
                    log.AppendLine("   - Object and Algorithm");
                }

                if (isLinkChange)
                {
                    log.AppendLine("   - Link");
                }

                if (isTrackingChange)
                {
                    log.AppendLine("   - Timelapse");
                }

                if (isFeatureChange)
                {
                    log.AppendLine("   - Feature");
                }

                if (isGateChange)
                {
                    log.AppendLine("   - Gate");
                }

                if (isPostProcessChange)
                {
                    log.AppendLine("   - Postprocess");
                }

                if (isPreProcessChange)
                {
                    log.AppendLine("   - Preprocess");
                }
            }

            return log.ToString();
        }

        /// <summary>
        /// Check the modification situation of the protocol
        /// </summary>
        /// <param name="beforeProtocol">Before protocol</param>
        /// <param name="afterProtocol">After protocol</param>
        /// <returns>Bools of the modification of the setting target.Order is.Analysis Range,Channel Setting,DetectSetting,LinkSetting,TrackingSetting,FeatureSetting,GateSetting,PostProcess</returns>
        public static bool[] CheckProtocols(AnalysisProtocol beforeProtocol, AnalysisProtocol afterProtocol)
        {
            // One flag per ProtocolChange member, indexed by its value; the pre-process list has
            // no member and is not compared.
            var check = new bool[Enum.GetNames(typeof(ProtocolChange)).Length];
            var beforeIProtocol = beforeProtocol.ImagingAnalysisProtocol;
            var afterIProtocol = afterProtocol.ImagingAnalysisProtocol;
            // Range, channel and post-process count as changed when exactly one side is null and
            // as unchanged when both are; otherwise their serialized strings are compared.
            check[(int)ProtocolChange.Range] = OneNullCheck(beforeProtocol.AnalysisRangeSetting, afterProtocol.AnalysisRangeSetting) || (beforeProtocol.AnalysisRangeSetting != null && afterProtocol.AnalysisRangeSetting != null && beforeProtocol.AnalysisRangeSetting.GetElement().ToString() != afterProtocol.AnalysisRangeSetting.GetElement().ToString());
            check[(int)ProtocolChange.Channel] = OneNullCheck(beforeProtocol.ChannelSetting, afterProtocol.ChannelSetting) || (beforeProtocol.ChannelSetting != null && afterProtocol.ChannelSetting != null && beforeProtocol.ChannelSetting.GetElement().ToString() != afterProtocol.ChannelSetting.GetElement().ToString());
            check[(int)ProtocolChange.Detect] = beforeIProtocol.ObjectDetectSettingList.GetElement(true).ToString() != afterIProtocol.ObjectDetectSettingList.GetElement(true).ToString();
            check[(int)ProtocolChange.Link] = beforeIProtocol.ObjectLinkSettingList.GetElement().ToString() != afterIProtocol.ObjectLinkSettingList.GetElement().ToString();
            check[(int)ProtocolChange.Tracking] = beforeIProtocol.ObjectTrackingSettingList.GetElement().ToString() != afterIProtocol.ObjectTrackingSettingList.GetElement().ToString();
            check[(int)ProtocolChange.Feature] = beforeIProtocol.FeatureSettingList.GetElement().ToString() != afterIProtocol.FeatureSettingList.GetElement().ToString();
            check[(int)ProtocolChange.Gate] = beforeIProtocol.GateSettingList.GetElement(true).ToString() != afterIProtocol.GateSettingList.GetElement(true).ToString();
            check[(int)ProtocolChange.PostProcess] = OneNullCheck(beforeProtocol.PostProcessList, afterProtocol.PostProcessList) || (beforeProtocol.PostProcessList != null && afterProtocol.PostProcessList != null && beforeProtocol.PostProcessList.GetElement().ToString() != afterProtocol.PostProcessList.GetElement().ToString());

            return check;
        }

        private static bool OneNullCheck(object obj1, object obj2)
        {
            // True when exactly one argument is null.
            return (obj1 != null && obj2 == null) || (obj1 == null && obj2 != null);
        }

        /// <summary>
        /// Checks the reagent information.
        /// </summary>
        /// <param name="beforeReagentInfo">The before reagent information.</param>
        /// <param name="afterReagentInfo">The after reagent information.</param>
        /// <returns></returns>
        public static bool CheckReagentInfo(List<ReagentInfo> beforeReagentInfo, List<ReagentInfo> afterReagentInfo)
        {
            bool isChanged = false;

            // A null list and an empty list count as the same: null before and empty after, or the
            // reverse, is no change, while null against a non-empty list is a change.
            if (beforeReagentInfo != null && beforeReagentInfo.Count > 0 && afterReagentInfo == null || beforeReagentInfo == null && afterReagentInfo != null && afterReagentInfo.Count > 0)
            {
                isChanged = true;
            }
            else if (beforeReagentInfo != null && afterReagentInfo != null)
            {
                if (beforeReagentInfo.Count != afterReagentInfo.Count)
                {
                    isChanged = true;
                }
                else
                {
                    // Lists of equal length are compared by the ToString of each entry, ignoring
                    // order; each before-entry must remove a matching string from the after-set.
                    HashSet<string> afterReagentInfoHash = new HashSet<string>(afterReagentInfo.Select(x => x.ToString()));
                    foreach (var singleReagentInfo in beforeReagentInfo)
                    {
                        if (!afterReagentInfoHash.Remove(singleReagentInfo.ToString()))
                        {
                            isChanged = true;
                            break;
                        }
                    }

                    // Strings left in the after-set mean the after list holds an entry the before
                    // list lacked.
                    if (afterReagentInfoHash.Count > 0)
                    {
                        isChanged = true;
                    }
                }
            }

            return isChanged;
        }

        #endregion
    }
}
