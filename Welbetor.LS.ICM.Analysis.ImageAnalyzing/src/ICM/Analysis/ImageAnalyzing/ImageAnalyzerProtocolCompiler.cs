/*
 * Turns a measurement protocol and a feature database schema into lists of action objects that
 * later run image-processing delegates. Most Interpret methods look a delegate up by name in a
 * per-channel dictionary of delegates, inspect its parameters by reflection, and bind each
 * parameter either to a string key in a shared object dictionary or to a literal value taken from
 * the protocol's parameter list or the parameter's declared default. Actions are tied together
 * only by these key strings: an action's output key names the value another action reads, and the
 * keys are built from the constants below plus a suffix. The instance remembers which channels
 * already have a conversion action, so repeated calls add at most one conversion per channel. Link
 * settings also yield a template tree and name maps. The feature tables yield feature,
 * aggregation, ID and link-write actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Models.ModelData.Data;
using enItemKind = Welbetor.LS.ICM.Models.ModelData.Schema.ImageCorrectionType;
using enRelationshipType = Welbetor.LS.ICM.Models.ModelData.Schema.RelationshipType;
using enZTargetType = Welbetor.LS.ICM.Models.ModelData.Schema.ZTargetType;
using enNodeType = Welbetor.LS.ICM.Models.ModelData.Schema.NodeType;
using enGroupFunctionType = Welbetor.LS.ICM.Models.ModelData.Schema.GroupFunctionType;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// Stateless apart from the converted-channel list and the dictionaries kept by the
    /// constructor, so one instance can compile several protocol parts in turn.
    /// </summary>
    class ImageAnalyzerProtocolCompiler
    {
        /// <summary>
        /// Chooses the aggregation method for a linked feature column from its group function. A
        /// group function with no entry here makes the lookup in SetLinkedActions throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<enGroupFunctionType, FeatureMethodName> FunctionToMethodDic = new Dictionary<enGroupFunctionType, FeatureMethodName>
        {
            { enGroupFunctionType.Average, FeatureMethodName.LinkedAverage },
            { enGroupFunctionType.Count, FeatureMethodName.LinkedCount },
            { enGroupFunctionType.Max, FeatureMethodName.LinkedMax },
            { enGroupFunctionType.Min, FeatureMethodName.LinkedMin },
            { enGroupFunctionType.StandardDeviation, FeatureMethodName.LinkedSD },
            { enGroupFunctionType.Sum, FeatureMethodName.LinkedSum },
            { enGroupFunctionType.Median, FeatureMethodName.LinkedMedian }
        };

        #region Stored Data Key
        Dictionary<int, ImageAnalyzingMethods> imageAnalyzingMethodsDic; // the data structure to get method in the analysis protocol setting 
        Dictionary<int, SourceImageInfo> sourceImageInfoDic; // the data structure to get source image in the analysis protocol setting

        /// <summary>
        /// Keys into the shared object dictionary. Several are used with a suffix: SRCCH and YCVCH
        /// take a channel number, and LINKTREES takes a link tree name, as in "LinkTrees" + "Cells"
        /// giving "LinkTreesCells".
        /// </summary>
        public const string WORKINGDATA   = "WorkingData";   //  | these keys are stored in the different type dictionary.
        public const string PREVIOUSOUTPUT = "PreviousOutput";
        public const string SRCCH         = "SrcImgCh";       //    -  please take care of the data types which those keys include.
        public const string YCVCH          = "YCVImageCh";     //    -  ImageAnalyzer.objImgDic is parameter of each Method.
        public const string YCVDC          = "YCVImageDc";     //  |    the data type of the parameter is Dictionary<string, System.Object>
        public const string LINKTREES      = "LinkTrees";      //  | 
        public const string TEMPTREE        = "TemplateTree";

        /// <summary>
        /// TEMPTREE, TEMPPATH and LINKNAMETODETECTNAMEDID bind the parameters of the root link
        /// method by parameter type. UNIQUEID prefixes a table's source name in link-write actions.
        /// </summary>
        public const string TEMPPATH        = "TemplatePath";
        public const string LINKNAMETODETECTNAMEDID = "LinkNameToDetectNameDic";
        public const string UNIQUEID       = "UID";            //    -  ImageAnalyzerFunction.strDic in ImageAnalyzer
        public const string OBJECTID       = "OID";            //    -  the data type of the parameter is Dictionary<string, string>
        public const string OBJECTIDGENERATOR = "OIDGENERATOR";//  | 

        #endregion Stored Data Key
        /// <summary>
        /// Keeps references to the given dictionaries, so later changes the caller makes to them
        /// are visible through this instance.
        /// </summary>
        public ImageAnalyzerProtocolCompiler(Dictionary<int, ImageAnalyzingMethods> imageAnalyzingMethodsDic, 
            Dictionary<int, SourceImageInfo> sourceImageInfoDic)
        {
            this.imageAnalyzingMethodsDic = imageAnalyzingMethodsDic;
            this.sourceImageInfoDic = sourceImageInfoDic;
        }

        /// <summary>
        /// Key under which the converted image of a channel is stored, for example channel 3 gives
        /// "SrcImgCh3". The conversion action writes to this key, and imaging and feature
        /// parameters that name a channel read from it.
        /// </summary>
        private string GetSourceImageName(int ch)
        {
            return SRCCH + ch.ToString();
        }

        /// <summary>
        /// Always the same key whatever the channel, so every feature method that asks for a
        /// description reads one shared entry.
        /// </summary>
        private string GetYCVImageDescription()
        {
            return YCVDC;
        }

        #region Detection setting interpreter

        /// <summary>
        /// Channels that already have a conversion action from this instance.
        /// AddConvertYCVImageToIImageDataAction checks it, so a channel is converted once even when
        /// several calls ask for it.
        /// </summary>
        List<int> channelNumberOfConvertYCVImageToIImageData = new List<int>();
        /// <summary>
        /// Adds one conversion action per channel in convertChList. chImgProcessorDic must hold
        /// every channel in the set, or the lookup throws KeyNotFoundException. The HashSet avoids
        /// duplicates within one call, and the field avoids them across calls.
        /// </summary>
        public void InterpretYCVImageToIImageDataConvertor(Models.ModelData.Schema.MeasurementProtocol protocol, Dictionary<int, Dictionary<String, Delegate>> chImgProcessorDic, HashSet<int> convertChList, ref List<IUpdateObjectDicAction> actionList)
        {
            // Select proper method to convert YCV image to IImageData
            // and create action to call them
            foreach (int ch in convertChList)
            {
                AddConvertYCVImageToIImageDataAction(protocol, ch, chImgProcessorDic[ch], ref actionList);
            }
        }

        /// <summary>
        /// this method interprets the YCV image convertor method to IImageData
        /// </summary>
        private string AddConvertYCVImageToIImageDataAction(Models.ModelData.Schema.MeasurementProtocol protocol, int ch, Dictionary<string, Delegate> chImgProcessor, ref List<IUpdateObjectDicAction> actionList)
        {
            // The key is computed before the duplicate check so that callers get the same key
            // whether the action is new or was added earlier.
            string convertedImgKey = GetSourceImageName(ch);
            if (channelNumberOfConvertYCVImageToIImageData.Contains(ch))
                return convertedImgKey;

            // When flat-field correction was already done at imaging, the kind is forced to Auto
            // so the plain conversion is chosen. For example, DoCorrection false with
            // ImageCorrection Others and ZTarget MIP selects ConvertCorrectedImageMIP.
            enItemKind itemKind = protocol.ImagingProtocol.FlatFieldCorrectSetting.DoCorrection ? enItemKind.Auto : protocol.AnalysisProtocol.CorrectionSetteing.ImageCorrection;
            enZTargetType zTarget = protocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;
            // A kind and z-target pair that has no row in convertorString throws
            // KeyNotFoundException, and the chosen name must also be a key of the channel's
            // delegate dictionary.
            string methodName = convertorString[Tuple.Create(itemKind, zTarget)];
            
            Delegate convertMethod = chImgProcessor[methodName];
            // The single input slot is filled from the YCV image key. The output goes to index 1,
            // one past the last parameter, the same position the other methods use for a return
            // value.
            ImageDataProcessAction action = new ImageDataProcessAction
            {
                Function = convertMethod,
                InputParameter = new object[1],
                ImgProcessorReleaseImg = (Action<IImageData>)chImgProcessor[DetectionMethodName.ReleaseIImageData.ToString()] 
            };
            // Reads "YCVImageCh" plus the channel and writes "SrcImgCh" plus the channel, so
            // channel 2 maps "YCVImageCh2" to "SrcImgCh2".
            action.SetInputKeyList(YCVCH + ch.ToString(), 0);
            action.SetOutputKeyList(convertedImgKey, 1);
            actionList.Add(action);
            // Recorded only after the action is queued. A failing lookup above leaves the channel
            // unrecorded, so a later call can try it again.
            channelNumberOfConvertYCVImageToIImageData.Add(ch);
            return convertedImgKey;
        }

        /// <summary>
        /// Compiles every imaging method of every detection setting in list order. All methods of
        /// one setting use the delegate dictionary of that setting's reference channel.
        /// </summary>
        public void InterpretObjectDetectSettingList(List<Models.ModelData.Schema.ObjectDetectSetting> protocol, Dictionary<int, Dictionary<String, Delegate>> chImgProcessorDic, HashSet<int> convertChList, ref List<IUpdateObjectDicAction> actionList)
        {
            foreach (var iSetting in protocol)
            {
                int nRefChannel = iSetting.ReferenceChannel;
                var imagingMethods = iSetting.ImagingAlgorithm;
                for (int i = 0; i < imagingMethods.Count; ++i)
                {
                    InterpretImagingMethod(imagingMethods[i], chImgProcessorDic[nRefChannel], ref actionList);
                }
            }
        }

        /// <summary>
        /// Builds one action for one imaging method by walking the delegate's parameters. Image
        /// parameters become dictionary keys, with WORKINGDATA as the default. Other parameters
        /// take their value from the protocol's parameter list by name, or keep the declared
        /// default. A non-void return value is written at index param.Length.
        /// </summary>
        private void InterpretImagingMethod(Models.ModelData.Schema.ImagingMethod protocol, 
                                            Dictionary<String, Delegate> delegateDic, ref List<IUpdateObjectDicAction> actionList)
        {
            ImageDataProcessAction action = new ImageDataProcessAction();
            Delegate detectionMethod = delegateDic[protocol.MethodName];
            action.Function = detectionMethod;

            var paramInput = new List<object>();
            var param = detectionMethod.GetMethodInfo().GetParameters();
            for (int i = 0; i < param.Length; ++i)
            {
                // Every parameter adds one entry to paramInput, including those bound to keys, so
                // array positions always match parameter positions. For key-bound parameters this
                // default only holds the place.
                object defaultParamValue = param[i].DefaultValue;
                if (param[i].ParameterType.Name == "IImageData")
                {
                    // WORKINGDATA is the default so that an image parameter left unnamed in the
                    // protocol reads whatever the previous method stored there, which chains the
                    // methods of a setting.
                    string imgKey = WORKINGDATA;
                    foreach (var p in protocol.ParameterList)
                    {
                        if (param[i].Name == p.Name)
                        {
                            // An int value names a channel and is turned into its source image
                            // key, for example 2 gives "SrcImgCh2". Any other value is cast to
                            // string and used directly as the key, such as the output name of an
                            // earlier method.
                            if (p.ValueType == typeof(int))
                            {
                                imgKey = GetSourceImageName((int)p.ValueObj);
                            }
                            else
                            {
                                imgKey = (string)p.ValueObj;
                            }
                            break;
                        }
                    }
                    // Direction comes from the parameter attributes. None gives an input key, Out
                    // gives an output key at the same index. Any other combination throws, for
                    // example a parameter declared optional with a default, which carries Optional
                    // and HasDefault.
                    if (param[i].Attributes == System.Reflection.ParameterAttributes.None)
                    {
                        action.SetInputKeyList(imgKey, i);
                    }
                    else if(param[i].Attributes == System.Reflection.ParameterAttributes.Out)
                    {
                        action.SetOutputKeyList(imgKey, i);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter (ParameterAttributes)", "delegateDic");
                    }
                }
                else if (param[i].ParameterType.Name == "ZTargetType")
                {
                    // The z-target parameter is bound to the key named by the protocol entry of
                    // the same name. If no entry matches, Find returns null and reading ValueObj
                    // throws NullReferenceException.
                    var p = protocol.ParameterList.Find(x => x.Name == param[i].Name);
                    action.SetInputKeyList((string)p.ValueObj, i);
                }
                else
                {
                    // The first entry whose name matches wins. Without a match the signature's
                    // default is kept.
                    foreach (var p in protocol.ParameterList)
                    {
                        if (param[i].Name == p.Name)
                        {
                            defaultParamValue = p.ValueObj;
                            break;
                        }
                    }
                }
                paramInput.Add(defaultParamValue);
            }
            // IImageData results fall back to WORKINGDATA when no output name is set, so the next
            // method can pick them up by default. Other result types are stored under
            // OutputObjectName as it is.
            if (detectionMethod.GetMethodInfo().ReturnType.Name != "Void")
            {
                if (detectionMethod.GetMethodInfo().ReturnType.Name == "IImageData")
                {
                    string outputKey = protocol.OutputObjectName != null ? protocol.OutputObjectName : WORKINGDATA;// previous output data 
                    action.SetOutputKeyList(outputKey, param.Length);
                }
                else
                {
                    string outputKey = protocol.OutputObjectName;
                    action.SetOutputKeyList(outputKey, param.Length);
                }
            }

            action.InputParameter = paramInput.ToArray();
            // Each action carries the channel's release delegate. The dictionary must hold
            // ReleaseIImageData with the signature Action<IImageData>, or this lookup or cast
            // throws.
            action.ImgProcessorReleaseImg = (Action<IImageData>)delegateDic[DetectionMethodName.ReleaseIImageData.ToString()];
            
            actionList.Add(action);
        }

        /// <summary>
        /// A null setting returns null and leaves every list untouched. Otherwise the root link
        /// action is added first, since it produces the LinkTrees entry, then one action per
        /// sub-link in list order, then the template tree and the two name maps. An unconnected
        /// sub-link makes CreateTemplateTree throw after these actions were already appended.
        /// </summary>
        public LinkTree InterpretObjectLinkSetting(Models.ModelData.Schema.ObjectLinkSetting linkSetting, Dictionary<int, Dictionary<String, Delegate>> chImgProcessorDic,
                                                 ref List<IImageProcessorAction> actionList, ref Dictionary<string, string> linkNameToObjectName, ref Dictionary<string, string>objectNameToTreeName)
        {
            if (linkSetting == null)
                return null;
              
            InterpretRootLinkSetting(linkSetting.Root, linkSetting.Name, chImgProcessorDic, ref actionList);

            foreach (var subLink in linkSetting.SubLinkList)
            {
                InterpretSubLinkSetting(subLink, chImgProcessorDic, ref actionList);
            }

            LinkTree template = CreateTemplateTree(linkSetting);
            SetLinkNameToSourceObject(linkSetting, ref linkNameToObjectName, ref objectNameToTreeName);
            return template;
        }

        /// <summary>
        /// Uses the delegate dictionary of the first channel that chImgProcessorDic enumerates. An
        /// empty dictionary makes First throw InvalidOperationException. Parameters of
        /// CreateLinkTrees are bound by exact type, and any other type throws ArgumentException.
        /// </summary>
        private void InterpretRootLinkSetting(Models.ModelData.Schema.RootLinkSetting rootLinkSetting, string linkName, Dictionary<int, Dictionary<String, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList)
        {
            var selectedImgProcessorDic = chImgProcessorDic[chImgProcessorDic.Keys.First()];
            ImageDataProcessAction action = new ImageDataProcessAction();
            Delegate linkMethod = selectedImgProcessorDic[LinkMethodName.CreateLinkTrees.ToString()];
            action.Function = linkMethod;
            var paramInput = new List<object>();
            var param = linkMethod.GetMethodInfo().GetParameters();
            for (int i = 0; i < param.Length; ++i)
            {
                object defaultParamValue = param[i].DefaultValue;
                string stringFmtInList;
                // IImageData reads the image named after the root, LinkTree reads TEMPTREE,
                // Dictionary<string, List<int>> reads TEMPPATH, and Dictionary<string, string>
                // reads LINKNAMETODETECTNAMEDID.
                if (param[i].ParameterType == typeof(IImageData))
                    stringFmtInList = rootLinkSetting.Name;
                else if (param[i].ParameterType == typeof(LinkTree))
                    stringFmtInList = TEMPTREE;
                else if (param[i].ParameterType == typeof(Dictionary<string, List<int>>))
                    stringFmtInList = TEMPPATH;
                else if (param[i].ParameterType == typeof(Dictionary<string, string>))
                    stringFmtInList = LINKNAMETODETECTNAMEDID;
                else
                    throw new ArgumentException("Invalid Parameter (ParameterType)", "selectedImgProcessorDic");
                if (param[i].Attributes == System.Reflection.ParameterAttributes.None)
                {
                    action.SetInputKeyList(stringFmtInList, i);
                }
                else if (param[i].Attributes == System.Reflection.ParameterAttributes.Out)
                {
                    action.SetOutputKeyList(stringFmtInList, i);
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter (ParameterAttributes)", "delegateDic");
                }
                paramInput.Add(defaultParamValue);
            }

            // The result must be LinkTrees. It is stored under LINKTREES plus the link setting
            // name, the key that SetLinkedActions and the ID actions read later.
            if (linkMethod.GetMethodInfo().ReturnType == typeof(LinkTrees))
            {
                string outputKey = LINKTREES + linkName;// previous output data 
                action.SetOutputKeyList(outputKey, param.Length);
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ReturnType)", "selectedImgProcessorDic");
            }
            action.InputParameter = paramInput.ToArray();
            action.ImgProcessorReleaseImg = (Action<IImageData>)selectedImgProcessorDic[DetectionMethodName.ReleaseIImageData.ToString()];
            actionList.Add(action);
        }

        /// <summary>
        /// Builds the action for one sub-link from the method named in its imaging method. Image
        /// parameters named parentNode or linkNode read the sub-link's ParentNode and LinkNode
        /// keys. A string parameter named targetName receives the sub-link's name. Other parameters
        /// come from the parameter list or keep their default.
        /// </summary>
        private void InterpretSubLinkSetting(Models.ModelData.Schema.SubLinkSetting subLinkSetting, Dictionary<int, Dictionary<String, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList)
        {
            var selectedImgProcessorDic = chImgProcessorDic[chImgProcessorDic.Keys.First()];
            ImageDataProcessAction action = new ImageDataProcessAction();
            string methodName = subLinkSetting.ImagingMethod.MethodName;
            Delegate linkMethod = selectedImgProcessorDic[methodName];
            action.Function = linkMethod;
            var paramInput = new List<object>();
            var param = linkMethod.GetMethodInfo().GetParameters();
            for (int i = 0; i < param.Length; ++i)
            {
                object defaultParamValue = param[i].DefaultValue;
                if (param[i].ParameterType == typeof(IImageData))
                {
                    string key;
                    if (param[i].Name == "parentNode")
                    {
                        key = subLinkSetting.ParentNode;
                    }
                    else if (param[i].Name == "linkNode")
                    {
                        key = subLinkSetting.LinkNode;
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter (param[i].Name)", "chImgProcessorDic");
                    }
                    if (param[i].Attributes == System.Reflection.ParameterAttributes.None)
                    {
                        action.SetInputKeyList(key, i);
                    }
                    else if (param[i].Attributes == System.Reflection.ParameterAttributes.Out)
                    {
                        action.SetOutputKeyList(key, i);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter (ParameterAttributes)", "delegateDic");
                    }
                }
                else if (param[i].ParameterType == typeof(string) && param[i].Name == "targetName")
                {
                    defaultParamValue = subLinkSetting.Name;
                }
                else
                {
                    foreach (var p in subLinkSetting.ImagingMethod.ParameterList)
                    {
                        if (param[i].Name == p.Name)
                        {
                            defaultParamValue = p.ValueObj;
                            break;
                        }
                    }
                }
                paramInput.Add(defaultParamValue);
            }

            // The result is stored under the sub-link's own Name. A later sub-link whose
            // ParentNode equals that name reads it as its parent image.
            if (linkMethod.GetMethodInfo().ReturnType == typeof(IImageData))
            {
                string key = subLinkSetting.Name;
                action.SetOutputKeyList(key, param.Length);
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (ReturnType)", "selectedImgProcessorDic");
            }
            action.InputParameter = paramInput.ToArray();
            action.ImgProcessorReleaseImg = (Action<IImageData>)selectedImgProcessorDic[DetectionMethodName.ReleaseIImageData.ToString()];
            actionList.Add(action);
        }

        /// <summary>
        /// Builds the template tree breadth-first from the root. Sub-links are grouped by
        /// ParentNode. OneToOne children become SubNodes and are queued so that their own children
        /// attach. OneToMany children become ManyNodes and are not queued, so nothing is attached
        /// below them.
        /// </summary>
        private LinkTree CreateTemplateTree(Models.ModelData.Schema.ObjectLinkSetting linkSetting)
        {
            LinkTree tree = new LinkTree() { Name = linkSetting.Name };
            tree.Root = new RootNode(linkSetting.Root.Name, tree);

            Dictionary<string, List<Models.ModelData.Schema.SubLinkSetting>> childNodeNameToSubLink = 
                new Dictionary<string, List<Models.ModelData.Schema.SubLinkSetting>>();
            foreach (var sub in linkSetting.SubLinkList)
            {
                if (!childNodeNameToSubLink.ContainsKey(sub.ParentNode))
                {
                    childNodeNameToSubLink.Add(sub.ParentNode, new List<Models.ModelData.Schema.SubLinkSetting>());
                }
                childNodeNameToSubLink[sub.ParentNode].Add(sub);
            }
            // Counts the sub-links attached to the tree. For example, with root R, A under R
            // (OneToOne), B under A (OneToMany) and C under B, only A and B attach, giving 2
            // against 3, and the check below throws.
            int subLinkCount = 0;
            Queue<Models.ModelData.Data.INode> waitingNode = new Queue<Models.ModelData.Data.INode>();
            waitingNode.Enqueue(tree.Root);
            while (waitingNode.Count > 0)
            {
                var node = waitingNode.Dequeue();
                // A node that is no sub-link's parent is a leaf.
                if (!childNodeNameToSubLink.ContainsKey(node.Name))
                    continue; 
                    
                foreach (var subLink in childNodeNameToSubLink[node.Name])
                {
                    Models.ModelData.Data.INode newNode;
                    if (subLink.Relationship == enRelationshipType.OneToOne)
                    {
                        newNode = new SubNode(subLink.Name, tree);
                        waitingNode.Enqueue(newNode);
                    }
                    else// enRelationshipType.OneToMany
                    {
                        newNode = new ManyNode(subLink.Name, tree);
                    }
                    node.Children.Add(newNode);
                    newNode.Parent = node;
                    subLinkCount++;
                }
            }
            // A mismatch means some sub-link names a parent that does not exist or that is a
            // ManyNode, so it was never reached from the root.
            if (subLinkCount != linkSetting.SubLinkList.Count)
            {
                throw new ArgumentException("There are link node which is not connected.", "ObjectLinkSetting.SubLinkList");
            }
            return tree;
        }

        #endregion Detection setting interpreter

        #region Link target name interpreter

        /// <summary>
        /// Fills two maps: link name to detected object name (TrgetNode), and object name to tree
        /// name. Add throws on a duplicate link name, and on the root's object if it is already
        /// mapped. A sub-link object that is already mapped keeps its first tree name.
        /// </summary>
        void SetLinkNameToSourceObject(Models.ModelData.Schema.ObjectLinkSetting setting
                                    , ref Dictionary<string, string> linkNameToObjectName
                                    , ref Dictionary<string, string> objectNameToTreeName)
        {
            if (setting == null)
                return;

            linkNameToObjectName.Add(setting.Root.Name, setting.Root.TrgetNode);
            objectNameToTreeName.Add(setting.Root.TrgetNode, setting.Name);
            foreach (var subLink in setting.SubLinkList)
            {
                linkNameToObjectName.Add(subLink.Name, subLink.TrgetNode);
                if (!objectNameToTreeName.ContainsKey(subLink.TrgetNode))
                    objectNameToTreeName.Add(subLink.TrgetNode, setting.Name);
            }                
        }
        #endregion Link target name interpreter

        #region Feature calculater interpreter

        /// <summary>
        /// Independent nodes get one feature action per column. Other node types take the linked
        /// path, which needs linkSetting and computes aggregated features over the link tree.
        /// </summary>
        public Dictionary<TableInfo, List<ColumnInfo>> InterpretFeatureSetting(FeatureDB featureDB, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic
                                    , Models.ModelData.Schema.ObjectLinkSetting linkSetting, enNodeType nodeType, ref List<IUpdateObjectDicAction> actionList)
        {
            if (nodeType == enNodeType.IndependentNode)
            {
                return InterpretFeatureSetting(featureDB, chImgProcessorDic, ref actionList);
            }
            else
            {
                return InterpretFeatureSetting(featureDB, chImgProcessorDic, linkSetting, ref actionList);
            }
        }

        /// <summary>
        /// Each column of each ObjectData table gets its own feature action, with no check for
        /// columns that share a key.
        /// </summary>
        Dictionary<TableInfo, List<ColumnInfo>> InterpretFeatureSetting(FeatureDB featureDB, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic
                                                                        ,ref List<IUpdateObjectDicAction> actionList)
        {
            var returnColumnInfoList = new Dictionary<TableInfo, List<ColumnInfo>>();
            var tableInfoList = GetObjectTable(featureDB.GetTableInfo());
            foreach (var tableInfo in tableInfoList)
            {
                var columnInfoList = featureDB.GetColumnInfo(tableInfo.Name, true);
                foreach (var columnInfo in columnInfoList)
                {
                    InterpretColumnInfo(columnInfo, chImgProcessorDic, ref actionList);
                }
                returnColumnInfoList.Add(tableInfo, columnInfoList);
            }
            return returnColumnInfoList;
        }

        /// <summary>
        /// Only sub-links go into the map, so a column whose source is the root name is computed
        /// directly. Source feature actions are queued before the linked actions that read their
        /// results. A null linkSetting throws NullReferenceException.
        /// </summary>
        Dictionary<TableInfo, List<ColumnInfo>> InterpretFeatureSetting(FeatureDB featureDB, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic
            , Models.ModelData.Schema.ObjectLinkSetting linkSetting, ref List<IUpdateObjectDicAction> actionList)
        {
            var returnColumnInfoList = new Dictionary<TableInfo, List<ColumnInfo>>();
            var tableInfoList = GetObjectTable(featureDB.GetTableInfo());
            foreach (var tableInfo in tableInfoList)
            {
                var columnInfoList = featureDB.GetColumnInfo(tableInfo.Name, true);
                returnColumnInfoList.Add(tableInfo, columnInfoList);
            }

            Dictionary<string, string> linkNameFromObjectName = new Dictionary<string, string>();
            foreach (var subLink in linkSetting.SubLinkList)
            {
                linkNameFromObjectName.Add(subLink.Name, subLink.TrgetNode);
            }

            Dictionary<ColumnInfo, string> reCalculateFeatureList = SetSourceFeaturesAction(linkNameFromObjectName, chImgProcessorDic,returnColumnInfoList, ref actionList);
            SetLinkedActions(linkSetting.Name, reCalculateFeatureList, chImgProcessorDic, ref actionList);

            return returnColumnInfoList;
        }

        /// <summary>
        /// Queues the per-object feature actions and returns the linked columns, each with the key
        /// of the source feature it aggregates. For example, Average and Max of one feature on link
        /// "Mito" both clone to the same target-object column, so only one source action is queued
        /// and both columns share its key.
        /// </summary>
        private Dictionary<ColumnInfo, string> SetSourceFeaturesAction(
            Dictionary<string, string> linkNameFromObjectName
            , Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, 
            Dictionary<TableInfo, List<ColumnInfo>> returnColumnInfoList, ref List<IUpdateObjectDicAction> actionList)
        {
            var reCalculateFeatureList = new Dictionary<ColumnInfo, string>();
            HashSet<string> sourceFeatureAction = new HashSet<string>();
            foreach (var table in returnColumnInfoList)
            {
                foreach (var columnInfo in table.Value)
                {
                    // Columns with no feature type get no source action. They are still passed on
                    // with a null key, and a missing group function then selects the Count method.
                    if (columnInfo.FeatureType == null || columnInfo.FeatureType == "")
                    {
                        reCalculateFeatureList.Add(columnInfo, null);
                        continue;
                    }
                    var check = columnInfo;
                    // For a column on a link, the feature is computed on the linked target object
                    // without a group function. This gives one value per detected object, which
                    // the linked action later aggregates.
                    if (linkNameFromObjectName.ContainsKey(columnInfo.SourceObject))
                    {
                        var sourceObjectName = linkNameFromObjectName[columnInfo.SourceObject];
                        check = columnInfo.Clone() as ColumnInfo;
                        check.SourceObject = sourceObjectName;
                        check.GroupFunction = null;
                    }
                    var checkStr = ColumnInfoToKey(check);
                    // The set holds the keys InterpretColumnInfo returns, which equal
                    // ColumnInfoToKey of the checked column, so one feature is computed once per
                    // object, feature and channel.
                    if (!sourceFeatureAction.Contains(checkStr))
                    {
                        string key = InterpretColumnInfo(check, chImgProcessorDic, ref actionList);
                        sourceFeatureAction.Add(key);
                    }
                    // Only columns on a link are aggregated. Columns on a detected object are
                    // fully served by the source action above.
                    if (linkNameFromObjectName.ContainsKey(columnInfo.SourceObject))
                    {
                        reCalculateFeatureList.Add(columnInfo, checkStr);
                    } 
                }
            }
            return reCalculateFeatureList;
        }

        /// <summary>
        /// Adds one aggregation action per recorded column, using the group function's method or
        /// Count when there is none, taken from the column's SourceImageChannel dictionary. A null
        /// channel makes Value throw InvalidOperationException.
        /// </summary>
        private void SetLinkedActions(string linkTreeName, 
            Dictionary<ColumnInfo, string> reCalculateFeatureList, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic,
            ref List<IUpdateObjectDicAction> actionList)
        {
            foreach (var link in reCalculateFeatureList)
            {
                var columnInfo = link.Key;
                ImageProcessorAction action = new ImageProcessorAction();

                FeatureMethodName featureMethodName = columnInfo.GroupFunction.HasValue ? FunctionToMethodDic[columnInfo.GroupFunction.Value] : FeatureMethodName.Count;
                Delegate linkedMethod = chImgProcessorDic[columnInfo.SourceImageChannel.Value][featureMethodName.ToString()];
                action.Function = linkedMethod;
                var paramInput = new List<object>();
                var param = linkedMethod.GetMethodInfo().GetParameters();
                string outputKey;
                for (int i = 0; i < param.Length; ++i)
                {
                    object defaultParamValue = param[i].DefaultValue;
                    // LinkTrees reads the output of the root link action. A string parameter
                    // receives the link name in SourceObject. An array-typed parameter reads the
                    // source feature key. Any other type throws.
                    if (param[i].ParameterType == typeof(LinkTrees))
                    {
                        action.SetInputKeyList(LINKTREES + linkTreeName, i);
                    }
                    else if (param[i].ParameterType == typeof(string))
                    {
                        defaultParamValue = columnInfo.SourceObject;
                    }
                    else if (param[i].ParameterType.BaseType == typeof(Array))
                    {
                        action.SetInputKeyList(reCalculateFeatureList[columnInfo], i);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
                    }
                    paramInput.Add(defaultParamValue);
                }

                outputKey = null;
                if (linkedMethod.GetMethodInfo().ReturnType.Name != "Void")
                {
                    // The output key is built from the original column, including its group
                    // function, so it differs from the key of the source feature it reads.
                    outputKey = ColumnInfoToKey(columnInfo);
                    action.SetOutputKeyList(outputKey, param.Length);
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
                }

                action.InputParameter = paramInput.ToArray();
                actionList.Add(action);
            }
        }

        /// <summary>
        /// Queues the action that computes one feature column, with the delegate chosen by
        /// FeatureType from the column's channel. Only three parameters are accepted, and any other
        /// type or name throws ArgumentException. The output key is returned so callers can refer
        /// to the result.
        /// </summary>
        private string InterpretColumnInfo(ColumnInfo columnInfo, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic,
            ref List<IUpdateObjectDicAction> actionList)
        {
            ImageProcessorAction action = new ImageProcessorAction();
            Delegate featureMethod = chImgProcessorDic[columnInfo.SourceImageChannel.Value][columnInfo.FeatureType];

            action.Function = featureMethod;
            var paramInput = new List<object>();
            var param = featureMethod.GetMethodInfo().GetParameters();
            string outputKey;
            for (int i = 0; i < param.Length; ++i)
            {
                object defaultParamValue = param[i].DefaultValue;
                if (param[i].ParameterType.Name == "IImageData")
                {
                    // imgLabel reads the image stored under the source object's name, such as a
                    // detection output. img reads the converted image of the target channel, for
                    // example TargetChannel 1 gives "SrcImgCh1".
                    if (param[i].Name == "imgLabel")
                    {
                        string imgKey = columnInfo.SourceObject;
                        action.SetInputKeyList(imgKey, i);
                    }
                    else if (param[i].Name == "img")
                    {
                        var channel = columnInfo.TargetChannel.Value;
                        string imgKey = GetSourceImageName(channel);
                        action.SetInputKeyList(imgKey, i);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter (param[i].Name)", "chImgProcessorDic");
                    }
                }
                else if (param[i].ParameterType.Name == "ImageDescription")
                {
                    if (param[i].Name == "description")
                    {
                        action.SetInputKeyList(GetYCVImageDescription(), i);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid Parameter (param[i].Name)", "imageDescription");
                    }
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
                }
                paramInput.Add(defaultParamValue);
            }

            outputKey = null;
            // A feature method must return a value, since its output key is how the table column
            // is filled.
            if (featureMethod.GetMethodInfo().ReturnType.Name != "Void")
            {
                outputKey = ColumnInfoToKey(columnInfo);
                action.SetOutputKeyList(outputKey, param.Length);
            }
            else
            {
                throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
            }

            action.InputParameter = paramInput.ToArray();
            actionList.Add(action);
            return outputKey;
        }

        /// <summary>
        /// Joins source object, feature type, target channel and, when present, the group function.
        /// For example, "Nuc", "Area" and channel 2 give "NucArea2", and with Average
        /// "NucArea2Average". A null channel adds an empty string.
        /// </summary>
        public static string ColumnInfoToKey(ColumnInfo columnInfo)
        {
            if (columnInfo.GroupFunction == null)
            {
                return columnInfo.SourceObject + columnInfo.FeatureType + columnInfo.TargetChannel.ToString();
            }
            else
            {
                return columnInfo.SourceObject + columnInfo.FeatureType + columnInfo.TargetChannel.ToString() + columnInfo.GroupFunction.ToString();
            }
        }
        #endregion Feature calculater interpreter

        #region Object Table List interpreter

        /// <summary>
        /// Keeps only ObjectData tables, in their original order.
        /// </summary>
        private List<TableInfo> GetObjectTable(List<TableInfo> list)
        {
            List<TableInfo> returnList = new List<TableInfo>();
            foreach (var tableInfo in list)
            {
                if (tableInfo.OriginalType == EOriginalTableType.ObjectData)
                    returnList.Add(tableInfo);
            }
            return returnList;
        }
        #endregion Object Table List interpreter

        #region Link Table List interpreter

        /// <summary>
        /// This function creates the link write action from the linkTable to the featureDB.
        /// </summary>
        public void InterpretObjectLinkSettingFromDB(FeatureDB db, ref List<FeatureDBWriteLinkDataAction> actionList)
        {
            // Link infos are grouped by link table, and each group becomes one write action.
            // LinkObjectIDName is "UID" plus the link table's source name. TargetLinks maps each
            // target object table's source name to its link column names, in link-info order.
            List<TableInfo> list = db.GetTableInfo();

            var linkTables = db.GetLinkInfo().GroupBy(link => link.ObjectLinkTableName);
            foreach (var linkTable in linkTables)
            {
                var sourceTableName = GetSourceObjectFromTable(list, linkTable.Key, EOriginalTableType.ObectLinkData);
                FeatureDBWriteLinkDataAction action = new FeatureDBWriteLinkDataAction()
                {
                    DB = db,
                    TableName = linkTable.Key,
                    LinkObjectIDName         = UNIQUEID + sourceTableName, // sourceColumnName
                    TargetLinks              = new Dictionary<string, List<string>>()
                };

                foreach (var linkedTable in linkTable.GroupBy(link => link.TargetObjectTableName))
                {
                    // A target table not found as ObjectData gives a null name, and adding a null
                    // key to TargetLinks throws ArgumentNullException.
                    string strLinkedTableName = GetSourceObjectFromTable(list, linkedTable.Key, EOriginalTableType.ObjectData);
                    List<string> targetColumnNameList = new List<string>();
                    foreach (var linkInfo in linkedTable)
                    {
                        targetColumnNameList.Add(linkInfo.LinkColumnName);
                    }
                    action.TargetLinks.Add(strLinkedTableName, targetColumnNameList);
                }
                actionList.Add(action);
            }
        }

        /// <summary>
        /// Returns the SourceName of the first table matching both name and type, or null when none
        /// matches.
        /// </summary>
        private string GetSourceObjectFromTable(List<TableInfo> list, string tableName, EOriginalTableType tableType)
        {
            string sourceTableName = null;
            foreach (var tableInfo in list)
            {
                if (tableInfo.OriginalType == tableType && tableInfo.Name == tableName)
                {
                    sourceTableName = tableInfo.SourceName;
                    break;
                }
            }
            return sourceTableName;
        }
        #endregion Link Table List interpreter
        
        /// <summary>
        /// For each detection setting, finds the first table that has a non-aggregated column whose
        /// source is that object, or a link name mapped to it. Objects with no such column map to
        /// null. Duplicate detection names throw on Add.
        /// </summary>
        public Dictionary<string, TableInfo> GetObjectNameToTablePrefix(Models.ModelData.Schema.AnalysisProtocol protocol,
                                                                        Dictionary<TableInfo, List<ColumnInfo>> columnInfoList,
                                                                        Dictionary<string, string> linkNameToObjectName)
        {
            Dictionary<string, TableInfo> objectNameToTablePrefix = new Dictionary<string, TableInfo>();
            foreach (var objDetect in protocol.ObjectDetectSettingList)
            {
                TableInfo tableInfo = null;
                foreach (var pair in columnInfoList)
                {
                    foreach (var t in pair.Value)
                    {
                        if (t.GroupFunction == null)
                        {
                            if (t.SourceObject == objDetect.Name || (linkNameToObjectName.ContainsKey(t.SourceObject) && linkNameToObjectName[t.SourceObject] == objDetect.Name))
                            {
                                tableInfo = pair.Key;
                                break;
                            }
                        }
                    }
                    if (tableInfo != null)
                        break;
                }

                objectNameToTablePrefix.Add(objDetect.Name, tableInfo);
            }
            return objectNameToTablePrefix;
        }

        /// <summary>
        /// Creates one ID generator and ID action per detected object, keyed by the object name,
        /// plus one for the link tree keyed by LINKTREES and the tree name. All of them use the
        /// Count method of the first channel's dictionary. A detection name equal to the link
        /// setting name throws on the second Add.
        /// </summary>
        public Dictionary<string, IDGenerator> CreateUIDGeneratorAndAction(Models.ModelData.Schema.AnalysisProtocol protocol,
                                                                          Dictionary<int, Dictionary<String, Delegate>> chImgProcessorDic,
                                                                          Dictionary<string, string> linkNameToObjectName,
                                                                          ref List<IUpdateObjectDicAction> actionList)
        {
            Dictionary<string, IDGenerator> uidGeneratorList = new Dictionary<string, IDGenerator>();
            var dictionary = chImgProcessorDic[chImgProcessorDic.Keys.First()];
            foreach (var objDetect in protocol.ObjectDetectSettingList)
            {
                IDGenerator uidGenerator = new IDGenerator();
                uidGeneratorList.Add(objDetect.Name, uidGenerator);

                GenerateIDAction idAction = new GenerateIDAction()
                {
                    UIDGenerator = uidGenerator,
                    ObjectName = objDetect.Name,
                    ObjectKey = objDetect.Name,
                    Function = dictionary[FeatureMethodName.Count.ToString()]
                };
                actionList.Add(idAction);
            }

            if (protocol.ObjectLinkSetting != null)
            {
                IDGenerator uidGenerator = new IDGenerator();
                uidGeneratorList.Add(protocol.ObjectLinkSetting.Name, uidGenerator);

                GenerateIDAction idAction = new GenerateIDAction()
                {
                    UIDGenerator = uidGenerator,
                    ObjectName = protocol.ObjectLinkSetting.Name,
                    ObjectKey = LINKTREES + protocol.ObjectLinkSetting.Name,
                    Function = dictionary[FeatureMethodName.Count.ToString()]
                };
                actionList.Add(idAction);

                // Queued right after the tree's ID action, and uses the link-to-object map to
                // reach the detected objects of the tree stored under the same key.
                UpdateTreeIDAction treeIDAction = new UpdateTreeIDAction()
                {
                    ObjectKey = LINKTREES + protocol.ObjectLinkSetting.Name,
                    LinkNameToObjectName = linkNameToObjectName
                };
                actionList.Add(treeIDAction);
            }

            return uidGeneratorList;
        }

        /// <summary>
        /// Rows combine the correction kind with the z target. Auto rows (corrected at imaging) and
        /// None rows (no correction) convert the image as it is, Others rows correct it.
        /// </summary>
        static readonly Dictionary<Tuple<enItemKind, enZTargetType>, string> convertorString = new Dictionary<Tuple<enItemKind, enZTargetType>, string> {
                { Tuple.Create(enItemKind.Auto, enZTargetType.AllData), DetectionMethodName.ConvertYCVImageToIImageData.ToString() },
                { Tuple.Create(enItemKind.Auto, enZTargetType.CenterOne),  DetectionMethodName.ConvertYCVImageToIImageDataCenter.ToString() },
                { Tuple.Create(enItemKind.Auto, enZTargetType.MIP),     DetectionMethodName.ConvertYCVImageToIImageDataMIP.ToString() },
                { Tuple.Create(enItemKind.Auto, enZTargetType.Sum),     DetectionMethodName.ConvertYCVImageToIImageDataSum.ToString() },
                { Tuple.Create(enItemKind.None, enZTargetType.AllData), DetectionMethodName.ConvertYCVImageToIImageData.ToString() },
                { Tuple.Create(enItemKind.None, enZTargetType.CenterOne),  DetectionMethodName.ConvertYCVImageToIImageDataCenter.ToString() },
                { Tuple.Create(enItemKind.None, enZTargetType.MIP),     DetectionMethodName.ConvertYCVImageToIImageDataMIP.ToString() },
                { Tuple.Create(enItemKind.None, enZTargetType.Sum),     DetectionMethodName.ConvertYCVImageToIImageDataSum.ToString() },
                { Tuple.Create(enItemKind.Others, enZTargetType.AllData), DetectionMethodName.ConvertCorrectedImage.ToString() },
                { Tuple.Create(enItemKind.Others, enZTargetType.CenterOne),  DetectionMethodName.ConvertCorrectedImageCenter.ToString() },
                { Tuple.Create(enItemKind.Others, enZTargetType.MIP),     DetectionMethodName.ConvertCorrectedImageMIP.ToString() },
                { Tuple.Create(enItemKind.Others, enZTargetType.Sum),     DetectionMethodName.ConvertCorrectedImageSum.ToString() }
            };
    }
}
