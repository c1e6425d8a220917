/*
 * Produces threshold training data in two stages: a DeepImageResponseTrainDataController first
 * generates response training data, and on success a DeepImageThresholdAnnotationController
 * relabels that data's annotations into one two-way split per boundary between neighbouring
 * groups. Initialize derives the response groups and label maps from either dose amounts or time
 * points and wires both child controllers' events. Start launches only the response stage, and its
 * Completed handler starts the annotation stage on the folder it returns. Errors and progress from
 * either stage are forwarded as this controller's own events, and Completed comes from whichever
 * stage ends the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class DeepImageThresholdTrainDataController : IDisposable
    {
        /// <summary>
        /// Both children are replaced on each Initialize; the annotation child stays null when the
        /// group setup fails.
        /// </summary>
        private DeepImageResponseTrainDataController controllerResponse;
        private DeepImageThresholdAnnotationController controllerAnnotation;
        /// <summary>
        /// True only after the response stage completed successfully; Stop uses it to choose which
        /// child to cancel.
        /// </summary>
        private bool isResponseFinished = false;

        public event Action<DeepImageThresholdTrainDataController> Started = (sender) => { };
        public event Action<DeepImageThresholdTrainDataController, int?, int?> ProgressChanged = (sender, completedJob, totalJob) => { };
        public event Action<DeepImageThresholdTrainDataController, string> ErrorOccured = (sender, msg) => { };
        public event Action<DeepImageThresholdTrainDataController, bool, string, Dictionary<string, string>> Completed = (sender, result, trainDataFolder, folderDiscriptionDic) => { };

        //---------------------------------
        // ctor/dtor
        //---------------------------------
        public DeepImageThresholdTrainDataController()
        {
        }

        ~DeepImageThresholdTrainDataController()
        {
            this.DisposeController();
        }

        //---------------------------------
        // method
        //---------------------------------
        public void Initialize(
              AnalysisProtocol analysisProtocol,
              ExperimentInfo experimetInfo,
              string pfAnalysisFolder,
              string analysisFolder,
              string firstAnalysisFolderSuffix,
              string pfTrainFolder,
              string userName,
              List<Tuple<AnalysisChannel, ChannelViewSetting>> viewChSettingList,
              MeasurementBlock block,
              MeasurementMetaData metaData,
              ExMeasurementMetaData exMetaData,
              RegionDB regionDB,
              Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>> getImage,
              Func<MeasurementBlock, ChannelSetting, int, int, int?, int?, int?, int?, string, int, List<ImageInfo>> getImageInfoListFromMeasurementBlock,
              Func<MeasurementBlock, int> getMinimumBinning,
              Func<MeasurementBlock, double> getPixelSizePerMicro

        )
        {
            isResponseFinished = false;

            // Earlier children are unsubscribed and released first, so their events no longer
            // reach this instance.
            DisposeController();
            controllerResponse = new DeepImageResponseTrainDataController();
            controllerResponse.ErrorOccured += ControllerResponse_ErrorOccured;
            controllerResponse.ProgressChanged += ControllerResponse_ProgressChanged;
            controllerResponse.Completed += ControllerResponse_Completed;

            // Single requires exactly one valid DeepImageThreshold preprocess; zero or several
            // throw before any further setup.
            var preProcess = analysisProtocol.PreProcessList.Single(p => (p.IsValid && p.ProcessType == PreProcessType.DeepImageThreshold));

            string msg = "";
            var initItem = GetInitItem(preProcess.DeepImageThresholdSetting, analysisProtocol.AnalysisRangeSetting, experimetInfo, block, out msg);
            // On a null result the message is passed to the response controller, which is left
            // uninitialized, and no annotation controller is created.
            if (initItem == null)
            {
                controllerResponse.InitErrorMessage = msg;
                return;
            }

            // Item1 is the response setting with one group per dose or per time point; Item2, the
            // label maps, goes to the annotation controller below.
            controllerResponse.Initialize(analysisProtocol, initItem.Item1, pfAnalysisFolder, analysisFolder, firstAnalysisFolderSuffix, pfTrainFolder, userName, viewChSettingList, block, metaData, exMetaData, regionDB, getImage, getImageInfoListFromMeasurementBlock, getMinimumBinning, getPixelSizePerMicro);

            controllerAnnotation = new DeepImageThresholdAnnotationController();
            controllerAnnotation.Initialize(initItem.Item2, pfAnalysisFolder, analysisFolder, pfTrainFolder, userName);
            controllerAnnotation.ErrorOccured += ControllerAnnotation_ErrorOccured;
            controllerAnnotation.ProgressChanged += ControllerAnnotation_ProgressChanged;
            controllerAnnotation.Completed += ControllerAnnotation_Completed;
        }

        public void Start()
        {
            // Only the response stage starts here; the annotation stage starts from
            // ControllerResponse_Completed.
            controllerResponse.Start();
            Started(this);
        }

        public void Stop()
        {
            // Before the response stage succeeds, cancellation goes to it; after that, the
            // annotation stage is the one running.
            if (!isResponseFinished)
            {
                controllerResponse.Stop();
            }
            else
            {
                controllerAnnotation.Stop();
            }
        }

        /// <summary>
        /// Called from Initialize, Dispose and the finalizer; the annotation controller gets no
        /// Dispose call and is only detached and dropped.
        /// </summary>
        private void DisposeController()
        {
            if (controllerResponse != null)
            {
                controllerResponse.ErrorOccured -= ControllerResponse_ErrorOccured;
                controllerResponse.ProgressChanged -= ControllerResponse_ProgressChanged;
                controllerResponse.Completed -= ControllerResponse_Completed;
                controllerResponse.Dispose();
                controllerResponse = null;
            }
            if (controllerAnnotation != null)
            {
                controllerAnnotation.ErrorOccured -= ControllerAnnotation_ErrorOccured;
                controllerAnnotation.ProgressChanged -= ControllerAnnotation_ProgressChanged;
                controllerAnnotation.Completed -= ControllerAnnotation_Completed;
                controllerAnnotation = null;
            }
        }

        private void ControllerResponse_ErrorOccured(string meg)
        {
            this.ErrorOccured(this, meg);
        }

        private void ControllerResponse_ProgressChanged(int conpletedJob, int totalJob)
        {
            this.ProgressChanged(this, conpletedJob, totalJob);
        }

        /// <summary>
        /// The image and object-size byte arrays are not used. A failed response stage ends the
        /// chain with a null description map; success hands trainDataFolder to the annotation
        /// stage, which writes its numbered folders beneath it.
        /// </summary>
        private void ControllerResponse_Completed(bool result, string trainDataFolder, byte[] imageContent, byte[] objectSizeContent)
        {
            isResponseFinished = result;
            if (!result)
            {
                this.Completed(this, result, trainDataFolder, null);

            }
            else
            {
                controllerAnnotation.Start(trainDataFolder);
            }
        }

        private void ControllerAnnotation_ErrorOccured(DeepImageThresholdAnnotationController sender, string meg)
        {
            this.ErrorOccured(this, meg);
        }

        private void ControllerAnnotation_ProgressChanged(DeepImageThresholdAnnotationController sender, int? conpletedJob, int? totalJob)
        {
            this.ProgressChanged(this, conpletedJob, totalJob);
        }

        private void ControllerAnnotation_Completed(DeepImageThresholdAnnotationController sender, bool result, string trainDataFolder, Dictionary<string, string> folderDiscriptionDic)
        {
            this.Completed(this, result, trainDataFolder, folderDiscriptionDic);
        }

        //---------------------------------
        // private
        //---------------------------------
        private static Tuple<DeepImageResponseSetting, List<Tuple<string, Dictionary<int, int>>>> GetInitItem(DeepImageThresholdSetting setting, AnalysisRangeSetting rangeSetting, ExperimentInfo experimentInfo, MeasurementBlock block, out string errorMsg)
        {
            // Dose and TimePoint are the only train types handled; any other value throws instead
            // of returning null with a message.
            errorMsg = null;
            if (setting.TrainType == DeepImageThresholdTrainType.Dose)
            {
                return GetInitItemDose(setting, rangeSetting, experimentInfo, out errorMsg);
            }
            else if (setting.TrainType == DeepImageThresholdTrainType.TimePoint)
            {
                return GetInitItemTimePoint(setting, rangeSetting, block, out errorMsg);
            }
            else
            {
                throw new Exception("Error-DeepImageThresholdAnnoationController");
            }
        }

        /// <summary>
        /// Builds one response group per distinct dose among analysed wells, in ascending dose
        /// order, plus one label map per boundary between neighbouring doses. Returns null with a
        /// message when experiment info is missing or fewer than two distinct doses exist.
        /// </summary>
        private static Tuple<DeepImageResponseSetting, List<Tuple<string, Dictionary<int, int>>>> GetInitItemDose(DeepImageThresholdSetting setting, AnalysisRangeSetting rangeSetting, ExperimentInfo experimentInfo, out string errorMsg)
        {
            errorMsg = null;
            if (experimentInfo == null)
            {
                errorMsg = "ExperimentInfo is not setting.";
                return null;
            }
            // Tuple<int,int> compares by value, so the hash set matches wells by row and column.
            var wellTuples = rangeSetting.AnalysisWells.Where(w=>w.IsAnalysis).Select(w => new Tuple<int, int>(w.Row, w.Column)).ToList();
            HashSet<Tuple<int, int>> hashsetNumbers = new HashSet<Tuple<int, int>>();
            wellTuples.ForEach(n => { hashsetNumbers.Add(n); });

            // Experiment wells outside the analysed range are dropped, so their doses cannot
            // create groups.
            var wellInfos = experimentInfo.WellDataList.Where(w => hashsetNumbers.Contains(new Tuple<int, int>(w.Row, w.Column))).ToList();
            var doses = wellInfos.Select(w=>w.DoseAmount).Distinct().OrderBy(d=>d).ToList();
            if (doses.Count <= 1)
            {
                errorMsg = "Dose doesn't have multi values.";
                return null;
            }

            var wellDic = new Dictionary<Tuple<int, int>, double>();
            // Add throws if the experiment lists the same row and column twice.
            foreach (var wi in wellInfos)
            {
                wellDic.Add(new Tuple<int, int>(wi.Row, wi.Column), wi.DoseAmount);
            }
            DeepImageResponseSetting responseSetting = new DeepImageResponseSetting();
            responseSetting.InputChannelList = new List<int>();
            setting.InputChannelList.ForEach(ch => responseSetting.InputChannelList.Add(ch));

            // GetGateNames supplies one name per dose, and names[dosecounter] follows the
            // ascending dose order.
            var names = AnalysisProtocolNameManager.GetGateNames(doses.Count);
            var dosecounter = 0;
            foreach (var dose in doses)
            {
                var rG = new ResponseGroup();
                responseSetting.ResponseGroupList.Add(rG);
                rG.Name = names[dosecounter];
                rG.Caption = names[dosecounter];
                // Each group gets its own clone of the range, so switching wells off affects only
                // that group.
                rG.AnalysisRangeSetting = rangeSetting.Clone() as AnalysisRangeSetting;
                foreach (var well in rG.AnalysisRangeSetting.AnalysisWells)
                {
                    var wt = new Tuple<int, int>(well.Row, well.Column);
                    if(!wellDic.ContainsKey(wt))
                    {
                        well.IsAnalysis = false;
                        continue;
                    }
                    // A well is analysed in this group only when its dose equals the group's dose
                    // exactly; wells absent from the experiment data are switched off in every
                    // group.
                    well.IsAnalysis = dose == wellDic[wt];
                }

                dosecounter++;
            }

            var labelDicList = new List<Tuple<string, Dictionary<int, int>>>();
            // For n doses there are n-1 maps; map i labels groups 0..i as 0 and i+1..n-1 as 1,
            // keyed by group position in ResponseGroupList. Example: doses 0.1, 1, 10 give
            // {0:0,1:1,2:1} described as "Dose_0.1 _ 1", then {0:0,1:0,2:1} described as "Dose_1 _
            // 10".
            for (int i = 0; i < doses.Count - 1; i++)
            {
                Dictionary<int, int> labelDic = new Dictionary<int, int>();

                for (int j = 0; j <= i; j++)
                    labelDic.Add(j, 0);

                for (int j = i + 1; j < doses.Count; j++)
                    labelDic.Add(j, 1);

                string description = "Dose_" + doses[i].ToString() + " _ " + doses[i + 1].ToString();
                labelDicList.Add(new Tuple<string, Dictionary<int, int>>(description, labelDic));
            }

            // An empty message marks success; Initialize checks the returned tuple for null, not
            // the message.
            errorMsg = "";
            return new Tuple<DeepImageResponseSetting, List<Tuple<string, Dictionary<int, int>>>>(responseSetting, labelDicList);
        }

        /// <summary>
        /// Same scheme as GetInitItemDose, but groups come from the time points the range setting
        /// yields for the block's TMin and TMax rather than from doses; fewer than two time points
        /// returns null with a message.
        /// </summary>
        private static Tuple<DeepImageResponseSetting, List<Tuple<string, Dictionary<int, int>>>> GetInitItemTimePoint(DeepImageThresholdSetting setting, AnalysisRangeSetting rangeSetting, MeasurementBlock block, out string errorMsg)
        {
            errorMsg = null;
            var currentTimePointList = rangeSetting.AnalysisTimePoints.GetTimePointList(block.TMin, block.TMax).ToList();
            if(currentTimePointList.Count<=1)
            {
                errorMsg = "TimePoint doesn't have multi values.";
                return null;
            }

            DeepImageResponseSetting responseSetting = new DeepImageResponseSetting();
            responseSetting.InputChannelList = new List<int>();
            setting.InputChannelList.ForEach(ch => responseSetting.InputChannelList.Add(ch));
            foreach (var t in currentTimePointList)
            {
                var rG = new ResponseGroup();
                responseSetting.ResponseGroupList.Add(rG);
                rG.AnalysisRangeSetting = rangeSetting.Clone() as AnalysisRangeSetting;
                // Each group's clone is narrowed to one selected time point with step 1, so group
                // k covers only the k-th time point in list order.
                rG.AnalysisRangeSetting.AnalysisTimePoints = new AnalysisTimePoints() { TimePointTarget = TimePointTargetType.Selection, Step = 1, SelectionTimePoint = new List<int>() { t } };
                rG.Name = "Time" + t.ToString();
                rG.Caption = "Time" + t.ToString();

            }

            var labelDicList = new List<Tuple<string, Dictionary<int, int>>>();
            // Example: time points 1, 3, 5 give {0:0,1:1,2:1} described as "TimePoints_1 - 3" and
            // {0:0,1:0,2:1} described as "TimePoints_3 - 5".
            for (int i = 0; i < currentTimePointList.Count - 1; i++)
            {
                Dictionary<int, int> labelDic = new Dictionary<int, int>();

                for (int j = 0; j <= i; j++)
                    labelDic.Add(j, 0);

                for (int j = i + 1; j < currentTimePointList.Count; j++)
                    labelDic.Add(j, 1);

                string description = "TimePoints_" + currentTimePointList[i].ToString() + " - " + currentTimePointList[i + 1].ToString();
                labelDicList.Add(new Tuple<string, Dictionary<int, int>>(description, labelDic));
            }

            errorMsg = "";
            return new Tuple<DeepImageResponseSetting, List<Tuple<string, Dictionary<int, int>>>>(responseSetting, labelDicList);
        }

        public void Dispose()
        {
            // Same cleanup as the finalizer; a second call does nothing because DisposeController
            // nulls each child after releasing it.
            DisposeController();
        }
    }
}
