/*
 * Runs a deep-learning gate preview on a BackgroundWorker and reports the per-class results
 * through callbacks. Init wires the worker, and StartGatePreview launches it and raises Started.
 * On the worker thread, CalcGate loads the images, starts a DL engine, runs the gate, disposes the
 * engine and re-keys the integer label results by class name. When the worker finishes, the
 * completion handler unhooks its handlers, passes the GatePreviewCallbackInfo to the one-field
 * callback on success, and raises Complete with a success flag and an error message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class GatePreviewController
    {
        GatePreviewManager gatePreviewManager = new GatePreviewManager();

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action<GatePreviewController> Started = sender => { };
        public event Action<GatePreviewController, bool, string> Complete = (sender, result, parameter_full_path) => { };
        Action<object, EventArgs> oneFieldCompletedEvent;
        PythonSetting pythonSetting;
        DeepLearningEngineSetting engineSetting;
        Func<List<ImageStack>> loadImages;
        GatePreviewSetting gatePreviewSetting;

        public GatePreviewController(
            Action<object, EventArgs> oneFieldCompletedEvent,
            PythonSetting pythonSetting,
            DeepLearningEngineSetting engineSetting,
            Func<List<ImageStack>> loadImages,
            GatePreviewSetting gatePreviewSetting)
        {
            this.oneFieldCompletedEvent = oneFieldCompletedEvent;
            this.pythonSetting = pythonSetting;
            this.engineSetting = engineSetting;
            this.loadImages = loadImages;
            this.gatePreviewSetting = gatePreviewSetting;
        }
        BackgroundWorker backgourndWorker;
        /// <summary>
        /// Must be called before each StartGatePreview, because it creates the worker that
        /// StartGatePreview uses. The completion handler detaches both handlers from that worker,
        /// so a finished worker is not reused.
        /// </summary>
        public void Init()
        {
            this.backgourndWorker = new BackgroundWorker();
            this.backgourndWorker.DoWork += BackgourndWorker_DoWork;
            this.backgourndWorker.RunWorkerCompleted += BackgourndWorker_RunWorkerCompleted;
        }

        public void StartGatePreview()
        {
            this.backgourndWorker.RunWorkerAsync();
            // Started is raised after RunWorkerAsync returns, so the work may already be in
            // progress when subscribers see it.
            this.Started(this);
        }

        void BackgourndWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var calc = CalcGate();
            e.Result = calc;
        }

        void BackgourndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.backgourndWorker.DoWork -= BackgourndWorker_DoWork;
            this.backgourndWorker.RunWorkerCompleted -= BackgourndWorker_RunWorkerCompleted;
            // On error e.Result is not read and the callback is skipped; Complete reports the error.
            if (e.Error == null)
            {
                this.oneFieldCompletedEvent(this, e.Result as GatePreviewCallbackInfo);
            }

            // On success the flag is true and the message is empty. Otherwise the flag is false
            // and the message is the exception text, e.g. when CalcGate meets a label that is
            // missing from the class list.
            bool res = (e.Error == null) ? true : false;
            string msg = (e.Error == null) ? "" : e.Error.Message;
            this.Complete(this, res, msg);
        }

        /// <summary>
        /// 深層学習ゲートプレビュー計算
        /// </summary>
        public GatePreviewCallbackInfo CalcGate()
        {

            var gatePreviewCallbackInfo = new GatePreviewCallbackInfo();
            var deepImageData = GetGatedDeepImageData(this.gatePreviewSetting.DeepImageGatePreviewSetting);
            var labelNameDic = new Dictionary<int, string>();
            // Maps each class label to its name; Add throws if two classes share a label.
            foreach (var deepImageClass in this.gatePreviewSetting.DeepImageGatePreviewSetting.DeepImageParameter.DeepImageClassList)
            {
                labelNameDic.Add(deepImageClass.Label, deepImageClass.Name);
            }

            foreach (var keyValue in deepImageData.Item1)
            {
                // Every label returned by the engine must exist in the class list, or the indexer
                // throws. Two labels with the same name would also make Add throw.
                gatePreviewCallbackInfo.GateDic.Add(labelNameDic[keyValue.Key], keyValue.Value);
            }

            foreach (var keyValue in deepImageData.Item2)
            {
                gatePreviewCallbackInfo.GateScoreDic.Add(labelNameDic[keyValue.Key], keyValue.Value);
            }

            return gatePreviewCallbackInfo;
        }

        /// <summary>
        /// DLエンジンを起動
        /// </summary>
        private string InitializeDeepImageEngine(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepImageParameter parameter)
        {
            return gatePreviewManager.InitializeDeepImageEngine(pythonSetting, setting, parameter);
        }

        /// <summary>
        /// DLエンジンを終了
        /// </summary>
        private void DisposeDeepImageEngine()
        {
            gatePreviewManager.DisposeDeepImageEngine();
        }


        private Tuple<Dictionary<int, long[]>, Dictionary<int, float[]>> GetGatedDeepImageData(DeepImageGatePreviewSetting setting)
        {
            var imageBufferDictionary = this.loadImages();

            // The engine is started for this single call with the gate's DeepImageParameter, and
            // the key it returns identifies that parameter set in ExecDeepImageGate.
            var key = this.InitializeDeepImageEngine(this.pythonSetting, this.engineSetting, setting.DeepImageParameter);

            // Item1 holds long arrays and Item2 holds float arrays, both keyed by integer label;
            // the class count is passed alongside.
            var GatedDeepImageData = this.gatePreviewManager.ExecDeepImageGate(imageBufferDictionary, setting.ParentIDs, setting.YRegionsDictionary, setting.LinkTrees, key, setting.DeepImageParameter.DeepImageClassList.Count);
            this.DisposeDeepImageEngine();
            return GatedDeepImageData;
        }
    }
}
