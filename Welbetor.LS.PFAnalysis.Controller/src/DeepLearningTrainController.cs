/*
 * Runs one deep-learning training process through DeepLearningTrainProcess and turns its
 * standard-output lines into progress, iteration, remaining-time and loss events. The parser reads
 * either Chainer-style text or PyTorch-style comma-separated lines, as chosen at construction. A
 * two-second DispatcherTimer watches the result folder for .dlp files newer than the
 * initialization time. The process's completion is reported through Complete with the newest such
 * file. Expected order: construct, call one Initialize overload (each ends in InitializeBase),
 * StartTrain, optionally Stop, then Dispose to detach handlers and stop the timer.
 */
namespace Welbetor.LS.PFAnalysis.Controller
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Threading;
    using Welbetor.LS.PFAnalysis.Model;

    /// <summary>
    /// 学習コントローラクラスです
    /// </summary>
    public class DeepLearningTrainController : IDisposable
    {
        /// <summary>
        /// 深層学習プロセスクラスです
        /// </summary>
        private DeepLearningTrainProcess deepLearningProcess;

        /// <summary>
        /// パラメータファイルチェック用タイマーです
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);

        /// <summary>
        /// プロセスの開始時間です
        /// </summary>
        private DateTime datetime;

        /// <summary>
        /// 深層学習のパラメータです
        /// </summary>
        private DeepLearningTrainParameter deepLearningTrainParameter;

        /// <summary>
        /// Path given to the first Initialize overload. An existing directory means
        /// single-directory training; anything else is treated as a multi-directory list file.
        /// </summary>
        private string trainDataPath;

        /// <summary>
        /// プロトコルです
        /// </summary>
        private AnalysisProtocol protocol;

        /// <summary>
        /// Pythonの設定です
        /// </summary>
        private PythonSetting pythonSetting;

        /// <summary>
        /// 深層学習エンジンの設定です
        /// </summary>
        private DeepLearningEngineSetting deepLearningEngineSetting;

        /// <summary>
        /// Fixed at construction. It selects which stdout parser InitializeBase attaches, and
        /// DisposeProcess relies on it to detach the same one.
        /// </summary>
        private bool isEngineChainer = true;

        /// <summary>
        /// ログ出力の関数です
        /// </summary>
        private Action<object, ILogObject> WriteLog = delegate { };

        /// <summary>
        /// 学習が開始する時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController> Started = delegate { };

        /// <summary>
        /// 進捗度が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, double> ProgressChanged = delegate { };

        /// <summary>
        /// 進捗情報が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, int, int, int> ProgressInformationChanged = delegate { };

        /// <summary>
        /// 終了時間の予測値が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, string> EstimatedTimeChanged = delegate { };

        /// <summary>
        /// コスト値が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, int, float> LossValueChanged = delegate { };

        /// <summary>
        /// パラメータの有無が変更された時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, bool, string, string> ParameterExistChanged = delegate { };

        /// <summary>
        /// エラーが発生した時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, string> ErrorOccured = delegate { };

        /// <summary>
        /// 終了した時に発生するイベントです
        /// </summary>
        public event Action<DeepLearningTrainController, bool, string> Complete = delegate { };

        /// <summary>
        /// 深層学習のパラメータを初期化します。
        /// </summary>
        /// <param name="isEngineChainer">Trueの場合、Chainer仕様の、Falseであれば、Pytorch仕様の引数を選択します。
        /// </param>
        public DeepLearningTrainController(bool isEngineChainer = true)
        {
            this.isEngineChainer = isEngineChainer;
        }

        /// <summary>
        /// ログ出力の関数を登録して、深層学習のパラメータを初期化します
        /// </summary>
        /// <param name="logAction">ログ出力の関数</param>
        public DeepLearningTrainController(Action<object, ILogObject> logAction)
            :this (true)
        {
            // Chainer parsing is used with this constructor.
            this.WriteLog = logAction;
        }

        /// <summary>
        /// ファイナライザです
        /// </summary>
        ~DeepLearningTrainController()
        {
        }

        /// <summary>
        /// 深層学習のパラメータを取得します
        /// </summary>
        public DeepLearningTrainParameter DeepLearningTrainParameter
        {
            get { return this.deepLearningTrainParameter; }
        }

        /// <summary>
        /// Set only by the first Initialize overload.
        /// </summary>
        public string TrainDataPath
        {
            get { return trainDataPath; }
        }

        /// <summary>
        /// プロトコルを取得します
        /// </summary>
        public AnalysisProtocol Protocol
        {
            get { return this.protocol; }
        }

        /// <summary>
        /// Pythonの設定を取得します
        /// </summary>
        public PythonSetting PythonSetting
        {
            get { return this.pythonSetting; }
        }

        /// <summary>
        /// 深層学習エンジンの設定を取得します
        /// </summary>
        public DeepLearningEngineSetting DeepLearningEngineSetting
        {
            get { return this.deepLearningEngineSetting; }
        }

        /// <summary>
        /// 学習の設定を初期化します
        /// </summary>
        public void Initialize(string trainFolderName, string trainDataPath, AnalysisProtocol analysisProtocol, PythonSetting pythonSetting, DeepLearningEngineSetting engineSetting)
        {
            // These fields are set first because CreateDeepLearningTrainParameter reads
            // trainDataPath, Protocol, PythonSetting and DeepLearningEngineSetting.
            this.trainDataPath = trainDataPath;
            this.protocol = analysisProtocol;
            this.pythonSetting = pythonSetting;
            this.deepLearningEngineSetting = engineSetting;

            // Builds the parameter and writes its header into a new result folder. It throws if
            // TrainSetting.xml is missing or if the protocol lacks exactly one
            // DeepLearningTrainOnly pre-process.
            this.deepLearningTrainParameter = CreateDeepLearningTrainParameter(trainFolderName);

            InitializeBase();
        }

        /// <summary>
        /// Takes a ready parameter. Protocol, Python and engine settings and TrainDataPath are not
        /// set on this path, so their properties stay null on a fresh instance.
        /// </summary>
        public void Initialize(DeepLearningTrainParameter param)
        {
            deepLearningTrainParameter = param;

            // The caller has set the header (the train window's output-channel captions); it is
            // written into the new result folder as it stands.
            param.CreateResultFolder();
            param.WriteBinaryHeader();

            InitializeBase();
        }

        public void InitializeBase()
        {
            // Detaches and disposes any previous process and timer handler first, so a repeated
            // Initialize neither doubles Tick subscriptions nor leaves old handlers attached.
            this.DisposeProcess();

            // 深層学習プロセスのインスタンス生成
            this.deepLearningProcess = new DeepLearningTrainProcess();

            if (isEngineChainer)
            {
                this.deepLearningProcess.StandardOutput += Process_Chainer_StandardOutput;
                
            }
            else
            {
                this.deepLearningProcess.StandardOutput += Process_Pytorch_StandardOutput;
            }

            this.deepLearningProcess.ErrorOccured += this.Process_ErrorOccured;
            this.deepLearningProcess.Completed += this.Process_Completed;

            // Polls the result folder for a .dlp file every 2 seconds from initialization until
            // DisposeProcess runs.
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            this.dispatcherTimer.Tick += this.dispatcherTimer_Tick;
            this.dispatcherTimer.Start();

            this.deepLearningProcess.Initialize(this.deepLearningTrainParameter);

            // Taken after setup; .dlp and log files last written before this time are ignored by
            // CheckParameterFile and CreateErrorMessage.
            this.datetime = DateTime.Now;
        }

        /// <summary>
        /// 学習を開始します
        /// </summary>
        public void StartTrain()
        {
            Exception ex;
            // Requires a prior Initialize. A launch exception is reported through ErrorOccured
            // with its message, and Started is not raised.
            this.deepLearningProcess.Run(out ex);

            if (ex == null)
            {
                Console.WriteLine("Start Train, Create Train Folder");
                this.Started(this);
                return;
            }
            this.ErrorOccured(this, ex.Message);
        }

        /// <summary>
        /// 学習を中止します
        /// </summary>
        public bool Stop(bool isOK)
        {
            // With no process (never initialized or already disposed), there is nothing to stop
            // and true is returned.
            bool result = true;

            if (this.deepLearningProcess != null)
            {
                // isOK is passed through to the process. The parsers pass true at the stop trigger
                // and false on a nan loss, and DeepImageThresholdTrainController passes false.
                result = this.deepLearningProcess.Stop(isOK);
            }

            return result;
        }

        /// <summary>
        /// プロセスの削除
        /// </summary>
        private void DisposeProcess()
        {
            if (deepLearningProcess != null)
            {
                // Removes the handler that matches isEngineChainer, mirroring the subscription in
                // InitializeBase.
                if (isEngineChainer)
                {
                    deepLearningProcess.StandardOutput -= Process_Chainer_StandardOutput;
                }
                else
                {
                    deepLearningProcess.StandardOutput -= Process_Pytorch_StandardOutput;
                }
                deepLearningProcess.ErrorOccured -= Process_ErrorOccured;
                deepLearningProcess.Completed -= Process_Completed;
                deepLearningProcess.Dispose();
                deepLearningProcess = null;
            }

            // The timer is stopped and unhooked even when there was no process.
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= this.dispatcherTimer_Tick;
        }

        /// <summary>
        /// 学習の設定を取得します
        /// </summary>
        /// <returns>学習の設定</returns>
        private static TrainSetting GetTrainSetting(bool isMultiDirectoryTrain, string path)
        {
            // The flag picks how path is read: as a folder holding TrainSetting.xml, or as a list
            // file whose first line names a sub-folder.
            if (!isMultiDirectoryTrain)
            {
                return GetTrainSettingForSingleDirectory(path);
            }
            else
            {
                return GetTrainSettingForMultiDirectory(path);
            }
        }

        private static TrainSetting GetTrainSettingForSingleDirectory(string path)
        {
            // ディレクトリ内のTrainSetting.xmlを読み込む
            string trainXmlPath = Path.Combine(path, "TrainSetting.xml");
            // A missing file throws rather than returning null, which aborts parameter creation.
            if (File.Exists(trainXmlPath))
            {
                return TrainSetting.Load(trainXmlPath);
            }
            else
            {
                throw new Exception("TrainSetting.xml does'not exist. File=" + trainXmlPath);
            }
        }

        private static TrainSetting GetTrainSettingForMultiDirectory(string path)
        {
            // 多重ディレクトリのためのTrainData.txt
            // 内に情報が入っている

            FileInfo trainDataInfo = new FileInfo(path);
            // Only the first line is read. Example: a list file in folder A whose first line is
            // "set01" resolves to A/set01/TrainSetting.xml.
            StreamReader sr = new StreamReader(path, Encoding.UTF8);
            string pickedDirectory = sr.ReadLine();
            sr.Close();

            string trainXmlPath = Path.Combine(trainDataInfo.Directory.FullName, pickedDirectory, "TrainSetting.xml");
                

            if (File.Exists(trainXmlPath))
            {
                return TrainSetting.Load(trainXmlPath);
            }
            else
            {
                throw new Exception("TrainSetting.xml does'not exist. File=" + trainXmlPath);
            }

        }

        /// <summary>
        /// 深層学習のパラメータを作成します
        /// </summary>
        /// <returns>深層学習のパラメータ</returns>
        private DeepLearningTrainParameter CreateDeepLearningTrainParameter(string trainFolderName)
        {
            // A path that is not an existing directory is taken as a multi-directory list file.
            bool isMultiDirectoryTrain = !Directory.Exists(this.trainDataPath);

            // Single requires exactly one DeepLearningTrainOnly pre-process in the protocol; none
            // or several throw.
            DeepLearningTrainSetting deepLearningProcessTrainSetting = Protocol.PreProcessList.Single(pre => pre.ProcessType == PreProcessType.DeepLearningTrainOnly).DeepLearningTrainSetting;

            // 深層学習プロセスのトレインセッティングを取得
            TrainSetting trainSetting = GetTrainSetting(isMultiDirectoryTrain, this.trainDataPath);

            TrainSettingManager settingManager = new TrainSettingManager();

            DeepLearningTrainModeType deepLearningTrainModeType = TrainSetting.ConvertDeepLearningStructureTypeToDeepLearningTrainModeType(deepLearningProcessTrainSetting.StructureType);

            byte[] thumbnail = null;
            byte[] objectSize = null;

            // Thumbnail and object-size data are produced only in single-directory mode; in
            // multi-directory mode they stay null in the header.
            if (!isMultiDirectoryTrain)
            {
                settingManager.Initialize(trainSetting, deepLearningTrainModeType, trainSetting.TrainClipSetting.TreeName, this.trainDataPath, trainFolderName);

                thumbnail = settingManager.GetDeepBinaryHeaderThumbnailImage();

                objectSize = settingManager.GetObjectSizeContent();
            }

            DeepLearningTrainParameter parameter;
            if (isMultiDirectoryTrain)
            {
                // The parameter is built on the list file's folder, and Dataset is then set to the
                // list file path itself.
                FileInfo fileInfo = new FileInfo(this.trainDataPath);
                string trainMutipleFolder = fileInfo.Directory.FullName;

                //// パラメータをインスタンス化
                parameter = new DeepLearningTrainParameter(this.PythonSetting, this.DeepLearningEngineSetting, trainMutipleFolder, deepLearningProcessTrainSetting, trainFolderName);

                parameter.Dataset = this.trainDataPath;
            }
            else
            {
                //// パラメータをインスタンス化
                parameter = new DeepLearningTrainParameter(this.PythonSetting, this.DeepLearningEngineSetting, this.trainDataPath, deepLearningProcessTrainSetting, trainFolderName);
            }

            // Channel and class counts follow the loaded train setting's channel and label lists.
            parameter.InputChannelNumber = trainSetting.TrainChannelList.Count;

            parameter.ClassNumber = trainSetting.TrainLabelList.Count;

            parameter.SetBinaryHeader(trainSetting, thumbnail, objectSize);

            // The header is set, the result folder created, and the header written, which is the
            // same order the Initialize(param) path follows after the caller has set the header.
            parameter.CreateResultFolder();

            parameter.WriteBinaryHeader();

            return parameter;
        }

        /// <summary>
        /// 標準出力があるたびに、生成する。
        /// </summary>
        /// <param name="obj">標準出力の行</param>
        private void Process_Chainer_StandardOutput(string obj)
        {
            if (obj == null)
            {
                return;
            }
            // Lines are classified by substring in this order, so a line containing "total" never
            // reaches the later branches. Example: "total [####....] 35.20%" splits into
            // "[####....]" and "35.20", and 35.2 is raised as overall progress.
            if (obj.Contains("total"))
            {
                string[] ss = obj.Split(new string[] { " ", "　", "%" , "total"}, StringSplitOptions.RemoveEmptyEntries);
                ProgressChanged(this, double.Parse(ss[1]));
            }
            else if(obj.Contains("this epoch ["))
            {
                // this epoch [35.20%]
                // 現在のエポックの進捗度。表示の邪魔なので捨てている
            }
            else if (obj.Contains("iterations"))
            {
                // Tokens 0, 1 and 2 are read as current iteration, epoch and total iterations.
                // Example: "120 iter, 3 epoch / 1000 iterations" yields 120, 3 and 1000, raised as
                // (120, 1000, 3).
                string[] ss = obj.Split(new string[] { " ", "　", "iterations", "iter", "epoch", ",", "/" }, StringSplitOptions.RemoveEmptyEntries);
                ProgressInformationChanged(this, int.Parse(ss[0]), int.Parse(ss[2]), int.Parse(ss[1]));
                
                // Reaching or passing StopTrigger stops the process and keeps its result.
                if (int.Parse(ss[0]) >= deepLearningTrainParameter.StopTrigger)
                {
                    this.Stop(true);
                    return;
                }
            }
            else if (obj.Contains("Estimated"))
            {
                // "Estimated time of completion: 04:03:26.4178250"

                string[] ss = obj.Split(new string[] { " ", "　" }, StringSplitOptions.RemoveEmptyEntries);

                // Takes the text after the first ":" and cuts it at the first "." that follows.
                // The example line gives " 04:03:26", leading space included.
                int serialize = obj.IndexOf(":");
                
                // ":" 以後。  → 04:03:26.4178250
                string subS = obj.Substring((serialize + 1), (obj.Length - serialize - 1));

                // "." 以外:   → 04:03:26
                int index = subS.IndexOf('.');

                string time = subS.Substring(0, index);

                EstimatedTimeChanged(this, time);
                return;
            }
            else if (!obj.Contains("loss"))
            {
                // result1です。

                string[] strings = obj.Split(new string[] { " ", "　" }, StringSplitOptions.RemoveEmptyEntries);

                // Reached only for lines that match none of the earlier markers and lack "loss".
                // They are read as space-separated result rows, with the iteration in token 1 and
                // the loss in token 3. A "nan" loss raises an error and stops without keeping the
                // result.
                if (strings[3] == "nan")
                {
                    this.ErrorOccured(this, "loss value is nan!. So train process exited.");
                    this.Stop(false);
                    return;
                }

                float loss = float.Parse(strings[3]);
                // strings [1] はiteration
                int iteration = int.Parse(strings[1]);
                this.LossValueChanged(this, iteration, loss);
            }
        }

        private void Process_Pytorch_StandardOutput(string obj)
        {
            if ((obj == null) || (obj == ""))
            {
                return;
            }

            // Fields are read in the order epoch, iteration, total, last loss, loss, time left;
            // the header row, whose first field contains "epoch", is skipped.
            string[] ss = obj.Split(',');

            if (ss == null)
            {
                return;
            }

            if (ss.Length >= 4)
            {
                if (ss[0].Contains("epoch"))
                {
                    // ヘッダーはいらない.
                    return;
                }

                // The nan check looks at the fourth field (last loss), while the fifth field is
                // the loss that is reported.
                if (ss[3] == "nan")
                {
                    this.ErrorOccured(this, "loss value is nan!. So train process exited.");
                    this.Stop(false);
                    return;
                }

                // Example: "2,150,1000,0.52,0.48,00:10:00" raises loss 0.48 at iteration 150, time
                // "00:10:00", info (150, 1000, 2) and progress round(15.0) = 15.
                int epoch = int.Parse(ss[0]);
                int iteration = int.Parse(ss[1]);
                int total = int.Parse(ss[2]);
                float last_loss = float.Parse(ss[3]);
                float loss = float.Parse(ss[4]);
                string timeLeft = ss[5];

                this.LossValueChanged(this, iteration, loss);
                this.EstimatedTimeChanged(this, timeLeft);
                this.ProgressInformationChanged(this, iteration, total, epoch);
                this.ProgressChanged(this, Math.Round((double)iteration / (double)total * 100.0 , 0));

                // Here the stop needs an exact match with StopTrigger, whereas the Chainer parser
                // stops at or past it.
                if (deepLearningTrainParameter.StopTrigger == iteration)
                {
                    this.Stop(true);
                }
            }

        }

        /// <summary>
        /// The argument is a process id used to find its log file. No event is raised when no
        /// matching, non-empty log is found.
        /// </summary>
        private void Process_ErrorOccured(int obj)
        {
            string msg = CreateErrorMessage(obj);
            if (msg == null)
            {
                return;
            }
            this.ErrorOccured(this, msg);
        }

        private void Process_Completed(bool isStoped)
        {
            // Success needs both a .dlp file written since initialization and a process that was
            // not stopped. Otherwise ParameterExistChanged(false) and Complete(false, path)
            // follow, with path null when no file was found.
            Tuple<bool, string, string> ret = CheckParameterFile();
            if (ret.Item1 && !isStoped)
            {
                this.ParameterExistChanged(this, true, ret.Item2, ret.Item3);
                this.Complete(this, true, ret.Item3);
                return;
            }

            this.ParameterExistChanged(this, false, null, null);
            this.Complete(this, false, ret.Item3);
        }

        /// <summary>
        /// エラーメッセージを作成します
        /// </summary>
        /// <returns>エラーメッセージ</returns>
        private string CreateErrorMessage(int process_id)
        {
            string log = null;

            // Blocks the calling thread for 2 seconds before scanning the log folder.
            Thread.Sleep(2000);

            DirectoryInfo directoryInfo = new DirectoryInfo(this.deepLearningTrainParameter.LogFolder);
            // Keeps log files whose name contains the process id and that were written after
            // initialization.
            List<FileInfo> fileInfos =
                directoryInfo.GetFiles().Where(item =>
                    item.Name.Contains(process_id.ToString()) 
                    && (item.LastWriteTime > this.datetime)
                    ).ToList();

            if ((fileInfos == null) || ((fileInfos != null) && (fileInfos.Count == 0)))
            {
                return log;
            }

            List<string> lines = new List<string>();
            // Reads the last match in directory-listing order and reports its path followed by its
            // last line; an empty file gives null.
            StreamReader sr = new StreamReader(fileInfos.Last().FullName, Encoding.UTF8);
            while (sr.Peek() > 0)
            {
                lines.Add(sr.ReadLine());
            }
            sr.Close();

            if (lines.Count > 0)
            {
                log = "Log File: " + fileInfos.Last() + Environment.NewLine + lines.Last();
            }
            return log;
        }

        /// <summary>
        /// ディスパッチタイマーが動作した時に実行します
        /// </summary>
        /// <param name="sender">ディスパッチタイマー実行前に処理中だったオブジェクト</param>
        /// <param name="e">ディスパッチタイマー実行前に処理中だったオブジェクトのイベント</param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // DLPファイルの存在チェック
            Tuple<bool, string, string> result = this.CheckParameterFile();
            // Each tick announces again the newest fresh .dlp file or its absence, so listeners
            // receive the state every 2 seconds even when it has not changed.
            if (result.Item1)
            {
                this.ParameterExistChanged(this, true, result.Item2, result.Item3);
                return;
            }
            this.ParameterExistChanged(this, false, null, null);
        }
        
        /// <summary>
        /// パラメータファイルを確認します
        /// </summary>
        /// <returns>戻り値 成功失敗 Item1:成功失敗 Item2;ファイル名 Item3:ファイルのフルパス</returns>
        private Tuple<bool, string, string> CheckParameterFile()
        {
            string folder = this.deepLearningTrainParameter.ResultFolder;
            if (!Directory.Exists(folder))
            {
                return new Tuple<bool, string, string>(false, null, null);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(folder);
            // A name only needs to contain ".dlp"; files not written after the initialization time
            // are ignored.
            List<FileInfo> fileInfos = directoryInfo.GetFiles().Where(item => (item.Name.Contains(".dlp") && (item.LastWriteTime > this.datetime))).ToList();

            if (fileInfos == null || (fileInfos != null && fileInfos.Count == 0))
            {
                return new Tuple<bool, string, string>(false, null, null);
            }

            // The newest file by last write time wins; Item2 is its name and Item3 its full path.
            FileInfo info = fileInfos.ToList().OrderByDescending(item => item.LastWriteTime.ToOADate()).First();
            return new Tuple<bool, string, string>(true, info.Name, info.FullName);
        }

        /// <summary>
        /// 使用しているオブジェクトを開放
        /// </summary>
        public void Dispose()
        {
            // Stops the timer and releases the process along with its handlers; events subscribed
            // from outside this class are not removed.
            this.DisposeProcess();
        }
    }
}
