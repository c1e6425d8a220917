/*
 * Compiles an analysis protocol into ordered lists of actions, each pairing a delegate with the
 * string keys it reads and writes in a shared object dictionary, or with table and key names for a
 * database step. Delegates are fetched by enum member name and their parameters are read by
 * reflection: each argument index gets an input key, a protocol value or its default, and the
 * return value is bound one index past the last parameter. Keys concatenate the constants below
 * with object, link, gate and channel names, so producers and consumers match only when built by
 * the same helpers. Link interpretation must run before CreateUIDGeneratorAndAction, which reads
 * the dictionaries it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.GateProcessor;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.DBManager;
using GateInfo = Welbetor.LS.PFAnalysis.Model.GateInfo;
using RelationshipType = Welbetor.LS.PFAnalysis.Model.RelationshipType;
using RecognitionArea = Welbetor.LS.PFAnalysis.ImageProcessing.RecognitionArea;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// an interpreter class for processing protocols of image analyzer
    /// </summary>
    internal class ImageAnalyzerProtocolCompiler
    {
        // Define the common key for the working data and previous output
        public const string WORKINGDATA = "WorkingData";
        public const string PREVIOUSOUTPUT = "PreviousOutput";
        public const string REFERENCENONE = "ReferenceNone";

        // Define the channel prefix of the common key for the source channel image
        public const string SRCCH = "SrcImgCh";

        /// <summary>
        /// Prefix of the key under which the not-yet-converted image of a channel is read;
        /// AddConvertImageStackToIImageDataAction reads YCVImageCh plus the channel number and
        /// writes SrcImgCh plus the same number.
        /// </summary>
        public const string YCVCH = "YCVImageCh";

        // Define the common key for the x or y coordinate of the stage
        public const string CPX = "CenterPositionX";
        /// <summary>
        /// CPX and CPY are bound as input keys wherever a detection or feature method has a double
        /// parameter named centerPositionX or centerPositionY, so the stage position is looked up
        /// under these two names.
        /// </summary>
        public const string CPY = "CenterPositionY";

        // Define the common key for the result of analysis
        public const string LINKTREES = "LinkTrees";

        // Define the common key for the feature of MatchLinkNodeWithRegion method 
        public const string TEMPTREE = "TemplateTree";

        // Define the common key for the result of combining target region
        public const string LINKNAMETODETECTNAMEDID = "LinkNameToDetectNameDic";

        // Define the common key for the result of thinning uid
        public const string UNIQUEID = "UID";

        // Define the common key for the result of tracking id and oid
        public const string OBJECTID = "OID";
        /// <summary>
        /// TRACKINGID and the neighbouring OID keys are public so that other action classes can
        /// share the same key names.
        /// </summary>
        public const string TRACKINGID = "TrackingID";
        public const string OBJECTIDGENERATOR = "OIDGENERATOR";

        // Define the common key for the one analysis and tracking parameter name in analysis parameter list
        public const string ONEANALYSISPARAM = "OneFieldAnalysisParameter";
        /// <summary>
        /// Only ONEANALYSISPARAM is referenced here, both as an input key for a
        /// OneFieldAnalysisParameter argument and as the parameter name handed to the database
        /// actions.
        /// </summary>
        public const string TRACKINGPARAM = "TrackingParameter";

        // Define the suffix of the key for a feature taken from another table
        private const string OTHERTABLEFEATURE = "/OtherTableFeature";

        /// <summary>
        /// Interpret the ImageStackToIImageDataConvert setting list, and creates the actions of IUpdateObjectDicAction interface
        /// </summary>
        /// <param name="convertChList">the channel list to which the convert image is assigned</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        public void InterpretImageStackToIImageDataConvertor(HashSet<int> convertChList, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IUpdateObjectDicAction> actionList)
        {
            // Each listed channel yields exactly one conversion action, in set enumeration order.
            // A channel without an entry in chImgProcessorDic makes the indexer throw
            // KeyNotFoundException before any action for that channel is added.
            foreach (int ch in convertChList)
            {
                // The per-channel delegate dictionary is passed on, so the conversion and release
                // delegates come from the same channel as the image keys.
                AddConvertImageStackToIImageDataAction(ch, chImgProcessorDic[ch], ref actionList);
            }
        }

        /// <summary>
        /// Builds the key of a channel's converted source image by appending the channel number,
        /// e.g. channel 2 gives "SrcImgCh2". Feature actions, image detection parameters and deep
        /// image inputs all go through this helper, so they find the image the conversion action
        /// stored.
        /// </summary>
        private string GetSourceImageName(int ch)
        {
            return SRCCH + ch.ToString();
        }

        /// <summary>
        /// Adds one action that reads the channel's YCVImageCh key at argument 0 and stores the
        /// result under SrcImgCh at index 1, the return slot of a one-argument function.
        /// </summary>
        private void AddConvertImageStackToIImageDataAction(int ch, Dictionary<string, Delegate> chImgProcessor, ref List<IUpdateObjectDicAction> actionList)
        {
            // Define the key of source image and the key of output image of the image analysis processing
            string srcImgKey = GetSourceImageName(ch);

            // One new action object per channel, so no action shares key lists or parameter arrays
            // with another.
            ImageDataProcessAction imageProcessAction = new ImageDataProcessAction();

            // The delegate is looked up by the enum member's name; a dictionary without that name
            // throws KeyNotFoundException.
            imageProcessAction.Function = chImgProcessor[DetectionMethodName.ConvertImageStackToIImageData.ToString()];

            // Define the input image list
            imageProcessAction.SetInputKeyList(YCVCH + ch.ToString(), 0);

            // Define the output image list
            imageProcessAction.SetOutputKeyList(srcImgKey, 1);

            // Define the image processing parameter
            imageProcessAction.InputParameter = new object[1];

            // The release delegate must really be an Action<IImageData>; a delegate of any other
            // type makes this cast throw InvalidCastException.
            imageProcessAction.ImgProcessorReleaseImg = (Action<IImageData>)chImgProcessor[DetectionMethodName.ReleaseIImageData.ToString()];

            // Add the object of image analysis processing to the action list
            actionList.Add(imageProcessAction);
        }

        /// <summary>
        /// Interpret the object detect settings, and creates the actions of IUpdateObjectDicAction interface 
        /// </summary>
        /// <param name="protocol">the protocol of Image analysis processing</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        public void InterpretObjectDetectSettingList(List<ObjectDetectSetting> protocol, DeepLearningEngine deepLearningEngine, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ZTargetEnum zTarget, AnalysisRangeSetting analysisRangeSetting, Tuple<int, int, int> zRange, ref List<IUpdateObjectDicAction> actionList)
        {
            // Settings are handled in list order and each imaging method becomes one action, so
            // the action order follows the protocol order of objects and then of methods.
            foreach (ObjectDetectSetting sub in protocol)
            {
                // Get channel number
                int referenceChannel = sub.ReferenceChannel;

                // The method index is passed on and becomes part of the deep learning parameter
                // identifier, so reordering methods changes the keys under which their parameters
                // are registered.
                List<ImagingMethod> imagingMethodList = sub.ImagingAlgorithm;

                // Interpret the imaging analysis method setting
                for (int methodID = 0; methodID < imagingMethodList.Count; ++methodID)
                {
                    // Every method of an object uses the delegates of that object's reference
                    // channel; a channel missing from chImgProcessorDic throws
                    // KeyNotFoundException.
                    InterpretImagingMethod(sub.Name, methodID, imagingMethodList[methodID], deepLearningEngine, chImgProcessorDic[referenceChannel], zTarget, analysisRangeSetting, zRange, ref actionList);
                }
            }
        }

        /// <summary>
        /// Turns one imaging method into an action by reflecting over its delegate's parameters:
        /// IImageData parameters become input or output keys, a fixed set of type and name pairs is
        /// filled from shared keys or from engines built here, and every other parameter takes a
        /// same-named value from the protocol's parameter list or keeps its default. A non-void
        /// return is bound to the protocol's output name.
        /// </summary>
        private void InterpretImagingMethod(string objectName, int methodID, ImagingMethod protocol, DeepLearningEngine deepLearningEngine, Dictionary<string, Delegate> delegateDic, ZTargetEnum zTarget, AnalysisRangeSetting analysisRangeSetting, Tuple<int, int, int> zRange, ref List<IUpdateObjectDicAction> actionList)
        {
            // Define the key table of input image, param and output image
            HashSet<Tuple<Type, string>> paramKeySet = new HashSet<Tuple<Type, string>>
            {
                new Tuple<Type, string>(typeof(double), "centerPositionX"),
                new Tuple<Type, string>(typeof(double), "centerPositionY"),
                new Tuple<Type, string>(typeof(OneFieldAnalysisParameter), "param"),
                new Tuple<Type, string>(typeof(IMachineLearningClassifier), "ml"),
                new Tuple<Type, string>(typeof(CreateRegionManuallyEngine), "anyRegionParam"),
                new Tuple<Type, string>(typeof(DeepLearningEngine), "deepEngine"),
                new Tuple<Type, string>(typeof(string), "paramKey"),
            };

            // Create the image analysis processing object
            ImageDataProcessAction imageProcessAction = new ImageDataProcessAction();

            // Set the method of image analysis processing object
            var selectedImgProcessorDic = delegateDic;
            // The protocol's method enum is converted to its member name to pick the delegate; an
            // unregistered name throws KeyNotFoundException.
            Delegate img_func = selectedImgProcessorDic[protocol.MethodName.ToString()];
            imageProcessAction.Function = img_func;

            // Set the parameter of image processing action
            List<object> paramList = new List<object>();
            // Parameter order decides argument indices, so position i in the parameter list, in
            // paramList and in the key lists always refer to the same argument.
            ParameterInfo[] paramInfoList = img_func.GetMethodInfo().GetParameters();

            for (int i = 0; i < paramInfoList.Length; i++)
            {
                // Starts from the declared default; by reflection this is DBNull.Value when the
                // parameter has none, and it is kept whenever nothing below assigns a value.
                object param = paramInfoList[i].DefaultValue;
                Type paramType = paramInfoList[i].ParameterType;
                string paramName = paramInfoList[i].Name;

                // Defines which parameter type to take from the input parameter list
                if (paramType == typeof(IImageData))
                {
                    // Define src name
                    string srcName = WORKINGDATA;
                    // Copy input parameters as needed
                    foreach (IValueData valueData in protocol.ParameterList)
                    {
                        // An image parameter is resolved by matching its name against the protocol
                        // parameters. An int value is read as a channel number, so 3 becomes
                        // "SrcImgCh3"; any other value is cast to string and used directly as the
                        // key. With no match the key stays WORKINGDATA.
                        if (paramName == valueData.Name)
                        {
                            if (valueData.ValueType == typeof(int))
                            {
                                // Set the source image name as the value of member variable
                                srcName = GetSourceImageName((int)valueData.ValueObj);
                            }
                            else
                            {
                                // Set the source image name as the value of protocol
                                srcName = (string)valueData.ValueObj;
                            }
                            // Only the first protocol entry with a matching name counts; later
                            // duplicates are ignored.
                            break;
                        }
                    }

                    // Create the dictionary of input images
                    if (paramInfoList[i].Attributes == 0)
                    {
                        // Set the input name of image
                        imageProcessAction.SetInputKeyList(srcName, i);
                    }
                    else if (paramInfoList[i].Attributes == ParameterAttributes.Out)
                    {
                        // Set the output name of image
                        imageProcessAction.SetOutputKeyList(srcName, i);
                    }
                    else
                    {
                        // Throw an exception if parameter attribute other than in and out
                        throw new ArgumentException("Invalid Parameter (ParameterAttributes)", "delegateDic");
                    }
                }
                else
                {
                    // Set the input parameters
                    Tuple<Type, string> keyTuple = new Tuple<Type, string>(paramType, paramName);
                    // Both the type and the name must match an entry of paramKeySet, so a double
                    // named centerPositionX is bound to CPX while a double with any other name
                    // falls through to the protocol parameter list.
                    if (paramKeySet.Contains(keyTuple))
                    {
                        // The dictionary is built and indexed for this one parameter and the
                        // chosen lambda runs at once, so the captured loop index still holds this
                        // parameter's position and any assignment to param lands before it is
                        // appended below.
                        new Dictionary<Tuple<Type, string>, Action>()
                        {
                            { new Tuple<Type, string>(typeof(double), "centerPositionX"), () => imageProcessAction.SetInputKeyList(CPX, i) },
                            { new Tuple<Type, string>(typeof(double), "centerPositionY"), () => imageProcessAction.SetInputKeyList(CPY, i) },
                            { new Tuple<Type, string>(typeof(OneFieldAnalysisParameter), "param"), () => imageProcessAction.SetInputKeyList(ONEANALYSISPARAM, i) },
                            { new Tuple<Type, string>(typeof(IMachineLearningClassifier), "ml"), () =>
                                {
                                    // Builds a new classifier from the method's ML settings and
                                    // passes it as a fixed argument rather than as a key;
                                    // SetDisposeAction is then called on the same action.
                                    param = InterpretMLParameter(protocol.MLParameter);

                                    // Set release method of image
                                    imageProcessAction.SetDisposeAction();
                                }
                            },
                            { new Tuple<Type, string>(typeof(CreateRegionManuallyEngine), "anyRegionParam"), () => param = InterpretRegionParameter(protocol.RegionParameter, zTarget, analysisRangeSetting, zRange) },
                            { new Tuple<Type, string>(typeof(DeepLearningEngine), "deepEngine"), () => param = InterpretDeepEngine(objectName, methodID, protocol, deepLearningEngine, protocol.DeepParameter) },
                            { new Tuple<Type, string>(typeof(string), "paramKey"), () => param = InterpretDeepParameterKey(objectName, methodID, protocol) },
                        }[keyTuple]();
                    }
                    else
                    {
                        // Copy input parameters as needed
                        foreach (IValueData valueData in protocol.ParameterList)
                        {
                            // Values are copied by name only, with no type check, so the protocol
                            // value must already have the parameter's type for the later
                            // invocation to accept it.
                            if (paramName == valueData.Name)
                            {
                                param = valueData.ValueObj;
                                break;
                            }
                        }
                    }
                }
                // Exactly one entry is appended per parameter, including image parameters whose
                // real value comes from a key, which keeps paramList indices equal to parameter
                // positions.
                paramList.Add(param);
            }

            // Create the dictionary of output image after image analysis processing
            if (img_func.GetMethodInfo().ReturnType != typeof(void))
            {
                // Define output name
                string outputName;
                // Image-returning methods write back to WORKINGDATA when no output name is set, so
                // chained steps without names keep updating the working image. Other return types
                // use OutputObjectName as it is, which can be null.
                if (img_func.GetMethodInfo().ReturnType == typeof(IImageData))
                {
                    // Set the image key to store the output in the original image
                    outputName = protocol.OutputObjectName != null ? protocol.OutputObjectName : WORKINGDATA;
                }
                else
                {
                    // Set the image key to store the output in the parameter key list
                    outputName = protocol.OutputObjectName;
                }

                // Set the output name of image
                imageProcessAction.SetOutputKeyList(outputName, paramInfoList.Length);
            }

            // Set the input parameters array
            imageProcessAction.InputParameter = paramList.ToArray();

            // Image actions also carry the channel's release delegate; it must be registered under
            // the ReleaseIImageData name and typed Action<IImageData>.
            imageProcessAction.ImgProcessorReleaseImg = (Action<IImageData>)delegateDic[DetectionMethodName.ReleaseIImageData.ToString()];

            // Add the object of image analysis processing to the action list
            actionList.Add(imageProcessAction);
        }

        /// <summary>
        /// Copies the protocol's ML settings into an AreaFinderParam and returns a new AreaFinder
        /// built from them, so each ml parameter gets its own classifier instance.
        /// </summary>
        private IMachineLearningClassifier InterpretMLParameter(MLParameter param)
        {
            int binning = param.Binning;
            int averageSizeOut = param.AverageSizeOut;
            int averageSizeIn = param.AverageSizeIn;
            int calculateSize = param.CalculateSize;
            bool isIntensity = param.IsIntensity;
            // Converts between the two recognition area enums by member name; Enum.Parse throws
            // ArgumentException if the name does not exist in the image processing enum.
            RecognitionArea intensityArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), param.IntensityArea.ToString());
            bool isMorophology = param.IsMorophology;
            RecognitionArea morophologyArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), param.MorophologyArea.ToString());
            double gamma = param.Gamma;
            // Each training vector becomes a pair of its label and a float array copied from its
            // data list.
            List<Tuple<int, float[]>> featureVectors = new List<Tuple<int, float[]>>();
            foreach (FeatureVector fv in param.FeatureVectorList)
            {
                int i = fv.Label;
                float[] j = fv.DataList.ToArray();

                featureVectors.Add(new Tuple<int, float[]>(i, j));
            }
            // The returned classifier is handed back as the argument value for the ml parameter.
            return new AreaFinder(new AreaFinderParam()
            {
                binning = binning,
                averageSizeOut = averageSizeOut,
                averageSizeIn = averageSizeIn,
                calculateSize = calculateSize,
                isIntensity = isIntensity,
                intensityArea = intensityArea,
                isMorophology = isMorophology,
                morophologyArea = morophologyArea,
                gamma = gamma,
                featureVectors = featureVectors
            });
        }

        /// <summary>
        /// Builds the engine that draws user-defined regions: polygons of analyzed wells are
        /// grouped by well, field and time, labelled per Z plane and stored as closed polygons with
        /// integer bounding boxes. The engine is created in 3D mode only for a ThreeD target.
        /// </summary>
        private CreateRegionManuallyEngine InterpretRegionParameter(RegionParameter param, ZTargetEnum zTarget, AnalysisRangeSetting analysisRangeSetting, Tuple<int, int, int> zRange)
        {
            CreateRegionManuallyEngine engine = new CreateRegionManuallyEngine(zTarget == ZTargetEnum.ThreeD);

            // With no region parameter the engine is returned with nothing added to its region
            // list.
            if (param == null)
            {
                return engine;
            }

            // Maps each (Column, Row) pair to its IsAnalysis flag; two wells with the same
            // coordinates make Dictionary.Add throw ArgumentException.
            Dictionary<Tuple<int, int>, bool> dicAnalysisWell = new Dictionary<Tuple<int, int>, bool>();
            foreach (AnalysisWell well in analysisRangeSetting.AnalysisWells)
            {
                dicAnalysisWell.Add(new Tuple<int, int>(well.Column, well.Row), well.IsAnalysis);
            }

            HashSet<int> zCoordinateRangeSet = new HashSet<int>();
            // Collects every Z from the first item up to the second inclusive, stepping by the
            // third; for example (0, 10, 5) gives {0, 5, 10}.
            for (int i = zRange.Item1; i <= zRange.Item2; i += zRange.Item3)
            {
                zCoordinateRangeSet.Add(i);
            }

            // Region classes are grouped by column, row, field and time, so each group becomes one
            // entry of the engine's region list.
            foreach (var wf in param.RegionClassList.GroupBy(regionClass => new { regionClass.Column, regionClass.Row, regionClass.F, regionClass.T }))
            {
                Tuple<int, int> rc = new Tuple<int, int>(wf.Key.Column, wf.Key.Row);
                // Groups whose well is not listed or whose flag is false add nothing to the
                // engine.
                if (dicAnalysisWell.ContainsKey(rc) && dicAnalysisWell[rc])
                {
                    // Per group, polygons are collected by Z, and each Z keeps its own next image
                    // label and its own map from region class label to image label.
                    Dictionary<int, RegionParameterList> regionParamListDictionary = new Dictionary<int, RegionParameterList>();
                    Dictionary<int, uint> labelForZCorrdinates = new Dictionary<int, uint>();
                    Dictionary<int, Dictionary<int, uint>> regionClassLabelToImageLabelDicForZCorrdinates = new Dictionary<int, Dictionary<int, uint>>();

                    // In 3D every Z of the range gets its own counter starting at 1; otherwise one
                    // counter at Z 0 is shared by all planes.
                    if (zTarget == ZTargetEnum.ThreeD)
                    {
                        foreach (int z in zCoordinateRangeSet)
                        {
                            labelForZCorrdinates.Add(z, 1);
                            regionClassLabelToImageLabelDicForZCorrdinates.Add(z, new Dictionary<int, uint>());
                        }
                    }
                    else
                    {
                        labelForZCorrdinates.Add(0, 1);
                        regionClassLabelToImageLabelDicForZCorrdinates.Add(0, new Dictionary<int, uint>());
                    }

                    //  Reduce regionClass in descending order so that the smaller region is positioned higher
                    foreach (RegionClass regionClass in wf.OrderByDescending(regionClass => regionClass.Label))
                    {
                        // Classes without polygons get no image label, so the labels stay
                        // consecutive over the classes that do draw something.
                        if (regionClass.PolygonInfoList != null && regionClass.PolygonInfoList.Count != 0)
                        {
                            foreach (PolygonInfo polygon in regionClass.PolygonInfoList)
                            {
                                // Polygons whose Z lies outside the range set are skipped in both
                                // modes, including in 2D.
                                if (zCoordinateRangeSet.Contains(polygon.Z))
                                {
                                    // Z selects the label counter: the polygon's own plane in 3D,
                                    // plane 0 otherwise.
                                    int z = zTarget == ZTargetEnum.ThreeD ? polygon.Z : 0;

                                    var regionClassLabelToImageLabelDic = regionClassLabelToImageLabelDicForZCorrdinates[z];
                                    // The first polygon of a class on a plane takes the next label
                                    // and all its later polygons reuse it. Since classes arrive in
                                    // descending label order, classes 5 and 3 on one plane get
                                    // image labels 1 and 2.
                                    if (!regionClassLabelToImageLabelDic.ContainsKey(regionClass.Label))
                                    {
                                        regionClassLabelToImageLabelDic.Add(regionClass.Label, labelForZCorrdinates[z]);
                                        ++labelForZCorrdinates[z];
                                    }

                                    // Both coordinate arrays have one extra slot so the first
                                    // point can be repeated at the end to close the polygon.
                                    AnyRegionPolygonParameter poly = new AnyRegionPolygonParameter()
                                    {
                                        label = regionClassLabelToImageLabelDic[regionClass.Label],
                                        poly_x = new double[polygon.PointList.Count + 1],
                                        poly_y = new double[polygon.PointList.Count + 1],
                                    };

                                    // Bounds start at the int extremes converted to double, so the
                                    // first point always replaces them.
                                    double minXTemp = int.MaxValue, maxXTemp = int.MinValue, minYTemp = int.MaxValue, maxYTemp = int.MinValue;
                                    for (int i = 0; i < polygon.PointList.Count; i++)
                                    {
                                        poly.poly_x[i] = (double)polygon.PointList[i].X;
                                        poly.poly_y[i] = (double)polygon.PointList[i].Y;

                                        if (minXTemp > poly.poly_x[i])
                                        {
                                            minXTemp = poly.poly_x[i];
                                        }
                                        if (maxXTemp < poly.poly_x[i])
                                        {
                                            maxXTemp = poly.poly_x[i];
                                        }
                                        if (minYTemp > poly.poly_y[i])
                                        {
                                            minYTemp = poly.poly_y[i];
                                        }
                                        if (maxYTemp < poly.poly_y[i])
                                        {
                                            maxYTemp = poly.poly_y[i];
                                        }
                                    }
                                    // The box is widened outward to whole pixels; x values from
                                    // 2.3 to 7.6 give minX 2 and maxX 8.
                                    poly.minX = (int)Math.Floor(minXTemp);
                                    poly.maxX = (int)Math.Ceiling(maxXTemp);
                                    poly.minY = (int)Math.Floor(minYTemp);
                                    poly.maxY = (int)Math.Ceiling(maxYTemp);
                                    // Repeating the first point closes the ring, which needs the
                                    // polygon to have at least one point.
                                    poly.poly_x[polygon.PointList.Count] = (double)polygon.PointList[0].X;
                                    poly.poly_y[polygon.PointList.Count] = (double)polygon.PointList[0].Y;

                                    // Lists are keyed by the polygon's actual Z, while labels
                                    // above use the plane index, which is 0 in 2D.
                                    if (!regionParamListDictionary.ContainsKey(polygon.Z))
                                    {
                                        regionParamListDictionary.Add(polygon.Z, new RegionParameterList());
                                    }
                                    regionParamListDictionary[polygon.Z].Add(poly);
                                }
                            }
                        }
                    }
                    // One entry per well, field and time group; grouping makes these keys distinct
                    // within one call.
                    var key = new Tuple<int, int, int, int>(wf.Key.Column, wf.Key.Row, wf.Key.F, wf.Key.T);
                    engine.RegionParameterList.Add(key, regionParamListDictionary);
                }
            }
            return engine;
        }

        /// <summary>
        /// Registers the method's deep learning parameter binary with the shared engine under the
        /// identifier objectName_methodIndex and the method name, then returns the same engine as
        /// the argument value. Without an engine it returns null and registers nothing.
        /// </summary>
        private DeepLearningEngine InterpretDeepEngine(string objectName, int methodIndex, ImagingMethod method, DeepLearningEngine engine, DeepParameter deepParameter)
        {
            if (engine == null)
            {
                return null;
            }

            var identifier = GetDeepParameterIdentifier(objectName, methodIndex);
            var methodName = method.MethodName.ToString();

            // The binary string is passed by ref from method.DeepParameter, so the engine works on
            // that field itself.
            engine.AddParameter(identifier, methodName, ref method.DeepParameter.DeepParameterBinary.base64Str);

            return engine;
        }

        /// <summary>
        /// Returns the key from the same identifier and method name that InterpretDeepEngine
        /// registers with, so an action with both a deepEngine and a paramKey parameter gets a key
        /// that matches its own registration.
        /// </summary>
        private string InterpretDeepParameterKey(string objectName, int methodIndex, ImagingMethod method)
        {
            var identifier = GetDeepParameterIdentifier(objectName, methodIndex);
            var methodName = method.MethodName.ToString();

            return DeepLearningEngine.GetKey(identifier, methodName);
        }

        /// <summary>
        /// Joins the object name and the method's position, e.g. "Nucleus" and 0 give "Nucleus_0".
        /// </summary>
        private string GetDeepParameterIdentifier(string objectName, int methodIndex)
        {
            return objectName + "_" + methodIndex.ToString();
        }

        /// <summary>
        /// Interpret the object link setting list, and creates the actions of the IImageProcessorAction interface
        /// </summary>
        /// <param name="linkSettingList">the list of object link setting</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        /// <param name="setFeatureDataIndicesDic">a dictionary which SetFeatureDataIndices of UpdateTreeIDAction corresponds with link tree name and node key</param>
        /// <returns>the list of link tree templates</returns>
        public List<LinkTreesTemplate> InterpretObjectLinkSettingList(ObjectLinkSettingList linkSettingList, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList, ref Dictionary<string, Dictionary<int, Action<INode>>> setFeatureDataIndicesDic)
        {
            // Templates are returned in the order of the link settings.
            List<LinkTreesTemplate> templateTreeList = new List<LinkTreesTemplate>(linkSettingList.Count);

            foreach (var linkSetting in linkSettingList)
            {
                //  Create a dictionary that stores SetFeatureDataIndices of UpdateTreeIDAction corresponding to the node key
                Dictionary<int, Action<INode>> setFeatureDataIndicesDictionary = new Dictionary<int, Action<INode>>();

                // Each link fills its own fresh node-key dictionary, which is then stored under
                // the link name.
                templateTreeList.Add(InterpretObjectLinkSetting(linkSetting, chImgProcessorDic, ref actionList, ref setFeatureDataIndicesDictionary));

                // Link names must be unique: a repeated name makes Add throw after that link's
                // actions were already appended.
                setFeatureDataIndicesDic.Add(linkSetting.Name, setFeatureDataIndicesDictionary);
            }

            return templateTreeList;
        }

        /// <summary>
        /// Interpret the object link setting, and creates the actions of the IImageProcessorAction interface
        /// </summary>
        /// <param name="linkSetting">the object link setting</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        /// <param name="setFeatureDataIndicesDic">a dictionary which SetFeatureDataIndices of UpdateTreeIDAction corresponds with link tree name and node key</param>
        /// <returns>a link tree template</returns>
        public LinkTreesTemplate InterpretObjectLinkSetting(ObjectLinkSetting linkSetting, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList, ref Dictionary<int, Action<INode>> setFeatureDataIndicesDic)
        {
            // A null setting adds no actions and yields a null template.
            if (linkSetting == null)
            {
                // Do not execute in next stage
                return null;
            }

            // Add the initialize parameter action of the link analysis processing to the action list
            AddInitializeLinkParameterAction(linkSetting, chImgProcessorDic, ref actionList);

            // Interpret the root link setting
            InterpretRootLinkSetting(linkSetting.RootLinkSetting, linkSetting.Name, chImgProcessorDic, ref actionList);

            // Interpret the sub link setting
            foreach (var setting in linkSetting.SubLinkSettingList)
            {
                // Sub-link actions follow the initialize and root actions, in the order of
                // SubLinkSettingList.
                InterpretSubLinkSetting(setting, chImgProcessorDic, ref actionList);
            }

            // Create the template tree
            return CreateTemplateTrees(linkSetting, ref setFeatureDataIndicesDic);
        }

        /// <summary>
        /// Adds one InitializeLinkParameter action per distinct target node of the root and sub
        /// links. Link delegates are taken from the first channel key in the dictionary's
        /// enumeration order.
        /// </summary>
        private void AddInitializeLinkParameterAction(ObjectLinkSetting linkSetting, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList)
        {
            // Set the method of initialize parameter object for link analysis processing
            Dictionary<string, Delegate> selectedImgProcessDic = chImgProcessorDic[chImgProcessorDic.Keys.First()];

            Delegate func = selectedImgProcessDic[LinkMethodName.InitializeLinkParameter.ToString()];

            // A node targeted by several links is initialized once, because the set drops repeated
            // names.
            HashSet<string> nodeNameSet = new HashSet<string>();

            nodeNameSet.Add(linkSetting.RootLinkSetting.TrgetNode);

            foreach (var setting in linkSetting.SubLinkSettingList)
            {
                nodeNameSet.Add(setting.TrgetNode);
            }

            foreach (var nodeName in nodeNameSet)
            {
                ImageProcessorAction imageProcessAction = new ImageProcessorAction();

                imageProcessAction.Function = func;

                imageProcessAction.SetInputKeyList(nodeName, 0);

                // One argument slot, matching the node key bound at index 0.
                imageProcessAction.InputParameter = new object[1];

                // Add the object of initialize parameter method for image analysis processing to the action list
                actionList.Add(imageProcessAction);
            }
        }

        /// <summary>
        /// Adds the CreateLinkTrees action: every parameter must be an IImageData, bound to the
        /// root link name, or a LinkTreesTemplate, bound to TEMPTREE plus the link name, and the
        /// LinkTrees result goes to LINKTREES plus the link name. For link "Cell" these keys are
        /// "TemplateTreeCell" and "LinkTreesCell".
        /// </summary>
        private void InterpretRootLinkSetting(RootLinkSetting rootLinkSetting, string linkName, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList)
        {
            Dictionary<string, Delegate> selectedImgProcessDic = chImgProcessorDic[chImgProcessorDic.Keys.First()];
            ImageDataProcessAction imageProcessAction = new ImageDataProcessAction();

            Delegate func = selectedImgProcessDic[LinkMethodName.CreateLinkTrees.ToString()];

            imageProcessAction.Function = func;

            // Set the parameters and images
            List<object> paramList = new List<object>();
            // Any parameter type or attribute other than those handled below throws
            // ArgumentException, so the registered delegate must fit this shape exactly.
            ParameterInfo[] paramInfoList = func.GetMethodInfo().GetParameters();

            for (int i = 0; i < paramInfoList.Length; ++i)
            {
                object param = paramInfoList[i].DefaultValue;
                // Define the key of image
                string imgKey;

                if (paramInfoList[i].ParameterType == typeof(IImageData))
                {
                    imgKey = rootLinkSetting.Name;
                }
                else if (paramInfoList[i].ParameterType == typeof(LinkTreesTemplate))
                {
                    // If a parameter is defined as a template tree variable
                    imgKey = TEMPTREE + linkName;
                }
                else
                {
                    // Throw an exception if the parameter type is invalid
                    throw new ArgumentException("Invalid Parameter (ParameterType)", "selectedImgProcessorDic");
                }

                if (paramInfoList[i].Attributes == 0)
                {
                    // Define the input image
                    imageProcessAction.SetInputKeyList(imgKey, i);
                }
                else if (paramInfoList[i].Attributes == ParameterAttributes.Out)
                {
                    // Define the output image
                    imageProcessAction.SetOutputKeyList(imgKey, i);
                }
                else
                {
                    // Throw an exception if parameter attribute other than in and out
                    throw new ArgumentException("Invalid Parameter (ParameterAttributes)", "delegateDic");
                }

                // Key-bound arguments still add their default, keeping argument positions aligned.
                paramList.Add(param);
            }

            // A return type other than LinkTrees throws, since later steps read the trees from the
            // LinkTrees key.
            if (func.GetMethodInfo().ReturnType == typeof(LinkTrees))
            {
                // Define the output image
                string imgKey = LINKTREES + linkName;
                imageProcessAction.SetOutputKeyList(imgKey, paramInfoList.Length);
            }
            else
            {
                // Throw an exception if the parameter type is invalid
                throw new ArgumentException("Invalid Parameter (ReturnType)", "selectedImgProcessorDic");
            }

            // Set the parameters to the image analysis processing object
            imageProcessAction.InputParameter = paramList.ToArray();

            // The release delegate comes from the same first-channel dictionary as the link
            // method.
            imageProcessAction.ImgProcessorReleaseImg = (Action<IImageData>)selectedImgProcessDic[DetectionMethodName.ReleaseIImageData.ToString()];

            // Add the object of image analysis processing to the action list
            actionList.Add(imageProcessAction);
        }

        /// <summary>
        /// Adds the action of one sub link. Its method enum is cast to LinkMethodName to pick the
        /// delegate, image parameters named parentNode and linkNode are bound to those node names,
        /// a string named targetName receives the sub link's name, and other parameters come from
        /// its parameter list. The image result is stored under the sub link's name.
        /// </summary>
        private void InterpretSubLinkSetting(SubLinkSetting subLinkSetting, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IImageProcessorAction> actionList)
        {
            Dictionary<string, Delegate> selectedImgProcessorDic = chImgProcessorDic[chImgProcessorDic.Keys.First()];
            ImageDataProcessAction imageProcessAction = new ImageDataProcessAction();
            // The cast goes by numeric value, so the stored method number must be a LinkMethodName
            // value whose name is registered in the dictionary.
            string imgProcessorKey = ((LinkMethodName)subLinkSetting.ImagingMethod.MethodName).ToString();
            Delegate func = selectedImgProcessorDic[imgProcessorKey];

            imageProcessAction.Function = func;

            // Set the parameters and images
            List<object> paramList = new List<object>();
            ParameterInfo[] paramInfoList = func.GetMethodInfo().GetParameters();

            for (int i = 0; i < paramInfoList.Length; ++i)
            {
                object param = paramInfoList[i].DefaultValue;

                if (paramInfoList[i].ParameterType == typeof(IImageData))
                {
                    string imgKey;
                    // Image parameters with any other name throw, so these two names are required
                    // in the link method's signature.
                    if (paramInfoList[i].Name == "parentNode")
                    {
                        imgKey = subLinkSetting.ParentNode;
                    }
                    else if (paramInfoList[i].Name == "linkNode")
                    {
                        imgKey = subLinkSetting.LinkNode;
                    }
                    else
                    {
                        // Throw an exception if the parameter name is invalid
                        throw new ArgumentException("Invalid Parameter (param[i].Name)", "chImgProcessorDic");
                    }

                    if (paramInfoList[i].Attributes == 0)
                    {
                        // Define the input image
                        imageProcessAction.SetInputKeyList(imgKey, i);
                    }
                    else if (paramInfoList[i].Attributes == ParameterAttributes.Out)
                    {
                        // Define the output image
                        imageProcessAction.SetOutputKeyList(imgKey, i);
                    }
                    else
                    {
                        // Throw an exception if parameter attribute other than in and out
                        throw new ArgumentException("Invalid Parameter (ParameterAttributes)", "delegateDic");
                    }
                }
                else if (paramInfoList[i].ParameterType == typeof(string) && paramInfoList[i].Name == "targetName")
                {
                    // The sub link's own name is passed as a fixed string, the same name under
                    // which its result is stored below.
                    param = subLinkSetting.Name;
                }
                else
                {
                    // First same-named entry wins; without a match the default stays.
                    foreach (IValueData valueData in subLinkSetting.ImagingMethod.ParameterList)
                    {
                        if (paramInfoList[i].Name == valueData.Name)
                        {
                            param = valueData.ValueObj;
                            break;
                        }
                    }
                }
                paramList.Add(param);
            }

            // A sub link method must return an image, since other links and features read its
            // result under the sub link's name.
            if (func.GetMethodInfo().ReturnType == typeof(IImageData))
            {
                // Define the output image
                string imgKey = subLinkSetting.Name;
                imageProcessAction.SetOutputKeyList(imgKey, paramInfoList.Length);
            }
            else
            {
                // Throw an exception if the parameter type is invalid
                throw new ArgumentException("Invalid Parameter (ReturnType)", "selectedImgProcessorDic");
            }

            // Set the parameters to the image analysis processing object
            imageProcessAction.InputParameter = paramList.ToArray();

            imageProcessAction.ImgProcessorReleaseImg = (Action<IImageData>)selectedImgProcessorDic[DetectionMethodName.ReleaseIImageData.ToString()];

            // Add the object of image analysis processing to the action list
            actionList.Add(imageProcessAction);
        }

        /// <summary>
        /// Builds the template tree breadth first from the root (key 1), giving sub nodes keys 2, 3
        /// and so on in visiting order. One-to-one children share the parent's feature table, are
        /// queued for their own children and take indices from the parent; other children read
        /// their own source table, are not queued and take indices from unique IDs. Any sub link
        /// that cannot be reached this way makes the final count check throw.
        /// </summary>
        private LinkTreesTemplate CreateTemplateTrees(ObjectLinkSetting linkSetting, ref Dictionary<int, Action<INode>> setFeatureDataIndicesDic)
        {
            LinkTreesTemplate linkTreeTemplate = new LinkTreesTemplate()
            {
                TreeInfo = new TreeInfo()
                {
                    Name = linkSetting.Name,
                    Caption = linkSetting.Caption,
                    FeatureTargetTable = linkSetting.Name,
                },
                TemplateTree = new LinkTree(),
            };
            LinkNodeInfo rootInfo = new LinkNodeInfo()
            {
                Key = 1,
                LinkName = linkSetting.RootLinkSetting.Name,
                LinkCaption = linkSetting.RootLinkSetting.Caption,
                SourceObject = linkSetting.RootLinkSetting.TrgetNode,
                FeatureTargetTable = linkSetting.Name
            };
            // The root node refers to its info only by key; the info itself is registered in the
            // template right after.
            linkTreeTemplate.TemplateTree.Root = new RootNode(rootInfo.Key, linkTreeTemplate.TemplateTree);
            // Register the root node information in the node information list
            linkTreeTemplate.SetLinkNodeInfo(rootInfo);

            // Regist for SetFeatureDataIndices Action key
            setFeatureDataIndicesDic.Add(rootInfo.Key, UpdateTreeIDAction.SetFeatureDataIndicesFromUniqueIndices);

            // Group the sub link settings by their parent node
            Dictionary<string, List<SubLinkSetting>> subLinkSettingDictionry = new Dictionary<string, List<SubLinkSetting>>();

            // Sub links are grouped by the name of their parent link, since parent nodes are found
            // below by LinkName.
            foreach (SubLinkSetting setting in linkSetting.SubLinkSettingList)
            {
                if (!subLinkSettingDictionry.ContainsKey(setting.ParentNode))
                {
                    subLinkSettingDictionry.Add(setting.ParentNode, new List<SubLinkSetting>());
                }
                subLinkSettingDictionry[setting.ParentNode].Add(setting);
            }

            int subNodeCount = 0;

            // Create the node of tree hierarchy structure with parent node/child node relation
            Queue<INode> parentNodeQueue = new Queue<INode>();
            // Only nodes that leave the queue are searched for children, so a parent must be
            // reachable through one-to-one links.
            parentNodeQueue.Enqueue(linkTreeTemplate.TemplateTree.Root);
            while (parentNodeQueue.Count > 0)
            {
                INode parentNode = parentNodeQueue.Dequeue();
                // A node's link name selects the sub links attached under it.
                LinkNodeInfo parentNodeInfo = linkTreeTemplate.LinkNodeInfoOfInfoKey[parentNode.InfoKey];
                string keyNodeName = parentNodeInfo.LinkName;

                if (subLinkSettingDictionry.ContainsKey(keyNodeName))
                {
                    foreach (SubLinkSetting subLinkSetting in subLinkSettingDictionry[keyNodeName])
                    {
                        // The key comes from the count of nodes created so far, so the first child
                        // of the root is 2 and the next is 3.
                        LinkNodeInfo subNodeInfo = new LinkNodeInfo()
                        {
                            Key = subNodeCount + rootInfo.Key + 1,
                            LinkName = subLinkSetting.Name,
                            LinkCaption = subLinkSetting.Caption,
                            SourceObject = subLinkSetting.TrgetNode
                        };

                        INode childNode;
                        // Only one-to-one children are queued; a sub link whose parent is a many
                        // node is never attached and trips the count check below.
                        if (subLinkSetting.Relationship == RelationshipType.OneToOne)
                        {
                            subNodeInfo.FeatureTargetTable = parentNodeInfo.FeatureTargetTable;
                            childNode = new SubNode(subNodeInfo.Key, linkTreeTemplate.TemplateTree);
                            parentNodeQueue.Enqueue(childNode);
                            // One-to-one nodes take their indices from the parent, matching the
                            // shared feature table set just above.
                            setFeatureDataIndicesDic.Add(subNodeInfo.Key, UpdateTreeIDAction.SetFeatureDataIndicesFromParent);
                        }
                        else
                        {
                            // Many nodes use their source object as feature table and index by
                            // unique IDs.
                            subNodeInfo.FeatureTargetTable = subNodeInfo.SourceObject;
                            childNode = new ManyNode(subNodeInfo.Key, linkTreeTemplate.TemplateTree);
                            setFeatureDataIndicesDic.Add(subNodeInfo.Key, UpdateTreeIDAction.SetFeatureDataIndicesFromUniqueIndices);
                        }
                        linkTreeTemplate.SetLinkNodeInfo(subNodeInfo);
                        parentNode.Children.Add(childNode);
                        childNode.Parent = parentNode;

                        ++subNodeCount;
                    }
                }
            }

            // Set node path
            linkTreeTemplate.SetNodePath();

            // If the number of subnodes generated differs from the links difined in the gui
            if (subNodeCount != linkSetting.SubLinkSettingList.Count)
            {
                // Sub links left unvisited, because their parent is missing or is a many node,
                // leave the count below the list size.
                throw new ArgumentException("There are link node which is not connected.", "ObjectLinkSetting.SubLinkList");
            }

            return linkTreeTemplate;
        }

        /// <summary>
        /// Interpret the feature setting list, and creates the actions of the IUpdateObjectDicAction interface 
        /// </summary>
        /// <param name="featureDB">FeatureDB class</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="linkSettingList">the list of object link setting</param>
        /// <param name="feateureSettingList">the list of feature setting</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        /// <returns>images source table name list</returns>
        public Dictionary<TableInfo, List<ColumnInfo>> InterpretFeatureSettingList(FeatureDB featureDB, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ObjectLinkSettingList linkSettingList, FeatureSettingList feateureSettingList, ref List<IUpdateObjectDicAction> actionList)
        {
            //  Do not perform DB processing here
            Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic = GetColumnInfoDic(featureDB);

            // Each feature setting is matched to the first link setting whose name equals its
            // target node.
            foreach (FeatureSetting setting in feateureSettingList)
            {
                ObjectLinkSetting linkSetting = null;
                foreach (ObjectLinkSetting item in linkSettingList)
                {
                    if (setting.TargetNode == item.Name)
                    {
                        linkSetting = item;
                        break;
                    }
                }

                HashSet<TableInfo> targetTableSet = new HashSet<TableInfo>();

                // Single requires exactly one object table whose source name is the link name;
                // zero or several throw InvalidOperationException.
                targetTableSet.Add(objectTableColumnDic.Keys.Single(item => item.SourceName == linkSetting.Name));

                // Tables of one-to-many target nodes are added too, since their objects carry
                // their own feature columns.
                foreach (SubLinkSetting subLink in linkSetting.SubLinkSettingList)
                {
                    if (subLink.Relationship == RelationshipType.OneToMany)
                    {
                        targetTableSet.Add(objectTableColumnDic.Keys.Single(item => item.SourceName == subLink.TrgetNode));
                    }
                }

                // Only the selected tables are passed on, while the full dictionary of every
                // object table is returned to the caller.
                Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic2 = new Dictionary<TableInfo, List<ColumnInfo>>();
                foreach (TableInfo table in targetTableSet)
                {
                    objectTableColumnDic2.Add(table, objectTableColumnDic[table]);
                }

                if (linkSetting != null)
                {

                    InterpretFeatureSetting(objectTableColumnDic2, chImgProcessorDic, setting, linkSetting, ref actionList);
                }
                else
                {
                    throw new ArgumentException("Invalid Parameter (linkSetting)", "linkSettingList");
                }
            }

            return objectTableColumnDic;
        }

        /// <summary>
        /// Interpret the Feature Setting, and creates the actions of the IUpdateObjectDicAction interface 
        /// </summary>
        /// <param name="columnInfoDic">the list of column information to calculate feature values</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="featureSetting">feature setting</param>
        ///<param name="linkSetting">link setting</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        public void InterpretFeatureSetting(Dictionary<TableInfo, List<ColumnInfo>> columnInfoDic, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, ref List<IUpdateObjectDicAction> actionList)
        {
            // Only link-type targets are supported; an object-type target throws
            // NotImplementedException.
            if (featureSetting.TargetNodeType == NodeType.Object)
            {
                throw new NotImplementedException();
            }

            InterpretFeatureSetting_Link(columnInfoDic, chImgProcessorDic, featureSetting, linkSetting, ref actionList);
        }

        /// <summary>
        /// Builds a map from each object-data table of the feature database to its column list, as
        /// read with the second argument set to true.
        /// </summary>
        private Dictionary<TableInfo, List<ColumnInfo>> GetColumnInfoDic(FeatureDB featureDB)
        {
            Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic = new Dictionary<TableInfo, List<ColumnInfo>>();

            foreach (TableInfo tableInfo in GetObjectTable(featureDB.GetTableInfo()))
            {
                var columnInfoList = featureDB.GetColumnInfo(tableInfo.Name, true);
                objectTableColumnDic.Add(tableInfo, columnInfoList);
            }

            return objectTableColumnDic;
        }

        /// <summary>
        /// Adds, once per column key, the action computing that column over all given tables, with
        /// expression actions appended after all feature actions. Columns here are never tied to a
        /// link tree.
        /// </summary>
        private void InterpretFeatureSetting_Object(Dictionary<TableInfo, List<ColumnInfo>> columnInfoDic, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, FeatureSetting featureSetting, ref List<IUpdateObjectDicAction> actionList)
        {
            // Create a list of actions managed by groups
            List<IUpdateObjectDicAction> expressionActionList = new List<IUpdateObjectDicAction>();

            // List of output name of cached action
            HashSet<string> cacheOutputName = new HashSet<string>();

            foreach (var columnInfoList in columnInfoDic.Values)
            {
                foreach (ColumnInfo columnInfo in columnInfoList)
                {
                    // Find actions corresponding to DBs other than features & expressions from the ColumnList, process it and add the action list
                    string key = ColumnInfoToKey(columnInfo);

                    // The stored output name equals the checked key, as both column helpers return
                    // ColumnInfoToKey of the column.
                    if (!cacheOutputName.Contains(key))
                    {
                        string outputName = InterpretColumnInfo(columnInfo, null, false, featureSetting, chImgProcessorDic, ref actionList, ref expressionActionList, ref cacheOutputName);

                        cacheOutputName.Add(outputName);
                    }
                }
            }

            if (expressionActionList.Count > 0)
            {
                actionList.AddRange(expressionActionList);
            }
        }

        /// <summary>
        /// Adds feature actions for a link target: per-object features first, then aggregation
        /// actions for link-named columns, and finally all expression actions at the end of the
        /// list.
        /// </summary>
        private void InterpretFeatureSetting_Link(Dictionary<TableInfo, List<ColumnInfo>> columnInfoDic, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, ref List<IUpdateObjectDicAction> actionList)
        {
            Dictionary<string, Tuple<string, bool>> linkNameFromObjectName = new Dictionary<string, Tuple<string, bool>>();

            foreach (var subLink in linkSetting.SubLinkSettingList)
            {
                // Maps each sub link name to its target node and a one-to-many flag; two sub links
                // with the same name make Add throw.
                linkNameFromObjectName.Add(subLink.Name, new Tuple<string, bool>(subLink.TrgetNode, subLink.Relationship == RelationshipType.OneToMany));
            }

            // Create a list of actions managed by groups
            List<IUpdateObjectDicAction> expressionActionList = new List<IUpdateObjectDicAction>();

            // Calculate actions such as adding feature quantities and expressions
            var reCalculateFeatureList = SetSourceFeaturesAction(linkNameFromObjectName, chImgProcessorDic, columnInfoDic, linkSetting, featureSetting, ref actionList, ref expressionActionList);

            // Set up actions such as normalization, thinning, etc., around feature quantity computation
            SetLinkedActions(linkSetting.Name, reCalculateFeatureList, chImgProcessorDic, ref actionList, ref expressionActionList);

            // Expression actions are appended after every feature and aggregation action, so their
            // input keys are written before they run.
            if (expressionActionList.Count > 0)
            {
                actionList.AddRange(expressionActionList);
            }
        }

        /// <summary>
        /// Adds one action per distinct per-object column key and returns the columns that need an
        /// aggregation step, mapped to the key of the per-object value they aggregate, or to null
        /// for plain and Count columns. A column whose source names a sub link is computed on the
        /// link's target object instead.
        /// </summary>
        private Dictionary<ColumnInfo, string> SetSourceFeaturesAction(Dictionary<string, Tuple<string, bool>> linkNameFromObjectName, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, Dictionary<TableInfo, List<ColumnInfo>> columnInfoDic, ObjectLinkSetting linkSetting, FeatureSetting featureSetting, ref List<IUpdateObjectDicAction> actionList, ref List<IUpdateObjectDicAction> expressionList)
        {
            Dictionary<ColumnInfo, string> reCalculateFeatureList = new Dictionary<ColumnInfo, string>();

            // Define output name of cached action
            HashSet<string> cacheOutputName = new HashSet<string>();
            foreach (var tableColumns in columnInfoDic)
            {
                // A table counts as one-to-many when some one-to-many sub link targets its source
                // object.
                bool isOneToMany = linkSetting.SubLinkSettingList.FirstOrDefault(item => item.Relationship == RelationshipType.OneToMany && item.TrgetNode == tableColumns.Key.SourceName) != null;
                foreach (ColumnInfo columnInfo in tableColumns.Value)
                {
                    // Columns with neither a feature type nor an expression get a null source key
                    // here, and so does a Count column: SetLinkedActions builds an aggregation
                    // action for them, which counts the linked objects of each tree.
                    if ((columnInfo.FeatureType == null || columnInfo.FeatureType == AnalysisFeatureType.Count) && !columnInfo.IsExpression)
                    {
                        reCalculateFeatureList.Add(columnInfo, null);
                    }
                    else
                    {
                        // Set the target node name since there is a link node to be set to SourceObject
                        ColumnInfo columnInfo2 = columnInfo;
                        bool isOneToManyTemp = isOneToMany;
                        if (linkNameFromObjectName.ContainsKey(columnInfo.SourceObject))
                        {
                            Tuple<string, bool> tuple = linkNameFromObjectName[columnInfo.SourceObject];

                            columnInfo2 = columnInfo.Clone() as ColumnInfo;
                            columnInfo2.SourceObject = tuple.Item1;

                            //  If the link is OneToMany, dependent feature values are not re-aggregated
                            columnInfo2.GroupFunction = null;

                            // The one-to-many flag then follows the sub link itself rather than
                            // the table.
                            isOneToManyTemp = tuple.Item2;
                        }

                        // The key is taken from the clone, so several grouped columns over the
                        // same sub link feature share one computing action.
                        string key = ColumnInfoToKey(columnInfo2);

                        if (!cacheOutputName.Contains(key))
                        {
                            string outputName = InterpretColumnInfo(columnInfo2, linkSetting.Name, isOneToManyTemp, featureSetting, chImgProcessorDic, ref actionList, ref expressionList, ref cacheOutputName);

                            cacheOutputName.Add(outputName);
                        }

                        // Adding to the feature quantity that needs to be recalculated at each action
                        if (linkNameFromObjectName.ContainsKey(columnInfo.SourceObject))
                        {
                            // Only link-named columns are mapped to the per-object key; columns
                            // computed directly on their table get no aggregation step.
                            reCalculateFeatureList.Add(columnInfo, key);
                        }
                    }
                }
            }

            return reCalculateFeatureList;
        }

        /// <summary>
        /// Adds one aggregation action per recalculation entry: the method comes from the column's
        /// group function, or is LinkedCount for Count columns and LinkedSum otherwise. Its
        /// LinkTrees argument reads the link's trees, a string argument receives the column's
        /// source object, array arguments read the per-object key, and the result goes to the
        /// column's own key.
        /// </summary>
        private void SetLinkedActions(string linkTreeName, Dictionary<ColumnInfo, string> reCalculateFeatureList, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IUpdateObjectDicAction> actionList, ref List<IUpdateObjectDicAction> expressionList)
        {
            foreach (KeyValuePair<ColumnInfo, string> columnToValue in reCalculateFeatureList)
            {
                ColumnInfo columnInfo = columnToValue.Key;
                ImageProcessorAction featureProcessAction = new ImageProcessorAction();
                // A column without a group function is aggregated with LinkedSum, and a Count
                // column with LinkedCount.
                var methodName = columnInfo.GroupFunction != null ? FunctionToMethodDic[columnInfo.GroupFunction.Value]
                    : columnInfo.FeatureType == AnalysisFeatureType.Count ? FeatureMethodName.LinkedCount : FeatureMethodName.LinkedSum;

                // The column's source image channel must be set; a null value makes .Value throw
                // InvalidOperationException.
                Delegate func = chImgProcessorDic[columnInfo.SourceImageChannel.Value][methodName.ToString()];
                featureProcessAction.Function = func;

                // Set the target image and input parameters from the column information
                List<object> paramList = new List<object>();
                ParameterInfo[] paramInfoList = func.GetMethodInfo().GetParameters();

                for (int i = 0; i < paramInfoList.Length; ++i)
                {
                    object param = paramInfoList[i].DefaultValue;

                    // Parameters are told apart by type only, so each aggregation method may have
                    // at most one parameter of each of these kinds.
                    if (paramInfoList[i].ParameterType == typeof(LinkTrees))
                    {
                        featureProcessAction.SetInputKeyList(LINKTREES + linkTreeName, i);
                    }
                    else if (paramInfoList[i].ParameterType == typeof(string))
                    {
                        // The link name the column was defined on is passed, not the object the
                        // values were computed on.
                        param = columnInfo.SourceObject;
                    }
                    else if (paramInfoList[i].ParameterType.BaseType == typeof(Array))
                    {
                        // Any array type is bound to the per-object key mapped to this column; for
                        // a column with a null entry that key is null.
                        featureProcessAction.SetInputKeyList(reCalculateFeatureList[columnInfo], i);
                    }
                    else
                    {
                        // Throw exception if parameter name is incorrect
                        throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
                    }
                    paramList.Add(param);
                }

                // Set the output image
                string reCalculateFeatureKey = null;

                // The return type is compared by name; a void method throws because the result key
                // is required.
                if (func.GetMethodInfo().ReturnType.Name != "Void")
                {
                    // Writing under the original column's key makes the aggregated value what the
                    // DB insert later reads for this column, e.g. "LinkAT1Average".
                    reCalculateFeatureKey = ColumnInfoToKey(columnInfo);
                    featureProcessAction.SetOutputKeyList(reCalculateFeatureKey, paramInfoList.Length);
                }
                else
                {
                    // Throw exception if parameter name is incorrect
                    throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
                }

                // Set the input parameter to the image analysis object
                featureProcessAction.InputParameter = paramList.ToArray();

                // Expression columns go to the expression list so they are appended after all
                // plain feature actions.
                if (columnInfo.IsExpression)
                {
                    expressionList.Add(featureProcessAction);
                }
                else
                {
                    actionList.Add(featureProcessAction);
                }
            }
        }

        /// <summary>
        /// Dispatches a column to the feature or expression builder and returns its output key. For
        /// an expression, the LinkedSplit actions its inputs need are added to the expression list
        /// before the expression action itself.
        /// </summary>
        private string InterpretColumnInfo(ColumnInfo columnInfo, string treeName, bool isSubNodeTable, FeatureSetting featureSetting, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IUpdateObjectDicAction> actionList, ref List<IUpdateObjectDicAction> expressionActionList, ref HashSet<string> cacheOutputName)
        {
            if (columnInfo.IsExpression)
            {
                // Process the expression
                ExpressionFeatureInfo info = featureSetting.ExpressionFeatureInfoList.Single(item => item.Name == columnInfo.ExpressionName
                                                                                                  && item.GroupFunction == columnInfo.GroupFunction);
                string[] inputKeyList = InterpretExpressionColumnInfoSubItem(treeName, isSubNodeTable, info, chImgProcessorDic,
                                                                                                  ref expressionActionList, ref cacheOutputName);
                return InterpretExpressionColumnInfo(columnInfo, info, inputKeyList, ref expressionActionList);
            }
            else
            {
                // Process the feature
                return InterpretFeatureColumnInfo(columnInfo, chImgProcessorDic, ref actionList);
            }
        }

        /// <summary>
        /// Adds the action computing one plain feature: the method is named after the column's
        /// feature type, label and intensity images and the stage position are bound as keys, mask
        /// size and rounding come from the column's parameters, and the result is stored under
        /// ColumnInfoToKey of the column, which is returned.
        /// </summary>
        private string InterpretFeatureColumnInfo(ColumnInfo columnInfo, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IUpdateObjectDicAction> actionList)
        {
            // Prepare the action for each feature extraction
            ImageProcessorAction featureProcessAction = new ImageProcessorAction();

            // SourceImageChannel must have a value; a null channel throws
            // InvalidOperationException.
            Dictionary<string, Delegate> selectedImgProcessorDic = chImgProcessorDic[columnInfo.SourceImageChannel.Value];

            // The enum cast goes by numeric value, so each feature type must share its number with
            // the FeatureMethodName of the same feature.
            FeatureMethodName featureMethodName = (FeatureMethodName)columnInfo.FeatureType.Value;

            Delegate func = selectedImgProcessorDic[featureMethodName.ToString()];

            featureProcessAction.Function = func;

            // Set the parameters from the column information
            List<object> paramList = new List<object>();

            ParameterInfo[] paramInfoList = func.GetMethodInfo().GetParameters();

            for (int i = 0; i < paramInfoList.Length; i++)
            {
                object param = paramInfoList[i].DefaultValue;

                Type paramType = paramInfoList[i].ParameterType;
                string paramName = paramInfoList[i].Name;

                // Defines which parameter type to take from the input parameter list
                if (paramType == typeof(IImageData))
                {
                    // imgLabel reads the label image stored under the object name, and img reads
                    // the converted image of the target channel.
                    if (paramName == "imgLabel")
                    {
                        string inputKeyList = columnInfo.SourceObject;

                        featureProcessAction.SetInputKeyList(inputKeyList, i);
                    }
                    else if (paramName == "img")
                    {
                        int targetChannel = columnInfo.TargetChannel.Value;

                        featureProcessAction.SetInputKeyList(GetSourceImageName(targetChannel), i);
                    }
                    else
                    {
                        // Throw exception if parameter name is incorrect
                        throw new ArgumentException("Invalid Parameter (paramName)", "chImgProcessorDic");
                    }
                }
                else if (paramType == typeof(double))
                {
                    if (paramName == "centerPositionX")
                    {
                        featureProcessAction.SetInputKeyList(CPX, i);
                    }
                    else if (paramName == "centerPositionY")
                    {
                        featureProcessAction.SetInputKeyList(CPY, i);
                    }
                    else if (paramName == "maskSize")
                    {
                        // Both maskSize and isRoundZero must be present in ParameterDic; a missing
                        // entry throws KeyNotFoundException.
                        param = columnInfo.ParameterDic["maskSize"].Value;
                    }
                    else
                    {
                        // Throw exception if parameter name is incorrect
                        throw new ArgumentException("Invalid Parameter (paramName)", "chImgProcessorDic");
                    }
                }
                else if (paramType == typeof(bool))
                {
                    if (paramName == "isRoundZero")
                    {
                        param = columnInfo.ParameterDic["isRoundZero"].Value;
                    }
                    else
                    {
                        // Throw exception if parameter name is incorrect
                        throw new ArgumentException("Invalid Parameter (paramName)", "chImgProcessorDic");
                    }
                }
                else
                {
                    // Throw exception if parameter type is not double or Input
                    throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
                }
                paramList.Add(param);
            }

            // Process the result(s) output
            string featureKey = null;
            // The result key is the same string the DB insert and other actions build for this
            // column.
            if (func.GetMethodInfo().ReturnType != typeof(void))
            {
                featureKey = ColumnInfoToKey(columnInfo);
                featureProcessAction.SetOutputKeyList(featureKey, paramInfoList.Length);
            }
            else
            {
                // Throw exception if not result(s) output
                throw new ArgumentException("Invalid Parameter", "chImgProcessorDic");
            }

            featureProcessAction.InputParameter = paramList.ToArray();

            actionList.Add(featureProcessAction);

            return featureKey;
        }

        /// <summary>
        /// Builds an expression action that runs the compiled expression over the given input keys,
        /// reads unique IDs from UID plus the expression's target object, and writes to the
        /// column's key, which it returns.
        /// </summary>
        private string InterpretExpressionColumnInfo(ColumnInfo columnInfo, ExpressionFeatureInfo featureInfo, string[] inputKeyList, ref List<IUpdateObjectDicAction> actionList)
        {
            UserExpressionAction action = new UserExpressionAction();

            // The expression is compiled here once, so each run of the action reuses the same
            // calculator.
            action.Calculator = ExpressionFeatureCalculator.Compile(featureInfo);

            // Set UIDKey for heading the unique index
            action.UIDKey = UNIQUEID + featureInfo.TargetObjectName;

            // Set the key list describing the feature and its application position with respect to the target object
            action.InputFeatureKey = inputKeyList;

            // Set the output name of image
            string outputFeatureKey = ColumnInfoToKey(columnInfo);
            action.OutputFeatureKey = outputFeatureKey;

            // Add the action to the list of expression
            actionList.Add(action);

            return outputFeatureKey;
        }

        /// <summary>
        /// Returns the input keys of an expression, one per feature entry that names a feature type
        /// or a group function, in list order. When the table is a sub-node table and an entry
        /// refers to another object or is grouped, its key gets the other-table suffix and a
        /// LinkedSplit action is added once to produce that key from the plain feature value
        /// through the link trees.
        /// </summary>
        private string[] InterpretExpressionColumnInfoSubItem(string treeName, bool isSubNodeTable, ExpressionFeatureInfo featureInfo, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IUpdateObjectDicAction> actionList, ref HashSet<string> cacheOutputName)
        {
            // Process the Feature or Grouping Function description in the desired targeted object defined by expression
            List<string> inputKeyList = new List<string>();

            for (int i = 0; i < featureInfo.FeatureInfoList.Count; i++)
            {
                FeatureInfo fInfo = featureInfo.FeatureInfoList[i];

                //  If no feature or grouping function is specified (or combination is not appropriate), null is returned and the processing is skipped.
                if (fInfo.FeatureType == null && fInfo.GroupFunction == null)
                {
                    continue;
                }

                // Check if the target object is different from the target object of the expression, and the group function
                bool isGroupFunction = isSubNodeTable && (fInfo.TargetObjectName != featureInfo.TargetObjectName || fInfo.GroupFunction != null);
                // For target "Spot", feature T and channel 2 the split key is
                // "SpotT2/OtherTableFeature", while the value it reads is "SpotT2".
                string key = FeatureInfoToKey(fInfo, isGroupFunction);

                inputKeyList.Add(key);

                if (isGroupFunction && !cacheOutputName.Contains(key))
                {
                    //  If the target object is different from the target object of the expression, or if the group function has been specified, setup for the Link calculation.
                    ImageProcessorAction featureProcessAction = new ImageProcessorAction();
                    // The split method comes from the first channel's dictionary in enumeration
                    // order.
                    featureProcessAction.Function = chImgProcessorDic.Values.First()[FeatureMethodName.LinkedSplit.ToString()];

                    // Four argument slots: the expression target's unique IDs at 0, the link trees
                    // at 1, the target object name fixed at 2 and the plain feature value at 3;
                    // the result is bound at 4.
                    var inputParam = new object[4];

                    // Feature value that targets the object
                    featureProcessAction.SetInputKeyList(UNIQUEID + featureInfo.TargetObjectName, 0);
                    featureProcessAction.SetInputKeyList(LINKTREES + treeName, 1);
                    inputParam[2] = featureInfo.TargetObjectName;

                    // Use non-evaluated features as an interpolation target
                    featureProcessAction.SetInputKeyList(FeatureInfoToKey(fInfo), 3);

                    // Divide by Link Split
                    featureProcessAction.SetOutputKeyList(key, inputParam.Length);
                    featureProcessAction.InputParameter = inputParam;
                    actionList.Add(featureProcessAction);

                    // Caching the key stops a second expression with the same input from adding a
                    // second split action.
                    cacheOutputName.Add(key);
                }
            }

            return inputKeyList.ToArray();
        }

        /// <summary>
        /// Returns the column information in string format
        /// </summary>
        /// <param name="columnInfo"> Column information to be converted</param>
        /// <returns>Column information in string format</returns>
        public static string ColumnInfoToKey(ColumnInfo columnInfo)
        {
            // Get the names of objects, features, grouping functions, and gate gray data tables
            if (columnInfo.IsExpression)
            {
                // Expression keys join source object, expression name and any group function, e.g.
                // "Cell", "Ratio" and average give "CellRatioAverage".
                if (columnInfo.GroupFunction == null)
                {
                    return columnInfo.SourceObject + columnInfo.ExpressionName;
                }
                else
                {
                    return columnInfo.SourceObject + columnInfo.ExpressionName + columnInfo.GroupFunction.ToString();
                }
            }
            else
            {
                // Gate score columns use the gate name in place of the channel.
                if (columnInfo.FeatureType == AnalysisFeatureType.GateScore && columnInfo.GroupFunction == null)
                {
                    // Gate score keys put the gate name after the feature type name, e.g. "Cell",
                    // GateScore and gate "G1" give "CellGateScoreG1".
                    return columnInfo.SourceObject + columnInfo.FeatureType + columnInfo.GateName.ToString();
                }
                else if (columnInfo.FeatureType == AnalysisFeatureType.GateScore)
                {
                    return columnInfo.SourceObject + columnInfo.FeatureType + columnInfo.GateName.ToString() + columnInfo.GroupFunction.ToString();
                }
                else if (columnInfo.GroupFunction == null)
                {
                    // Other features append the target channel; a channel without a value adds
                    // nothing, since a nullable with no value prints as an empty string.
                    return columnInfo.SourceObject + columnInfo.FeatureType + columnInfo.TargetChannel.ToString();
                }
                else
                {
                    // No separator is inserted between the parts, so a key is distinct only as far
                    // as the concatenated parts are.
                    return columnInfo.SourceObject + columnInfo.FeatureType + columnInfo.TargetChannel.ToString() + columnInfo.GroupFunction.ToString();
                }
            }
        }

        /// <summary>
        /// Builds the key of a feature or expression reference in the same layout ColumnInfoToKey
        /// uses for non-gate columns, so gates, classifiers and expressions read the values the
        /// feature actions wrote. With isOtherTable the other-table suffix is added.
        /// </summary>
        private static string FeatureInfoToKey(IFeatureInfo info, bool isOtherTable = false)
        {
            string otherTable = isOtherTable ? OTHERTABLEFEATURE : "";

            if (info is ExpressionFeatureInfo)
            {
                // Return the name of objects, feature quantities, expressions, and group functions
                if (info.GroupFunction == null)
                {
                    return info.TargetObjectName + info.Name + otherTable;
                }
                else
                {
                    return info.TargetObjectName + info.Name + info.GroupFunction.ToString() + otherTable;
                }
            }
            else
            {
                // Return the name of feature quantities, objects, gate gray data tables, channels and grouping functions
                FeatureInfo fInfo = info as FeatureInfo;
                if (info.GroupFunction == null)
                {
                    return fInfo.TargetObjectName + fInfo.FeatureType + fInfo.TargetChannel.ToString() + otherTable;
                }
                else
                {
                    return fInfo.TargetObjectName + fInfo.FeatureType + fInfo.TargetChannel.ToString() + fInfo.GroupFunction.ToString() + otherTable;
                }
            }
        }

        #region FeatureDB
        /// <summary>
        /// Keeps the tables whose original type is object data, in their given order.
        /// </summary>
        private List<TableInfo> GetObjectTable(List<TableInfo> list)
        {
            List<TableInfo> retTable = new List<TableInfo>();
            foreach (TableInfo info in list)
            {
                if (info.OriginalType == EOriginalTableType.ObjectData)
                {
                    retTable.Add(info);
                }
            }
            return retTable;
        }
        #endregion

        /// <summary>
        /// Interpret the ObjectTrackingSetting list, and creates the actions of IUpdateObjectDicAction interface 
        /// </summary>
        /// <param name="protocol">Analytical procedure</param>
        /// <param name="chImgProcessorDic">a map that maps the channel number to the image processor delegate dictionary</param>
        /// <param name="objectTableColumnDic">Object table and column information</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        public void InterpretObjectTrackingSettingList(AnalysisProtocol protocol, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic, ref List<IUpdateObjectDicAction> actionList)
        {
            // Each tracking setting adds one action, in list order.
            ObjectTrackingSettingList trackingList = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList;
            HashSet<string> otherSourceSet = new HashSet<string>();

            foreach (ObjectTrackingSetting setting in trackingList)
            {
                // Interpret the object tracking setting
                InterpretObjectTrackingSetting(setting, protocol, chImgProcessorDic, ref actionList);

                // add already generate name
                otherSourceSet.Add(setting.TargetNode);
            }

            // Generate error handling tracking ID
            foreach (TableInfo tableInfo in objectTableColumnDic.Keys)
            {
                // Tables without an explicit tracking setting (such as a one-to-many node's) still
                // get a tracking ID action, which passes their UIDs on (they have no tracking
                // parameter), so every object table has tracking IDs.
                if (!otherSourceSet.Contains(tableInfo.SourceName))
                {
                    GenerateTrackingIDAction action = new GenerateTrackingIDAction()
                    {
                        SourceName = tableInfo.SourceName,
                        AnalysisType = TimeAnalysisType.TimeIndependent,
                    };
                    actionList.Add(action);
                }
            }
        }

        private void InterpretObjectTrackingSetting(ObjectTrackingSetting trackSetting, AnalysisProtocol protocol, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, ref List<IUpdateObjectDicAction> actionList)
        {
            IUpdateObjectDicAction action = null;
            // Time-independent targets need no tracking parameters, only the target node name and
            // the analysis type.
            if (trackSetting.TTarget == TimeAnalysisType.TimeIndependent)
            {
                // set tracking-ID of the target node (no tracking: its UIDs)
                action = new GenerateTrackingIDAction()
                {
                    SourceName = trackSetting.TargetNode,
                    AnalysisType = trackSetting.TTarget,
                };
            }
            else
            {
                // The centroid and size delegates below are all taken from one channel's
                // dictionary, so they measure on the same channel.
                ObjectRegionTrackingParameter trackParam = trackSetting.ObjectRegionTrackingParameter;

                // Used imaging analysis protocol
                // Only a 3D protocol's labels span the Z range; a 2D or slice protocol tracks its
                // objects on one plane, where the 3D size is 0 and no track would start.
                FeatureMethodName sizeMethodName = protocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD ? FeatureMethodName.Volume : FeatureMethodName.Area;
                FeatureMethodName cxMethodName = FeatureMethodName.CentroidX;
                FeatureMethodName cyMethodName = FeatureMethodName.CentroidY;
                FeatureMethodName czMethodName = FeatureMethodName.CentroidZ;
                FeatureMethodName linkedSortName = FeatureMethodName.LinkedSort;

                // The link setting named like the target node must exist; Find returns null
                // otherwise and the access that follows throws.
                ObjectLinkSetting linkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Find(x => x.Name == trackSetting.TargetNode);
                string rootName = linkSetting.RootLinkSetting.Name;
                // One new ImageProcessor supplies the pixel centroid and diameter delegates of
                // this action.
                ImageProcessor imageProcessor = new ImageProcessor();

                if (trackSetting.TTarget == TimeAnalysisType.Tracking)
                {
                    // If the number of nodes other than the root contributes to tracking, count only the objects registered in tracking setting
                    ObjectDetectSetting center = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList.Find(x => x.Name == trackParam.TargetObjectName);
                    Dictionary<string, Delegate> delegateList = chImgProcessorDic[center.ReferenceChannel];
                    // The root is used directly when tracked; otherwise the sub link whose link
                    // node is the tracked object, and a missing one makes Find return null and
                    // throw.
                    string linkName = rootName == trackParam.TargetObjectName ? rootName : linkSetting.SubLinkSettingList.Find(x => x.LinkNode == trackParam.TargetObjectName).Name;

                    action = new GenerateTrackingIDAction()
                    {
                        SourceName = trackSetting.TargetNode,
                        AnalysisType = trackSetting.TTarget,
                        ObjectName = trackParam.TargetObjectName,
                        // Link name next to center to update id from original target object
                        LinkName = linkName,
                        IsNewRegionAddition = trackParam.NewRegionAddition,
                        IsDivision = trackParam.Division,
                        MaximumSearchRange = (double)trackParam.MaximumSearchRange,
                        MinimumMatchingRatioOfScore = (int)trackParam.MinimumMatchingRatioOfScore,
                        MaximumMatchingRatioOfSize = (double)trackParam.MaximumMatchingRatioOfSize,
                        TimeOfTheFailedTracking = trackParam.TimeOfTheFilledTracking,
                        MatchingRatioOfDividedSize = (int)trackParam.MatchingRatioOfDividedSize,
                        IsEstimateNextPosition = trackParam.IsEstimateNextPosition,
                        WeightOfDistanceScore = (int)trackParam.WeightOfDistanceScore,
                        GetSize = (Func<IImageData, double[]>)delegateList[sizeMethodName.ToString()],
                        GetCentroidX = (Func<IImageData, double[]>)delegateList[cxMethodName.ToString()],
                        GetCentroidY = (Func<IImageData, double[]>)delegateList[cyMethodName.ToString()],
                        GetCentroidZ = (Func<IImageData, double[]>)delegateList[czMethodName.ToString()],
                        GetCentroidX_pix = imageProcessor.GetCentroidX,
                        GetCentroidY_pix = imageProcessor.GetCentroidY,
                        GetCentroidZ_pix = imageProcessor.GetCentroidZ,
                        GetDiameter = imageProcessor.GetDiameter,
                        LinkedSort = (Func<LinkTrees, string, double[], double[]>)delegateList[linkedSortName.ToString()],
                        TrackIDGenerator = new IDGenerator()
                    };
                }
                else
                {
                    // Root node feature selected is always integrity feature.
                    ObjectDetectSetting rootDetect = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList.Find(x => x.Name == rootName);
                    // Delegates come from the root object's reference channel.
                    Dictionary<string, Delegate> delegateList = chImgProcessorDic[rootDetect.ReferenceChannel];

                    action = new GenerateTrackingIDAction()
                    {
                        SourceName = trackSetting.TargetNode,
                        AnalysisType = trackSetting.TTarget,
                        ObjectName = rootName,
                        // Link name next to center to update id from original target object
                        LinkName = rootName,
                        IsNewRegionAddition = false,
                        IsDivision = false,
                        MaximumSearchRange = 1,
                        MinimumMatchingRatioOfScore = 0,
                        MaximumMatchingRatioOfSize = 100,
                        TimeOfTheFailedTracking = 0,
                        MatchingRatioOfDividedSize = 0,
                        IsEstimateNextPosition = false,
                        WeightOfDistanceScore = 65,
                        GetSize = (Func<IImageData, double[]>)delegateList[sizeMethodName.ToString()],
                        GetCentroidX = (Func<IImageData, double[]>)delegateList[cxMethodName.ToString()],
                        GetCentroidY = (Func<IImageData, double[]>)delegateList[cyMethodName.ToString()],
                        GetCentroidZ = (Func<IImageData, double[]>)delegateList[czMethodName.ToString()],
                        GetCentroidX_pix = imageProcessor.GetCentroidX,
                        GetCentroidY_pix = imageProcessor.GetCentroidY,
                        GetCentroidZ_pix = imageProcessor.GetCentroidZ,
                        GetDiameter = imageProcessor.GetDiameter,
                        LinkedSort = (Func<LinkTrees, string, double[], double[]>)delegateList[linkedSortName.ToString()],
                        TrackIDGenerator = new IDGenerator()
                    };
                }
            }

            // Add the action to the action list
            actionList.Add(action);
        }

        #region Gate
        /// <summary>
        /// Interpret the gate setting list, and creates the actions of the IUpdateObjectDicAction interface 
        /// </summary>
        /// <param name="linkSettingList">Object link setting list</param>
        /// <param name="gateSettingList">Gate setting list</param>
        /// <param name="imageProcessor"> Image processor </param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        public void InterpretGateSettingList(ObjectLinkSettingList linkSettingList, GateSettingList gateSettingList, ImageProcessor imageProcessor, DeepLearningEngine engine, FeatureDB db, ref List<IUpdateObjectDicAction> actionList)
        {
            // All gates use the one static method map of the nested interpreter.
            var delegateDict = GateInfoInterpreter.GateMethodMap;

            foreach (var gateSetting in gateSettingList)
            {
                InterpretGateSetting(linkSettingList, gateSetting, delegateDict, imageProcessor, engine, db, ref actionList);
            }
        }
        #region GateInfo
        /// <summary>
        /// Holds the static tables that turn gate settings into gate processor calls: a method per
        /// gate type, a binding rule per parameter type and name, and a setter per gate type that
        /// fills keys and fixed arguments in parameter order. One GateProcessor instance serves
        /// every gate.
        /// </summary>
        private static class GateInfoInterpreter
        {
            private static GateProcessor.GateProcessor gatePro = new GateProcessor.GateProcessor();

            /// <summary>
            /// Maps each quadrant section name to its gate method; the key is the section member
            /// name, as passed in the sType argument.
            /// </summary>
            private static Dictionary<string, Func<long[], long[], double[], double[], decimal, decimal, bool, bool, long[]>> GateQuadtreeMap =
                new Dictionary<string, Func<long[], long[], double[], double[], decimal, decimal, bool, bool, long[]>>()
            {
                {SectionType.S1.ToString(),  gatePro.GateQuadtreeS1TopRight},
                {SectionType.S2.ToString(), gatePro.GateQuadtreeS2TopLeft},
                {SectionType.S3.ToString(), gatePro.GateQuadtreeS3BottomLeft},
                {SectionType.S4.ToString(), gatePro.GateQuadtreeS4BottomRight},
            };

            /// <summary>
            /// Same section lookup for hinged quadrants, whose methods take four extra bounds.
            /// </summary>
            private static Dictionary<string, Func<long[], long[], double[], double[], decimal, decimal, decimal, decimal, decimal, decimal, bool, bool, long[]>> GateQuadtreeWithHingeMap =
                new Dictionary<string, Func<long[], long[], double[], double[], decimal, decimal, decimal, decimal, decimal, decimal, bool, bool, long[]>>()
            {
                {SectionType.S1.ToString(), gatePro.GateQuadtreeWithHingeS1TopRight},
                {SectionType.S2.ToString(), gatePro.GateQuadtreeWithHingeS2TopLeft},
                {SectionType.S3.ToString(), gatePro.GateQuadtreeWithHingeS3BottomLeft},
                {SectionType.S4.ToString(), gatePro.GateQuadtreeWithHingeS4BottomRight},
            };

            /// <summary>
            /// Picks from the two cross positions on each axis and the axis limits the four values
            /// bounding one section; S1, for instance, takes the right Y cross, the top X cross,
            /// the X maximum and the Y maximum.
            /// </summary>
            private static Dictionary<string, Func<decimal, decimal, decimal, decimal, decimal, decimal, decimal, decimal, Tuple<decimal, decimal, decimal, decimal>>> GateQuadtreeWithHingeParamMap =
                new Dictionary<string, Func<decimal, decimal, decimal, decimal, decimal, decimal, decimal, decimal, Tuple<decimal, decimal, decimal, decimal>>>()
            {
                {SectionType.S1.ToString(), (CrossYAxisLeft, CrossYAxisRight, CrossXAxisTop, CrossXAxisBottom, XAxisMin, XAxisMax, YAxisMin, YAxixMax) =>
                                                    new Tuple<decimal, decimal, decimal, decimal>(CrossYAxisRight, CrossXAxisTop, XAxisMax, YAxixMax)},
                {SectionType.S2.ToString(), (CrossYAxisLeft, CrossYAxisRight, CrossXAxisTop, CrossXAxisBottom, XAxisMin, XAxisMax, YAxisMin, YAxixMax) =>
                                                   new Tuple<decimal, decimal, decimal, decimal>(CrossYAxisLeft, CrossXAxisTop, XAxisMin, YAxixMax)},
                {SectionType.S3.ToString(), (CrossYAxisLeft, CrossYAxisRight, CrossXAxisTop, CrossXAxisBottom, XAxisMin, XAxisMax, YAxisMin, YAxixMax) =>
                                                      new Tuple<decimal, decimal, decimal, decimal>(CrossYAxisLeft, CrossXAxisBottom, XAxisMin, YAxisMin)},
                {SectionType.S4.ToString(), (CrossYAxisLeft, CrossYAxisRight, CrossXAxisTop, CrossXAxisBottom, XAxisMin, XAxisMax, YAxisMin, YAxixMax) =>
                                                       new Tuple<decimal, decimal, decimal, decimal>(CrossYAxisRight, CrossXAxisBottom, XAxisMax, YAxisMin)},
            };

            /// <summary>
            /// Gate type name to typed delegate. Parameter names of the wrapped methods matter,
            /// because InterpretGateInfo looks each parameter up by type and name in
            /// ParamDelegateMpa.
            /// </summary>
            public static Dictionary<string, Delegate> GateMethodMap = new Dictionary<string, Delegate> {
                { GateMethodName.Linear.ToString(), new Func<long[], long[], Array,  decimal, decimal, bool, long[]>(gatePro.GateLinear) },
                { GateMethodName.Quadtree.ToString(), new Func<long[], long[], Array, Array, decimal, decimal, bool, bool, string, long[]>(GateQuadtree) },
                { GateMethodName.QuadtreeWithHinge.ToString(), new Func<long[], long[], Array, Array, decimal, decimal, Tuple<decimal,decimal,decimal,decimal>, Tuple<decimal,decimal,decimal,decimal>, bool, bool, string, long[]>(GateQuadtreeWithHinge) },
                { GateMethodName.Polygon.ToString(), new Func<long[], long[], Array, Array, List<decimal>, List<decimal>, bool, bool, long[]>(gatePro.GatePolygon) },
                { GateMethodName.Rectangle.ToString(), new Func<long[], long[], Array, Array, decimal, decimal, decimal, decimal, bool, bool, long[]>(gatePro.GateRectangle) },
                { GateMethodName.Ellipse.ToString(), new Func<long[], long[], Array, Array, decimal, decimal, decimal, decimal, decimal, bool, bool, long[]>(gatePro.GateEllipse) },
                { GateMethodName.LogicGate.ToString(), new Func<logicalFormulaEnum, long[], long[], long[]>(gatePro.LogicGate) },
            };

            /// <summary>
            /// Converts both feature arrays to double and calls the method of the requested
            /// section; an unknown section name throws KeyNotFoundException.
            /// </summary>
            private static long[] GateQuadtree(long[] src_id, long[] list_id, Array list_x, Array list_y, decimal centerX, decimal centerY, bool isLogX, bool isLogY, string sType)
            {
                double[] double_x = gatePro.ConvertArrayToDouble(list_x);
                double[] double_y = gatePro.ConvertArrayToDouble(list_y);

                return GateQuadtreeMap[sType].Invoke(src_id, list_id, double_x, double_y, centerX, centerY, isLogX, isLogY);
            }

            /// <summary>
            /// Reduces the hinge tuples to the section's four bounds before calling the section
            /// method.
            /// </summary>
            private static long[] GateQuadtreeWithHinge(long[] src_id, long[] list_id, Array list_x, Array list_y, decimal centerX, decimal centerY, Tuple<decimal, decimal, decimal, decimal> CrossYX, Tuple<decimal, decimal, decimal, decimal> XYMinMax, bool isLogX, bool isLogY, string sType)
            {
                var tuple = GateQuadtreeWithHingeParamMap[sType].Invoke(CrossYX.Item1, CrossYX.Item2, CrossYX.Item3, CrossYX.Item4, XYMinMax.Item1, XYMinMax.Item2, XYMinMax.Item3, XYMinMax.Item4);
                double[] double_x = gatePro.ConvertArrayToDouble(list_x);
                double[] double_y = gatePro.ConvertArrayToDouble(list_y);

                return GateQuadtreeWithHingeMap[sType].Invoke(src_id, list_id, double_x, double_y, centerX, centerY, tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, isLogX, isLogY);
            }

            /// <summary>
            /// Maps each gate parameter by type and name to a binder: array arguments are bound as
            /// input keys of the action, scalars and lists are written into the argument array, and
            /// the entry with a null name binds a long[] result as the output key. The two binder
            /// kinds take different arguments, so each setter must pass the action or the argument
            /// array to match.
            /// </summary>
            public static Dictionary<Tuple<Type, string>, Delegate> ParamDelegateMpa =
                new Dictionary<Tuple<Type, string>, Delegate>()
                {
                    { new Tuple<Type,string>(typeof(long[]), "src_id"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(long[]), "list_id"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(double[]), "list_x"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(bool), "isLogX"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(Array), "list_x"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(double[]), "list_y"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(bool), "isLogY"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(Array), "list_y"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(decimal), "startX"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "endX"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "startY"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "endY"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "centerX"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "centerY"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(string), "sType"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(Tuple<decimal, decimal, decimal, decimal>), "CrossYX"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(Tuple<decimal, decimal, decimal, decimal>), "XYMinMax"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(List<decimal>), "polyX"), new Action<object[], object, int>(SetInputParamListX) },
                    { new Tuple<Type,string>(typeof(List<decimal>), "polyY"), new Action<object[], object, int>(SetInputParamListY) },
                    { new Tuple<Type,string>(typeof(decimal), "coefX"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "coefY"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(decimal), "angle"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(logicalFormulaEnum), "logicalFormula"), new Action<object[], object, int>(SetInputParam) },
                    { new Tuple<Type,string>(typeof(long[]), "src1"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(long[]), "src2"), new Action<ImageProcessorAction, string, int>(SetInputKeyList) },
                    { new Tuple<Type,string>(typeof(long[]), null), new Action<ImageProcessorAction, string, int>(SetOutputKeyList) },
                };

            /// <summary>
            /// Binds a dictionary key to an argument position of the action.
            /// </summary>
            private static void SetInputKeyList(ImageProcessorAction action, string name, int index)
            {
                action.SetInputKeyList(name, index);
            }

            /// <summary>
            /// Stores a fixed value at an argument position.
            /// </summary>
            private static void SetInputParam(object[] inputParam, object value, int index)
            {
                inputParam[index] = value;
            }

            private static void SetInputParamListX(object[] inputParam, object value, int index)
            {
                SetInputParamListXY(inputParam, value, index, crd => crd.X);
            }

            private static void SetInputParamListY(object[] inputParam, object value, int index)
            {
                SetInputParamListXY(inputParam, value, index, crd => crd.Y);
            }

            /// <summary>
            /// Expects a list of Coord and turns it into a list of one coordinate, e.g. points
            /// (1,2) and (3,4) give [1,3] for X; a value of another type makes the cast yield null
            /// and the count access throw.
            /// </summary>
            private static void SetInputParamListXY(object[] inputParam, object value, int index, Func<Coord, decimal> point)
            {
                var list = value as List<Coord>;
                var pointList = new List<decimal>(list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    pointList.Add(point(list[i]));
                }

                inputParam[index] = pointList;
            }

            /// <summary>
            /// Binds the result key at the index past the last argument.
            /// </summary>
            private static void SetOutputKeyList(ImageProcessorAction action, string name, int index)
            {
                action.SetOutputKeyList(name, index);
            }

            /// <summary>
            /// Fills the linear gate arguments in parameter order: parent and target unique IDs,
            /// the X feature key, the X range limits, the log flag and the result key. With parent
            /// "G0" and target "Cell" the ID keys are "UIDG0" and "UIDCell".
            /// </summary>
            private static void SetLinearParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                LinearParameter param = gateInfo.LinearParameter;
                FeatureSetting xAxisFeature = param.GraphParameter.XAxisFeature;
                GraphScaleType graphScaleX = param.GraphParameter.GraphScaleX;

                delArray[0].DynamicInvoke(action, ID + gateInfo.ParentNode, 0);
                delArray[1].DynamicInvoke(action, ID + targetNode, 1);
                delArray[2].DynamicInvoke(action, featureSettingToKey(xAxisFeature), 2);
                delArray[3].DynamicInvoke(inputParam, param.XRange.Min, 3);
                delArray[4].DynamicInvoke(inputParam, param.XRange.Max, 4);
                delArray[5].DynamicInvoke(inputParam, isLog(graphScaleX), 5);
                delArray[6].DynamicInvoke(action, ID + gateInfo.Name, 6);
            }

            /// <summary>
            /// Quadrant arguments: IDs, both feature keys, centre, both log flags, the section name
            /// and the result key.
            /// </summary>
            private static void SetQuadtreeParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                QuadtreeParameter param = gateInfo.QuadtreeParameter;
                FeatureSetting xAxisFeature = param.GraphParameter.XAxisFeature;
                FeatureSetting yAxisFeature = param.GraphParameter.YAxisFeature;
                GraphScaleType graphScaleX = param.GraphParameter.GraphScaleX;
                // GraphScaleY must have a value for two-axis gates; a null makes .Value throw
                // InvalidOperationException.
                GraphScaleType graphScaleY = param.GraphParameter.GraphScaleY.Value;

                delArray[0].DynamicInvoke(action, ID + gateInfo.ParentNode, 0);
                delArray[1].DynamicInvoke(action, ID + targetNode, 1);
                delArray[2].DynamicInvoke(action, featureSettingToKey(xAxisFeature), 2);
                delArray[3].DynamicInvoke(action, featureSettingToKey(yAxisFeature), 3);
                delArray[4].DynamicInvoke(inputParam, param.Center.X, 4);
                delArray[5].DynamicInvoke(inputParam, param.Center.Y, 5);
                delArray[6].DynamicInvoke(inputParam, isLog(graphScaleX), 6);
                delArray[7].DynamicInvoke(inputParam, isLog(graphScaleY), 7);
                delArray[8].DynamicInvoke(inputParam, param.Section.ToString(), 8);
                delArray[9].DynamicInvoke(action, ID + gateInfo.Name, 9);
            }

            /// <summary>
            /// The hinge gate packs the four cross positions into one tuple and the four axis
            /// limits into another, in the order GateQuadtreeWithHingeParamMap reads them.
            /// </summary>
            private static void SetQuadtreeWithHingeParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                QuadtreeWithHingeParameter param = gateInfo.QuadtreeWithHingeParameter;
                GraphParameter graphParam = param.GraphParameter;
                FeatureSetting xAxisFeature = graphParam.XAxisFeature;
                FeatureSetting yAxisFeature = graphParam.YAxisFeature;
                GraphScaleType graphScaleX = graphParam.GraphScaleX;
                GraphScaleType graphScaleY = graphParam.GraphScaleY.Value;

                delArray[0].DynamicInvoke(action, ID + gateInfo.ParentNode, 0);
                delArray[1].DynamicInvoke(action, ID + targetNode, 1);
                delArray[2].DynamicInvoke(action, featureSettingToKey(xAxisFeature), 2);
                delArray[3].DynamicInvoke(action, featureSettingToKey(yAxisFeature), 3);
                delArray[4].DynamicInvoke(inputParam, param.Center.X, 4);
                delArray[5].DynamicInvoke(inputParam, param.Center.Y, 5);
                delArray[6].DynamicInvoke(inputParam,
                    new Tuple<decimal, decimal, decimal, decimal>(param.CrossYAxisLeft, param.CrossYAxisRight, param.CrossXAxisTop, param.CrossXAxisBottom),
                    6);
                delArray[7].DynamicInvoke(inputParam,
                    new Tuple<decimal, decimal, decimal, decimal>(graphParam.XAxis.Min, graphParam.XAxis.Max, graphParam.YAxis.Min, graphParam.YAxis.Max),
                    7);
                delArray[8].DynamicInvoke(inputParam, isLog(graphScaleX), 8);
                delArray[9].DynamicInvoke(inputParam, isLog(graphScaleY), 9);
                delArray[10].DynamicInvoke(inputParam, param.Section.ToString(), 10);
                delArray[11].DynamicInvoke(action, ID + gateInfo.Name, 11);
            }

            /// <summary>
            /// Both point slots receive the same point list; the X and Y binders at those positions
            /// extract one coordinate each.
            /// </summary>
            private static void SetPolygonParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                PolygonParameter param = gateInfo.PolygonParameter;
                FeatureSetting xAxisFeature = param.GraphParameter.XAxisFeature;
                FeatureSetting yAxisFeature = param.GraphParameter.YAxisFeature;
                GraphScaleType graphScaleX = param.GraphParameter.GraphScaleX;
                GraphScaleType graphScaleY = param.GraphParameter.GraphScaleY.Value;

                delArray[0].DynamicInvoke(action, ID + gateInfo.ParentNode, 0);
                delArray[1].DynamicInvoke(action, ID + targetNode, 1);
                delArray[2].DynamicInvoke(action, featureSettingToKey(xAxisFeature), 2);
                delArray[3].DynamicInvoke(action, featureSettingToKey(yAxisFeature), 3);
                delArray[4].DynamicInvoke(inputParam, param.PointList, 4);
                delArray[5].DynamicInvoke(inputParam, param.PointList, 5);
                delArray[6].DynamicInvoke(inputParam, isLog(graphScaleX), 6);
                delArray[7].DynamicInvoke(inputParam, isLog(graphScaleY), 7);
                delArray[8].DynamicInvoke(action, ID + gateInfo.Name, 8);
            }

            /// <summary>
            /// The rectangle passes X min, Y min, X max and Y max in that order.
            /// </summary>
            private static void SetRectangleParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                RectangleParameter param = gateInfo.RectangleParameter;
                FeatureSetting xAxisFeature = param.GraphParameter.XAxisFeature;
                FeatureSetting yAxisFeature = param.GraphParameter.YAxisFeature;
                GraphScaleType graphScaleX = param.GraphParameter.GraphScaleX;
                GraphScaleType graphScaleY = param.GraphParameter.GraphScaleY.Value;

                delArray[0].DynamicInvoke(action, ID + gateInfo.ParentNode, 0);
                delArray[1].DynamicInvoke(action, ID + targetNode, 1);
                delArray[2].DynamicInvoke(action, featureSettingToKey(xAxisFeature), 2);
                delArray[3].DynamicInvoke(action, featureSettingToKey(yAxisFeature), 3);
                delArray[4].DynamicInvoke(inputParam, param.XRange.Min, 4);
                delArray[5].DynamicInvoke(inputParam, param.YRange.Min, 5);
                delArray[6].DynamicInvoke(inputParam, param.XRange.Max, 6);
                delArray[7].DynamicInvoke(inputParam, param.YRange.Max, 7);
                delArray[8].DynamicInvoke(inputParam, isLog(graphScaleX), 8);
                delArray[9].DynamicInvoke(inputParam, isLog(graphScaleY), 9);
                delArray[10].DynamicInvoke(action, ID + gateInfo.Name, 10);
            }

            /// <summary>
            /// Ellipse arguments: coefficients, angle, centre, log flags and the result key.
            /// </summary>
            private static void SetEllipseParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                EllipseParameter param = gateInfo.EllipseParameter;
                FeatureSetting xAxisFeature = param.GraphParameter.XAxisFeature;
                FeatureSetting yAxisFeature = param.GraphParameter.YAxisFeature;
                GraphScaleType graphScaleX = param.GraphParameter.GraphScaleX;
                GraphScaleType graphScaleY = param.GraphParameter.GraphScaleY.Value;

                delArray[0].DynamicInvoke(action, ID + gateInfo.ParentNode, 0);
                delArray[1].DynamicInvoke(action, ID + targetNode, 1);
                delArray[2].DynamicInvoke(action, featureSettingToKey(xAxisFeature), 2);
                delArray[3].DynamicInvoke(action, featureSettingToKey(yAxisFeature), 3);
                delArray[4].DynamicInvoke(inputParam, param.CoefficientX, 4);
                delArray[5].DynamicInvoke(inputParam, param.CoefficientY, 5);
                delArray[6].DynamicInvoke(inputParam, param.Angle, 6);
                delArray[7].DynamicInvoke(inputParam, param.Center.X, 7);
                delArray[8].DynamicInvoke(inputParam, param.Center.Y, 8);
                delArray[9].DynamicInvoke(inputParam, isLog(graphScaleX), 9);
                delArray[10].DynamicInvoke(inputParam, isLog(graphScaleY), 10);
                delArray[11].DynamicInvoke(action, ID + gateInfo.Name, 11);
            }

            /// <summary>
            /// This map translates the protocol's LogicOperator into the gate processor's enum by
            /// member name. Only Sub, And and Or are mapped; any other operator throws
            /// KeyNotFoundException.
            /// </summary>
            private static Dictionary<string, logicalFormulaEnum> LogicGateParamMap = new Dictionary<string, logicalFormulaEnum>
            {
                { LogicOperator.Sub.ToString(), logicalFormulaEnum.Sub },
                { LogicOperator.And.ToString(), logicalFormulaEnum.And },
                { LogicOperator.Or.ToString(), logicalFormulaEnum.Or },
            };

            /// <summary>
            /// The logic gate combines the parent's IDs with those of another node by the mapped
            /// operator and writes the result under the gate's ID key.
            /// </summary>
            private static void SetLogicGateParam(Delegate[] delArray, ImageProcessorAction action, object[] inputParam, GateInfo gateInfo, string targetNode, string ID, Func<FeatureSetting, string> featureSettingToKey, Func<GraphScaleType, bool> isLog)
            {
                LogicGateParameter param = gateInfo.LogicGateParameter;

                delArray[0].DynamicInvoke(inputParam, LogicGateParamMap[param.LogicalFormula.ToString()], 0);
                delArray[1].DynamicInvoke(action, ID + gateInfo.ParentNode, 1);
                delArray[2].DynamicInvoke(action, ID + param.CalcNode, 2);
                delArray[3].DynamicInvoke(action, ID + gateInfo.Name, 3);
            }

            /// <summary>
            /// Gate type to setter; ML and deep image gates have no entry and are built separately.
            /// </summary>
            public static Dictionary<GateAnalysisType, Action<Delegate[], ImageProcessorAction, object[], GateInfo, string, string, Func<FeatureSetting, string>, Func<GraphScaleType, bool>>> ExecutionMap
                = new Dictionary<GateAnalysisType, Action<Delegate[], ImageProcessorAction, object[], GateInfo, string, string, Func<FeatureSetting, string>, Func<GraphScaleType, bool>>>()
                {
                    { GateAnalysisType.Linear, SetLinearParam },
                    { GateAnalysisType.Quadtree, SetQuadtreeParam },
                    { GateAnalysisType.QuadtreeWithHinge, SetQuadtreeWithHingeParam },
                    { GateAnalysisType.Polygon, SetPolygonParam },
                    { GateAnalysisType.Rectangle, SetRectangleParam },
                    { GateAnalysisType.Ellipse, SetEllipseParam },
                    { GateAnalysisType.LogicGate, SetLogicGateParam },
                };
        }
        #endregion
        /// <summary>
        /// Adds one action per gate in list order, except that ML and deep image gates are merged:
        /// the first such gate collects every later gate with the same graph name, and those later
        /// indices are skipped. For gates A (ML, graph g), B (linear) and C (same graph g), index 0
        /// builds one action for A and C.
        /// </summary>
        private void InterpretGateSetting(ObjectLinkSettingList linkSettingList, GateSetting gateSetting, Dictionary<string, Delegate> gateMethodMap, ImageProcessor imageProcessor, DeepLearningEngine engine, FeatureDB db, ref List<IUpdateObjectDicAction> actionList)
        {
            HashSet<int> processedIndex = new HashSet<int>();
            string targetNode = gateSetting.TargetNode;

            for (int index = 0; index < gateSetting.GateInfoList.Count; ++index)
            {
                if (!processedIndex.Contains(index))
                {
                    IUpdateObjectDicAction action;
                    GateInfo gateInfo = gateSetting.GateInfoList[index];

                    if (gateInfo.GateAnalysis == GateAnalysisType.MLFeature ||
                        gateInfo.GateAnalysis == GateAnalysisType.MLImage ||
                        gateInfo.GateAnalysis == GateAnalysisType.DeepImage)
                    {
                        // Search same multi-class analysis located after specified gateInfo
                        List<GateInfo> gateInfoList = new List<GateInfo>() { gateInfo };
                        string graphName = gateInfo.GraphName;

                        // Later gates are matched by graph name alone, whatever their type.
                        for (int i = index + 1; i < gateSetting.GateInfoList.Count; ++i)
                        {
                            if (graphName == gateSetting.GateInfoList[i].GraphName)
                            {
                                gateInfoList.Add(gateSetting.GateInfoList[i]);
                                processedIndex.Add(i);
                            }
                        }

                        action = InterpretGateInfoMLAndDeep(linkSettingList, gateInfoList, targetNode, imageProcessor, engine, db);

                    }
                    else
                    {
                        action = InterpretGateInfo(gateInfo, targetNode, gateMethodMap);
                    }

                    actionList.Add(action);
                }
            }

        }

        /// <summary>
        /// Builds an action for a geometric or logic gate: each parameter of the gate method, and
        /// then its return type, must have a binder in ParamDelegateMpa, and the gate type's setter
        /// calls these binders in parameter order.
        /// </summary>
        private IUpdateObjectDicAction InterpretGateInfo(GateInfo gateInfo, string targetNode, Dictionary<string, Delegate> gateMethodMap)
        {
            // Prepare for action
            ImageProcessorAction imageProcessorAction = new ImageProcessorAction();

            // Get corresponding method from the GateMethodMap by GateMethodName
            Delegate func = gateMethodMap[((GateMethodName)gateInfo.GateAnalysis).ToString()];

            // Set the method to ImageProcessorAction
            imageProcessorAction.Function = func;

            // Get the parameter info for filling the input parameter
            ParameterInfo[] paramInfoList = func.GetMethodInfo().GetParameters();

            // One binder per parameter plus one for the result, which sits at index Length.
            Delegate[] funParamOutput = new Delegate[paramInfoList.Length + 1];

            try
            {
                for (int i = 0; i < paramInfoList.Length; ++i)
                {
                    Type paramType = paramInfoList[i].ParameterType;
                    string paramName = paramInfoList[i].Name;

                    funParamOutput[i] = GateInfoInterpreter.ParamDelegateMpa[new Tuple<Type, string>(paramType, paramName)];
                }
                Type returnType = func.GetMethodInfo().ReturnType;
                funParamOutput[paramInfoList.Length] = GateInfoInterpreter.ParamDelegateMpa[new Tuple<Type, string>(returnType, null)];
            }
            catch
            {
                // A parameter without a binder surfaces as ArgumentException.
                throw new ArgumentException("Invalid Parameter", "GateProcessor");
            }

            // One slot per parameter; key-bound slots stay null here.
            object[] inputParam = new object[paramInfoList.Length];

            GateInfoInterpreter.ExecutionMap[gateInfo.GateAnalysis].Invoke(funParamOutput, imageProcessorAction, inputParam, gateInfo, targetNode, UNIQUEID, FeatureSettingToKey, GraphScaleTypeToIsLog);

            // Set the input parameters array
            imageProcessorAction.InputParameter = inputParam;

            return imageProcessorAction;
        }

        private string FeatureSettingToKey(FeatureSetting featureSetting)
        {
            string key = null;
            // A gate axis names exactly one feature; when FeatureInfoList has one entry it wins
            // over the expression list.
            if (featureSetting.FeatureInfoList.Count == 1)
            {
                key = FeatureInfoToKey(featureSetting.FeatureInfoList.First());
            }
            else if (featureSetting.ExpressionFeatureInfoList.Count == 1)
            {
                key = FeatureInfoToKey(featureSetting.ExpressionFeatureInfoList.First());
            }
            else
            {
                throw new ArgumentException("Invalid Parameter", "featureSetting");
            }
            return key;
        }

        private bool GraphScaleTypeToIsLog(GraphScaleType scaleType)
        {
            // Only logarithmic scale counts as log; every other scale is linear.
            return scaleType == GraphScaleType.Logarithmic;
        }

        /// <summary>
        /// Builds the action of a merged ML or deep image gate group. The first gate's settings
        /// drive the action; for deep image gates the whole group is also passed on. Any other gate
        /// type throws.
        /// </summary>
        private IUpdateObjectDicAction InterpretGateInfoMLAndDeep(ObjectLinkSettingList linkSettingList, List<GateInfo> gateInfoList, string targetNode, ImageProcessor imageProcessor, DeepLearningEngine engine, FeatureDB db)
        {
            GateInfo gateInfo = gateInfoList.First();
            GateAnalysisType gateType = gateInfo.GateAnalysis;

            if (gateType == GateAnalysisType.MLFeature)
            {
                // Multi-Class Analysis: Machine Learning(Feature)
                GateMLFeatureAction action = new GateMLFeatureAction();

                // Set parameters
                InterpretMLFeatureParameter(gateInfo.MLFeatureParameter,
                    UNIQUEID,
                    out List<string> feaName,
                    out IMachineLearningClassifier ml,
                    out Dictionary<int, string> dstName);

                // The classifier reads the parent's IDs and the target's IDs under UID keys.
                action.SrcName = UNIQUEID + gateInfo.ParentNode;
                action.OriName = UNIQUEID + targetNode;
                action.ListName = feaName;
                action.MLClassifier = ml;
                action.DstName = dstName;

                return action;
            }
            else if (gateType == GateAnalysisType.MLImage)
            {
                // Multi-Class Analysis: Machine Learning(Image)
                GateMLImageAction action = new GateMLImageAction();
                // A fresh ImageProcessor supplies the centroid and sort delegates of this action.
                ImageProcessor ip = new ImageProcessor();

                InterpretMLImageParameter(gateInfo.MLImageParameter,
                    UNIQUEID,
                    out List<string> imgName,
                    out IMachineLearningClassifier ml,
                    out Dictionary<int, string> dstName,
                    out string linkName);

                action.SrcName = UNIQUEID + gateInfo.ParentNode;
                action.OriName = UNIQUEID + targetNode;
                action.ListName = imgName;
                action.MLClassifier = ml;
                action.DstName = dstName;
                action.LinkName = linkName;
                action.SourceName = targetNode;
                action.GetCentroidX = ip.GetCentroidX;
                action.GetCentroidY = ip.GetCentroidY;
                action.GetCentroidZ = ip.GetCentroidZ;
                action.LinkedSort = ip.LinkedSort;

                return action;
            }
            else if (gateType == GateAnalysisType.DeepImage)
            {
                // Multi-Class Analysis: Deep Learning
                GateDeepImageAction action = new GateDeepImageAction();

                InterpretDeepImageParameter(linkSettingList, gateInfo.DeepImageParameter,
                                                             gateInfoList,
                                                             UNIQUEID,
                                                             engine,
                                                             db,
                                                             targetNode,
                                                             out List<string> imageKey,
                                                             out List<string> labelKey,
                                                             out string paramKey,
                                                             out Dictionary<int, string> dstName,
                                                             out Dictionary<int, string> dstScoreName);

                action.ImageProcessor = imageProcessor;

                // Set parameters
                action.SrcName = UNIQUEID + gateInfo.ParentNode;
                action.OriName = UNIQUEID + targetNode;

                // Set the thread safe deep learning engine
                action.Engine = engine;

                // Set unique key for the deep learning parameter
                action.ParameterKey = paramKey;

                // Set input channel list
                action.InputChannelName = imageKey;
                action.InputLabelName = labelKey;

                // Output labels are counted from the class list of the first gate's parameter.
                action.OutputLabelCount = gateInfo.DeepImageParameter.DeepImageClassList.Count;

                // Set where classification result will be appended
                action.DstName = dstName;

                // Set where classification score will be appended
                action.DstScoreName = dstScoreName;

                action.SourceName = targetNode;

                return action;
            }

            throw new ArgumentException("Invalid Parameter.", "gateType");
        }

        /// <summary>
        /// Lists feature keys, with features first and then expressions, builds the feature
        /// classifier from the training vectors, and maps each class label to UID plus its class
        /// name; a repeated label keeps the last name.
        /// </summary>
        private void InterpretMLFeatureParameter(MLFeatureParameter param, string ID, out List<string> feaName, out IMachineLearningClassifier ml, out Dictionary<int, string> dstName)
        {
            feaName = new List<string>();
            foreach (FeatureInfo fInfo in param.FeatureSetting.FeatureInfoList)
            {
                feaName.Add(FeatureInfoToKey(fInfo));
            }
            foreach (ExpressionFeatureInfo exp in param.FeatureSetting.ExpressionFeatureInfoList)
            {
                feaName.Add(FeatureInfoToKey(exp));
            }

            double gamma = param.Gamma;

            List<Tuple<int, float[]>> featureVectors = new List<Tuple<int, float[]>>(param.FeatureVectorList.Count);
            foreach (FeatureVector fv in param.FeatureVectorList)
            {
                int i = fv.Label;
                float[] j = fv.DataList.ToArray();

                featureVectors.Add(new Tuple<int, float[]>(i, j));
            }

            ml = new MLFeature(new MLFeatureParam()
            {
                gamma = gamma,
                featureVectors = featureVectors,
            });

            dstName = new Dictionary<int, string>();
            foreach (MLFeatureClass fcl in param.MLFeatureClassList)
            {
                dstName[fcl.Label] = ID + fcl.Name;
            }
        }

        /// <summary>
        /// Same build for image classification, with the image names taken as given and the region
        /// name returned as the link name.
        /// </summary>
        private void InterpretMLImageParameter(MLImageParameter param, string ID, out List<string> imgName, out IMachineLearningClassifier ml, out Dictionary<int, string> dstName, out string linkName)
        {
            imgName = param.ImageNameList;
            int binning = param.Binning;
            int averageSizeOut = param.AverageSizeOut;
            int averageSizeIn = param.AverageSizeIn;
            int calculateSize = param.CalculateSize;
            bool isIntensity = param.IsIntensity;
            RecognitionArea intensityArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), param.IntensityArea.ToString());
            bool isMorophology = param.IsMorophology;
            RecognitionArea morophologyArea = (RecognitionArea)Enum.Parse(typeof(RecognitionArea), param.MorophologyArea.ToString());
            double gamma = param.Gamma;

            List<Tuple<int, float[]>> featureVectors = new List<Tuple<int, float[]>>(param.FeatureVectorList.Count);
            foreach (FeatureVector fv in param.FeatureVectorList)
            {
                int i = fv.Label;
                float[] j = fv.DataList.ToArray();

                featureVectors.Add(new Tuple<int, float[]>(i, j));
            }

            MLImageParam mlParam = new MLImageParam();
            mlParam.binning = binning;
            mlParam.averageSizeOut = averageSizeOut;
            mlParam.averageSizeIn = averageSizeIn;
            mlParam.calculateSize = calculateSize;
            mlParam.isIntensity = isIntensity;
            mlParam.intensityArea = intensityArea;
            mlParam.isMorophology = isMorophology;
            mlParam.morophologyArea = morophologyArea;
            mlParam.gamma = param.Gamma;
            mlParam.featureVectors = featureVectors;
            ml = new MLImage(mlParam);

            dstName = new Dictionary<int, string>();
            foreach (MLClass cl in param.MLClassList)
            {
                dstName[cl.Label] = ID + cl.Name;
            }

            // The region name becomes the link whose objects are classified.
            linkName = param.RegionName;
        }

        /// <summary>
        /// Registers the deep image parameter with the engine under the graph name, lists the input
        /// channel keys and the node names of the target link, and maps each class label to its ID
        /// key and to the key of its gate score column.
        /// </summary>
        private void InterpretDeepImageParameter(ObjectLinkSettingList linkSettingList, DeepImageParameter param, List<GateInfo> gateInfoList, string ID, DeepLearningEngine engine, FeatureDB db, string linkTreeName, out List<string> imageKey, out List<string> labelKey, out string paramKey, out Dictionary<int, string> dstName, out Dictionary<int, string> dstScoreName)
        {
            GateInfo setting = gateInfoList.First();
            string graphName = setting.GraphName;

            // Set the unique deep learning parameter key
            paramKey = DeepLearningEngine.GetKey(graphName, GateMethodName.DeepImage.ToString());

            // Cache the parameter into the engine
            engine.AddParameter(setting.GraphName, GateMethodName.DeepImage.ToString(), ref param.DeepImageParameterBinary.base64Str);

            // Set image key list in order of input channel
            imageKey = new List<string>();
            foreach (int ch in param.InputChannelList)
            {
                imageKey.Add(GetSourceImageName(ch));
            }

            // Set label key list for optimization
            ObjectLinkSetting sub = linkSettingList.Single(item => item.Name == linkTreeName);
            labelKey = new List<string>();
            foreach (ITargetNode node in sub.GetNodeList())
            {
                labelKey.Add(node.Name);
            }

            // Set dstName
            dstName = new Dictionary<int, string>();
            foreach (DeepImageClass item in param.DeepImageClassList)
            {
                dstName[item.Label] = ID + item.Name;
            }

            // Set dstScoreName
            dstScoreName = new Dictionary<int, string>();

            // The gate score table of the target must exist exactly once, and each class must
            // match exactly one column by gate name.
            TableInfo tableInfo = db.GetTableInfo().Single(table => table.OriginalType == EOriginalTableType.ObjectGateScoreData && table.SourceName == linkTreeName);

            List<ColumnInfo> columnInfo = db.GetColumnInfo(tableInfo.Name, true);

            foreach (DeepImageClass item in param.DeepImageClassList)
            {
                ColumnInfo ci = columnInfo.Single(col => col.GateName == item.Name);

                // The score key is built with ColumnInfoToKey, which is what the DB insert reads
                // for that column.
                dstScoreName[item.Label] = ColumnInfoToKey(ci);
            }
        }
        #endregion
        /// <summary>
        /// Interpret the gate setting list, and creates the actions of the IUpdateObjectDicAction interface.
        /// </summary>
        /// <param name="protocol">analysis protocol</param>
        /// <param name="db">feature database</param>
        /// <param name="imageProcessor"> image processor </param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param>
        public void InterpretGateSettingList(AnalysisProtocol protocol, FeatureDB db, ImageProcessor imageProcessor, DeepLearningEngine engine, ref List<IUpdateObjectDicAction> actionList)
        {
            // Create the action for issuing the Id and feature generation instructions
            CreateIDAndFeatureGeneratorAction(protocol.ImagingAnalysisProtocol.ObjectLinkSettingList, db, ref actionList);

            // Process gate settings
            InterpretGateSettingList(protocol.ImagingAnalysisProtocol.ObjectLinkSettingList,
                                     protocol.ImagingAnalysisProtocol.GateSettingList,
                                     imageProcessor,
                                     engine,
                                     db,
                                     ref actionList);
        }

        /// <summary>
        /// Create the action that generates ID and the instruction that generates the feature value
        /// </summary>
        /// <param name="linkSettingList">Object link setting list</param>
        /// <param name="db">Feature DB</param>
        /// <param name="actionList">Action List</param>
        public void CreateIDAndFeatureGeneratorAction(ObjectLinkSettingList linkSettingList,
                                                            FeatureDB db, ref List<IUpdateObjectDicAction> actionList)
        {
            // Adds one action per link that loads the link's objects from the database and fills
            // the listed keys. The first table whose source name is the link name supplies the
            // columns; none makes First throw.
            Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic = GetColumnInfoDic(db);

            // Create the action that Merge uses internally when inputting to ObjectDB
            foreach (var linkSetting in linkSettingList)
            {
                // Object name
                string objName = linkSetting.Name;

                // Tables of objectName
                List<ColumnInfo> list = objectTableColumnDic.Where(item => item.Key.SourceName == objName).First().Value;

                List<Tuple<string, Type, string>> colAndKey = new List<Tuple<string, Type, string>>();

                // Column name of feature
                for (int i = 0; i < list.Count; i++)
                {
                    // Column name
                    string colName = list[i].Name;

                    // Type of column
                    Type colType = list[i].Type;

                    // Key of list
                    string colKey = ColumnInfoToKey(list[i]);

                    // Create a list of Column and keywords
                    colAndKey.Add(new Tuple<string, Type, string>(colName, colType, colKey));
                }

                // An action to read all the object information obtained from the feature DB in the analysis parameter list
                GenerateIDAndFeatureAction generateIDAndFeatureAction = new GenerateIDAndFeatureAction()
                {
                    Function = new Func<string, int, int, int, int, int, int?, bool, List<ObjectData>>(db.SelectObjectInField),
                    ObjectName = objName,
                    OneAnalysisParamName = ONEANALYSISPARAM,
                    ColumnAndKey = colAndKey
                };

                actionList.Add(generateIDAndFeatureAction);
            }
        }

        /// <summary>
        /// Interpret the ObjectLinkTable setting list from DB, and creates the actions of the IUpdateObjectDicAction interface 
        /// </summary>
        /// <param name="db">Feature database</param>
        /// <param name="actionList">the list of FeatureDBWriteLinkDataAction class that the targeted processing is added</param>
        public void InterpretObjectLinkSettingFromDB(FeatureDB db, ref List<FeatureDBWriteLinkDataAction> actionList)
        {
            // Groups link records by link table; each group gives one write action for the parent
            // object's UID key and the link columns of each target object.
            List<TableInfo> tableInfoList = db.GetTableInfo();

            foreach (var linkTable in db.GetLinkInfo().GroupBy(link => link.ObjectLinkTableName))
            {
                // The parent object is the source of the matching object-link table, or null if
                // none matches.
                string parentObject = GetSourceObjectFromTable(tableInfoList, linkTable.Key, EOriginalTableType.ObectLinkData);

                FeatureDBWriteLinkDataAction action = new FeatureDBWriteLinkDataAction()
                {
                    DB = db,
                    TableName = linkTable.Key,
                    LinkObjectIDName = UNIQUEID + parentObject,
                    TargetLinks = new Dictionary<string, List<string>>(),
                };

                foreach (var targetTable in linkTable.GroupBy(link => link.TargetObjectTableName))
                {
                    string linkObjectName = GetSourceObjectFromTable(tableInfoList, targetTable.Key, EOriginalTableType.ObjectData);

                    List<string> columnNameList = new List<string>();
                    foreach (LinkInfo link in targetTable)
                    {
                        columnNameList.Add(link.LinkColumnName);
                    }

                    // Two target tables resolving to the same object name make Add throw.
                    action.TargetLinks.Add(linkObjectName, columnNameList);
                }

                actionList.Add(action);
            }
        }

        /// <summary>
        /// Returns the source name of the first table with both the given type and name, or null
        /// when none matches.
        /// </summary>
        private string GetSourceObjectFromTable(List<TableInfo> list, string tableName, EOriginalTableType tableType)
        {
            string sourceName = null;
            foreach (TableInfo table in list)
            {
                if (table.OriginalType == tableType)
                {
                    if (table.Name == tableName)
                    {
                        sourceName = table.SourceName;
                        break;
                    }
                }
            }
            return sourceName;
        }

        /// <summary>
        /// Generate an action that writes the calculated gate data to the gate table
        /// </summary>
        /// <param name="gateSettingList">Gate Setting List</param>
        /// <param name="db">Feature Database</param>
        /// <param name="actionList">Write action to output the created Expression information to DB</param>
        public void InterpretGateSettingListForGateTable(GateSettingList gateSettingList,
                                                          FeatureDB db, ref List<IFeatureDBAction> actionList)
        {
            //  For each object's gate
            foreach (GateSetting gSetting in gateSettingList)
            {
                string targetObjectName = gSetting.TargetNode;
                //  For each gate setting
                foreach (GateInfo gInfo in gSetting.GateInfoList)
                {
                    string gateName = gInfo.Name;
                    // One write action per gate, e.g. target "Cell" and gate "G1" write
                    // "CellG1ObjectGateData" from the key "UIDG1".
                    FeatureDBWriteGateDataAction writeGateDataAction = new FeatureDBWriteGateDataAction()
                    {
                        DB = db,
                        GateIDName = UNIQUEID + gateName,
                        TableName = targetObjectName + gateName + "ObjectGateData",
                        OneAnalysisParamName = ONEANALYSISPARAM
                    };
                    actionList.Add(writeGateDataAction);
                }
            }
        }

        /// <summary>
        /// Generate an action that writes the calculated gate score to the gate score table
        /// </summary>
        /// <param name="gateSettingList">gate setting list</param>
        /// <param name="db">features database</param>
        /// <param name="actionList">output write action to output the created expression information to DB</param>
        public void InterpretGateScoreForGateScoreTable(GateSettingList gateSettingList, FeatureDB db, ref List<IFeatureDBAction> actionList)
        {
            foreach (GateSetting gSetting in gateSettingList)
            {
                string sourceName = gSetting.TargetNode;
                // Only settings that have deep image gates get a gate score write action.
                IEnumerable<GateInfo> deepImageGateList = gSetting.GateInfoList.Where(item => item.GateAnalysis == GateAnalysisType.DeepImage);
                if (deepImageGateList != null && deepImageGateList.Count() > 0)
                {
                    TableInfo tableInfo = db.GetTableInfo().SingleOrDefault(table => table.OriginalType == EOriginalTableType.ObjectGateData && table.SourceName == sourceName);
                    List<ColumnInfo> columnInfoList = db.GetColumnInfo(tableInfo.Name, false);
                    List<Tuple<string, ColumnInfo>> gateScoreIDNames = new List<Tuple<string, ColumnInfo>>();
                    foreach (GateInfo gate in deepImageGateList)
                    {
                        string parent = gate.ParentNode;
                        // Each deep image gate must match exactly one column by gate name, paired
                        // with its parent node.
                        ColumnInfo columnInfo = columnInfoList.Single(col => col.GateName == gate.Name);

                        gateScoreIDNames.Add(new Tuple<string, ColumnInfo>(parent, columnInfo));
                    }

                    FeatureDBWriteGateScoreDataAction writeGateScoreDataAction = new FeatureDBWriteGateScoreDataAction()
                    {
                        DB = db,
                        ObjectName = gSetting.TargetNode,
                        GateScoreIDNames = gateScoreIDNames,
                        TableName = sourceName + "ObjectGateScoreData",
                        OneAnalysisParamName = ONEANALYSISPARAM
                    };

                    actionList.Add(writeGateScoreDataAction);
                }
            }
        }

        /// <summary>
        /// Create an action that inserts data into the feature DB
        /// </summary>
        /// <param name="objectTableColumnDic">Table name and column information</param>
        /// <param name="db">Feature database class</param>
        /// <param name="actionList">List of IFeatureDBAction class of write process of the created Expression information and gate information to DB</param>
        public void CreateDBInsertAction(Dictionary<TableInfo, List<ColumnInfo>> objectTableColumnDic, FeatureDB db, ref List<IFeatureDBAction> actionList)
        {
            // insert the proccessed result into the ojbect db according to the protocol setting
            foreach (var tableColumn in objectTableColumnDic)
            {
                //Column name and key list
                List<Tuple<string, string>> colAndKeyName = new List<Tuple<string, string>>();

                // Each column is written from the key ColumnInfoToKey gives, the same key the
                // feature actions write to.
                List<ColumnInfo> list = tableColumn.Value;
                for (int i = 0; i < list.Count; i++)
                {
                    string colName = list[i].Name;
                    string key = ColumnInfoToKey(list[i]);

                    colAndKeyName.Add(new Tuple<string, string>(colName, key));
                }

                FeatureDBInsertAction action = new FeatureDBInsertAction()
                {
                    OneAnalysisParamName = ONEANALYSISPARAM,
                    DB = db,
                    ColumnNameAndKey = colAndKeyName,
                    ObjectName = tableColumn.Key.SourceName,
                    TableName = tableColumn.Key.Name,
                };
                actionList.Add(action);
            }

            // If no object is linked in LinkSetting, update with Init table
            FeatureDBDeleteNoLinkDataAction action2 = new FeatureDBDeleteNoLinkDataAction()
            {
                OneAnalysisParamName = ONEANALYSISPARAM,
                DB = db,
            };
            actionList.Add(action2);
        }

        #region Statistical processing
        /// <summary>
        /// Generate Statistics action
        /// </summary>
        /// <param name="db">Feature Database Class </param>
        /// <param name="actionList">List of IFeatureDBAction class of write process of the created Expression information and gate information to DB</param>
        /// <param name="actionTrackList">List of IFeatureDBAction class of write process of the created Tracing id information to DB</param>
        public void CreateDBCalcSTAAction(FeatureDB db,
                                           ref List<IFeatureDBAction> actionList, ref List<IFeatureDBAction> actionTrackList)
        {
            // Generate individual(level) Statistics action
            foreach (TableInfo tableInfo in
                db.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellTimeDataStatistics))
            {
                // One statistics action per well-time statistics table.
                actionList.Add(MakeFeatureDBCalcSTAAction(tableInfo, db));
            }

            // individual (level) statistics on tracking
            foreach (TableInfo tableInfo in
                db.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellDataStatistics))
            {
                string sourceName = tableInfo.SourceName;

                // Statistical processing Calculate statistics for all rows of the table
                FeatureDBCalcTrackingSTAAction calcTrackingAction = new FeatureDBCalcTrackingSTAAction()
                {
                    DB = db,
                    OneAnalysisParamName = ONEANALYSISPARAM,
                    SourceName = sourceName
                };

                // Tracking statistics go to their own list.
                actionTrackList.Add(calcTrackingAction);
            }
        }

        /// <summary>
        /// Generate Statistics action
        /// </summary>
        /// <param name="db">Feature Database Class </param>
        /// <param name="olddb">Old Feature Database Class</param>
        /// <param name="actionList">List of IFeatureDBAction class of write process of the created Expression information and gate information to DB</param>
        /// <param name="actionTrackList">List of IFeatureDBAction class of write process of the created Tracing id information to DB</param>
        public void CreateDBCalcSTAAction(FeatureDB db, FeatureDB olddb,
                                           ref List<IFeatureDBAction> actionList, ref List<IFeatureDBAction> actionTrackList)
        {
            // individual(level) statistics
            var statisticsTableInfoList = db.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellTimeDataStatistics);

            // Find statistics processing relationship between objects to avoid target object more than once
            TableInfo oldStatisticsTableInfo = statisticsTableInfoList.Where(table => table.GateName == null).First();
            // The first well-time table without a gate supplies the object; none makes First
            // throw, and its gate name is then null.
            string sourceName = oldStatisticsTableInfo.SourceName;
            string gateName = oldStatisticsTableInfo.GateName;

            FeatureDBSelectSTAAction statisticsSelectAction = new FeatureDBSelectSTAAction()
            {
                DB = olddb,
                OneAnalysisParamName = ONEANALYSISPARAM,
                SourceName = sourceName,
                GateName = gateName
            };

            actionList.Add(statisticsSelectAction);

            foreach (TableInfo tableInfo in statisticsTableInfoList)
            {
                // Generate individual(level) Statistics action
                actionList.Add(MakeFeatureDBCalcSTAAction(tableInfo, db));
            }
        }

        private FeatureDBCalcSTAAction MakeFeatureDBCalcSTAAction(TableInfo tableInfo, FeatureDB db)
        {
            string sourceName = tableInfo.SourceName;
            string gateName = tableInfo.GateName;

            return new FeatureDBCalcSTAAction()
            {
                DB = db,
                OneAnalysisParamName = ONEANALYSISPARAM,
                SourceName = sourceName,
                GateName = gateName
            };
        }

        /// <summary>
        /// 1-n statistics process (WellGroup statistics)
        /// </summary>
        /// <param name="db">database</param>
        /// <param name="measurementID">measurement ID</param>
        /// <param name="actionList">List of IFeatureDBAction class of write process of the created Expression information and gate information to DB</param>
        /// <param name="actionTrackList">List of IFeatureDBAction class of write process of the created Tracing id information to DB</param>
        public void CreateDBCalcGroupSTAAction(FeatureDB db,
                                          int measurementID,
                                           ref List<IFeatureDBAction> actionList, ref List<IFeatureDBAction> actionTrackList)
        {
            // Distinct well group IDs of the measurement's reagents; null IDs are skipped below.
            IEnumerable<int?> wellGroupIDList = db.GetReagent(measurementID).Select(reg => reg.WellGroupID).Distinct();

            //  well(level) statistics
            IEnumerable<TableInfo> statisticsTableInfoList = db.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics);

            // Builds one action per well group and statistics table.
            foreach (int? wellGroupID in wellGroupIDList)
            {
                if (wellGroupID.HasValue)
                {
                    foreach (TableInfo tableInfo in statisticsTableInfoList)
                    {
                        string sourceName = tableInfo.SourceName;
                        string gateName = tableInfo.GateName;

                        // statistics action Calculate statistics from well ID =0 to well ID N
                        FeatureDBCalcGroupSTAAction calcGroupAction = new FeatureDBCalcGroupSTAAction()
                        {
                            DB = db,
                            OneAnalysisParamName = ONEANALYSISPARAM,
                            SourceName = sourceName,
                            GateName = gateName,
                            WellGroupID = wellGroupID.Value,
                        };

                        actionList.Add(calcGroupAction);
                    }
                }
            }

            // well statistics in tracking
            statisticsTableInfoList = db.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupDataStatistics);

            foreach (int? wellGroupID in wellGroupIDList)
            {
                if (wellGroupID.HasValue)
                {
                    foreach (TableInfo tableInfo in statisticsTableInfoList)
                    {
                        string sourceName = tableInfo.SourceName;

                        // statistics action Calculate statistics from well ID =0 to well ID N
                        FeatureDBCalcTrackingGroupSTAAction calcTrackingGroupAction = new FeatureDBCalcTrackingGroupSTAAction()
                        {
                            DB = db,
                            OneAnalysisParamName = ONEANALYSISPARAM,
                            SourceName = sourceName,
                            WellGroupID = wellGroupID.Value,
                        };

                        actionTrackList.Add(calcTrackingGroupAction);
                    }
                }
            }
        }


        /// <summary>
        /// Generate processing to insert tracing id data
        /// </summary>
        /// <param name="db">Feature Database Class</param>
        /// <param name="actionList">List of IFeatureDBAction class of write process of the created Tracing id information to DB</param>
        public void CreateDBInsertTrackingDataAction(FeatureDB db, ref List<IFeatureDBAction> actionList)
        {
            foreach (TableInfo tableInfo in
                db.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.ObjectTrackingData))
            {
                string sourceName = tableInfo.SourceName;

                // Generate Tracking Write action
                FeatureDBWriteTrackingDataAction trackingAction = new FeatureDBWriteTrackingDataAction()
                {
                    DB = db,
                    OneAnalysisParamName = ONEANALYSISPARAM,
                    SourceName = sourceName

                };
                actionList.Add(trackingAction);
            }
        }
        #endregion

        /// <summary>
        /// Group function to aggregation method; a function without an entry makes SetLinkedActions
        /// throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<GroupFunctionType, FeatureMethodName> FunctionToMethodDic = new Dictionary<GroupFunctionType, FeatureMethodName>
        {
            { GroupFunctionType.Average, FeatureMethodName.LinkedAverage },
            { GroupFunctionType.Count, FeatureMethodName.LinkedCount },
            { GroupFunctionType.Max, FeatureMethodName.LinkedMax },
            { GroupFunctionType.Min, FeatureMethodName.LinkedMin },
            { GroupFunctionType.StandardDeviation, FeatureMethodName.LinkedSD },
            { GroupFunctionType.Total, FeatureMethodName.LinkedSum },
            { GroupFunctionType.Median, FeatureMethodName.LinkedMedian },
        };

        /// <summary>
        /// Get object node name from table name with TableInfo
        /// </summary>
        /// <param name="protocol">Protocol</param>
        /// <param name="columnInfoList">Column info list</param>
        /// <param name="linkNameToObjectName">Dictionary of link name and name</param>
        /// <returns>Dictary of object anme and table name</returns>
        public Dictionary<string, TableInfo> GetObjectNameToTablePrefix(AnalysisProtocol protocol, Dictionary<TableInfo, List<ColumnInfo>> columnInfoList, Dictionary<string, string> linkNameToObjectName)
        {
            // Maps each detected object to the first table that has an ungrouped column on that
            // object, directly or through a link name mapping to it; the goto leaves both inner
            // loops at the first hit, and objects without one map to null.
            Dictionary<string, TableInfo> dictionary = new Dictionary<string, TableInfo>();
            foreach (ObjectDetectSetting objSetting in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
            {
                TableInfo tableInfoForThisObject = null;

                foreach (var columnTableInfo in columnInfoList)
                {
                    foreach (ColumnInfo columnInfo in columnTableInfo.Value)
                    {
                        // Find tables that do not perform group function aggregation
                        if (columnInfo.GroupFunction == null)
                        {
                            // If the target object is the same as the target object of the linked inverse expression feature, the Table Info is acquired
                            if (columnInfo.SourceObject == objSetting.Name
                                || (linkNameToObjectName.ContainsKey(columnInfo.SourceObject)
                                    &&
                                    linkNameToObjectName[columnInfo.SourceObject] == objSetting.Name))
                            {
                                tableInfoForThisObject = columnTableInfo.Key;
                                goto BreakLevel;
                            }
                        }
                    }
                }
            BreakLevel:

                dictionary.Add(objSetting.Name, tableInfoForThisObject);
            }

            return dictionary;
        }

        /// <summary>
        /// Create Dictionary of UID generator and image processor action
        /// </summary>
        /// <param name="protocol">Protocol</param>
        /// <param name="chImgProcessorDic">Dictionary of channel and img processor delegate</param>
        /// <param name="setFeatureDataIndicesDic">a dictionary which SetFeatureDataIndices of UpdateTreeIDAction corresponds with link tree name and node key</param>
        /// <param name="actionList">the list of IUpdateObjectDicAction interface that the targeted processing is added</param> 
        /// <param name="linkTreeActionList">Action list of LinkTree</param>
        public Dictionary<string, IDGenerator> CreateUIDGeneratorAndAction(AnalysisProtocol protocol, Dictionary<int, Dictionary<string, Delegate>> chImgProcessorDic, Dictionary<string, Dictionary<int, Action<INode>>> setFeatureDataIndicesDic, ref List<IUpdateObjectDicAction> actionList, ref List<IUpdateObjectDicAction> linkTreeActionList)
        {
            // Count uid
            Dictionary<string, IDGenerator> uidGeneratorDictionary = new Dictionary<string, IDGenerator>();

            // Each object and each link gets its own ID generator stored under its name, so a link
            // named like an object makes Add throw; every generator is paired with a Count
            // delegate from the first channel.
            Dictionary<string, Delegate> selectedImgProcessDic = chImgProcessorDic[chImgProcessorDic.Keys.First()];

            foreach (ObjectDetectSetting subProtocol in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList)
            {
                IDGenerator idGenerator = new IDGenerator();
                uidGeneratorDictionary.Add(subProtocol.Name, idGenerator);
                GenerateIDAction generateIDAction = new GenerateIDAction()
                {
                    UIDGenerator = idGenerator,
                    ObjectName = subProtocol.Name,
                    ObjectKey = subProtocol.Name,
                    Function = selectedImgProcessDic[FeatureMethodName.Count.ToString()],
                };
                actionList.Add(generateIDAction);
            }

            if (protocol.ImagingAnalysisProtocol.ObjectLinkSettingList != null)
            {
                foreach (ObjectLinkSetting linkSetting in protocol.ImagingAnalysisProtocol.ObjectLinkSettingList)
                {
                    IDGenerator idGenerator = new IDGenerator();
                    uidGeneratorDictionary.Add(linkSetting.Name, idGenerator);

                    // Register to ID allocation target
                    GenerateIDAction generateIDAction = new GenerateIDAction()
                    {
                        UIDGenerator = idGenerator,
                        ObjectName = linkSetting.Name,
                        ObjectKey = LINKTREES + linkSetting.Name,
                        Function = selectedImgProcessDic[FeatureMethodName.Count.ToString()],
                    };
                    actionList.Add(generateIDAction);

                    // Reads the link's node-key dictionary, which must already have been filled by
                    // InterpretObjectLinkSettingList; otherwise the indexer throws
                    // KeyNotFoundException.
                    UpdateTreeIDAction treeIDAction = new UpdateTreeIDAction()
                    {
                        ObjectName = linkSetting.Name,
                        ObjectKey = LINKTREES + linkSetting.Name,
                        SetFeatureDataIndicesDic = setFeatureDataIndicesDic[linkSetting.Name],
                    };
                    linkTreeActionList.Add(treeIDAction);
                }
            }

            return uidGeneratorDictionary;
        }

        private delegate void CheckMax(double target, ref double max);
    }
}
