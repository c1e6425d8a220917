/*
 * Runs a three-stage deep-learning analysis on top of the base analysis job. First it runs an
 * image analysis with a stripped copy of the protocol, then it creates training data and trains a
 * model, and finally it runs a second analysis whose gate settings carry the trained parameter
 * file. InitJob builds both protocol copies and merges the response groups' analysis ranges, and
 * StartAnalysis resets the stage flags and starts the first run. The base Started, ProgressChange
 * and Complete events fire for both analyses, so the handlers tell the runs apart by
 * firstAnalysisCompleted. Each stage's completion handler either starts the next stage or ends the
 * whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFData.MetaData;
using System.Windows.Threading;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Stage progress lives in instance fields that StartAnalysis resets, so one instance drives
    /// one first-train-second sequence at a time.
    /// </summary>
    public class DeepImageResponseProvider : AnalysisJobProvider, IDisposable
    {
        
        #region event
        /// <summary>
        /// The overriding events start with empty handlers so this class can call Invoke without a
        /// null check; they are raised only by this class's own handlers, never directly by the
        /// base run.
        /// </summary>
        public override event Action<AnalysisJobProvider, string> Started = (sender, analysisFolder) => { };
        /// <summary>
        /// Raised for all three working stages, so the two counts mean analysis jobs, training-data
        /// jobs or training iterations depending on the stage.
        /// </summary>
        public override event Action<AnalysisJobProvider, int?, int?, string> ProgressChange = (sender, count, maxCount, message) => { };
        /// <summary>
        /// Raised when the sequence ends: after a failed first analysis, failed training-data
        /// creation, failed training, or the finished second analysis.
        /// </summary>
        public override event Action<AnalysisJobProvider, bool, AnalysisJobProvider.Mode, string> Complete = (sender, result, mode, message) => { };
        #endregion

        #region Event for gui

        /// <summary>
        /// Raised only by the measurement-data InitJob overload; the path-based overload calls the
        /// base InitJob directly and skips it.
        /// </summary>
        public event Action<DeepImageResponseProvider, AnalysisProtocol> FirstAnalysisStarting;
        /// <summary>
        /// These four are fed from the base run's events while firstAnalysisCompleted is false.
        /// </summary>
        public event Action<DeepImageResponseProvider, string> FirstAnalysisStarted;
        public event Action<DeepImageResponseProvider, int?, int?, string> FirstAnalysisProgressChanged;
        public event Action<DeepImageResponseProvider, bool, string> FirstAnalysisCompleted;

        /// <summary>
        /// Forwarded from the training-data provider with that provider as the sender.
        /// </summary>
        public event Action<DeepImageResponseTrainDataProvider> CreationDataStarted;
        public event Action<DeepImageResponseTrainDataProvider, int?, int?> CreationDataProgressChanged;
        public event Action<DeepImageResponseTrainDataProvider, string> CreationDataErrorOccured;
        public event Action<DeepImageResponseTrainDataProvider, bool, string> CreationDataComplete;

        /// <summary>
        /// Forwarded from the training provider; TrainComplete carries the full path of the
        /// parameter file.
        /// </summary>
        public event Action<DeepLearningTrainProvider, string> TrainStarted;
        public event Action<DeepLearningTrainProvider, double> TrainProgressChanged;
        public event Action<DeepLearningTrainProvider, int, int, int> TrainProgressInformationChanged;
        public event Action<DeepLearningTrainProvider, string> TrainEstimatedTimeChanged;
        public event Action<DeepLearningTrainProvider, int, float> TrainLossValueChanged;
        public event Action<DeepLearningTrainProvider, bool, string, string> TrainParameterExistChanged;
        public event Action<DeepLearningTrainProvider, string> TrainErrorOccured;
        public event Action<DeepLearningTrainProvider, bool, string> TrainComplete;

        /// <summary>
        /// Raised after training succeeds and before the base job is re-initialised, with the
        /// protocol that already holds the deep gate information.
        /// </summary>
        public event Action<DeepImageResponseProvider, AnalysisProtocol> SecondAnalysisStarting;
        public event Action<DeepImageResponseProvider, string> SecondAnalysisStarted;
        public event Action<DeepImageResponseProvider, int?, int?, string> SecondAnalysisProgressChanged;
        public event Action<DeepImageResponseProvider, bool, string> SecondAnalysisCompleted;

        #endregion
        #region field

        /// <summary>
        /// Suffix the caller passes to StartAnalysis; it names the second analysis and is also
        /// passed to StartTrain.
        /// </summary>
        string secondAnalysisFolderSuffix;

        /// <summary>
        /// Output folder reported by the training-data provider; DeleteTrainData cleans it.
        /// </summary>
        string trainDataFolder;

        /// <summary>
        /// No-op by default; only the logging constructor replaces it.
        /// </summary>
        Action<object, ILogObject> WriteLog = (sender, obj) => { };

        /// <summary>
        /// Taken from the single DeepImageResponse pre-process entry in CopyAndSetAnalysisProtocol.
        /// It supplies the response groups, input channels, training setting and the
        /// delete-train-data flag.
        /// </summary>
        DeepImageResponseSetting deepImageResponseSetting;


        /// <summary>
        /// Both helper providers are created per instance, and the constructor wires their events.
        /// </summary>
        DeepImageResponseTrainDataProvider deepImageResponseTrainDataProvider = new DeepImageResponseTrainDataProvider();

        DeepLearningTrainProvider deepLearningTrainProvider = new DeepLearningTrainProvider();

        /// <summary>
        /// For a caller suffix "Run1", the first analysis runs under "Run1_Train" and the second
        /// under "Run1".
        /// </summary>
        string firstAnalysisFolderSuffix => secondAnalysisFolderSuffix + "_Train";



        /// <summary>
        /// First protocol: a clone with the merged range and no features, gates, post-processing or
        /// pre-processing.
        /// </summary>
        AnalysisProtocol firstAnalysisProtocol;
        /// <summary>
        /// Second protocol: an untouched clone of the caller's protocol; its gates are replaced
        /// once training delivers a parameter file.
        /// </summary>
        AnalysisProtocol secondAnalysisProtocol;

        /// <summary>
        /// Set to true when the first run completes, whatever its result; from then on base events
        /// count as the second analysis.
        /// </summary>
        bool firstAnalysisCompleted = false;

        /// <summary>
        /// Holds the result of training-data creation; Stop uses it together with the other two
        /// flags to pick the stage to stop.
        /// </summary>
        bool trainDataCompleted = false;

        /// <summary>
        /// Holds the training result.
        /// </summary>
        bool trainCompleted = false;
        /// <summary>
        /// Kept so that a failure in training-data creation or training can still report the first
        /// analysis's result, mode and message through Complete.
        /// </summary>
        Tuple<bool, Mode, string> firstAnalysisResult = null;

        /// <summary>
        /// Status written whenever the sequence ends, whether it succeeded or failed.
        /// </summary>
        SoftwareStatus completedSoftwareStatus = SoftwareStatus.DeepLearningAnalysisComplete;


        /// <summary>
        /// True only after the path-based InitJob; once training succeeds, the second run copies it
        /// into DoReleaseProvider.
        /// </summary>
        bool tmpDoReleaseProvider = false;

        #endregion

        #region public method

        /// <summary>
        /// Subscribes to the base class's own events and to both helper providers, so every stage
        /// reports through this class.
        /// </summary>
        public DeepImageResponseProvider() : base()
        {
            // Because this class overrides these events, base.Started names the base class's
            // event; outside subscribers see the overriding one, which these handlers raise.
            base.Started += AnalysisJobProvider_Started;
            base.ProgressChange += AnalysisJobProvider_ProgressChange;
            base.Complete += AnalysisJobProvider_Complete;

            deepImageResponseTrainDataProvider.Started += DeepImageGateTrainDataProvider_Started;
            deepImageResponseTrainDataProvider.ProgressChanged += DeepImageGateTrainDataProvider_ProgressChanged;
            deepImageResponseTrainDataProvider.ErrorOccured += DeepImageGateTrainDataProvider_ErrorOccured;
            deepImageResponseTrainDataProvider.Complete += DeepImageGateTrainDataProvider_Complete;


            deepLearningTrainProvider.Started += DeepLearningTrainProvider_Started;
            deepLearningTrainProvider.ProgressChanged += DeepLearningTrainProvider_ProgressChanged;
            deepLearningTrainProvider.ProgressInformationChanged += DeepLearningTrainProvider_ProgressInformationChanged;
            deepLearningTrainProvider.EstimatedTimeChanged += DeepLearningTrainProvider_EstimatedTimeChanged;
            deepLearningTrainProvider.LossValueChanged += DeepLearningTrainProvider_LossValueChanged;
            deepLearningTrainProvider.ParameterExistChanged += DeepLearningTrainProvider_ParameterExistChanged;
            deepLearningTrainProvider.ErrorOccured += DeepLearningTrainProvider_ErrorOccured;
            deepLearningTrainProvider.Complete += DeepLearningTrainProvider_Complete;
        }

        /// <summary>
        /// Same wiring as the default constructor, plus a log callback.
        /// </summary>
        public DeepImageResponseProvider(Action<object, ILogObject> logAction) : this()
        {
            this.WriteLog = logAction;
        }

        ~DeepImageResponseProvider()
        {
            ProgressChange -= AnalysisJobProvider_ProgressChange;
            Complete -= AnalysisJobProvider_Complete;
        }


        /// <summary>
        /// This dispatcher will be used when second analysis is starting.
        /// </summary>
        public Dispatcher Dispatcher { get; set; } = null;

        /// <summary>
        /// The provider to create deep train data.
        /// </summary>
        public DeepImageResponseTrainDataProvider DeepImageResponseTrainDataProvider { get { return this.deepImageResponseTrainDataProvider; } }

        /// <summary>
        /// The provider to do deep train.
        /// </summary>
        public DeepLearningTrainProvider DeepLearningTrainProvider { get { return this.deepLearningTrainProvider; } }

        /// <summary>
        /// Reads the application-wide status provider on every access.
        /// </summary>
        internal SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>
        /// The Method to init Job,which can set a different Job each time
        /// </summary>
        /// <param name="measurementPath">The measure folder</param>        
        /// <param name="protocolPath">The protocol file path</param>
        /// <param name="initRangeSettting">If the job has AnalysisRange Comaptibility issue, solve it with default analysisRange</param>
        /// <returns></returns>
        public override bool InitJob(string measurementPath, string protocolPath, bool initRangeSettting)
        {
            // Item1 is the success flag, Item2 the measurement data and Item3 the protocol read
            // from the path.
            var ret = InitJobBase(measurementPath, protocolPath, initRangeSettting);
            if (!ret.Item1)
            {
                return false;
            }

            // Without a pre-process list there can be no DeepImageResponse setting, so
            // initialisation fails here before any cloning.
            if (ret.Item3.PreProcessList == null)
            {
                return false;
            }

            var convertResult = CopyAndSetAnalysisProtocol(
                                    protocol: ret.Item3,
                                    block: ret.Item2.MeasurementBlock);

            // The context text and the exception message are logged together, and the init fails.
            if (convertResult.Item1 != null)
            {
                Logger.Write(this, new TraceLog(convertResult.Item2 + ":" + convertResult.Item1.Message));
                return false;
            }

            // Calls the base implementation directly, so FirstAnalysisStarting is not raised and
            // fast mode is forced on.
            var result = base.InitJob(ret.Item2, firstAnalysisProtocol, true);
            // Set only after the base init, so the flag is carried over to the second run.
            tmpDoReleaseProvider = true;

            return result;
        }
        /// <summary>
        /// The method to init Job, this methods is following the old way to init Job,Which will do first and then do second.
        /// </summary>
        /// <param name="measurementData">Measurement to do analysis.</param>
        /// <param name="protocol">The settings to do the analysis.</param>
        /// <param name="isFastAnalysisMode">If use the fast mode to do the analysis, which can improve the speed but increase the Memory.</param>
        /// <returns>bool represents whether init successfully</returns>
        public override bool InitJob(MeasurementDataProvider measurementData, AnalysisProtocol protocol, bool isFastAnalysisMode = true)
        {
            // This overload never asks for provider release in the second run, so the flag is
            // cleared even if an earlier path-based init set it.
            tmpDoReleaseProvider = false;
            var ret = CopyAndSetAnalysisProtocol(
                                    protocol: protocol,
                                    block: measurementData.MeasurementBlock);

            if (ret.Item1 != null)
            {
                Logger.Write(this, new TraceLog(ret.Item1.Message));
                return false;
            }


            // The GUI receives the stripped first-run protocol before the base job is initialised
            // with it.
            FirstAnalysisStarting?.Invoke(this, firstAnalysisProtocol);
            return base.InitJob(measurementData, firstAnalysisProtocol, isFastAnalysisMode);
        }

        /// <summary>
        /// To make two Protocol work well, it's not a very clear way.
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="block"></param>
        /// <returns></returns>
        private Tuple<Exception, string> CopyAndSetAnalysisProtocol(AnalysisProtocol protocol, MeasurementBlock block)
        {
            // Any exception is returned as (exception, "DeepImageResponse Convert Error"), and
            // success returns (null, null). On failure deepImageResponseSetting may already hold
            // the new setting while both protocol fields keep their earlier values.
            try
            {
                AnalysisProtocol protocol1 = protocol.Clone() as AnalysisProtocol;
                // Single throws when there are zero or several DeepImageResponse entries, which
                // ends up in the catch below.
                deepImageResponseSetting = protocol1.PreProcessList.Where(pre => pre.ProcessType == PreProcessType.DeepImageResponse).Single().DeepImageResponseSetting;
                var analysisRangeSettingList = deepImageResponseSetting.ResponseGroupList.Select(group => group.AnalysisRangeSetting).ToList();
                // The first run must cover every group's wells, time points and fields, so the
                // groups' ranges are combined into one.
                var mergedAnalysisRangeSetting = MergeAnalysisRangeSetting(analysisRangeSettingList, block);
                protocol1.AnalysisRangeSetting = mergedAnalysisRangeSetting;

                // Features and gates are emptied but the rest of the imaging protocol stays, so
                // the first run keeps its objects and channels but computes no features, gates or
                // post-processing.
                foreach (var feature in protocol1.ImagingAnalysisProtocol.FeatureSettingList)
                {
                    feature.FeatureInfoList.Clear();
                    feature.ExpressionFeatureInfoList.Clear();
                }
                foreach (var gate in protocol1.ImagingAnalysisProtocol.GateSettingList)
                {
                    gate.GateInfoList.Clear();
                }
                protocol1.PostProcessList.Clear();
                // The first-run protocol no longer carries the DeepImageResponse entry itself.
                protocol1.PreProcessList = null;

                firstAnalysisProtocol = protocol1;

                // Cloned from the caller's protocol, not from protocol1, so it keeps features,
                // post-processing and the caller's own range.
                secondAnalysisProtocol = protocol.Clone() as AnalysisProtocol;
            }
            catch (Exception ex)
            {
                return new Tuple<Exception, string>(ex, "DeepImageResponse Convert Error");
            }
            return new Tuple<Exception, string>(null, null);
        }
        /// <summary>
        /// The method will merge all same part and union different part.
        /// </summary>
        /// <param name="AnalysisRangeSettings"></param>
        /// <param name="block"></param>
        /// <returns></returns>
        private AnalysisRangeSetting MergeAnalysisRangeSetting(List<AnalysisRangeSetting> AnalysisRangeSettings, MeasurementBlock block)
        {
            // The first group's range is cloned, so the caller's settings stay untouched, and each
            // later group is folded into it. With three groups, groups 2 and 3 are merged into the
            // clone of group 1. An empty list makes First throw.
            AnalysisRangeSetting first = AnalysisRangeSettings.First().Clone() as AnalysisRangeSetting;
            for (int i = 1; i < AnalysisRangeSettings.Count; i++)
            {
                var newAnalysisRange = AnalysisRangeSettings[i];
                MergeAnalysisRangeSettingBase(first, newAnalysisRange, block);
            }

            return first;
        }

        /// <summary>
        /// Wells, time points and fields are widened or narrowed; the z-stack step throws unless
        /// both settings agree.
        /// </summary>
        private void MergeAnalysisRangeSettingBase(AnalysisRangeSetting main, AnalysisRangeSetting sub, MeasurementBlock block)
        {
            MergeAnalysisWells(main.AnalysisWells, sub.AnalysisWells);
            MergeAnalysisTimePoint(main.AnalysisTimePoints, sub.AnalysisTimePoints, block);
            MergeAnalysisFields(main.AnalysisFields, sub.AnalysisFields, block);
            MergeAnalysisZStack(main.AnalysisZStack, sub.AnalysisZStack);
        }

        /// <summary>
        /// Both All is accepted, and so are two Range settings with the same step, min and max. For
        /// example, Range 0 to 10 with step 2 against step 1 throws, and so does mixing All with
        /// Range.
        /// </summary>
        private static void MergeAnalysisZStack(AnalysisZStack main, AnalysisZStack sub)
        {
            if (main.ZStackTarget == ZStackTargetType.All && sub.ZStackTarget == ZStackTargetType.All)
            {
                return;
            }
            else
                if (main.ZStackTarget == ZStackTargetType.Range && sub.ZStackTarget == ZStackTargetType.Range)
            {
                if (main.Step == sub.Step && main.ZStackRange.Min == sub.ZStackRange.Min && main.ZStackRange.Max == sub.ZStackRange.Max)
                {
                    return;
                }
                else
                {
                    throw new Exception("There is a error in Response Group Zstack Setting");
                }
            }
            else
            {
                throw new Exception("There is a error in Response Group Zstack Setting");
            }
        }

        /// <summary>
        /// Both All leaves main unchanged. Otherwise both sides are expanded to explicit ignored
        /// fields and intersected, so a field stays ignored only if both groups ignore it.
        /// </summary>
        private static void MergeAnalysisFields(AnalysisFields main, AnalysisFields sub, MeasurementBlock block)
        {
            if (main.FieldTarget == FieldTargetType.All && sub.FieldTarget == FieldTargetType.All)
            {
                return;
            }
            else
            {
                AnalysisFields mainFields = ConvertAnalysisFields(main, block);
                AnalysisFields subFields = ConvertAnalysisFields(sub, block);
                var fieldsAfterMerge = MergeAnalysisFieldsBase(mainFields, subFields);
                // The per-well rule is dropped because the expanded list already holds those
                // fields explicitly.
                main.Clear();
                main.SameIgnoreFields = new HashSet<int>();
                foreach (var item in fieldsAfterMerge)
                {
                    main.Add(item);
                }

            }
        }

        /// <summary>
        /// Copies the explicit ignored fields, then adds one IgnoreField per well of the block for
        /// each number in SameIgnoreFields, skipping any that Contains already finds. With 2 wells
        /// and SameIgnoreFields {3}, it adds field 3 for both wells.
        /// </summary>
        private static AnalysisFields ConvertAnalysisFields(AnalysisFields analysisFields, MeasurementBlock block)
        {
            var ignoreFields = new AnalysisFields();
            foreach (var item in analysisFields)
            {
                ignoreFields.Add(item.Clone() as IgnoreField);
            }

            foreach (var well in block.WellList)
            {
                foreach (var number in analysisFields.SameIgnoreFields)
                {
                    var field = new IgnoreField { Column = well.Well.Column, Row = well.Well.Row, Number = number };
                    if (!ignoreFields.Contains(field))
                    {
                        ignoreFields.Add(field);
                    }
                }
            }
            return ignoreFields;
        }

        /// <summary>
        /// Keeps only main's entries that sub also ignores and sorts the result. The returned
        /// sequence is main itself.
        /// </summary>
        private static IEnumerable<IgnoreField> MergeAnalysisFieldsBase(AnalysisFields main, AnalysisFields sub)
        {
            // For example, main {A1 field 1, A1 field 2} against sub {A1 field 2} leaves {A1 field
            // 2}; Sort then uses IgnoreField's own ordering.
            main.RemoveAll(field => !sub.Contains(field));
            main.Sort();
            return main;
        }
        /// <summary>
        /// Union the two to make the selection is within the range.
        /// </summary>
        /// <param name="main"></param>
        /// <param name="sub"></param>
        /// <param name="block"></param>
        private static void MergeAnalysisTimePoint(AnalysisTimePoints main, AnalysisTimePoints sub, MeasurementBlock block)
        {
            // If either side takes all time points, the merged range does too.
            if (main.TimePointTarget == TimePointTargetType.All ||
                sub.TimePointTarget == TimePointTargetType.All)
            {
                main.TimePointTarget = TimePointTargetType.All;
                return;
            }

            // Measurement has an index begin 0.
            var minIndex = block.TMin;
            var maxIndex = block.TMax;

            // Both selections are resolved against the block's time index range before they are
            // unioned.
            var mainTimePoints = main.GetTimePointList(minIndex, maxIndex);
            var subTimePoints = sub.GetTimePointList(minIndex, maxIndex);

            var set = new HashSet<int>();
            foreach (var point in mainTimePoints)
            {
                set.Add(point);
            }
            foreach (var point in subTimePoints)
            {
                set.Add(point);
            }
            // For example, main {0, 2} and sub {2, 5} become the ordered selection [0, 2, 5].
            var timePoints = set.OrderBy(t => t).ToList();

            // To avoid the empty selection, have to use normal or specifiled selections.
            main.TimePointTarget = TimePointTargetType.Selection;
            main.SelectionTimePoint = timePoints;
            // Step 1 because the selection already lists every wanted index explicitly.
            main.Step = 1;
        }
        /// <summary>
        /// Because the Channel are same, so for analysis setting wells, should union the analysis well, to keep the first is analysis and second is not in analysis.
        /// </summary>
        /// <param name="main">The first analysisWells will clone to this</param>
        /// <param name="sub">the second one</param>
        private static void MergeAnalysisWells(AnalysisWells main, AnalysisWells sub)
        {
            // Indexes main's wells by Number; a duplicate number in main makes Add throw.
            var firsts = new Dictionary<int, AnalysisWell>();
            foreach (var item in main)
            {
                firsts.Add(item.Number, item);
            }

            // Every well that sub analyses switches on the well with the same number in main. Sub
            // wells whose number is not in main are skipped, and main wells are never switched
            // off.
            var tmp = sub.Where(well => well.IsAnalysis);
            if (tmp != null)
            {
                foreach (var item in tmp)
                {
                    if (firsts.ContainsKey(item.Number))
                    {
                        firsts[item.Number].IsAnalysis = true;
                    }
                }
            }
        }

        /// <summary>
        /// For the object and protocol, save the pathc of parameter file.
        /// </summary>
        /// <param name="filePath"></param>
        private void AttachDeepLearningParameterToSecondAnalysisProtocol(string filePath)
        {
            // Validates the file format and reads its header. The exception is not caught here or
            // in DeepLearningTrainProvider_Complete, so it leaves that handler.
            if (!DeepParameterBinary.ValidationParameter(filePath, DeepImageParameter.StructureTypeParameter, out var info))
            {
                throw new Exception("It is a parameter file of an invalid format.");
            }

            // Every gate of the second protocol is emptied, and only the setting that targets the
            // first object link's node gets the deep gates.
            foreach (var gate in secondAnalysisProtocol.ImagingAnalysisProtocol.GateSettingList)
            {
                gate.GateInfoList.Clear();
            }

            string parentNode = secondAnalysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList
                                                      .First().Name;
            secondAnalysisProtocol.ImagingAnalysisProtocol.GateSettingList
                                  .SingleOrDefault(item => item.TargetNode == parentNode).GateInfoList =
                                                  CreateGateInfoList(filePath, info, parentNode);
        }

        /// <summary>
        /// Builds one GateInfo per response group, all sharing one new graph name. Only the first
        /// carries the model parameter; for groups [Pos, Neg], just Pos holds it.
        /// </summary>
        private List<GateInfo> CreateGateInfoList(string filePath, DeepParameterBinary.HeaderInformation info, string parentNode)
        {
            List<GateInfo> result = new List<GateInfo>();
            // The name is generated against an empty set of existing names.
            var graphName = AnalysisProtocolNameManager.GetNewName(AnalysisProtocolNameManager.GraphNamePrefix, new HashSet<string>(), false);

            int index = 0;//The first one is use to save Model Parater.
            foreach (var group in deepImageResponseSetting.ResponseGroupList)
            {
                var gateInfo = new GateInfo
                {
                    Name = group.Name,
                    Caption = group.Caption,
                    Color = group.Color,
                    GraphName = graphName,
                    ParentNode = parentNode,
                    GateAnalysis = GateAnalysisType.DeepImageResponse,
                };

                if (index == 0)
                {
                    gateInfo.GateParamter = CreateDeepImageParameter(filePath, info);
                }
                result.Add(gateInfo);
                index++;
            }
            return result;
        }

        /// <summary>
        /// Copies the header's version and type, the file's binary content and the input channels.
        /// It then adds one class per response group, labelled by position: groups [Pos, Neg]
        /// become labels 0 and 1.
        /// </summary>
        private DeepImageParameter CreateDeepImageParameter(string filePath, DeepParameterBinary.HeaderInformation info)
        {
            DeepImageParameter parameter = new DeepImageParameter();
            parameter.StructVersion = info.StructureVersion.ToString();
            parameter.StructureType = info.StructureType;
            parameter.DeepImageParameterBinary = DeepParameterBinary.GetDeepParameterBinary(filePath);
            parameter.InputChannelList = deepImageResponseSetting.InputChannelList;
            parameter.DeepImageClassList = new DeepImageClassList();

            int index = 0;
            foreach (var group in deepImageResponseSetting.ResponseGroupList)
            {
                var deepClass = new DeepImageClass
                {
                    Name = group.Name,
                    Caption = group.Caption,
                    Label = index,
                    IsValid = true
                };
                parameter.DeepImageClassList.Add(deepClass);

                index++;
            }
            return parameter;
        }

        /// <summary>
        /// will start the 3 step( first analysis, train, second analysis ), and all the other
        /// Method or property will return as the step process.
        /// Please cover the error as your_self.
        /// </summary>
        /// <param name="analysisFolderSuffix"></param>
        public override void StartAnalysis(string analysisFolderSuffix)
        {
            // Clearing the flags makes a reused instance route base events to the first analysis
            // again.
            firstAnalysisCompleted = false;
            trainDataCompleted = false;
            trainCompleted = false;

            StatusProvider.Status = SoftwareStatus.DeepLearningAnalysis;
            secondAnalysisFolderSuffix = analysisFolderSuffix;
            // The base run starts with the derived first-run suffix; the caller's suffix is kept
            // for the second run.
            base.StartAnalysis(firstAnalysisFolderSuffix);
        }

        /// <summary>
        /// The method have no use in this provider.
        /// </summary>
        /// <param name="analysisFolderName"></param>
        /// <param name="simpleAnalysis"></param>
        /// <param name="oneFieldCompletedEvent"></param>
        public override void StartPreviewAnalysis(string analysisFolderName, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // Preview is not supported, and any call throws.
            throw new NotImplementedException("DeepImageResponse doesn't have the preview method.");
        }

        /// <summary>
        /// According the step to stop it.
        /// In the second analysis, it's not safe. Just don't do this in second analysis.
        /// </summary>
        public override void Stop()
        {
            // The stage is read from the flags. During training-data creation that provider is
            // stopped; during training the training provider is stopped; otherwise the first or
            // second analysis is stopped through the base class.
            if (firstAnalysisCompleted && !trainDataCompleted && !trainCompleted)
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "TrainDataStop" });
                deepImageResponseTrainDataProvider.Stop();
            }
            else
            if (firstAnalysisCompleted && trainDataCompleted && !trainCompleted)
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "TrainStop" });
                deepLearningTrainProvider.Stop(false);
            }
            else
            {
                if (!firstAnalysisCompleted)
                {
                    Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "FirstAnalysisStop" });
                }
                else
                {
                    Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "SecondAnalysisStop" });
                }

                base.Stop();
            }
        }
        #endregion
        #region private method

        /// <summary>
        /// Only the first run's start is passed on as this class's Started, so outside subscribers
        /// see one Started carrying the first analysis folder.
        /// </summary>
        private void AnalysisJobProvider_Started(AnalysisJobProvider arg1, string arg2)
        {
            if (!firstAnalysisCompleted)
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "FirstAnalysisStart" });
                FirstAnalysisStarted?.Invoke(this, arg2);
                Started.Invoke(this, arg2);
            }
            else
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "SecondAnalysisStart" });
                SecondAnalysisStarted?.Invoke(this, arg2);
            }
        }

        /// <summary>
        /// Each base progress report goes to the stage-specific event and also to the overall
        /// ProgressChange.
        /// </summary>
        private void AnalysisJobProvider_ProgressChange(AnalysisJobProvider arg1, int? job, int? totalJob, string meg)
        {
            if (!firstAnalysisCompleted)
            {
                FirstAnalysisProgressChanged?.Invoke(this, job, totalJob, meg);
            }
            else
            {
                SecondAnalysisProgressChanged?.Invoke(this, job, totalJob, meg);

            }

            ProgressChange.Invoke(this, job, totalJob, meg);
        }



        /// <summary>
        /// Ends the first run or the second. After a first run, success starts training-data
        /// creation and failure ends the sequence. After the second run, the train data is cleaned
        /// and Complete reports Mode.Normal whatever mode the base run reported.
        /// </summary>
        private void AnalysisJobProvider_Complete(AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string msg)
        {
            if (!firstAnalysisCompleted)
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "FirstAnalysisCompleted" });
                // Set before FirstAnalysisCompleted handlers and the next stage run, so any base
                // event raised later is routed as the second analysis.
                firstAnalysisCompleted = true;
                firstAnalysisResult = new Tuple<bool, AnalysisJobProvider.Mode, string>(result, mode, msg);

                FirstAnalysisCompleted?.Invoke(this, result, "FirstAnalysis:" + msg);
                if (result)
                {
                    StartCreateTrainData();
                }
                else
                {
                    StatusProvider.Status = completedSoftwareStatus;
                    Complete.Invoke(this, result, Mode.Normal, msg);
                }
            }
            else
            {
                Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "SecondAnalysisCompleted" });
                StatusProvider.Status = completedSoftwareStatus;
                SecondAnalysisCompleted?.Invoke(this, result, "SecondAnalysis:" + msg);

                // The status and the second-analysis event come before cleanup, and the overall
                // Complete comes last.
                DeleteTrainData();
                Complete.Invoke(this, result, Mode.Normal, msg);
            }
        }
        /// <summary>
        /// Feeds the training-data provider the first-run protocol, the measurement folders, the
        /// current user and the measurement's metadata, block and region database. The first run's
        /// output sits under the folder named with firstAnalysisFolderSuffix.
        /// </summary>
        private void StartCreateTrainData()
        {
            deepImageResponseTrainDataProvider.Initialize(
                analysisProtocol: firstAnalysisProtocol,
                setting: deepImageResponseSetting,
                pfAnalysisFolder: MeasurementData.Folders.PFAnalysis,
                analysisFolder: MeasurementData.AnalysisData.AnalysisFolder,
                firstAnalysisFolderSuffix: firstAnalysisFolderSuffix,
                pfTrainFolder: MeasurementData.Folders.PFTrain,
                userName: AccountProvider.Account.UserName,
                data: MeasurementData,
                metaData: MeasurementData.Source,
                exMetaData: MeasurementData.ExSource,
                block: MeasurementData.MeasurementBlock,
                regionDB: MeasurementData.AnalysisData.RegionDB);

            deepImageResponseTrainDataProvider.Start();
        }

        private void DeepImageGateTrainDataProvider_Started(DeepImageResponseTrainDataProvider provider)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "TrainDataStart" });
            CreationDataStarted?.Invoke(provider);
        }

        private void DeepImageGateTrainDataProvider_ProgressChanged(DeepImageResponseTrainDataProvider provider, int? completedJob, int? totalJob)
        {
            // The counts appear only when both are known; otherwise the log text is a single
            // space.
            var str = (completedJob != null && totalJob != null) ?
                "completedJob=" + completedJob.ToString() + ",totalJob=" + totalJob.ToString() : " ";
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = str });

            CreationDataProgressChanged?.Invoke(provider, completedJob, totalJob);
            // The overall progress reuses the training-data job counts.
            ProgressChange.Invoke(this, completedJob, totalJob, "Creating Train Data Now");

        }

        /// <summary>
        /// Logs the error as a handled alarm and forwards it; this handler changes neither the
        /// status nor raises Complete.
        /// </summary>
        private void DeepImageGateTrainDataProvider_ErrorOccured(DeepImageResponseTrainDataProvider provider, string msg)
        {
            Exception ex = new Exception("DeepImageResponse - Create Training Data Error:" + msg);
            HandledException logObj = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_DEEP_IMAGE_RESPONSE_ERROR, ex);
            Logger.Write(this, logObj);
            CreationDataErrorOccured?.Invoke(provider, msg);
        }

        /// <summary>
        /// Stores the result and the output folder first, because both the next stage and
        /// DeleteTrainData read them.
        /// </summary>
        private void DeepImageGateTrainDataProvider_Complete(DeepImageResponseTrainDataProvider provider, bool result, string outputFolder, byte[] imageContent, byte[] objectSizeContent)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "TrainDataCompleted" });

            trainDataCompleted = result;
            trainDataFolder = outputFolder;
            CreationDataComplete?.Invoke(provider, result, outputFolder);

            if (result)
            {
                StartDeepTrain(outputFolder, imageContent, objectSizeContent);
            }
            else
            {
                DeleteTrainData();
                StatusProvider.Status = completedSoftwareStatus;
                // A failure here still reports the stored first-analysis result, mode and message.
                Complete.Invoke(this, firstAnalysisResult.Item1, firstAnalysisResult.Item2, firstAnalysisResult.Item3);
            }
        }

        /// <summary>
        /// The training protocol is built from the current user and the stored training setting,
        /// and the job is initialised on the training-data folder before StartTrain.
        /// </summary>
        private void StartDeepTrain(string outputFolder, byte[] imageContent, byte[] objectSizeContent)
        {
            AnalysisProtocol protocol = ProtocolProvider.GetDeepLearningTrainProtocol(
                AppProvider.Current.AccountProvider.Account.UserName, deepImageResponseSetting.DeepLearningTrainSetting);
            deepLearningTrainProvider.InitJob(outputFolder, protocol);
            deepLearningTrainProvider.StartTrain(secondAnalysisFolderSuffix);
        }

        private void DeepLearningTrainProvider_Started(AnalysisJobProvider sender, string trainResultFolder)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "TrainStarted" });
            TrainStarted?.Invoke(sender as DeepLearningTrainProvider, trainResultFolder);
        }

        private void DeepLearningTrainProvider_ProgressChanged(DeepLearningTrainProvider sender, double progress)
        {
            TrainProgressChanged?.Invoke(sender, progress);
        }

        private void DeepLearningTrainProvider_ProgressInformationChanged(DeepLearningTrainProvider sender, int currentIter, int totalIter, int epoch)
        {
            string str = "currentIter=" + currentIter.ToString() + ",totalIter=" + totalIter.ToString() + ",Epoch=" + epoch.ToString();
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = str });
            TrainProgressInformationChanged?.Invoke(sender, currentIter, totalIter, epoch);
            // The overall progress reports training iterations as the counts.
            ProgressChange.Invoke(this, currentIter, totalIter, "Training now");
        }

        private void DeepLearningTrainProvider_EstimatedTimeChanged(DeepLearningTrainProvider sender, string estimatedTime)
        {
            TrainEstimatedTimeChanged?.Invoke(sender, estimatedTime);
        }

        private void DeepLearningTrainProvider_LossValueChanged(DeepLearningTrainProvider sender, int iter, float loss)
        {
            TrainLossValueChanged?.Invoke(sender, iter, loss);
        }

        private void DeepLearningTrainProvider_ParameterExistChanged(DeepLearningTrainProvider sender, bool exist, string name, string fullpath)
        {
            TrainParameterExistChanged?.Invoke(sender, exist, name, fullpath);
        }

        /// <summary>
        /// Logs the error, forwards it and sets the end status, but does not raise Complete.
        /// </summary>
        private void DeepLearningTrainProvider_ErrorOccured(DeepLearningTrainProvider sender, string msg)
        {
            Exception ex = new Exception("DeepImageResponse - Training Error:" + msg);
            HandledException logObj = (HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_DEEP_IMAGE_RESPONSE_ERROR, ex);
            Logger.Write(this, logObj);
            TrainErrorOccured?.Invoke(sender, msg);
            StatusProvider.Status = completedSoftwareStatus;
        }

        /// <summary>
        /// On success the trained parameter is attached, the base job is re-initialised with the
        /// second protocol and the second analysis is started. On failure the train data is cleaned
        /// and the stored first-analysis result is reported.
        /// </summary>
        private void DeepLearningTrainProvider_Complete(AnalysisJobProvider arg1, bool trainResult, AnalysisJobProvider.Mode mode, string parameter_full_path)
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = MethodInfo.GetCurrentMethod().Name, Information = "TrainCompleted" });

            trainCompleted = trainResult;
            TrainComplete?.Invoke(arg1 as DeepLearningTrainProvider, trainResult, parameter_full_path);

            if (trainResult)
            {
                AttachDeepLearningParameterToSecondAnalysisProtocol(parameter_full_path);
                SecondAnalysisStarting?.Invoke(this, secondAnalysisProtocol);
                // Reuses the MeasurementData from the first initialisation, with fast mode off.
                base.InitJob(MeasurementData, secondAnalysisProtocol, false);
                if (tmpDoReleaseProvider)
                {
                    DoReleaseProvider = true;
                }

                // With a Dispatcher set, Invoke runs the start on that dispatcher's thread and
                // waits for it; otherwise the second run starts on the calling thread.
                if (this.Dispatcher != null)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        base.StartAnalysis(secondAnalysisFolderSuffix);
                    }));
                }
                else
                {
                    base.StartAnalysis(secondAnalysisFolderSuffix);
                    
                }
                
            }
            else
            {
                DeleteTrainData();
                StatusProvider.Status = completedSoftwareStatus;
                Complete.Invoke(this, firstAnalysisResult.Item1, firstAnalysisResult.Item2, firstAnalysisResult.Item3);
            }
        }

        /// <summary>
        /// Runs only when the setting asks for it. After a 100 ms pause it deletes every
        /// subdirectory of the train-data folder except the train-result folder, then every file
        /// directly inside it, so the trained result survives.
        /// </summary>
        private void DeleteTrainData()
        {
            if (deepImageResponseSetting.DeleteTrainData)
            {
                Thread.Sleep(100);
                DirectoryInfo dir = new DirectoryInfo(trainDataFolder);
                foreach (var sub in dir.GetDirectories())
                {
                    if (sub.Name != DeepLearningTrainParameter.Train_Result_Folder_Name)
                    {
                        Directory.Delete(sub.FullName, true);
                    }

                }
                foreach (var file in dir.GetFiles())
                {
                    File.Delete(file.FullName);
                }
            }
        }


        /// <summary>
        /// Detaches every handler the constructor attached, from the base events and from both
        /// helper providers.
        /// </summary>
        public void Dispose()
        {
            base.Started -= AnalysisJobProvider_Started;
            base.ProgressChange -= AnalysisJobProvider_ProgressChange;
            base.Complete -= AnalysisJobProvider_Complete;

            deepImageResponseTrainDataProvider.Started -= DeepImageGateTrainDataProvider_Started;
            deepImageResponseTrainDataProvider.ProgressChanged -= DeepImageGateTrainDataProvider_ProgressChanged;
            deepImageResponseTrainDataProvider.ErrorOccured -= DeepImageGateTrainDataProvider_ErrorOccured;
            deepImageResponseTrainDataProvider.Complete -= DeepImageGateTrainDataProvider_Complete;


            deepLearningTrainProvider.Started -= DeepLearningTrainProvider_Started;
            deepLearningTrainProvider.ProgressChanged -= DeepLearningTrainProvider_ProgressChanged;
            deepLearningTrainProvider.ProgressInformationChanged -= DeepLearningTrainProvider_ProgressInformationChanged;
            deepLearningTrainProvider.EstimatedTimeChanged -= DeepLearningTrainProvider_EstimatedTimeChanged;
            deepLearningTrainProvider.LossValueChanged -= DeepLearningTrainProvider_LossValueChanged;
            deepLearningTrainProvider.ParameterExistChanged -= DeepLearningTrainProvider_ParameterExistChanged;
            deepLearningTrainProvider.ErrorOccured -= DeepLearningTrainProvider_ErrorOccured;
            deepLearningTrainProvider.Complete -= DeepLearningTrainProvider_Complete;
        }
        #endregion
    }
}
