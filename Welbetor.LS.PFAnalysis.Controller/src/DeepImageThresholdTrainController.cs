/*
 * Trains one deep-learning model per dataset, taking the datasets in the key order of the
 * folder-description dictionary. Only one child DeepLearningTrainController runs at a time, and
 * the next one starts when the current one completes successfully. The child's progress,
 * iteration, remaining-time and loss events are rescaled to cover the whole sequence and raised
 * again under the dataset's description. Losses are also collected per iteration for a CSV report
 * written after the last dataset. Initialize must be called before Start, and Stop and the
 * completion handler share the active-controller list under a lock, so a stopped child's late
 * completion is ignored.
 */
namespace Welbetor.LS.PFAnalysis.Controller
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Welbetor.LS.PFAnalysis.Model;

    /// <summary>
    /// 学習コントローラクラスです
    /// </summary>
    public class DeepImageThresholdTrainController
    {
        /// <summary>
        /// csvファイル名
        /// </summary>
        private readonly string CSVFileName = "ResultDeepImageThreshold.csv";

        /// <summary>
        /// 実行中の学習コントローラリスト
        /// </summary>
        private List<DeepLearningTrainController> activeControllers = new List<DeepLearningTrainController>();

        /// <summary>
        /// lossデータ辞書
        /// </summary>
        private Dictionary<int, Dictionary<string, float>> lossDataDic = new Dictionary<int, Dictionary<string, float>>();

        private int maxParallelJobCount = 1;

        /// <summary>
        /// Guards activeControllers and the jobIndex increment, which both Stop and
        /// Controller_Complete touch.
        /// </summary>
        private readonly object lockobj = new object();

        /// <summary>
        /// Pythonの設定です
        /// </summary>
        private PythonSetting pythonSetting;

        /// <summary>
        /// 深層学習エンジンの設定です
        /// </summary>
        private DeepLearningEngineSetting deepLearningEngineSetting;

        private DeepImageThresholdSetting deepImageThresholdSetting;

        private string dlpFileSuffix;

        /// <summary>
        /// Maps each dataset path (key) to its description (value). Key order sets the training
        /// order, and the values label loss events and name the CSV columns.
        /// </summary>
        private Dictionary<string, string> folderDescriptionDic;

        /// <summary>
        /// Folder that receives ResultDeepImageThreshold.csv; it is created if it is missing when
        /// the report is written.
        /// </summary>
        private string reportFolder;

        /// <summary>
        /// Index into folderDescriptionDic of the dataset being trained. It equals the number of
        /// finished jobs, so it also drives the overall progress and remaining-time scaling.
        /// </summary>
        private int jobIndex;

        private bool isFinished;

        /// <summary>
        /// Reset at each job start; ExpectRemainingTime measures the current job's elapsed time
        /// from it.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// 学習の設定を初期化します
        /// </summary>
        public void Initialize(PythonSetting pythonSetting, DeepLearningEngineSetting deepLearningEngineSetting, DeepImageThresholdSetting deepImageThresholdSetting, string dlpFileSuffix, Dictionary<string, string> folderDescriptionDic, string reportFolder, int maxParallelJobCount)
        {
            // Resets per-run state so the instance can be reused: jobIndex goes back to the first
            // dataset and collected losses are cleared. The settings and dictionary are stored by
            // reference.
            this.isFinished = false;
            this.pythonSetting = pythonSetting;
            this.deepLearningEngineSetting = deepLearningEngineSetting;
            this.deepImageThresholdSetting = deepImageThresholdSetting;
            this.dlpFileSuffix = dlpFileSuffix;
            this.folderDescriptionDic = folderDescriptionDic;
            this.reportFolder = reportFolder;
            this.maxParallelJobCount = maxParallelJobCount;
            this.jobIndex = 0;
            this.lossDataDic.Clear();
        }
        /// <summary>
        /// 学習を開始します
        /// </summary>
        public void Start()
        {
            // Begins with the dataset at jobIndex, which is 0 after Initialize; the following
            // datasets are started from Controller_Complete.
            this.Start(this.jobIndex);
        }

        private void Start(int index)
        {
            this.startTime = DateTime.Now;

            // Picks the index-th key, and throws if the dictionary is empty or the index is past
            // the end. The key becomes the dataset of the parameter and is later the lookup key
            // used by GetDescription.
            var dataset = this.folderDescriptionDic.Keys.ToArray()[index];

            DeepLearningTrainParameter param = new DeepLearningTrainParameter(this.pythonSetting, this.deepLearningEngineSetting, dataset, this.deepImageThresholdSetting.DeepLearningTrainSetting, this.dlpFileSuffix);
            param.InputChannelNumber = this.deepImageThresholdSetting.InputChannelList.Count;
            // Fixed at two classes, while the channel count comes from the configured input
            // channel list.
            param.ClassNumber = 2;

            param.CreateResultFolder();
            // The header is set with no train setting, thumbnail or object-size data; the child's
            // Initialize(param) then writes it.
            param.SetBinaryHeader(null, null, null);

            // The child controller is added to activeControllers so Stop() can reach it.
            DeepLearningTrainController callback = new DeepLearningTrainController(true);
            callback.Initialize(param);
            lock (this.lockobj)
            {
                this.activeControllers.Add(callback);
            }

            // Handlers are attached after the controller is listed and before StartTrain.
            // ReleseEventAndDispose removes these same six.
            callback.ProgressChanged += this.Controller_ProgressChanged;
            callback.ProgressInformationChanged += this.Controller_ProgressInformationChanged;
            callback.EstimatedTimeChanged += this.Controller_EstimatedTimeChanged;
            callback.LossValueChanged += this.Controller_LossValueChanged;
            callback.ErrorOccured += this.Controller_ErrorOccured;
            callback.Complete += this.Controller_Complete;
            callback.StartTrain();
        }

        /// <summary>
        /// 学習を中止します
        /// </summary>
        public bool Stop()
        {
            // Returns false if any child reports it could not stop. Completed(false, null) is
            // raised in every case, even when no job was running.
            bool allStopped = true;
            DeepLearningTrainController[] controllers;
            lock (this.lockobj)
            {
                controllers = this.activeControllers.ToArray();
                this.activeControllers.Clear();
            }

            // Each controller is asked to stop without keeping its result, then unhooked and
            // disposed. Taken out of the list first, so its own completion is ignored.
            foreach (DeepLearningTrainController controller in controllers)
            {
                if (!controller.Stop(false))
                {
                    allStopped = false;
                }

                this.ReleseEventAndDispose(controller);
            }

            this.OnCompleted(false, null);

            return allStopped;
        }

        private void Controller_ProgressChanged(DeepLearningTrainController arg1, double progress)
        {
            // Each dataset gets an equal share of 100%. Example: with 3 datasets, jobIndex 1 and
            // the child at 50%, the share is 33.33 and the value sent is (1 + 0.5) × 33.33 = 50.
            double individualRate = (1.0 / (double)this.folderDescriptionDic.Count) * 100.0;

            // 見た目の進捗度を見せかけるために、少し進んでいるように見せてやる。
            double sendValue = (double)(this.jobIndex + (progress / 100.0)) * individualRate;
            this.ProgressChanged(this, sendValue);
        }

        private void Controller_ProgressInformationChanged(DeepLearningTrainController arg1, int currentIteration, int totalIterations, int epoch)
        {
            // Iterations are counted as if every dataset had the current job's total. Example:
            // total 1000, 3 datasets, jobIndex 1 and current 200 give 1200 of 3000.
            int sum = totalIterations * this.folderDescriptionDic.Count;
            int targetNumber = currentIteration + (totalIterations * this.jobIndex);

            this.ProgressInformationChanged(this, targetNumber, sum);
        }

        private void Controller_EstimatedTimeChanged(DeepLearningTrainController sender, string timeString)
        {
            // A null result, meaning the child reported zero time left, raises no event.
            string rest = ExpectRemainingTime(timeString);

            if (rest != null)
            {
                this.EstimatedTimeChanged(this, rest);
            }
        }

        private void Controller_LossValueChanged(DeepLearningTrainController sender, int iter, float loss)
        {
            // The loss is raised again under the dataset's description and stored in
            // lossDataDic[iteration][description] for the CSV. Each iteration holds at most one
            // loss per description, and Add throws on a repeat.
            string desc = GetDescription(sender);

            this.LossValueChanged(this, desc, iter, loss);

            if (!this.lossDataDic.ContainsKey(iter))
            {
                this.lossDataDic.Add(iter, new Dictionary<string, float>());
            }
            this.lossDataDic[iter].Add(desc, loss);
        }

        private void Controller_ErrorOccured(DeepLearningTrainController sender, string msg)
        {
            // Errors are passed on unchanged; this handler does not stop the sequence.
            this.ErrorOccured(this, msg);
        }

        private void Controller_Complete(DeepLearningTrainController sender, bool result, string fineFullPath)
        {
            lock (this.lockobj)
            {
                //　終わったコントローラを削除
                // A controller taken out by Stop is released there; its completion is ignored.
                if (!this.activeControllers.Remove(sender))
                {
                    return;
                }

                // Advanced inside the same lock as the removal, so the index already names the
                // next dataset when it is started below.
                this.jobIndex++;

                this.ReleseEventAndDispose(sender);
            }

            // A failed job ends the whole sequence without starting the remaining datasets or
            // writing the CSV.
            if (!result)
            {
                this.OnCompleted(result, null);
                return;
            }

            // If more datasets remain, the next one is trained. After the last one, the CSV is
            // written and Completed carries the .dlp path reported by the last job.
            if (this.jobIndex < this.folderDescriptionDic.Count)
            {
                this.Start(this.jobIndex);
                return;
            }
            else
            {
                // 処理終了
                this.OutputCSVFile();
                this.OnCompleted(result, fineFullPath);
            }
        }

        private string ExpectRemainingTime(string timeString)
        {
            // Parses the child's remaining time for the current job ("hh:mm:ss", optionally
            // prefixed by "Nday,"). It then extends that time to all unfinished datasets, assuming
            // each takes as long as the current one.
            timeString = timeString.Trim();

            int addDay = 0;
            if (timeString.Contains("day"))
            {
                // ex. 1day,　06:12:11
                string[] dd = timeString.Replace("day", "").Split(',');
                addDay = int.Parse(dd[0]);
                timeString = dd[1];
            }

            string[] ss = timeString.Split(':');
            int sumHour = int.Parse(ss[0]);
            int sumMinute = int.Parse(ss[1]);
            int sumSecond = int.Parse(ss[2]);

            TimeSpan sumTimeSpan = new TimeSpan(addDay, sumHour, sumMinute, sumSecond);

            if (sumTimeSpan.TotalSeconds == 0)
            {
                return null;
            }

            // Estimated duration of the current job is the time already spent plus the time still
            // reported.
            TimeSpan allTimeSpan = (DateTime.Now - startTime) + sumTimeSpan;

            // Example: 10 min elapsed and 50 min reported give 60 min per job. With 3 datasets and
            // jobIndex 1, two jobs remain, so 120 min minus the 10 already spent leaves 110 min,
            // returned as "01:50:00".
            TimeSpan rest = new TimeSpan(0, 0, 0, ((int)allTimeSpan.TotalSeconds * (this.folderDescriptionDic.Count - this.jobIndex)));

            rest -= DateTime.Now - startTime;

            if (rest.Days > 0)
            {
                // Above one day, the days are written as a prefix in the "Nday , hh:mm:ss" shape,
                // which this method can parse back.
                return rest.Days + "day , " + rest.Hours.ToString("d2") + ":" + rest.Minutes.ToString("d2") + ":" + rest.Seconds.ToString("d2");
            }

            return (rest.Hours.ToString("d2") + ":") + rest.Minutes.ToString("d2") + ":" + rest.Seconds.ToString("d2");
        }

        private void OnCompleted(bool result, string best_description)
        {
            this.Completed(this, result, best_description);
        }

        private void OutputCSVFile()
        {
            if (!Directory.Exists(this.reportFolder))
            {
                Directory.CreateDirectory(this.reportFolder);
            }

            string path = Path.Combine(this.reportFolder, this.CSVFileName);

            Encoding enc = Encoding.GetEncoding("UTF-8");


            // 値書き込み
            List<string> keyList = this.folderDescriptionDic.Values.ToList();

            // Overwrites any earlier report. The header row is "Iteration" followed by one column
            // per description in dictionary order. Each following row holds one iteration, in
            // ascending order, with its losses to six decimals.
            using (StreamWriter sw = new StreamWriter(path, false, enc))
            {
                string headerString = "Iteration";
                foreach (string key in keyList)
                {
                    headerString += "," + key;
                }
                sw.WriteLine(headerString);

                foreach (int iteration in this.lossDataDic.Keys.OrderBy(t => t).ToList())
                {
                    string writeString = iteration.ToString();

                    foreach (string key in keyList)
                    {
                        // Every description must have a loss at every recorded iteration;
                        // otherwise the indexer throws KeyNotFoundException.
                        float loss = this.lossDataDic[iteration][key];
                        writeString += "," + loss.ToString("F6");
                    }
                    sw.WriteLine(writeString);
                }
            }
        }


        private string GetBestDescription()
        {
            return null;
        }

        private string GetDescription(DeepLearningTrainController sender)
        {
            string dataset = sender.DeepLearningTrainParameter.Dataset;
            // The child's Dataset must be one of folderDescriptionDic's keys, as passed in Start;
            // otherwise the indexer throws.
            return this.folderDescriptionDic[dataset];
        }

        private void ReleseEventAndDispose(DeepLearningTrainController controller)
        {
            // Detaches all six handlers subscribed in Start before disposing, so a disposed child
            // no longer calls back into this controller.
            controller.ProgressChanged -= this.Controller_ProgressChanged;
            controller.ProgressInformationChanged -= this.Controller_ProgressInformationChanged;
            controller.EstimatedTimeChanged -= this.Controller_EstimatedTimeChanged;
            controller.LossValueChanged -= this.Controller_LossValueChanged;
            controller.ErrorOccured -= this.Controller_ErrorOccured;
            controller.Complete -= this.Controller_Complete;
            controller.Dispose();
        }

        /// <summary>
        /// 進捗度が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepImageThresholdTrainController, double> ProgressChanged = delegate { };

        /// <summary>
        /// 進捗情報が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepImageThresholdTrainController, int, int> ProgressInformationChanged = delegate { };

        /// <summary>
        /// 終了時間の予測値が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepImageThresholdTrainController, string> EstimatedTimeChanged = delegate { };

        /// <summary>
        /// コスト値が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepImageThresholdTrainController, string, int, float> LossValueChanged = delegate { };

        /// <summary>
        /// エラーが発生した時に発生するイベントです
        /// </summary>
        public event Action<DeepImageThresholdTrainController, string> ErrorOccured = delegate { };

        /// <summary>
        /// 終了した時に発生するイベントです
        /// </summary>
        public event Action<DeepImageThresholdTrainController, bool, string> Completed = delegate { };
    }
}
