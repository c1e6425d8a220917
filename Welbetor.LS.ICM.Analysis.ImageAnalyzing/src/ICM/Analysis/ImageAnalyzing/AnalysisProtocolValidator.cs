/*
 * Validates a measurement protocol before analysis and builds per-channel readiness checks.
 * ValidationOfProtocol runs its checks in a fixed order and returns false at the first one that
 * fails: required protocol parts, detection parameters, detection reference order, link targets,
 * link structure, then channel availability and Z stack mode. GetAnalysisUsedChannel gathers every
 * channel the analysis reads, and two callers reuse it: the channel check in ValidationOfProtocol
 * and GetChannelCheckFunctionDic, which pairs each channel with a check from the static
 * checkFuncFromZTarget table. Several steps look methods up in
 * ImageAnalyzingInformation.MethodInfoDic by name, and those lookups throw for an unregistered
 * method rather than returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// Checks a measurement protocol before analysis runs; each check stops at the first failure
    /// and reports it through an out exception instead of throwing.
    /// </summary>
    public class AnalysisProtocolValidator
    {
        /// <summary>
        /// Validate measurement and analysis protocol.
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static bool ValidationOfProtocol(MeasurementProtocol protocol, out Exception exception)
        {
            // A null protocol is reported through the out parameter like every other failure, so
            // callers only need to inspect the return value and the exception.
            if ( protocol == null )
            {
                exception = new ArgumentNullException("MeasurementProtocol is not set");
                return false;
            }

            // The imaging part is needed later for its enabled channels, so it must be present
            // before any channel check runs.
            if ( protocol.ImagingProtocol == null )
            {
                exception = new Exception("ImagingProtocol is not set.");
                return false;
            }

            // Every later check reads the analysis part, so a null here must stop validation
            // before any of them dereferences it.
            if ( protocol.AnalysisProtocol == null )
            {
                exception = new Exception("AnalysisProtocol is not set.");
                return false;
            }

            // Validate Image Detect
            string message;
            // Detection is checked first because the reference and link checks below index into
            // the same detection list and assume it is non-empty.
            if ( ! ValidateObjectDetect(protocol.AnalysisProtocol.ObjectDetectSettingList, out message))
            {
                exception = new Exception(message);
                return false;
            }

            // Validate Reference Algorithm
            if ( ! ValidateObjectDetectReference(protocol.AnalysisProtocol.ObjectDetectSettingList, out message))
            {
                exception = new Exception(message);
                return false;
            }

            // Validate Source Object to Link
            if ( ! ValidateLinkSource(protocol.AnalysisProtocol.ObjectDetectSettingList, protocol.AnalysisProtocol.ObjectLinkSetting, out message))
            {
                exception = new Exception(message);
                return false;
            }

            // Validate Link structure
            if ( ! ValidateLinkSettingRelation(protocol.AnalysisProtocol.ObjectLinkSetting, out message))
            {
                exception = new Exception(message);
                return false;
            }
            
            // 解析に使われているChannelが測定データ存在しているかしてチェック
            Dictionary<int, Channel> useChDic = new Dictionary<int, Channel>();
            // Only enabled imaging channels count as measured; a channel that exists in the
            // imaging protocol but is disabled is treated as missing.
            List<Channel> measureChs = protocol.ImagingProtocol.EnabledChannels;
            List<int> noMeasureCh = new List<int>();

            // A channel is missing when no enabled imaging channel has the same number; all
            // missing channels are collected so one message can list them, e.g. "Missing channel
            // is 2, 4.".
            foreach ( int analysisCh in GetAnalysisUsedChannel(protocol.AnalysisProtocol) )
            {
                // If several enabled channels share a number, the first one in list order is kept
                // for the Z stack mode check.
                Channel ch = measureChs.Where(measurementCh => measurementCh.Number == analysisCh).FirstOrDefault();
                if ( ch == null )
                {
                    noMeasureCh.Add(analysisCh);
                    continue;
                }

                // The channel numbers come from a HashSet, so each number is added once and Add
                // cannot hit a duplicate key.
                useChDic.Add(analysisCh, ch);
            }

            // 解析を行うためにいずれかのChのデータが測定データに存在しないとき
            if ( 0 != noMeasureCh.Count )
            {                
                // The first number is written without a separator and each later one is prefixed
                // with ", ", so no trailing separator has to be trimmed.
                string msg = noMeasureCh[0].ToString();

                // カンマ毎に区切る
                for ( int i = 1; i < noMeasureCh.Count; i++ )
                {
                    msg += ", " + noMeasureCh[i].ToString();
                }

                exception = new Exception("Missing channel is " + msg + ".");
                return false;
            }

            // 解析に使うChのZStackModeがAverage以外であるかチェック(AVERAGE以外非対応)
            foreach ( int ch in GetAnalysisUsedChannel(protocol.AnalysisProtocol) )
            {
                // Every channel looked up here is already in useChDic, because any missing channel
                // made the method return earlier. Despite its name, msg holds the channel's Z
                // stack mode.
                EChannelZStackMode msg = useChDic[ch].ZParameter.ZStackMode;
                if ( msg != EChannelZStackMode.Average )
                {
                    // For example, if channel 3 uses a mode other than Average, the message starts
                    // "Ch3 ZStackMode[" followed by that mode's name, and validation stops at that
                    // channel.
                    exception = new Exception("Ch" + ch.ToString() + " ZStackMode[" + msg.ToString() + "] can not analyze.");
                    return false;
                }
            }

            // Success is the only path that leaves the exception null, so a null exception always
            // pairs with a true result.
            exception = null;
            return true;
        }

        /// <summary>
        /// 解析に使用するチャンネルの集合を作成
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static HashSet<int> GetAnalysisUsedChannel(AnalysisProtocol protocol)
        {
            // A set is used because the same channel can be named by the reference setting, by
            // algorithm parameters and by features; each number is kept once.
            HashSet<int> ret = new HashSet<int>();

            // ObjectDetectから
            if ( null != protocol.ObjectDetectSettingList )
            {
                foreach ( ObjectDetectSetting setting in protocol.ObjectDetectSettingList )
                {
                    // The reference channel of every detection is counted even when none of its
                    // algorithms reads an image parameter.
                    ret.Add(setting.ReferenceChannel);

                    // Algorithms are read in list order, but order does not affect the result
                    // because only membership in the set matters.
                    foreach ( ImagingMethod algorythm in setting.ImagingAlgorithm )
                    {
                        // Throws if the method name is not registered in MethodInfoDic.
                        ImagingMethodInfo aInfo = ImageAnalyzingInformation.MethodInfoDic[algorythm.MethodName];
                        foreach ( IValueData param in algorythm.ParameterList )
                        {
                            // SingleOrDefault throws if two parameter descriptions share one name.
                            // A parameter with no description is skipped.
                            ParamValueAndInfo paramInfo = aInfo.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);

                            // A parameter counts as a channel only when its description marks it
                            // as an image-type analysis object and its value starts with the
                            // source-channel prefix. Other object values, such as names of
                            // detected objects, are skipped.
                            if ( null != paramInfo &&
                                 paramInfo.ValueInfo is AnalysisObjectValueInfo &&
                                 EAnalysisObjectType.Image == (paramInfo.ValueInfo as AnalysisObjectValueInfo).ObjectType &&
                                 (param.ValueObj as string).StartsWith(ImageAnalyzingInformation.SRCCH) )
                            {
                                // The channel number is the text after the prefix; for a prefix of
                                // length 5 the value's sixth character onward is parsed, and
                                // non-numeric text makes int.Parse throw.
                                int ch = int.Parse((param.ValueObj as string).Substring(ImageAnalyzingInformation.SRCCH.Length));
                                ret.Add(ch);
                            }

                        }
                    }
                }
            }

            // Featureから
            if ( null != protocol.FeatureSetting )
            {
                // Features are optional; a null feature setting or a null list adds nothing to the
                // result.
                if ( null != protocol.FeatureSetting.FeatureList )
                {
                    foreach ( FeatureInfo feature in protocol.FeatureSetting.FeatureList )
                    {
                        // TargetChannel is nullable, so a feature that does not read a channel
                        // adds nothing.
                        if ( feature.TargetChannel != null )
                        {
                            ret.Add(feature.TargetChannel.Value);
                        }
                    }
                }

                if ( null != protocol.FeatureSetting.ExpressionFeatureList )
                {
                    foreach ( ExpressionFeatureInfo feature in protocol.FeatureSetting.ExpressionFeatureList )
                    {
                        // Expression features are built from ordinary feature infos, and each of
                        // their target channels is collected in the same way.
                        foreach ( FeatureInfo info in feature.FeatureInfoList )
                        {
                            if ( info.TargetChannel != null )
                            {
                                ret.Add(info.TargetChannel.Value);
                            }
                        }
                    }
                }
            }

            // An analysis protocol with no detections and no features yields an empty set.
            return ret;
        }

        /// <summary>
        /// Ready-check per Z target: Z series and Z0 count stored slices with a key above zero and
        /// compare against the expected count, MIP and SUM only need the projected image present.
        /// </summary>
        private static Dictionary<ZTargetType, Func<ImageStack<YCVImage>, int, bool>> checkFuncFromZTarget
            = new Dictionary<ZTargetType, Func<ImageStack<YCVImage>, int, bool>>
              {
                  {
                      ZTargetType.AllData,
                      (image, count) => image.Where(imageKeyValue => imageKeyValue.Key > 0).Count() == count
                      },
                  {
                      ZTargetType.CenterOne,
                      (image, count) => image.Where(imageKeyValue => imageKeyValue.Key > 0).Count() == count
                      },
                  {
                      ZTargetType.MIP,
                      (image, count) => null != image.MIPImage
                      },
                  {
                      ZTargetType.SUM,
                      (image, count) => null != image.SumImage
                      },
              };

        /// <summary>
        /// 解析に使用するチャンネルとそのチャンネルが実行可能か判定する関数の辞書を作成する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns>int:解析に使用するチャンネル、Func<ImageStack, int, bool>:チャンネルが実行可能か判定する関数
        /// 関数第1引数 ImageStack:判定を行うImageStack
        /// 関数第2引数 int       :Zスライスの数
        /// 関数戻り値 bool        :true:実行可能、false:実行不可
        /// Dictionary<int, Tuple<Func<ImageStack<YCVImage>, int, bool>, int>></returns>
        public static Dictionary<int, Tuple<Func<ImageStack<YCVImage>, int, bool>, int>> GetChannelCheckFunctionDic(MeasurementProtocol protocol)
        {
            // Each used channel maps to a pair: the ready-check function and the slice count that
            // function must see.
            Dictionary<int, Tuple<Func<ImageStack<YCVImage>, int, bool>, int>> dic = new Dictionary<int, Tuple<Func<ImageStack<YCVImage>, int, bool>, int>>();

            // AnalysisSequenceSetting is dereferenced without a null check, so callers must pass a
            // protocol that has one.
            ZTargetType ztype = protocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;
            // Throws if the Z target has no entry in the check table.
            Func<ImageStack<YCVImage>, int, bool> f = checkFuncFromZTarget[ztype];
            // A projected target needs a single image; the other targets start from the imaging
            // slice count. For example, with 10 slices CenterOne expects 10, while MIP and SUM
            // expect 1.
            int targetCount = ztype == ZTargetType.MIP || ztype == ZTargetType.SUM ? 1 : protocol.ImagingProtocol.ZSetting.Slices;

            // For AllData, a Z series limits the count to the selected slices. For example, a
            // series of {1, 3, 5} with 10 slices gives 3; a null series keeps 10.
            if ( ztype == ZTargetType.AllData )
            {
                int[] zSeries = protocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues;
                if ( zSeries != null )
                {
                    targetCount = zSeries.Count();
                }
            }
            foreach ( int ch in GetAnalysisUsedChannel(protocol.AnalysisProtocol) )
            {
                // All channels share the same function and count, because the Z target is set once
                // for the whole analysis rather than per channel.
                dic.Add(ch, new Tuple<Func<ImageStack<YCVImage>, int, bool>, int>(f, targetCount));
            }

            return dic;
        }

        /// <summary>
        /// ImageDetectの設定を確認する。
        /// viewしょうとしているもの、もしくは、削除しようとしているオブジェクトが存在しないか確認を行う。
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <param name="message"></param>
        /// <returns>true:OK、false:NG</returns>
        public static bool ValidateObjectDetect( List<ObjectDetectSetting> detectSettingList, out string message )
        {
            // An empty or null detection list fails here, which also protects the reference and
            // link checks that follow from running on nothing.
            if ( null == detectSettingList || 0 == detectSettingList.Count)
            {
                message = "Object Detect Setting is not set.";
                return false;
            }

            bool isOk = true;
            message = null;
            foreach ( ObjectDetectSetting setting in detectSettingList )
            {
                foreach ( ImagingMethod algorythm in setting.ImagingAlgorithm )
                {
                    // Throws if the algorithm's method name is not registered in MethodInfoDic.
                    ImagingMethodInfo aInfo = ImageAnalyzingInformation.MethodInfoDic[algorythm.MethodName];
                    foreach ( IValueData param in algorythm.ParameterList )
                    {
                        ParamValueAndInfo paramInfo = aInfo.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);

                        // Only parameters described as analysis objects are checked; the object
                        // "Invalid" counts as a failure here.
                        if ( null != paramInfo &&
                             paramInfo.ValueInfo is AnalysisObjectValueInfo &&
                             (param.ValueObj as string == "Invalid") )
                        {
                            message = "Invalid object is set in " + setting.Caption + " algorithm.";
                            isOk = false;
                            // The break leaves only the parameter loop, so scanning continues.
                            // When several detections fail, the message names the last failing
                            // one, and the result is still false.
                            break;
                        }
                    }
                }
            }
            return isOk;
        }

        /// <summary>
        /// リンクの参照の順序の矛盾をチェックする為に参照の先のObjectの辞書を作る
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <returns>参照の先のObjectの辞書</returns>
        public static Dictionary<ObjectDetectSetting, HashSet<Tuple<int, ObjectDetectSetting>>> GetReferanceObjectList(
            List<ObjectDetectSetting> detectSettingList )
        {
            // Every detection gets an entry, possibly an empty set, so callers can index the
            // result by any detection in the list.
            Dictionary<ObjectDetectSetting, HashSet<Tuple<int, ObjectDetectSetting>>> ret = new Dictionary<ObjectDetectSetting, HashSet<Tuple<int, ObjectDetectSetting>>>();

            // 値からすぐインデックスを探せるテーブルを作成する
            Dictionary<string, Tuple<int, ObjectDetectSetting>> nameIndex = new Dictionary<string, Tuple<int, ObjectDetectSetting>>();
            foreach ( ObjectDetectSetting setting in detectSettingList )
            {
                // IndexOf returns the first position of the setting, so the index reflects the
                // detection's place in processing order.
                int index = detectSettingList.IndexOf(setting);
                // Duplicate detection names make Add throw.
                nameIndex.Add(setting.Name, new Tuple<int, ObjectDetectSetting>(index, setting));
                ret.Add(setting, new HashSet<Tuple<int, ObjectDetectSetting>>());
            }

            // Objectの参照構造を取得する為の辞書を作成する為にOutputNameを持つObjectをすぐ参照できるテーブルを作成する
            Dictionary<string, ObjectDetectSetting> outputNameToObject= new Dictionary<string, ObjectDetectSetting>();
            // This first pass records all output names before any parameter is resolved, so a
            // reference to an output produced by a later detection can still be found.
            foreach ( ObjectDetectSetting setting in detectSettingList )
            {
                foreach ( ImagingMethod algo in setting.ImagingAlgorithm )
                {
                    if ( null != algo.OutputObjectName )
                    {
                        outputNameToObject[algo.OutputObjectName] = setting;
                    }
                }
            }
            foreach ( ObjectDetectSetting setting in detectSettingList )
            {
                foreach ( ImagingMethod algo in setting.ImagingAlgorithm )
                {
                    ImagingMethodInfo aInfo = ImageAnalyzingInformation.MethodInfoDic[algo.MethodName];
                    if ( null != algo.OutputObjectName )
                    {
                        // Later algorithms with the same output name overwrite earlier ones; the
                        // table is filled for all detections beforehand, so outputs of later
                        // detections are also known when a parameter is read.
                        outputNameToObject[algo.OutputObjectName] = setting;
                    }

                    foreach ( IValueData param in algo.ParameterList )
                    {
                        ParamValueAndInfo paramInfo = aInfo.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);

                        if ( null != paramInfo &&
                             paramInfo.ValueInfo is AnalysisObjectValueInfo )
                        {
                            // A target may be either a detection name or an algorithm's output
                            // object name; the detection name is checked first.
                            string target = param.ValueObj as string;

                            // Detect名と結びついている場合はOK
                            if ( nameIndex.ContainsKey(target) )
                            {
                                // A reference to a detection name, including the detection's own
                                // name, is recorded with that detection's list index.
                                ret[setting].Add(nameIndex[target]);
                            }
                            else if ( outputNameToObject.ContainsKey(target) && outputNameToObject[target] != setting )
                            {
                                // The reference is attributed to the detection that produces the
                                // object, so order is judged by that detection's list position.
                                ObjectDetectSetting outputBy = outputNameToObject[target];
                                // 前参照出力したDetectが存在している
                                ret[setting].Add(nameIndex[outputBy.Name]);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 参照関係で矛盾するものがないかチェックを行う
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <param name="message">メッセージ</param>
        /// <returns>true:OK、false:NG</returns>
        public static bool ValidateObjectDetectReference( List<ObjectDetectSetting> detectSettingList, out string message )
        {
            // リンクの参照の順序の矛盾をチェックする為に参照の先のObjectの辞書を作る
            Dictionary<ObjectDetectSetting, HashSet<Tuple<int, ObjectDetectSetting>>> dic = GetReferanceObjectList(detectSettingList);

            StringBuilder sb = new StringBuilder();
            message = null;
            foreach ( ObjectDetectSetting setting in detectSettingList )
            {
                // Each detection may only read from detections that come before it in the list.
                int index = detectSettingList.IndexOf(setting);
                foreach ( Tuple<int, ObjectDetectSetting> item in dic[setting] )
                {
                    // A reference to its own index or a later one fails. For example, in the list
                    // [A, B], if A reads an object produced by B, then 0 <= 1 and A is reported.
                    if ( index <= item.Item1 )
                    {
                        sb.Append(setting.Caption + ", ");
                        // The break lists each failing detection once, even if it has several bad
                        // references.
                        break;
                    }
                }
            }

            if ( sb.Length > 0 )
            {
                // The last two characters are the trailing ", " separator.
                message = "Reference fails of detect setting." + sb.ToString(0, sb.Length - 2);
            }

            // The message is set only when some detection failed, so a null message means every
            // reference points backwards.
            return null == message || "" == message;
        }

        /// <summary>
        /// Validate Protocol of ObjectLinkSetting.
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <param name="setting"></param>
        /// <param name="message"></param>
        /// <returns>true:OK false:NG</returns>
        public static bool ValidateLinkSource(List<ObjectDetectSetting> detectSettingList, ObjectLinkSetting setting, out string message )
        {
            // A protocol without link settings passes both link checks.
            message = null;
            if ( setting == null )
            {
                return true;
            }

            // Link targets must be detection names; algorithm output names are not accepted as
            // targets here.
            HashSet<string> definedObjs = new HashSet<string>();
            foreach ( ObjectDetectSetting detect in detectSettingList )
            {
                definedObjs.Add(detect.Name);
            }

            // The root is checked before any sub link, so a bad root is reported even if sub links
            // are also wrong.
            if ( !definedObjs.Contains(setting.Root.TrgetNode) )
            {
                message = setting.Root.Caption + " is target not found.";
                return false;
            }

            // Sub links are checked in list order, and only the first missing target is reported.
            foreach ( SubLinkSetting sub in setting.SubLinkList )
            {
                if ( !definedObjs.Contains(sub.TrgetNode) )
                {
                    message = sub.Caption + " is target not found.";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 辞書を元にチェックを行う
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="message"></param>
        /// <returns>true:OK、false:NG</returns>
        public static bool ValidateLinkSettingRelation( ObjectLinkSetting setting, out string message )
        {
            message = null;
            if ( setting == null )
            {
                return true;
            }

            // Root and sub links go into one set because both checks look at every node the same
            // way, regardless of its position in the tree.
            HashSet<ITargetNode> linkList = new HashSet<ITargetNode>();
            linkList.Add(setting.Root);

            foreach ( SubLinkSetting sub in setting.SubLinkList )
            {
                linkList.Add(sub);
            }

            // The parent-child check runs first, so the relationship check only sees link trees
            // that passed it.
            if ( !CheckManyNodeChildren(linkList, out message) )
            {
                return false;
            }

            if ( !CheckRelationOfTargetNode(linkList, out message))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any node whose relationship is not OneToOne may not be the parent of a sub link.
        /// </summary>
        private static bool CheckManyNodeChildren(HashSet<ITargetNode> linkList, out string message)
        {
            StringBuilder sb = new StringBuilder();
            message = null;
            // The check compares every node with every other node, so its cost grows with the
            // square of the number of nodes; each node whose relationship is not OneToOne is
            // tested as a parent.
            foreach ( ITargetNode setting in linkList )
            {
                if ( RelationshipType.OneToOne != setting.Relationship )
                {
                    foreach ( ITargetNode child in linkList )
                    {
                        // Only sub links carry a parent; a child points to its parent by name, so
                        // a parent is matched by its Name and not by its target.
                        if ( child is SubLinkSetting &&
                             (child as SubLinkSetting).ParentNode == setting.Name)
                        {
                            // The break means each offending parent is listed once, however many
                            // children it has.
                            sb.Append(setting.Caption + ", ");
                            break;
                        }
                    }
                }
            }
            if ( sb.Length > 0 )
            {
                // The message puts the list of offenders on a new indented line after the
                // sentence.
                message = "Child is set in one to many link." + Environment.NewLine + "  " + sb.ToString(0, sb.Length - 2);
            }

            return null == message || "" == message;
        }

        /// <summary>
        /// Mixed relationship types are reported before repeated links, and only the first failing
        /// group produces a message.
        /// </summary>
        private static bool CheckRelationOfTargetNode(HashSet<ITargetNode> linkList, out string message )
        {
            StringBuilder sb = new StringBuilder();
            // This calls the public overload that takes one argument, which returns the two flags
            // for each node.
            Dictionary<ITargetNode, Tuple<bool, bool>> dic = CheckRelationOfTargetNode(linkList);

            foreach ( KeyValuePair<ITargetNode, Tuple<bool, bool>> pair in dic )
            {
                // Item1 is false for every node on a target linked with mixed relationship types,
                // so each such node's caption is listed.
                if ( !pair.Value.Item1 )
                {
                    sb.Append(pair.Key.Caption + ", ");
                }
            }
            if ( sb.Length > 0 )
            {
                message = "Object is linked 1:1 and 1:Many." + Environment.NewLine + "  " + sb.ToString(0, sb.Length - 2);
                // Returning here keeps the repeat check below from adding to the same builder.
                return false;
            }

            // The builder is empty at this point, because a non-empty builder caused the return
            // above.
            foreach ( KeyValuePair<ITargetNode, Tuple<bool, bool>> pair in dic )
            {
                // Item2 is false for every node on a target that has more than one OneToOne link.
                if ( !pair.Value.Item2 )
                {
                    sb.Append(pair.Key.Caption + ", ");
                }
            }
            if ( sb.Length > 0 )
            {
                message = "Object is linked several times in 1:1." + Environment.NewLine + "  " + sb.ToString(0, sb.Length - 2);
                return false;
            }

            message = null;
            return true;
        }

        /// <summary>
        /// Groups nodes by target name; for each node Item1 is false when its target is linked with
        /// more than one relationship type, Item2 is false when more than one NoLink node shares
        /// its target. A target linked once always gets true for both.
        /// </summary>
        public static Dictionary<ITargetNode, Tuple<bool, bool>> CheckRelationOfTargetNode(HashSet<ITargetNode> linkList )
        {
            // Nodes are grouped by target name; a set per target keeps a node from being added to
            // its group twice.
            Dictionary<string, HashSet<ITargetNode>> table = new Dictionary<string, HashSet<ITargetNode>>();
            foreach ( ITargetNode link in linkList )
            {
                // Target書き出し
                if ( !table.ContainsKey(link.TrgetNode) )
                {
                    table.Add(link.TrgetNode, new HashSet<ITargetNode>());
                }
                table[link.TrgetNode].Add(link);
            }

            Dictionary<ITargetNode, Tuple<bool, bool>> ret = new Dictionary<ITargetNode, Tuple<bool, bool>>();

            // Targetが1つの時は、1:1のとき1:1がOK。1:Nの時は1:Nがok
            // Targetが2つ以上の場合は relationShipはNoLinkかU1。  NoLinkのものはu1で紐づけられた数が1つ
            foreach ( KeyValuePair<string, HashSet<ITargetNode>> item in table )
            {
                bool linkTypeOK = true;
                bool numDataOK = true;

                // 1つのTargetに対して複数リンクされている所をチェックする
                if ( item.Value.Count > 1 )
                {
                    var grouping = item.Value.GroupBy(node => node.Relationship);

                    // Mixed types fail. For example, one OneToOne node and one OneToMany node on
                    // the same target give two groups, so the flag is false.
                    linkTypeOK = 1 == grouping.Count();

                    //NoLinkのものはu1で紐づけられた数が1つ
                    var no1_1 = grouping.Where(items => items.Key == RelationshipType.OneToOne).SingleOrDefault();
                    // For example, two OneToOne nodes on the same target leave linkTypeOK true but
                    // set numDataOK to false; two nodes with no OneToOne link keep it true.
                    numDataOK = no1_1 == null || no1_1.Count() == 1;
                }

                foreach ( ITargetNode node in item.Value )
                {
                    // Every node in a group gets the same pair. A node belongs to exactly one
                    // target group and the input is a set, so Add never meets a duplicate key.
                    ret.Add(node, new Tuple<bool, bool>(linkTypeOK, numDataOK));
                }
            }

            return ret;
        }
    }
}
