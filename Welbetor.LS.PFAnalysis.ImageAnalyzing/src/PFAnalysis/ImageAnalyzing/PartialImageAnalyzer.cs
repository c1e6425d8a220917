/*
 * Holds a plain parameter bag for nuclear classification and an analyzer that turns an analysis
 * protocol into ready-to-run delegates for one analysis run. The constructor calls
 * InitializeInstance and then Initialize. Initialize stores the caller's databases, loaders and
 * ranges, converts the protocol, and narrows the channel setting to the channels its gates use. It
 * then compiles image preprocessing and, unless simpleAnalysis is set, the gate, gate-table,
 * statistics and tracking-key actions. At the end it picks either AnalysisImageObjectCore or
 * AnalysisImageObjectSimple as the per-image action and wires the region writers. Analysis code
 * elsewhere can then run these stored delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.Concurrent;
using Welbetor.LS.PFAnalysis.DBManager;
using DBInfo = Welbetor.LS.PFAnalysis.DBManager.DBInfo;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Settings container for nuclear detection and splitting: every property is a direct get/set
    /// over its backing field, with no validation, defaulting or change notification, so any range
    /// checks must happen where the values are read.
    /// </summary>
    public class NuclearClassifierParameter : ClassifierParameter,IClassifierParameterD2
    {
        /// <summary>
        /// None of these fields is initialized here, so numeric fields start at zero, isExcludeEdge
        /// at false and the string and object fields at null until a caller assigns them.
        /// </summary>
        double cellDiameter;
        double detectFactor;
        double detectFactorD3;
        double splitFactorD3;
        double splitFactorD3Z;
        double grayOffset;
        int pickupNumber;
        int pickupNumber2;
        double maxCellDiameter;
        double minCellDistance;
        double cellRoundnessFactor;
        double userThreshold;
        string ml;
        MLParameter mLParameter;
        DeepParameter deepParameter;
        DeepParameter expandDeepParameter;
        KeyDataList divisionMode;
        double splitFactor;
        int iteration;
        double expandGrayOffset;
        bool isExcludeEdge;
        string soureName;
        string soureName2;
        string soureName3;
        string mlName;
        double removeNoiseMask;
        double smoothMask;
        double expandCenterSize;
        double splitRatio;
        double divisionSize;
        string referenceRegion;
        public double CellDiameter
        {
            get { return cellDiameter; }
            set { cellDiameter = value; }
        }
        public double DetectFactor
        {
            get { return detectFactor; }
            set { detectFactor = value; }
        }

        public double DetectFactorD3
        {
            get
            {
                return detectFactorD3;
            }

            set
            {
                detectFactorD3 = value;
            }
        }

        public double SplitFactorD3
        {
            get
            {
                return splitFactorD3;
            }

            set
            {
                splitFactorD3 = value;
            }
        }

        public double SplitFactorD3Z
        {
            get
            {
                return splitFactorD3Z;
            }

            set
            {
                splitFactorD3Z = value;
            }
        }
        public double GrayOffset
        {
            get { return grayOffset; }
            set { grayOffset = value; }
        }
        public int PickupNumber
        {
            get { return pickupNumber; }
            set { pickupNumber = value; }
        }

        public int PickupNumber2
        {
            get
            {
                return pickupNumber2;
            }

            set
            {
                pickupNumber2 = value;
            }
        }

        public double MaxCellDiameter
        {
            get { return maxCellDiameter; }
            set { maxCellDiameter = value; }
        }
        public double MinCellDistance
        {
            get { return minCellDistance; }
            set { minCellDistance = value; }
        }
        public double CellRoundnessFactor
        {
            get { return cellRoundnessFactor; }
            set { cellRoundnessFactor = value; }
        }

        public double UserThreshold
        {
            get
            {
                return userThreshold;
            }

            set
            {
                userThreshold = value;
            }
        }

        public string Ml
        {
            get
            {
                return ml;
            }

            set
            {
                ml = value;
            }
        }

        public MLParameter MLParameter
        {
            get
            {
                return mLParameter;
            }

            set
            {
                mLParameter = value;
            }
        }

        public DeepParameter DeepParameter
        {
            get
            {
                return deepParameter;
            }

            set
            {
                deepParameter = value;
            }
        }

        public DeepParameter ExpandDeepParameter
        {
            get
            {
                return expandDeepParameter;
            }

            set
            {
                expandDeepParameter = value;
            }
        }

        public KeyDataList DivisionMode
        {
            get
            {
                return divisionMode;
            }

            set
            {
                divisionMode = value;
            }
        }

        public double SplitFactor
        {
            get
            {
                return splitFactor;
            }

            set
            {
                splitFactor = value;
            }
        }

        public int Iteration
        {
            get
            {
                return iteration;
            }

            set
            {
                iteration = value;
            }
        }

        public double ExpandGrayOffset
        {
            get
            {
                return expandGrayOffset;
            }

            set
            {
                expandGrayOffset = value;
            }
        }

        public bool IsExcludeEdge
        {
            get
            {
                return isExcludeEdge;
            }

            set
            {
                isExcludeEdge = value;
            }
        }

        public string SoureName
        {
            get
            {
                return soureName;
            }

            set
            {
                soureName = value;
            }
        }

        public string SoureName2
        {
            get
            {
                return soureName2;
            }

            set
            {
                soureName2 = value;
            }
        }

        public string SoureName3
        {
            get
            {
                return soureName3;
            }

            set
            {
                soureName3 = value;
            }
        }

        public string MLName
        {
            get
            {
                return mlName;
            }

            set
            {
                mlName = value;
            }
        }

        public double RemoveNoiseMask
        {
            get
            {
                return removeNoiseMask;
            }

            set
            {
                removeNoiseMask = value;
            }
        }

        public double SmoothMask
        {
            get
            {
                return smoothMask;
            }

            set
            {
                smoothMask = value;
            }
        }

        public double ExpandCenterSize
        {
            get
            {
                return expandCenterSize;
            }

            set
            {
                expandCenterSize = value;
            }
        }

        public double SplitRatio
        {
            get
            {
                return splitRatio;
            }

            set
            {
                splitRatio = value;
            }
        }

        public double DivisionSize
        {
            get
            {
                return divisionSize;
            }

            set
            {
                divisionSize = value;
            }
        }

        public string ReferenceRegion
        {
            get
            {
                return referenceRegion;
            }

            set
            {
                referenceRegion = value;
            }
        }

        /// <summary>
        /// Expression-bodied with no setter, so this always reports false whatever ReferenceRegion
        /// holds.
        /// </summary>
        public bool IsExclusiveOfReferenceRegion => false;
    }

    /// <summary>
    /// Analyzer whose Initialize builds its own pipeline: object detection and object linking are
    /// set to empty actions, and tracking region writing does nothing.
    /// </summary>
    public class PartialImageAnalyzer : ImageAnalyzer
    {
        //--For Re-Analysis-- for D3
        protected FeatureDB oldFeatureDB;
        /// <summary>
        /// InitializeInstance runs first because Initialize reads the simpleAnalysis field, not a
        /// parameter, and uses what InitializeInstance prepared from param (processor count, Python
        /// and deep-learning settings); swapping the two calls would build the pipeline from
        /// unprepared state.
        /// </summary>
        public PartialImageAnalyzer(Param param)
        {
            InitializeInstance(param.processorCount, param.pythonSetting, param.deepLearningEngineSetting, param.simpleAnalysis);
            Initialize(param.protocol, param.fdbSet, param.imageLoader, param.rdb, param.channelUnitConverter, param.sourceImageInfoDic, param.timepointList, param.zRange, param.numFieldsInWell, param.numJobs, param.oldFeatureDB);
        }
        /// <summary>
        /// Read-only view of the prior feature database; Initialize passes it to
        /// CreateDBCalcSTAAction next to the current featureDB.
        /// </summary>
        public FeatureDB OldFeatureDB { get { return oldFeatureDB; } }
        /// <summary>
        /// Can be called more than once: it clears the used-channel list and the methods dictionary
        /// and creates a new compiler and template tree list, so an earlier call's preprocessing
        /// does not leak into the new setup. Any exception is reported through
        /// ExceptionMessageEventWrapper and then thrown again to the caller.
        /// </summary>
        public void Initialize(AnalysisProtocol protocol, 
                               Tuple<FeatureDB,
                                               DBInfo,
                                               List<ReagentInfo>> fdbSet,
                               Func<int, int, int, List<int>, ChannelSetting, Tuple<int, int, int>, int?, 
                                               Tuple<bool,Image.NumericImageStack,OneFieldAnalysisParameter>> imageLoader,
                               Region.RegionDB rdb,
                               Dictionary<int, UnitConverter> unitConverter,
                               Dictionary<int, SourceImageInfo> sourceImageInfoDic,
                               List<int> timepointList,//--Variable--
                               Tuple<int, int, int> zRange,
                               Dictionary<int,int> numFieldsInWell,
                               int numJobs,
                               FeatureDB oldFeatureDB)
        {
            // The method name is looked up once and used as the tag on every progress and error
            // message below.
            var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                InformationMessageEventWrapper(this, methodName, "Start");
                // Both the caller's protocol and its converted form are kept; channel targets
                // below come from the original, while used channels and gates come from the
                // converted one.
                originalAnalysisProtocol = protocol;
                analysisProtocol = ProtocolConverter.ConvertAnalysisProtocol(protocol,simpleAnalysis);
                featureDB = fdbSet.Item1;
                this.imageLoader = imageLoader;
                regionDB = rdb;
                channelUnitConverter = unitConverter;
                this.sourceImageInfoDic = sourceImageInfoDic;
                this.timepointList = timepointList;
                this.zRange = zRange;
                this.numFieldsInWell = numFieldsInWell;
                this.numJobs = numJobs;
                //--For Re-Analysis-- for D3
                this.oldFeatureDB = oldFeatureDB;
                
                InformationMessageEventWrapper(this, methodName, "Initialize Protocol Compiler");
                protocolCompiler = new ImageAnalyzerProtocolCompiler();


                // Well bookkeeping is only needed for full analysis; the simple path leaves the
                // per-well counters untouched.
                if (!simpleAnalysis)
                {
                    InformationMessageEventWrapper(this, methodName, "Initialize Well Info");
                    InitializeWellInfo();
                }




                //--ImageLoad--
                
                usedChannelNumber.Clear();
                // The list is rebuilt from the channels the gates reference; if it ends up empty,
                // no preprocessing converters are created below.
                usedChannelNumber = AnalysisProtocolValidator.GetAnalysisUsedChannelFromGate(analysisProtocol);


                // The Z, F and T targets are copied from the protocol, but only channels whose
                // Number is used are added.
                usedChannelSetting = new ChannelSetting
                {
                    ZTarget = protocol.ChannelSetting.ZTarget,
                    FTarget = protocol.ChannelSetting.FTarget,
                    TTarget = protocol.ChannelSetting.TTarget,
                };
                // For example, if the protocol defines channels 1, 2 and 3 and the gates use 1 and
                // 3, usedChannelSetting holds just 1 and 3. Next, analyzerZRange copies zRange
                // only when ZTarget is Slice; any other target collapses it to (1,1,1).
                usedChannelSetting.AddRange(
                    protocol.ChannelSetting.Where(item => usedChannelNumber.Contains(item.Number)));
                

                //--Initialize Value--
                analyzerZRange = protocol.ChannelSetting.ZTarget == ZTargetEnum.Slice ? new Tuple<int, int, int>(zRange.Item1, zRange.Item2, zRange.Item3) :
                    new Tuple<int, int, int>(1, 1, 1);
                

                //--Image Preprocess--
                ReleaseActionList();

                // Cleared even when no channels are used, so a repeated Initialize never keeps
                // converters from an earlier protocol.
                imageAnalyzingMethodsDic.Clear();
                if (usedChannelNumber.Count > 0)
                {
                    //--Image Preprocess--

                    foreach (var item in unitConverter)
                    {
                        // Falls back to null when the info dictionary is null or has no entry for
                        // this key, so every unit converter still gets a methods object.
                        var sourceImageInfo = sourceImageInfoDic!=null &&sourceImageInfoDic.ContainsKey(item.Key) ? sourceImageInfoDic[item.Key] : null;
                        // One methods object per unit-converter key; it is given
                        // Environment.ProcessorCount, the machine's count, not the processorCount
                        // passed in param.
                        imageAnalyzingMethodsDic[item.Key]= new ImageAnalyzingMethods(item.Value,sourceImageInfo, Environment.ProcessorCount);
                    }
                    InformationMessageEventWrapper(this, methodName, "Create ImageAnalizing Methods");

                    // The delegates are built from the dictionary just filled, so this must follow
                    // the loop; the compiler then writes the conversion chain into
                    // imageConvertionList by ref.
                    var imageAnalizingMethodsDelDic = InitializeImageAnalizingMethodsDelDic(imageAnalyzingMethodsDic);
                    InformationMessageEventWrapper(this, methodName, "Interpret Preprocess");
                    protocolCompiler.InterpretImageStackToIImageDataConvertor(usedChannelNumber,
                        imageAnalizingMethodsDelDic, ref imageConvertionList);
                }

                //--Initialize Tree--
                templateLinkTreeList = new List<LinkTreesTemplate>();



                // Full analysis only: the gate, table, statistics and tracking steps below are
                // skipped when simpleAnalysis is set.
                if (!simpleAnalysis)
                {
                    // Gate interpretation needs featureDB, imageProcessorPixel and
                    // deepLearningEngine to exist already; it fills gateAnalysisList by ref.
                    InformationMessageEventWrapper(this, methodName, "Interpret Gate Setting List");
                    //--Interpret Gate--
                    protocolCompiler.InterpretGateSettingList(analysisProtocol, featureDB, imageProcessorPixel, 
                        deepLearningEngine, ref gateAnalysisList);
                    
                    InformationMessageEventWrapper(this, methodName, "Interpret Gate Setting List For Gate Table");
                    // This call and the gate-score call after it both receive the same
                    // writeGateDataList by ref.
                    protocolCompiler.InterpretGateSettingListForGateTable(analysisProtocol.ImagingAnalysisProtocol.GateSettingList, featureDB, ref writeGateDataList);

                    InformationMessageEventWrapper(this, methodName, "Interpret GateScore For GateScore Table");
                    protocolCompiler.InterpretGateScoreForGateScoreTable(analysisProtocol.ImagingAnalysisProtocol.GateSettingList, featureDB, ref writeGateDataList);
                    
                    InformationMessageEventWrapper(this, methodName, "Create DB Calculate STA Action");
                    // Passing OldFeatureDB lets the statistics actions read a previous run's
                    // features during re-analysis; plain and tracking statistics lists are filled
                    // together.
                    protocolCompiler.CreateDBCalcSTAAction(featureDB, OldFeatureDB, ref writeCalcSTAList, ref writeCalcTrackingSTAList);

                    InformationMessageEventWrapper(this, methodName, "Create DB Calculate Group STA Action");
                    // Group statistics are created with a fixed argument of 1, filling the plain
                    // and tracking group lists.
                    protocolCompiler.CreateDBCalcGroupSTAAction(featureDB,1, ref writeCalcGroupSTAList, ref writeCalcTrackingGroupSTAList);
                    // One key per object-link setting, e.g. a setting named Link1 gives
                    // TrackingParameterLink1. This list must be complete before
                    // SetNoDeletedKeyList, which copies it.
                    trackingParamNameList = new List<string>(analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Count);
                    foreach (var item in analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList)
                    {
                        var trackKey = "TrackingParameter" + item.Name;
                        trackingParamNameList.Add(trackKey);
                    }
                    //--NoDelete--
                    SetNoDeletedKeyList();



                    // The time-MIP detection hook accepts every position by always returning true,
                    // and the detection and link actions below have empty bodies, so neither step
                    // does any work here.
                    objectDetectionOfTimeMIP = (int row, int col, int f, int z, Dictionary<string, object> objDic) => { return true; };
                    ImageAnalyzer.ActionRefObjectDic executeObjectDetection = (ref Dictionary<string, object> objDic) =>
                    {
                        
                    };
                    ImageAnalyzer.ActionRefObjectDic executeObjectLink = (ref Dictionary<string, object> objDic) =>
                    {
                    };

                    this.executeObjectDetection = executeObjectDetection;
                    this.executeObjectLink = executeObjectLink;


                    // The time range is set before the core action is assigned, so
                    // AnalysisImageObjectCore is never installed without it.
                    SetAnalysisImageObjectCoreTimeRange();
                    analysisImageObjectAction = AnalysisImageObjectCore;
                }
                else
                {
                    // Simple analysis uses a separate per-image action, and none of the gate or
                    // statistics lists are built for it.
                    analysisImageObjectAction = AnalysisImageObjectSimple;
                }

                // Assigned on both paths, after the branch, so every run has an initializer.
                initializeOneAnalysis = InitializeOneAnalysis;
                
                // Region gates are written by the shared regionWriter; tracking regions are given
                // an empty handler on the next line, so nothing is written for them.
                writeRegion = regionWriter.WriteRegionGate;

                writeRegionTracking = (obj, db, pro, message) => { };
                
            }
            catch(Exception ex)
            {
                // The error is reported with the method name before it is thrown again, so callers
                // still see the failure.
                ExceptionMessageEventWrapper(this, methodName, @"Initialize Error", ex);
                throw ex;
            }
        }
        /// <summary>
        /// Wells are visited in row-then-column order, and each one's field counter is set to zero
        /// under the well ID from GetWellID, which takes the column before the row. A well listed
        /// twice just resets the same ID. The time maps and the job counter are cleared so progress
        /// from an earlier run is not counted.
        /// </summary>
        private void InitializeWellInfo()
        {
            foreach (var well in analysisProtocol.AnalysisRangeSetting.AnalysisWells.OrderBy(item => item.Row).ThenBy(item => item.Column))
            {
                var column = well.Column;
                var row = well.Row;
                var fid = featureDB.GetWellID(1, column, row);
                analyzedFieldCountInWell[fid] = 0;
            }
            dateTimeWithWellID.Clear();
            elapsedTimeWithWellID.Clear();
            analyzedJobCount = 0;
        }
        /// <summary>
        /// new List copies the tracking keys, so later changes to trackingParamNameList do not
        /// alter the keys kept from deletion.
        /// </summary>
        private void SetNoDeletedKeyList()
        {
            noDeletedKeyList = new List<string>(trackingParamNameList);
        }
    }
}
