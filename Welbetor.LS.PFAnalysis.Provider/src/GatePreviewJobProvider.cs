/*
 * Runs gate preview jobs. StartGatePreview is the only supported entry, and the other start and
 * init methods throw NotSupportedException. Each preview builds a new GatePreviewController with a
 * deep-image loader delegate, subscribes to its Started and Complete events, and registers a
 * remaining-time timer under that controller. On completion the handlers are detached, the
 * matching timer is removed and stopped, and Complete is raised in GatePreview mode. The static
 * loader reads one image stack per requested channel across the analysis Z range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class GatePreviewJobProvider : AnalysisJobProvider
    {
        private GatePreviewController controller;
        /// <summary>
        /// Keyed by controller, so that the completion handler stops the timer belonging to the
        /// controller that raised it. Access is guarded by locking the dictionary.
        /// </summary>
        private readonly Dictionary<GatePreviewController, Controller.RemainingTimeContoller> runTimers = new Dictionary<GatePreviewController, Controller.RemainingTimeContoller>();

        /// <summary>
        /// Empty default handlers let the provider raise these events without a null check.
        /// </summary>
        public override event Action<AnalysisJobProvider, string> Started = (AnalysisJobProvider sender, string analysisFolder) => { };
        public override event Action<AnalysisJobProvider, bool, AnalysisJobProvider.Mode, string> Complete = (AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string parameter_full_path) => { };

        public override void StartAnalysis(string analysisFolderSuffix)
        {
            throw new NotSupportedException();
        }

        public override void StartPreviewAnalysis(string analysisFolderName, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            throw new NotSupportedException();
        }

        public override void StartTrain(string analysisFolderName)
        {
            throw new NotSupportedException();
        }

        public override bool InitJob(string trainDataPath, AnalysisProtocol protocol)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Initialize must run first because it creates the controller. The folder name argument is
        /// not used.
        /// </summary>
        public override void StartGatePreview(string analysisFolderName, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            Initialize(oneFieldCompletedEvent);
            controller.StartGatePreview();
        }

        private void Initialize(Action<object, EventArgs> oneFieldCompletedEvent)
        {
            // Passed to the controller as a delegate, so images are read only when the controller
            // invokes it. It yields null when the protocol has no deep-image preview setting.
            Func<List<ImageStack>> loadActiveFieldForDeepImage = () =>
            {
                if (Protocol.GatePreviewSetting.DeepImageGatePreviewSetting != null)
                {
                    var deepImageGatePreviewSetting = Protocol.GatePreviewSetting.DeepImageGatePreviewSetting;
                    
                    return LoadImageUsingDeepImage(deepImageGatePreviewSetting.Column,
                                       deepImageGatePreviewSetting.Row,
                                       deepImageGatePreviewSetting.Field,
                                       deepImageGatePreviewSetting.TimePoint,
                                       deepImageGatePreviewSetting.AnalysisZ,
                                       this.MeasurementData,
                                       deepImageGatePreviewSetting.DeepImageParameter.InputChannelList);
                }
                else
                {
                    return null;
                }
            };            

            this.controller = new GatePreviewController(oneFieldCompletedEvent,
                                                        this.SettingProvider.SystemSetting.PythonSetting,
                                                        this.SettingProvider.DeepLearningEngineSetting,
                                                        loadActiveFieldForDeepImage,
                                                        this.Protocol.GatePreviewSetting);
            this.controller.Init();
            this.controller.Started += Controller_Started;
            this.controller.Complete += Controller_Complete;

            // The new timer replaces the field value, and it is also registered under this
            // controller so that completion can find it later.
            remainingTimeContoller = new Controller.RemainingTimeContoller();
            remainingTimeContoller.Start(5);
            lock (runTimers)
            {
                runTimers[this.controller] = remainingTimeContoller;
            }
        }

        private void Controller_Started(GatePreviewController obj)
        {
            Started(this, "");
        }

        /// <summary>
        /// Detaches both handlers from the finishing controller, then removes its timer under the
        /// lock and stops it outside the lock. runTimer stays null when no timer was registered.
        /// arg2 is forwarded as the result and arg3 as the path argument of Complete.
        /// </summary>
        private void Controller_Complete(GatePreviewController arg1, bool arg2, string arg3)
        {
            arg1.Started -= Controller_Started;
            arg1.Complete -= Controller_Complete;

            Controller.RemainingTimeContoller runTimer;
            lock (runTimers)
            {
                if (runTimers.TryGetValue(arg1, out runTimer))
                {
                    runTimers.Remove(arg1);
                }
            }
            if (runTimer != null)
            {
                runTimer.Stop();
            }

            Complete(this, arg2, AnalysisJobProvider.Mode.GatePreview, arg3);
        }

        /// <summary>
        /// Returns one ImageStack per channel in useChannelList, in list order. When analysisZ is
        /// null, the stacks cover every Z from the analysis Z stack within the block's ZMin..ZMax;
        /// otherwise they cover only that Z. For example, channels 1 and 3 with analysisZ 2 give
        /// two stacks, each holding one image at Z 2. Any failure disposes the stacks already
        /// completed and returns null.
        /// </summary>
        public static List<ImageStack> LoadImageUsingDeepImage(int column, int row, int field, int time, int? analysisZ, MeasurementDataProvider measurmeent, List<int> useChannelList)
        {
            var analysisRangeSetting = measurmeent.Protocol.Source.AnalysisRangeSetting;
            var zRange = analysisZ == null
                ? analysisRangeSetting.AnalysisZStack.GetZList(measurmeent.MeasurementBlock.ZMin, measurmeent.MeasurementBlock.ZMax).ToList()
                : new List<int>() { (int)analysisZ };

            // Make ChannelSetting
            var channelSetting = measurmeent.Protocol.Source.ChannelSetting.Clone() as ChannelSetting;
            // The clone is emptied so that each image request below carries exactly the one
            // channel being loaded. It is cleared again after every channel.
            channelSetting.Clear();
           
            var imageStackList = new List<ImageStack>();
            try
            {
                foreach (var ch in useChannelList)
                {
                    // Single throws when the channel number is missing or duplicated, which sends
                    // the method to the null-returning catch.
                    var source = measurmeent.Protocol.Source.ChannelSetting.Single((item) => item.Number == ch);
                    channelSetting.Add(source);

                    var imageStack = new ImageStack();

                    foreach (var z in zRange)
                    {
                        var dict = measurmeent.GetImageDic(column, row, field, time, z, channelSetting);
                        if (dict.Count == 0)
                        {
                            throw new Exception();
                        }

                        // Only the first entry's image data is kept for each Z. The Info objects
                        // of all entries are disposed right after.
                        imageStack.Add(z, dict.First().Value.Data);

                        foreach (var item in dict)
                        {
                            if (item.Value != null && item.Value.Info != null)
                            {
                                item.Value.Info.Dispose();
                            }
                        }
                    }
                    imageStackList.Add(imageStack);

                    channelSetting.Clear();
                }
            }
            catch
            {
                DisposeImageStackList(imageStackList);
                imageStackList = null;
            }

            return imageStackList;
        }

        /// <summary>
        /// Disposes every image of every stack, and ignores a null list.
        /// </summary>
        private static void DisposeImageStackList(List<ImageStack> imageList)
        {
            if (imageList == null) return;

            foreach (var stack in imageList)
            {
                foreach (var image in stack)
                {
                    image.Value.Dispose();
                }
            }
        }
    }
}
