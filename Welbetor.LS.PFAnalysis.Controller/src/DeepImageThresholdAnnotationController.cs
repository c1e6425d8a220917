/*
 * Builds relabelled copies of a gate's training annotations on a background worker, one copy set
 * per caller-supplied label map. Initialize stores the label maps and folders. Start records the
 * gate train folder and runs the worker, which loads every annotation file once and then writes
 * one numbered output folder per map. Stop requests cancellation between maps. When the worker
 * ends, Completed reports whether all maps were processed, the gate folder, and the map from
 * output folder to description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class DeepImageThresholdAnnotationController
    {
        /// <summary>
        /// One worker is reused across runs; Start attaches its handlers and
        /// Worker_RunWorkerCompleted detaches them, so a later Start does not run the work twice.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Set true only after the last label map is converted, so cancellation or an exception in
        /// the worker leaves the reported result false.
        /// </summary>
        private bool isFinished = false;
        private string pfAnalysisFolder;
        private string analysisFolder;
        private string pfTrainFolder;
        private string userName;
        private string targetGateTrainFolder;
        private Dictionary<string, string> trainFolderDescriptionDic = new Dictionary<string, string>();
        /// <summary>
        /// Each entry pairs a description with a map from old annotation label to new label; the
        /// entry's list position becomes its output folder number.
        /// </summary>
        private List<Tuple<string, Dictionary<int, int>>> labelDicList;

        public event Action<DeepImageThresholdAnnotationController> Started = (sender) => { };
        public event Action<DeepImageThresholdAnnotationController, int?, int?> ProgressChanged = (sender, completedJob, totalJob) => { };
        public event Action<DeepImageThresholdAnnotationController, string> ErrorOccured = (sender, msg) => { };
        public event Action<DeepImageThresholdAnnotationController, bool, string, Dictionary<string, string>> Completed = (sender, result, trainDataFolder, folderDiscriptionDic) => { };

        //---------------------------------
        // ctor/dtor
        //---------------------------------
        public DeepImageThresholdAnnotationController()
        {
        }

        ~DeepImageThresholdAnnotationController()
        {
        }

        //---------------------------------
        // property
        //---------------------------------
        public Dictionary<string, string> TrainFolderDescriptionDic
        {
            get { return trainFolderDescriptionDic; }
        }

        //---------------------------------
        // method
        //---------------------------------

        public void Initialize(List<Tuple<string, Dictionary<int, int>>> labelDicList, string pfAnalysisFolder, string analysisFolder, string pfTrainFolder, string userName)
        {
            this.labelDicList = labelDicList;
            this.pfAnalysisFolder = pfAnalysisFolder;
            this.analysisFolder = analysisFolder;
            this.pfTrainFolder = pfTrainFolder;
            this.userName = userName;
        }

        public void Start(string gateTrainFolder)
        {
            targetGateTrainFolder = gateTrainFolder;
            isFinished = false;

            worker.DoWork += Worker_DoWork;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync(new object[] { });
        }

        public void Stop()
        {
            worker.CancelAsync();
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var dic = ReadAnnoation();
            int counter = 0;
            foreach (var item in labelDicList)
            {
                // Cancellation is checked only between label maps, so a map already being
                // converted runs to its end; returning here leaves isFinished false.
                if (worker.CancellationPending)
                    return;

                ConvertAnnoation(counter.ToString(), item.Item1, item.Item2, dic);
                counter++;
            }

            isFinished = true;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Handlers are detached before Completed is raised, so a Completed handler can call
            // Start again without doubling them.
            worker.DoWork -= Worker_DoWork;
            worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;
            Completed(this, isFinished, targetGateTrainFolder, TrainFolderDescriptionDic);
        }

        private Dictionary<string, Annotation> ReadAnnoation()
        {
            var annoationDic = new Dictionary<string, Annotation>();
            // Every file in the annotation folder is loaded, whatever its extension, and keyed by
            // file name so the copies keep the same names.
            DirectoryInfo annoationFolder = new DirectoryInfo(System.IO.Path.Combine(targetGateTrainFolder, TrainSettingManager.Annotation_Folder_Name));
            foreach (var info in annoationFolder.GetFiles())
            {
                var annoation = Annotation.Load(info.FullName);
                // The relabelled copies are saved under DeepImageThreshold\N, two directory levels
                // below the gate train folder, matching the two parent steps prefixed to the label
                // path and to each image source path.
                annoation.LabelPath = @"..\..\" + annoation.LabelPath;
                foreach (TrainImageSource tiSource in annoation.TrainImageSourceList)
                {
                    tiSource.Path = @"..\..\" + tiSource.Path;
                }

                annoationDic.Add(info.Name, annoation);
            }

            return annoationDic;
        }

        private void ConvertAnnoation(string counter, string description, Dictionary<int, int> labelDic, Dictionary<string, Annotation> annotationDic)
        {
            // Example: with counter "1" and gate folder G, files go to G\DeepImageThreshold\1\
            // plus the annotation folder name.
            string dataFolder = System.IO.Path.Combine(targetGateTrainFolder, "DeepImageThreshold", counter.ToString());
            string annoationFolder = System.IO.Path.Combine(dataFolder, TrainSettingManager.Annotation_Folder_Name);
            Directory.CreateDirectory(annoationFolder);
            // Assigned by key; this dictionary is never cleared, so a second run on the same
            // instance replaces the earlier entry for the same folder.
            TrainFolderDescriptionDic[dataFolder] = description;

            foreach (var keyValue in annotationDic)
            {
                // Each map relabels a clone, so the loaded annotations stay unchanged for the next
                // map.
                var clone = keyValue.Value.Clone() as Annotation;
                if (clone.TrainObjectInfoList.Count == 0)
                    continue;

                // Only the first object's label is tested against the map; an annotation with no
                // objects or an unmapped first label gets no file in this folder.
                int oldLabel = clone.TrainObjectInfoList[0].Label;
                if (!labelDic.ContainsKey(oldLabel))
                    continue;

                foreach (var info in clone.TrainObjectInfoList)
                {
                    // Example: with map {0:0, 1:1, 2:1}, objects labelled 2 become 1 and objects
                    // labelled 0 stay 0.
                    info.Label = labelDic[info.Label];
                }

                clone.Save(System.IO.Path.Combine(annoationFolder, keyValue.Key), true);
            }
        }
    }
}
