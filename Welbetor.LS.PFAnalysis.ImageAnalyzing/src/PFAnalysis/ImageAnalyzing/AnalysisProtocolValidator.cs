/*
 * Checks an analysis protocol before it runs and reports which image channels it uses. The license
 * pass runs a fixed series of private checks, each guarded by an ActivateOptionSetting flag. Each
 * check adds the names of unlicensed methods, gate types, time analyses or projections to one
 * shared HashSet, and the set is then joined into a single message. The channel getters gather
 * channel numbers from object detection, features, gates and preprocessing into a HashSet, either
 * all together or one source at a time. ValidateObjectDetectReference builds on
 * GetReferanceObjectList, which resolves each object parameter to an earlier setting, an output, a
 * source channel or a fixed marker. The link checks group the link nodes of each tree by their
 * target object and test the 1:1 and 1:many rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// AnalysisProtocol의 검증을 처리
    /// </summary>
    public class AnalysisProtocolValidator
    {
        /// <summary>
        /// 省略
        /// </summary>
        public static bool ValidationOfLicense(AnalysisProtocol protocol, ActivateOptionSetting activateOption, out string errorMethod)
        {
            // errorMethod starts as an empty string and keeps that value when EnableNoAnalysisMode
            // skips every check below.
            errorMethod = string.Empty;

            if (!activateOption.EnableNoAnalysisMode)
            {
                // One set is shared by all the checks below and passed by ref. The set keeps each
                // name once, so a method used in several settings, or flagged by two checks, is
                // reported a single time.
                HashSet<string> errorMessageHash = new HashSet<string>();

                // オブジェクト検出
                ValidationOfLicense_DeepAreaFinder(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList, activateOption, ref errorMessageHash);   // Deep Learning アルゴリズム
                // This runs independently of the previous check. EnableDeepAreaFinder and
                // EnableDeepDetection each guard their own method list, so a protocol may fail
                // one, both or neither.
                ValidationOfLicense_DeepCellDetector(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList, activateOption, ref errorMessageHash);   // Deep Cell Detector アルゴリズム
                // ゲート
                ValidationOfLicense_DeepImageGate(protocol.ImagingAnalysisProtocol.GateSettingList, activateOption, ref errorMessageHash);        // Deep Image Gate

                // 時間解析
                ValidationOfLicense_TimeInSameRegion(protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList, activateOption, ref errorMessageHash); // Time In Same Region
                // Both time checks read the same tracking list but look for different TTarget
                // values. They add the enum name of the target, not the setting's name.
                ValidationOfLicense_Tracking(protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList, activateOption, ref errorMessageHash);        // Tracking

                // 特徴量
                //特徴量欄は、ライセンスによって制御をしないため処理省略
                //ROI フィーチャー
                //分類/数量化フィーチャー
                //輪郭パターンフィーチャー
                //共起行列フィーチャー

                // ゲート
                ValidationOfLicense_Gate(protocol.ImagingAnalysisProtocol.GateSettingList, activateOption, ref errorMessageHash);                     // Gate
                // This check reads the channel settings rather than the analysis lists: a channel
                // whose Z projection is EDF needs EnableCEBrightField.
                ValidationOfLicense_CEBrightField(protocol.ChannelSetting, activateOption, ref errorMessageHash);                                    // CE Brightfield (Focus Map)
                // EnableMachineLearning is checked twice: here for gates of type MLFeature, and in
                // the next call for object-detect methods that are machine-learning methods.
                ValidationOfLicense_MachineLearning(protocol.ImagingAnalysisProtocol.GateSettingList, activateOption, ref errorMessageHash);        // Machine Learning

                // Both conditions are tested per method: a method is reported only when it is a
                // machine-learning method and the option is off.
                ValidationOfLicense_ObjectDetectForML(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList, activateOption, ref errorMessageHash);

                StringBuilder message = new StringBuilder();
                foreach (string analysisMethod in errorMessageHash)
                {
                    // Each name is written as a space, the name and a comma. For the names
                    // Tracking and EDF this builds " Tracking, EDF,".
                    message.Append(" " + analysisMethod + ",");
                }

                // Drops the final comma, leaving " Tracking, EDF" with its leading space. With no
                // names collected the result is null, which is what the return test below looks
                // for.
                errorMethod = message.Length > 0 ? message.ToString(0, message.Length - 1) : null;
            }

            // True only when errorMethod is null, which the block above sets when it found no
            // unlicensed item.
            return errorMethod == null;
        }


        /// <summary>
        /// Deep Learning アルゴリズムは使用可ですか？
        /// </summary>
        /// <param name="objectDetectList"></param>
        /// <param name="activateOption"></param>
        /// <param name="errorMessageHash"></param>
        private static void ValidationOfLicense_ObjectDetectForDL(ObjectDetectSettingList objectDetectList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            //アクティベーションがされていないアルゴリズムがないかをチェック
            foreach (ObjectDetectSetting objectDetect in objectDetectList)
            {
                foreach (ImagingMethod method in objectDetect.ImagingAlgorithm)
                {
                    if (ImageAnalyzingInformation.IsDeepLearningMethod(method) && !activateOption.EnableDeepAreaFinder)
                    {
                        errorMessageHash.Add(method.MethodName.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 機械学習 アルゴリズムは使用可ですか？
        /// </summary>
        /// <param name="objectDetectList"></param>
        /// <param name="activateOption"></param>
        /// <param name="errorMessageHash"></param>
        private static void ValidationOfLicense_ObjectDetectForML(ObjectDetectSettingList objectDetectList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            //アクティベーションがされていないアルゴリズムがないかをチェック
            foreach (ObjectDetectSetting objectDetect in objectDetectList)
            {
                foreach (ImagingMethod method in objectDetect.ImagingAlgorithm)
                {
                    if (ImageAnalyzingInformation.IsMachineLearningMethod(method) && !activateOption.EnableMachineLearning)
                    {
                        errorMessageHash.Add(method.MethodName.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Deep Area Finder アルゴリズムは使用可ですか？
        /// </summary>
        /// <param name="objectDetectList"></param>
        /// <param name="activateOption"></param>
        /// <param name="errorMessageHash"></param>
        private static void ValidationOfLicense_DeepAreaFinder(ObjectDetectSettingList objectDetectList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            // Everything here is skipped when EnableDeepAreaFinder is set. Otherwise two groups of
            // names are added: methods named DeepLearningAlgorithm, and methods that
            // IsDeepLearningMethod matches against the two Deep Area Finder base methods.
            if (!activateOption.EnableDeepAreaFinder)
            {
                //Deep Learning Check
                ValidateDeepLearningFeature(objectDetectList, ref errorMessageHash, AnalysisMethodName.DeepLearningAlgorithm);

                //Deep Area Finder
                List<string> DeepMethodList = new List<string>
                {
                    BasicBaseMethod.DeepAreaFinder.ToString(),
                    BasicBaseMethod.FlowDeepAreaFinder.ToString()
                };

                foreach (ObjectDetectSetting objectDetect in objectDetectList)
                {
                    foreach (ImagingMethod method in objectDetect.ImagingAlgorithm)
                    {
                        if (ImageAnalyzingInformation.IsDeepLearningMethod(method, DeepMethodList))
                        {
                            // The method's own MethodName is recorded, not the base-method name it
                            // was matched against.
                            errorMessageHash.Add(method.MethodName.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deep Cell Detector アルゴリズムは使用可ですか？
        /// </summary>
        /// <param name="objectDetectList"></param>
        /// <param name="activateOption"></param>
        /// <param name="errorMessageHash"></param>
        private static void ValidationOfLicense_DeepCellDetector(ObjectDetectSettingList objectDetectList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            // Follows the same two-step pattern as the Deep Area Finder check, guarded by
            // EnableDeepDetection. It adds methods named DeepCellDetector, then methods that
            // IsDeepLearningMethod matches against DeepNucleusDetector.
            if (!activateOption.EnableDeepDetection)
            {
                //バージョンライセンス化
                ValidateDeepLearningFeature(objectDetectList, ref errorMessageHash, AnalysisMethodName.DeepCellDetector);

                //Deep Cell Detector
                List<string> DeepMethodList = new List<string> { BasicBaseMethod.DeepNucleusDetector.ToString() };

                foreach (ObjectDetectSetting objectDetect in objectDetectList)
                {
                    foreach (ImagingMethod method in objectDetect.ImagingAlgorithm)
                    {
                        if (ImageAnalyzingInformation.IsDeepLearningMethod(method, DeepMethodList))
                        {
                            errorMessageHash.Add(method.MethodName.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deep Learning Feature
        /// </summary>
        /// <param name="objectDetectList">Object Detect list</param>
        /// <param name="errorMessageHash">ErrorMessage</param>
        /// <param name="analysisMethod">Analysis method</param>
        private static void ValidateDeepLearningFeature(
            ObjectDetectSettingList objectDetectList,
            ref HashSet<string> errorMessageHash,
            AnalysisMethodName analysisMethod)
        {
            // Called by both deep checks with the method name to look for. It scans every
            // algorithm of every setting.
            foreach (ObjectDetectSetting objectDetect in objectDetectList)
            {
                foreach (ImagingMethod method in objectDetect.ImagingAlgorithm)
                {
                    // This is an exact enum comparison, and the added text is the enum name, so
                    // the message shows the AnalysisMethodName value itself.
                    if (method.MethodName == analysisMethod)
                    {
                        errorMessageHash.Add(method.MethodName.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Deep Image Gate
        /// </summary>
        /// <param name="gateSettingList">gate setting list</param>
        /// <param name="activateOption">activate option list</param>
        /// <param name="errorMessageHash">Error Message</param>
        private static void ValidationOfLicense_DeepImageGate(GateSettingList gateSettingList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            // Without the Deep Image Gate option, any gate info of type DeepImage is reported.
            if (!activateOption.EnableDeepImageGate)
            {
                ValidateGateTypes(gateSettingList, ref errorMessageHash, GateAnalysisType.DeepImage);
            }
        }

        /// <summary>
        /// Gate Type
        /// </summary>
        /// <param name="gateSettingList">gate setting list</param>
        /// <param name="errorMessageHash">Error Message</param>
        /// <param name="gateAnalysisType">Gate analysis Type</param>
        private static void ValidateGateTypes(GateSettingList gateSettingList, ref HashSet<string> errorMessageHash, GateAnalysisType gateAnalysisType)
        {
            // Shared by the Deep Image Gate and Machine Learning checks, each passing the gate
            // type that its license covers.
            foreach (GateSetting setting in gateSettingList)
            {
                foreach (GateInfo info in setting.GateInfoList)
                {
                    if (info.GateAnalysis == gateAnalysisType)
                    {
                        // Adds the gate analysis type name, not the gate name, so several
                        // DeepImage gates in different settings yield a single entry.
                        errorMessageHash.Add(info.GateAnalysis.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Time In Same Region
        /// </summary>
        private static void ValidationOfLicense_TimeInSameRegion(ObjectTrackingSettingList objectTrackingList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            if (!activateOption.EnableTimeInSameRegion)
            {
                foreach (ObjectTrackingSetting setting in objectTrackingList)
                {
                    // Only settings whose TTarget is exactly TimeInSameRegion count. Tracking
                    // targets are handled by the next method under their own flag.
                    if (setting.TTarget == TimeAnalysisType.TimeInSameRegion)
                    {
                        errorMessageHash.Add(setting.TTarget.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Tracking
        /// </summary>
        private static void ValidationOfLicense_Tracking(ObjectTrackingSettingList objectTrackingList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            if (!activateOption.EnableTracking)
            {
                foreach (ObjectTrackingSetting setting in objectTrackingList)
                {
                    if (setting.TTarget == TimeAnalysisType.Tracking)
                    {
                        errorMessageHash.Add(setting.TTarget.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gate
        /// </summary>
        private static void ValidationOfLicense_Gate(GateSettingList gateSettingList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            // Without the gate option, a gate setting may hold at most one gate.
            if (!activateOption.EnableGate)
            {
                foreach (GateSetting gateSetting in gateSettingList)
                {
                    // set count is more than 1.
                    if (gateSetting.GateInfoList.Count() > 1)
                    {
                        // Count() > 1 guarantees that FirstOrDefault is not null. Only the first
                        // gate's Name is reported, once per offending setting; for example, a
                        // setting with gates G1 and G2 adds G1.
                        errorMessageHash.Add(gateSetting.GateInfoList.FirstOrDefault().Name);
                    }
                }
            }
        }


        /// <summary>
        /// CE Brightfield (Focus Map)
        /// </summary>
        private static void ValidationOfLicense_CEBrightField(ChannelSetting channelSettings, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            if (!activateOption.EnableCEBrightField)
            {
                foreach (Channel channel in channelSettings)
                {
                    // Every channel is tested, but the added text is the projection name EDF, so
                    // any number of EDF channels yields one entry.
                    if (channel.ZProjection == ProjectionType.EDF)
                    {
                        errorMessageHash.Add(channel.ZProjection.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Machine Learning
        /// </summary>
        private static void ValidationOfLicense_MachineLearning(GateSettingList gateSettingList, ActivateOptionSetting activateOption, ref HashSet<string> errorMessageHash)
        {
            // Reuses ValidateGateTypes with MLFeature, the same way the Deep Image Gate check uses
            // DeepImage.
            if (!activateOption.EnableMachineLearning)
            {
                ValidateGateTypes(gateSettingList, ref errorMessageHash, GateAnalysisType.MLFeature);
            }
        }



        /// <summary>
        /// イメージ検出／フィーチャー量出／ゲーティングに使用する画像を取得抽出します。
        /// </summary>
        /// <returns></returns>
        public static HashSet<int> GetAnalysisUsedChannel(AnalysisProtocol protocol)
        {
            // One set gathers the channels of all four sources, so a channel used by both a
            // detector and a feature is listed once.
            var channelList = new HashSet<int>();

            // オブジェクト検出
            SetAnalysisUsedChannelFromObjectDetect(protocol, channelList);

            // 特徴量
            SetAnalysisUsedChannelFromFeature(protocol, channelList);

            // ゲート
            SetAnalysisUsedChannelFromGate(protocol, channelList);

            // Preprocess
            SetAnalysisUsedChannelFromPreprocess(protocol, channelList);

            return channelList;
        }
        /// <summary>
        /// オブジェクト検出のDeepImageで参照するchannelを取得する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static HashSet<int> GetAnalysisUsedChannelFromObjectDetect(AnalysisProtocol protocol)
        {
            // Uses the same collector as GetAnalysisUsedChannel, limited to the object-detect
            // source.
            var channelList = new HashSet<int>();

            // オブジェクト検出
            SetAnalysisUsedChannelFromObjectDetect(protocol, channelList);

            return channelList;
        }

        /// <summary>
        /// オブジェクト検出のDeepImageで参照するchannelを取得する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        private static void SetAnalysisUsedChannelFromObjectDetect(AnalysisProtocol protocol, HashSet<int> channelList)
        {
            // オブジェクト検出
            if (protocol.ImagingAnalysisProtocol.ObjectDetectSettingList != null)
            {
                foreach (ObjectDetectSetting setting in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
                {
                    // The setting's ReferenceChannel is always added, even when none of its
                    // algorithm parameters names a channel.
                    channelList.Add(setting.ReferenceChannel);
                    foreach (var method in setting.ImagingAlgorithm)
                    {
                        // Parameter metadata comes from the shared method-info table, looked up by
                        // the string form of the method name.
                        ImagingMethodInfo info = ImageAnalyzingInformation.MethodInfoDic[method.MethodName.ToString()];
                        foreach (var param in method.ParameterList)
                        {
                            // SingleOrDefault gives null when the metadata has no entry for the
                            // parameter name, which skips that parameter. It throws
                            // InvalidOperationException if two entries share the name.
                            var paramInfo = info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                            // Only parameters declared as image-type analysis objects whose value
                            // begins with the source-channel prefix name a channel. All other
                            // parameters are skipped.
                            if (paramInfo != null && paramInfo.ValueInfo is AnalysisObjectValueInfo &&
                                (paramInfo.ValueInfo as AnalysisObjectValueInfo).ObjectType == AnalysisObjectType.Image &&
                                (param.ValueObj as string).StartsWith(ImageAnalyzingInformation.SRCCH))
                            {
                                // The text after the prefix is parsed as the channel number, so
                                // the prefix followed by 3 adds channel 3. A non-numeric suffix
                                // makes int.Parse throw FormatException.
                                var channel = int.Parse((param.ValueObj as string).Substring(ImageAnalyzingInformation.SRCCH.Length));
                                channelList.Add(channel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// フィーチャー機能（画像解析インターフェース）で解析する画像のchを取得します。
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static HashSet<int> GetAnalysisUsedChannelFromFeature(AnalysisProtocol protocol)
        {
            // Returns a new set holding only the feature channels.
            var channelList = new HashSet<int>();

            // 特徴量
            SetAnalysisUsedChannelFromFeature(protocol, channelList);

            return channelList;
        }

        /// <summary>
        /// フィーチャー機能（画像解析インターフェース）で解析する画像のchを取得します。
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        private static void SetAnalysisUsedChannelFromFeature(AnalysisProtocol protocol, HashSet<int> channelList)
        {
            // 特徴量
            foreach (FeatureSetting setting in protocol.ImagingAnalysisProtocol.FeatureSettingList)
            {
                // A null FeatureInfoList is skipped, and features without a TargetChannel add
                // nothing.
                if (setting.FeatureInfoList != null)
                {
                    foreach (FeatureInfo info in setting.FeatureInfoList)
                    {
                        if (info.TargetChannel.HasValue)
                        {
                            channelList.Add(info.TargetChannel.Value);
                        }
                    }
                }
                // Expression features contribute the channels of the features they are built from.
                if (setting.ExpressionFeatureInfoList != null)
                {
                    foreach (ExpressionFeatureInfo info in setting.ExpressionFeatureInfoList)
                    {
                        foreach (FeatureInfo feaInfo in info.FeatureInfoList)
                        {
                            if (feaInfo.TargetChannel.HasValue)
                            {
                                channelList.Add(feaInfo.TargetChannel.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ゲートのDeepImageGateで参照するchannelを取得する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static HashSet<int> GetAnalysisUsedChannelFromGate(AnalysisProtocol protocol)
        {
            // Returns a new set holding only the channels that gates name as inputs.
            var channelList = new HashSet<int>();

            // ゲート
            SetAnalysisUsedChannelFromGate(protocol, channelList);

            return channelList;
        }

        /// <summary>
        /// ゲートのDeepImageGateで参照するchannelを取得する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        private static void SetAnalysisUsedChannelFromGate(AnalysisProtocol protocol, HashSet<int> channelList)
        {
            // ゲート
            foreach (GateSetting setting in protocol.ImagingAnalysisProtocol.GateSettingList)
            {
                foreach (GateInfo info in setting.GateInfoList)
                {
                    // getting the channels witch will be used for Deep Image Gate training and analysis.
                    if (info.DeepImageParameter != null && info.DeepImageParameter.InputChannelList != null)
                    {
                        // Every input channel of a gate's deep-image parameter is added; gates
                        // without that parameter or list add nothing.
                        foreach (int channel in info.DeepImageParameter.InputChannelList)
                        {
                            channelList.Add(channel);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 前処理のDeepImageで参照するchannelを取得する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static HashSet<int> SetAnalysisUsedChannelFromPreprocess(AnalysisProtocol protocol)
        {
            // Public counterpart of the private overload with the same name. It returns a new set
            // holding only the preprocess channels.
            var channelList = new HashSet<int>();

            SetAnalysisUsedChannelFromPreprocess(protocol, channelList);

            return channelList;

        }
        /// <summary>
        /// 前処理のDeepImageで参照するchannelを取得する
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        private static void SetAnalysisUsedChannelFromPreprocess(AnalysisProtocol protocol, HashSet<int> channelList)
        {
            // A protocol without a preprocess list adds no channels.
            if (protocol.PreProcessList == null)
            {
                return;
            }

            // SingleOrDefault throws if more than one response step is configured. When one
            // exists, its DeepImageResponseSetting must be set.
            PreProcess paramResponse = protocol.PreProcessList.SingleOrDefault(pre => pre.ProcessType == PreProcessType.DeepImageResponse); // 単一レスポンス補正
            // The response and threshold steps are independent, and the channels from both go into
            // the same set.
            if (paramResponse != null)
            {
                foreach (int num in paramResponse.DeepImageResponseSetting.InputChannelList)
                {
                    channelList.Add(num);
                }
            }

            // Same rule as above, for a single threshold step.
            PreProcess paramThreshold = protocol.PreProcessList.SingleOrDefault(pre => pre.ProcessType == PreProcessType.DeepImageThreshold); //閾値取得
            if (paramThreshold != null)
            {
                foreach (int num in paramThreshold.DeepImageThresholdSetting.InputChannelList)
                {
                    channelList.Add(num);
                }
            }

        }

        /// <summary>
        /// ObjectDetectSettings Parameter Setting info Validation
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool ValidateObjectDetect(List<ObjectDetectSetting> detectSettingList, out string message)
        {
            // A null or empty list fails at once with a fixed message.
            if (detectSettingList == null || detectSettingList.Count < 1)
            {
                message = "Object Detect Setting is not set.";
                return false;
            }

            // isVaridate and message stay true and null when nothing invalid is found.
            bool isVaridate = true;
            message = null;
            // Every setting is scanned. The break leaves only the parameter loop, so later methods
            // and settings are still checked, and message ends up naming the last setting found
            // with an invalid object; for example, if settings A and B both hold "Invalid", the
            // message is about B.
            foreach (ObjectDetectSetting objectDetect in detectSettingList)
            {
                foreach (ImagingMethod method in objectDetect.ImagingAlgorithm)
                {
                    ImagingMethodInfo info = ImageAnalyzingInformation.MethodInfoDic[method.MethodName.ToString()];
                    foreach (var param in method.ParameterList)
                    {
                        var paramInfo = info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                        // Any analysis-object parameter, of whatever object type, fails when its
                        // value is the string "Invalid". Parameters without object metadata are
                        // not checked.
                        if (paramInfo != null && paramInfo.ValueInfo is AnalysisObjectValueInfo && param.ValueObj as string == "Invalid")
                        {
                            message = "Invalid object is set in " + objectDetect.Caption + " algorithm.";
                            isVaridate = false;
                            break;
                        }
                    }
                }
            }

            return isVaridate;
        }

        /// <summary>
        /// 取得すべき参照を取得する
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <returns></returns>
        public static Dictionary<ObjectDetectSetting, ObjectDetectReference> GetReferanceObjectList(List<ObjectDetectSetting> detectSettingList)
        {
            // refObjectDic is the result, holding one ObjectDetectReference per setting.
            // refInfoDic maps each setting's Name to its list position and the setting.
            var refObjectDic = new Dictionary<ObjectDetectSetting, ObjectDetectReference>();
            var refInfoDic = new Dictionary<string, Tuple<int, ObjectDetectSetting>>();
            foreach (var objectDetect in detectSettingList)
            {
                // IndexOf returns the first position holding a setting equal to this one.
                int index = detectSettingList.IndexOf(objectDetect);
                // Dictionary.Add throws ArgumentException on a repeated Name, so setting names
                // must be unique before this method is called.
                refInfoDic.Add(objectDetect.Name, new Tuple<int, ObjectDetectSetting>(index, objectDetect));
                refObjectDic.Add(objectDetect, new ObjectDetectReference());
            }

            var outInfoDic = new Dictionary<string, ObjectDetectSetting>(); // 由其他方法出去獲取物件
            foreach (var objectDetect in detectSettingList)
            {
                // The position is read back from refInfoDic, as stored in the first pass.
                int index = refInfoDic[objectDetect.Name].Item1;
                foreach (var method in objectDetect.ImagingAlgorithm)
                {
                    ImagingMethodInfo mtdInfo = ImageAnalyzingInformation.MethodInfoDic[method.MethodName.ToString()];
                    if (method.OutputObjectName != null)
                    {
                        // Outputs are recorded as methods are visited, so at any parameter only
                        // the outputs of earlier settings and of earlier methods in this setting
                        // are known. A later method with the same output name replaces the entry.
                        outInfoDic[method.OutputObjectName] = objectDetect;
                    }

                    foreach (var param in method.ParameterList)
                    {
                        var paramInfo = mtdInfo.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                        if (paramInfo != null && paramInfo.ValueInfo is AnalysisObjectValueInfo)
                        {
                            // The object parameter's value is read as text and compared with
                            // setting names, output names and the fixed markers.
                            var info = param.ValueObj as string;
                            bool isInvalid = false;
                            // First case: the value names a whole setting. The reference is kept
                            // and marked invalid when that setting comes later in the list; a
                            // setting naming itself is kept but not marked here.
                            if (refInfoDic.ContainsKey(info)) // refObject
                            {
                                var refInfo = refInfoDic[info];
                                refObjectDic[objectDetect].ReferenceList.Add(refInfo);
                                isInvalid = refInfo.Item1 > index;
                            }
                            else if (outInfoDic.ContainsKey(info) && outInfoDic[info] != objectDetect)
                            {
                                // Second case: the value is an output of another setting already
                                // visited. The reference is recorded under the position of the
                                // setting that produced it.
                                var obj = outInfoDic[info];
                                refObjectDic[objectDetect].ReferenceList.Add(refInfoDic[obj.Name]);
                                isInvalid = refInfoDic[obj.Name].Item1 > index;
                            }
                            else if (!outInfoDic.ContainsKey(info) && info != ImageAnalyzingInformation.PREVIOUSOUTPUT &&
                                !info.StartsWith(ImageAnalyzingInformation.SRCCH) && info != ImageAnalyzingInformation.REFERENCENONE)
                            {
                                // Third case: a name that is neither a known output, the
                                // previous-output marker, a source-channel value nor the
                                // no-reference marker is unresolved. The name of an output
                                // produced by a later setting lands here, since that output is not
                                // in outInfoDic yet.
                                isInvalid = true;
                            }

                            // A value matching an output of this same setting passes all three
                            // cases, so it is accepted with no reference entry. Flagged parameters
                            // are stored together with their method.
                            if (isInvalid)
                            {
                                refObjectDic[objectDetect].InvalidMethodParameter.Add(new Tuple<ImagingMethod, IValueData>(method, param));
                            }
                        }
                    }
                }
            }

            return refObjectDic;
        }

        /// <summary>
        /// Object Detect 參考性檢查
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <param name="message"></param>
        /// <param name="refObjectDic"></param>
        /// <returns></returns>
        public static bool ValidateObjectDetectReference(
            List<ObjectDetectSetting> detectSettingList, out string message, out Dictionary<ObjectDetectSetting ,ObjectDetectReference> refObjectDic )
        {

            // The reference map is built first and also handed back to the caller through
            // refObjectDic.
            refObjectDic = GetReferanceObjectList(detectSettingList);
            var missedObj = new StringBuilder();
            message = null;
            foreach (var objectDetect in detectSettingList)
            {
                var refObj = refObjectDic[objectDetect];
                // isMissed stays true until this setting's caption has been appended, so each
                // caption appears at most once.
                bool isMissed = true;
                int index = detectSettingList.IndexOf(objectDetect);
                foreach (var refAlgorithm in refObj.ReferenceList)
                {
                    // index <= Item1 catches both a self-reference and a reference to a later
                    // setting, and one such reference is enough.
                    if (index <= refAlgorithm.Item1)  // 違反 (自分参照あるいは下方参照)
                    {
                        missedObj.Append(objectDetect.Caption + ", ");
                        isMissed = false;
                        break;
                    }
                }

                // Otherwise the setting is still reported when GetReferanceObjectList flagged any
                // of its parameters, which also covers unresolved names.
                if (isMissed && refObj.InvalidMethodParameter.Count > 0) // パラメータ無効
                {
                    missedObj.Append(objectDetect.Caption + ", ");
                }
            }

            if (missedObj.Length > 0)
            {
                // Removes the trailing ", "; for example, captions Nucleus and Cell give "The
                // Algorithm method has lost the object (Nucleus, Cell)."
                message = "The Algorithm method has lost the object (" +  missedObj.ToString(0, missedObj.Length - 2) + ").";
            }

            return message == null || message == "";
        }

        /// <summary>
        /// Link Source 文字チェック
        /// </summary>
        /// <param name="detectSettingList"></param>
        /// <param name="setting"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool ValidateLinkSource(List<ObjectDetectSetting> detectSettingList,ObjectLinkSetting setting,out string message)
        {
            message = null;
            // Without a link setting there is nothing to check, so the result is true with a null
            // message.
            if (setting == null)
            {
                return true;
            }
            // Valid link targets are the object-detect setting names, so an empty detect list
            // makes every target fail.
            var nameList = new HashSet<string>();
            foreach (var objectDetect in detectSettingList)
            {
                nameList.Add(objectDetect.Name);
            }

            // The root target is checked first. The first missing target, root or sub-link, ends
            // the check with that link's caption.
            if (!nameList.Contains(setting.RootLinkSetting.TrgetNode))
            {
                message = setting.RootLinkSetting.Caption + " is target not found.";
                return false;
            }
            
            foreach (var linkSet in setting.SubLinkSettingList)
            {
                if (!nameList.Contains(linkSet.TrgetNode))
                {
                    message = linkSet.Caption + " is target not found.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Link Settingの関係を検証する
        /// </summary>
        /// <param name="list"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool ValidateLinkSettingRelation(ObjectLinkSettingList list, out string message)
        {
            message = null;
            foreach (var linkSetting in list)
            {
                // The nodes of this tree are gathered into a set, so a node returned twice by
                // GetNodeList counts once in the checks.
                var targetNodes = new HashSet<ITargetNode>();
                foreach (var node in linkSetting.GetNodeList())
                {
                    targetNodes.Add(node);
                }
                // 一つの参照先のオブジェクトにたいして、一対多全体リンクが２つ以上接続していれば、エラー
                if (!CheckManyNodeChildren(targetNodes, out message))
                {
                    // Trees are checked in list order, and the first failure returns with the
                    // message of the failing check.
                    return false;
                }

                // 一つの参照先のオブジェクトは１対１関係が重複して２つ以上ある場合、１対１関係が１つもないい場合。。または、視野ルートである。。
                //  また、一対多部分リンクは、ツリー内と外部で２つ以上接続していれば、エラー。
                if (!CheckRelationOfTargetNode(linkSetting.Name, targetNodes, list, out message))
                {
                    return false;
                }
            }
            // message stays null when every tree passes, since both checks leave it null on
            // success.
            return true;
        }

        /// <summary>
        /// 一対多全体リンクが子持ちのエラー
        /// </summary>
        /// <param name="linkList"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private static bool CheckManyNodeChildren(HashSet<ITargetNode> linkList, out string message)
        {
            var strBuilder = new StringBuilder();
            message = null;

            foreach (var infoNode in linkList)
            {   // 全体リンク
                // Any relationship other than OneToOne is a whole 1:many link. Such a node
                // may not be the ParentNode of any sub-link in the same tree.
                if (infoNode.Relationship != RelationshipType.OneToOne)
                {
                    foreach (var subNode in linkList)
                    {
                        if (subNode is SubLinkSetting && (subNode as SubLinkSetting).ParentNode == infoNode.Name)
                        {
                            // The caption is added once per whole link, however many sub-links
                            // hang from it.
                            strBuilder.Append(infoNode.Caption + ", ");
                            break;
                        }
                    }
                }
            }

            if (strBuilder.Length > 0)
            {
                // The captions follow on a new line with the trailing ", " removed.
                message = "Child is set in one to many link." + System.Environment.NewLine + "  " + strBuilder.ToString(0, strBuilder.Length - 2);
            }
            return message == null || message == "";
        }

        /// <summary>
        /// 参照先オブジェクトの整合チェック（１対１、１対多）
        /// </summary>
        /// <param name="treeName"></param>
        /// <param name="linkList"></param>
        /// <param name="linkSettingList"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private static bool CheckRelationOfTargetNode(string treeName, HashSet<ITargetNode> linkList, ObjectLinkSettingList linkSettingList, out string message)
        {
            var strBuilder = new StringBuilder();
            // The per-node results come from the public overload. The checks below run in a fixed
            // order, and the first one that finds nodes returns.
            var settingDic = CheckRelationOfTargetNode(treeName, linkList, linkSettingList);

            // single 1:1 - 1:many
            foreach (var kv in settingDic.Where(item => !item.Value.IsSingleRelation))
            {
                strBuilder.Append(kv.Key.Caption + ", ");
            }

            // The builder is shared by all the checks, but each check returns when it is not
            // empty, so a later check always starts with an empty builder.
            if (strBuilder.Length > 0)
            {
                message = "Object is linked 1:1 and 1:Many." + System.Environment.NewLine + "  " + strBuilder.ToString(0, strBuilder.Length - 2);
                return false;
            }

            // single 1:1 - 1:1 
            foreach (var kv in settingDic.Where(item => !item.Value.IsSingleOneToOne))
            {
                strBuilder.Append(kv.Key.Caption + ", ");
            }

            if (strBuilder.Length > 0)
            {
                message = "Object is linked several times in 1:1." + System.Environment.NewLine + "  " + strBuilder.ToString(0, strBuilder.Length - 2);
                return false;
            }

            // Reference Check 
            foreach (var kv in settingDic.Where(item => !item.Value.IsValidRoot))
            {
                // IsValidRoot is set only for root links, and IsSingleOneToMany only for
                // one-to-many sub-links. Other entries keep the value that a new
                // LinkValidationResult starts with.
                strBuilder.Append(kv.Key.Caption + ", ");
            }

            if (strBuilder.Length > 0)
            {
                message = "Root is invalid." + System.Environment.NewLine + "  " + strBuilder.ToString(0, strBuilder.Length - 2);
                return false;
            }

            foreach (var kv in settingDic.Where(item => !item.Value.IsSingleOneToMany))
            {
                strBuilder.Append(kv.Key.Caption + ", ");
            }
            if (strBuilder.Length > 0)
            {
                message = "To other tree one to many it is linked." + System.Environment.NewLine + "  " + strBuilder.ToString(0, strBuilder.Length - 2);
                return false;
            }

            message = null;
            return true;
        }

        /// <summary>
        /// 参照先オブジェクトの整合チェック（１対１、１対多）
        /// </summary>
        /// <param name="treeName"></param>
        /// <param name="linkList"></param>
        /// <param name="linkSettingList"></param>
        public static Dictionary<ITargetNode, LinkValidationResult> CheckRelationOfTargetNode(string treeName, HashSet<ITargetNode> linkList, ObjectLinkSettingList linkSettingList)
        {
            // Groups this tree's nodes by the object they target, keyed by the TrgetNode text.
            var finalDic = new Dictionary<string, HashSet<ITargetNode>>();
            foreach (var nodeSetting in linkList)
            {
                if (!finalDic.ContainsKey(nodeSetting.TrgetNode)) // TargetNode post
                {
                    finalDic.Add(nodeSetting.TrgetNode, new HashSet<ITargetNode>());
                }
                finalDic[nodeSetting.TrgetNode].Add(nodeSetting);
            }

            // Validateの結果
            var resultDic = new Dictionary<ITargetNode, LinkValidationResult>();
            foreach (var finalItem in finalDic)
            {
                bool isSingleRelation = true;
                bool isSingleOneToOne = true;
                // A target reached by a single node keeps both flags true.
                if (finalItem.Value.Count > 1)
                {
                    var tmpRelationList = finalItem.Value.GroupBy(node => node.Relationship);
                    // For example, one 1:1 link and one 1:many link to the same target form two
                    // groups, so IsSingleRelation is false while IsSingleOneToOne stays true.
                    isSingleRelation = tmpRelationList.Count() == 1;

                    var tmpRelation = 
                        tmpRelationList.Where(items => items.Key == RelationshipType.OneToOne)
                            .SingleOrDefault();
                    // False only when two or more OneToOne (1:1) links share the target.
                    // Example: two 1:1 links plus one 1:many give IsSingleRelation false and
                    // IsSingleOneToOne false.
                    isSingleOneToOne = tmpRelation == null || tmpRelation.Count() == 1;
                }

                foreach (var node in finalItem.Value)
                {
                    // Every node in a group gets the same result. Each node lies in exactly one
                    // group, so Add never meets a repeated key.
                    resultDic.Add(node, new LinkValidationResult() { IsSingleRelation = isSingleRelation, IsSingleOneToOne = isSingleOneToOne });
                }
            }

            foreach (var resultItem in resultDic.Where(item => item.Key is RootLinkSetting))
            {
                bool isValidRoot = true;
                foreach (var objSetting in linkSettingList)
                {
                    if (treeName == objSetting.Name)
                    {
                        continue;
                    }

                    // A root is invalid when the root of any other tree targets the same object.
                    // The current tree is skipped by comparing names.
                    if (objSetting.RootLinkSetting.TrgetNode == resultItem.Key.TrgetNode)
                    {
                        isValidRoot = false;
                        break;
                    }
                }

                resultItem.Value.IsValidRoot = isValidRoot;
            }

            var isManyList = new List<string>();
            // Collects the targets of one-to-many sub-links from every other tree. Within the
            // same tree these links are not counted against each other.
            foreach (var objSetting in linkSettingList)
            {
                if (treeName == objSetting.Name)
                {
                    continue;
                }

                foreach (var subLink in objSetting.SubLinkSettingList.Where(item => item.Relationship == RelationshipType.OneToMany))
                {
                    isManyList.Add(subLink.TrgetNode);
                }
            }

            foreach (var resultItem in resultDic.Where(
                item => item.Key is SubLinkSetting && item.Key.Relationship == RelationshipType.OneToMany))
            {
                // True when no other tree already links this object one-to-many.
                bool isMany = !isManyList.Contains(resultItem.Key.TrgetNode);
                // For example, if another tree already links Cells one-to-many, a one-to-many
                // sub-link to Cells in this tree gets IsSingleOneToMany false.
                resultItem.Value.IsSingleOneToMany = isMany;
            }

            return resultDic;
        }

        /// <summary>
        /// Compiles the expression only to see whether it compiles, and disposes the compiled
        /// result at once. Any exception counts as invalid and is returned to the caller; exception
        /// stays null on success.
        /// </summary>
        public static bool ValidateUserExpression(ExpressionFeatureInfo info, out Exception exception)
        {
            bool isValidate = true;
            exception = null;
            try
            {
                var comp = ExpressionFeatureCalculator.Compile(info);
                comp.Dispose();
            }
            catch (Exception ex) // コンパイルエラー
            {
                isValidate = false;
                exception = ex;
            }

            return isValidate;
        }
        /// <summary>
        ///  Use Deep Imageからデータを取得
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static bool UsedDeepLearningFromGate(AnalysisProtocol protocol) 
        {
            bool isUse = false;
            foreach (GateSetting setting in protocol.ImagingAnalysisProtocol.GateSettingList)
            {
                // Stops the outer scan once an inner loop has found a match.
                if (isUse)
                {
                    break;
                }
                foreach (GateInfo info in setting.GateInfoList)
                {
                    // Any gate info with a DeepImageParameter counts, whether or not that
                    // parameter lists input channels.
                    if (info.DeepImageParameter != null)
                    {
                        isUse = true;
                        break;
                    }

                }
            }

            return isUse;
        }
    }
}
