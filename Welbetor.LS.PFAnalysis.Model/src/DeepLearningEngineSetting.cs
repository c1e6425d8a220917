/*
 * Holds the settings for the deep-learning Python processes: the script paths, the nvidia-smi
 * path, the target GPUs with their memory sizes, the port pairs used to reach the processes, the
 * log folder, the training process settings and one pretrained model file per network structure.
 * GenDefault builds part of its defaults from disk by scanning the pretrain folder for model
 * files. SetValuesFromXElement reads each child from XML, falls back to a freshly built default
 * for any child that is missing, and then adds pretrain entries that were found only on disk.
 * GetDeepLearningSetting clones this instance and overlays the user's GPU and port choices.
 * GetTargetGPUListToDic reconciles the GPU list with the memory that nvidia-smi reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Log;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// ディープラーニングエンジン設定クラス
    /// </summary>
    [Serializable]
    public class DeepLearningEngineSetting : ICloneable
    {
        #region Xml Element Name
        /// <summary>
        /// GetElement and SetValuesFromXElement both use these names. The TrainProcessSetting child
        /// is the exception: SetValuesFromXElement looks it up by a literal name.
        /// </summary>
        public const string Element_Name = "DeepLearningEngineSetting";
        public const string TrainPythonFile_Element_Name = "TrainPythonFile";
        public const string PredictPythonFile_Element_Name = "PredictPythonFile";
        public const string GPUList_Element_Name = "GPUList";
        public const string CommunicationList_Element_Name = "CommunicationList";
        public const string LogFolder_Element_Name = "DeepLearningLogFolder";
        public const string PreTrainFileInfoList_Element_Name = "PreTrainFileInfoList";
        #endregion
        #region Constant Definition
        /// <summary>
        /// ポート番号の開始値
        /// </summary>
        private const int DefaultBasePortNum = 50001;

        /// <summary>
        /// 学習Pythonのデフォルトパス
        /// </summary>
        private const string DefaultTrainPythonFile = @"Python\ipc_train.pyc";

        /// <summary>
        /// 判定Pythonのデフォルトパス
        /// </summary>
        private const string DefaultPredictPythonFile = @"Python\ipc_predict.pyc";

        /// <summary>
        /// nvidia-smi.exeのデフォルトパス
        /// </summary>
        private const string DefaultNvidiaSmiPath = @"C:\Program Files\NVIDIA Corporation\NVSMI\nvidia-smi.exe";

        /// <summary>
        /// PreTrainファイル名の先頭部分
        /// </summary>
        private const string FCN_PreTrain_File_Name = "model_Segmentation_Welbetor_";
        /// <summary>
        /// InitPretrainModelBase searches the pretrain folder for files starting with these
        /// prefixes. VGG and VGGW both use the VGG prefix.
        /// </summary>
        private const string YSD_PreTrain_File_Name = "model_Detection_Welbetor_";
        private const string SLC_PreTrain_File_Name = "model_GateSingleLayer_Welbetor_";
        private const string VGG_PreTrain_File_Name = "model_Pretrain_Welbetor_";
        #endregion
        #region Fields
        /// <summary>
        /// 使用想定メモリサイズ
        /// </summary>
        private int threadMemorySize;

        /// <summary>
        /// nvidia-smi.exeのパス
        /// </summary>
        private string nvidiaSmiExe;

        /// <summary>
        /// 学習Pythonのファイルパス
        /// </summary>
        private ValueData<string> trainPythonFile;

        /// <summary>
        /// 判定Pythonのファイルパス
        /// </summary>
        private ValueData<string> predictPythonFile;

        /// <summary>
        /// GPU情報リスト
        /// </summary>
        private List<GPUInfo> targetGPUList;

        /// <summary>
        /// 通信情報
        /// </summary>
        private List<NetworkNode> portList;

        /// <summary>
        /// Pythonログの格納フォルダ
        /// </summary>
        private ValueData<string> logFolder;

        /// <summary>
        /// 学習処理設定
        /// </summary>
        private TrainProcessSetting trainProcessSetting;

        /// <summary>
        /// PreTrainファイル情報
        /// </summary>
        private Dictionary<DeepLearningStructureType, PreTrainFileInfo> preTrainFileInfoDic;
        #endregion
        #region Property
        /// <summary>
        /// 使用想定メモリサイズ
        /// </summary>
        /// <value>The memory size of the gpu.</value>
        public int ThreadMemorySize
        {
            get { return this.threadMemorySize; }
            set { this.threadMemorySize = value; }
        }

        /// <summary>
        /// nvidia-smi.exeのパス
        /// </summary>
        public string NvidiaSmiExe
        {
            get { return this.nvidiaSmiExe; }
            set { this.nvidiaSmiExe = value; }
        }

        /// <summary>
        /// 学習Pythonのファイルパス
        /// </summary>
        public ValueData<string> TrainPythonFile
        {
            get { return this.trainPythonFile; }
            set { this.trainPythonFile = value; }
        }

        /// <summary>
        /// 判定Pythonのファイルパス
        /// </summary>
        public ValueData<string> PredictPythonFile
        {
            get { return this.predictPythonFile; }
            set { this.predictPythonFile = value; }
        }

        /// <summary>
        /// GPU情報リスト
        /// </summary>
        public List<GPUInfo> TargetGPUList
        {
            get { return this.targetGPUList; }
            set { this.targetGPUList = value; }
        }

        /// <summary>
        /// 通信情報
        /// </summary>
        public List<NetworkNode> PortList
        {
            get { return this.portList; }
            set { this.portList = value; }
        }

        /// <summary>
        /// Pythonログの格納フォルダ
        /// </summary>
        public ValueData<string> LogFolder
        {
            get { return this.logFolder; }
            set { this.logFolder = value; }
        }

        /// <summary>
        /// 学習処理設定
        /// </summary>
        public TrainProcessSetting TrainProcessSetting
        {
            get { return this.trainProcessSetting; }
            set { this.trainProcessSetting = value; }
        }

        /// <summary>
        /// PreTrainファイル情報
        /// </summary>
        public Dictionary<DeepLearningStructureType, PreTrainFileInfo> PreTrainFileInfoDic
        {
            get { return this.preTrainFileInfoDic; }
            set { this.preTrainFileInfoDic = value; }
        }
        #endregion
        #region Public Method
        /// <summary>
        /// GPU Listを辞書形に変換し、GPUの世代情報も含めてVRAMサイズを整形
        /// </summary>
        public Dictionary<int, int> GetTargetGPUListToDic()
        {
            // 出力先
            Dictionary<int, int> outputDic = new Dictionary<int, int>();

            // nvidia-smi.exeから取得
            Dictionary<int, int> memInfo = GPUMemoryDiagnostics.GetGPUMemoryAvailable(this.NvidiaSmiExe);

            // nvidia-smi.exeから正しく取得できた場合
            if (memInfo != null)
            {
                // 指定されたデバイスのみ取得
                foreach (GPUInfo gpu in this.targetGPUList)
                {
                    // nvidia-smi.exeから取得したデバイス情報に指定したデバイスが含まれるかを調査
                    if (memInfo.ContainsKey(gpu.ID) == true)
                    {
                        // 指定されたメモリサイズよりもシステムの空きメモリの方が多ければ指定されたもので
                        if (gpu.MemorySize < memInfo[gpu.ID])
                        {
                            // デバイスIDならメモリサイズは
                            outputDic.Add(gpu.ID, gpu.MemorySize);
                        }
                        // システムの空きメモリの方が少なければ、空いているメモリの大きさで計算
                        else
                        {
                            // This branch runs when the requested size is not below the available
                            // memory nvidia-smi reports, so the available amount is stored.
                            // Together with the branch above, this keeps the smaller of the two
                            // values: requested 16 with 10 available gives 10, and requested 8
                            // with 10 available gives 8.
                            outputDic.Add(gpu.ID, memInfo[gpu.ID]);
                        }
                    }
                    // CPU処理の場合
                    else if(gpu.ID == -1)
                    {
                        // メモリは全量使用可能
                        outputDic.Add(gpu.ID, gpu.MemorySize);
                    }
                }
            }
            // nvidia-smi.exeから取得できなかった場合、強制的にそのまま登録
            else
            {
                // 指定されたデバイスのみ取得
                foreach (GPUInfo gpu in this.targetGPUList)
                {
                    // Without nvidia-smi data, every listed ID, including -1, is added with its
                    // requested size and no check.
                    outputDic.Add(gpu.ID, gpu.MemorySize);
                }
            }

            // When the query succeeds, IDs that nvidia-smi does not report are dropped, except -1,
            // the CPU case, which keeps its requested size. A GPU ID that appears twice in the
            // list makes Dictionary.Add throw an ArgumentException.
            return outputDic;
        }

        /// <summary>
        /// リストの情報をタプルのリストに変換
        /// </summary>
        public List<Tuple<int, int>> GetPortListToTupleList()
        {
            // 出力先
            List<Tuple<int, int>> outputDic = new List<Tuple<int, int>>();

            // Only the two port numbers of each node are used; IP, LocalIP and MachineName are not
            // part of the result.
            foreach (NetworkNode nNode in this.portList)
            {
                // Item1 is Port and Item2 is LocalPort, in list order. With the default list, the
                // first tuple is (50001, 50002).
                outputDic.Add(new Tuple<int, int>(nNode.Port, nNode.LocalPort));
            }

            return outputDic;
        }

        /// <summary>
        /// ユーザー設定を踏まえたディープラーニング設定
        /// </summary>
        public DeepLearningEngineSetting GetDeepLearningSetting(UserSetting userSetting)
        {
            // The receiver is cloned first, so it keeps its own values and the caller gets an
            // independent setting to adjust.
            DeepLearningEngineSetting retSetting = this.Clone() as DeepLearningEngineSetting;

            // ユーザー推論設定を反映
            if (userSetting != null && userSetting.DeepLearningUserSetting != null)
            {
                // ユーザー設定値の整合性を維持するためにクローンを作成して
                DeepLearningUserSetting usCopy = userSetting.DeepLearningUserSetting.Clone() as DeepLearningUserSetting;

                // GPU情報上書き有効の場合はGPUリストを上書き
                if (usCopy.IsOverwriteGPUInfo == true && usCopy.TargetGPUList != null)
                {
                    // The GPU list is replaced only when the user asked to overwrite it and
                    // supplied a list; otherwise the list cloned from this instance stays.
                    retSetting.TargetGPUList = usCopy.TargetGPUList;
                }

                // 通信情報を設定
                retSetting.PortList = usCopy.PortList;
            }


            // The port list, by contrast, is taken from the user copy whenever a user
            // deep-learning setting exists. Without one, the result is a plain clone of this
            // instance.
            return retSetting;
        }

        #region GetInstance
        /// <summary>
        /// Unlike the other setting readers here, any missing child falls back to its default, so a
        /// partial element still produces a fully populated instance.
        /// </summary>
        public static DeepLearningEngineSetting GetInstance(XElement element)
        {
            DeepLearningEngineSetting instance = new DeepLearningEngineSetting();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }
        #endregion
        #region GetElement
        /// <summary>
        /// Every reference member is dereferenced while writing, so none may be null.
        /// ThreadMemorySize and NvidiaSmiExe become attributes, and the rest become child elements
        /// in the order below. A null NvidiaSmiExe leaves its attribute out, because
        /// SetAttributeValue with null removes the attribute.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // メモリサイズ
            element.SetAttributeValue(ns + "ThreadMemorySize", this.ThreadMemorySize);

            // nvidia-smi.exeのパス
            element.SetAttributeValue(ns + "NvidiaSmiExe", this.NvidiaSmiExe);

            // ディープラーニング学習Python.pycファイルの絶対パス.pycファイルがなければ学習もしくは判定Pythonより作成
            element.Add(this.TrainPythonFile.GetElement(TrainPythonFile_Element_Name));

            // ディープラーニング判定Python.pycファイルの絶対パス.pycファイルがなければ学習もしくは判定Pythonより作成
            element.Add(this.PredictPythonFile.GetElement(PredictPythonFile_Element_Name));

            // GPU情報リスト
            element.Add(this.GetElementGPUList(ns, GPUList_Element_Name, this.TargetGPUList));

            // ネットワーク情報リスト
            element.Add(this.GetElementCommunicationList(ns, CommunicationList_Element_Name, this.PortList));

            // ディープラーニングログ出力フォルダのパス
            element.Add(this.LogFolder.GetElement(LogFolder_Element_Name));

            // 学習処理設定
            element.Add(this.TrainProcessSetting.GetElement());

            // PreTrainFileInfoList
            element.Add(this.GetElementPreTrainFileInfoList(ns, PreTrainFileInfoList_Element_Name, this.PreTrainFileInfoDic));

            // PreTrainFileInfoList holds the current dictionary, including entries that came from
            // the disk scan, so writing the setting records those file paths too.
            return element;
        }
        #endregion
        #endregion
        #region Private Method
        /// <summary>
        /// From XELement
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // デフォルト値を用意しておく
            DeepLearningEngineSetting defaultModel = GenDefault();

            // メモリサイズ
            XAttribute threadMemorySizeAttr = element.Attribute(ns + "ThreadMemorySize");
            // defaultModel comes from GenDefault, so every parse also scans
            // FolderUtil.DeepLearningParameter for model files. Each member below takes the XML
            // value when the child or attribute is present and the default otherwise. The fallback
            // objects are freshly built, so they are shared with no other instance. The int cast
            // throws a FormatException on non-numeric text.
            this.ThreadMemorySize = (threadMemorySizeAttr != null) ? (int)threadMemorySizeAttr : defaultModel.ThreadMemorySize;

            // nvidia-smi.exeのパス
            XAttribute nvidiaSmiExeAttr = element.Attribute(ns + "NvidiaSmiExe");
            // A missing attribute gives the standard nvidia-smi path, while an empty attribute is
            // kept as an empty string.
            this.NvidiaSmiExe = (nvidiaSmiExeAttr != null) ? (string)nvidiaSmiExeAttr : defaultModel.NvidiaSmiExe;

            // ディープラーニング学習Python.pycファイルの絶対パス.pycファイルがなければ学習もしくは判定Pythonより作成
            XElement trainPythonFileXElement = element.Element(ns + TrainPythonFile_Element_Name);
            this.TrainPythonFile = (trainPythonFileXElement != null) ? ValueData<string>.GetInstance(trainPythonFileXElement) : defaultModel.TrainPythonFile;

            // ディープラーニング判定Python.pycファイルの絶対パス.pycファイルがなければ学習もしくは判定Pythonより作成
            XElement predictPythonFileXElement = element.Element(ns + PredictPythonFile_Element_Name);
            this.PredictPythonFile = (predictPythonFileXElement != null) ? ValueData<string>.GetInstance(predictPythonFileXElement) : defaultModel.PredictPythonFile;

            // GPU情報リスト
            XElement gpuListXElement = element.Element(ns + GPUList_Element_Name);
            // An empty GPUList element yields an empty list, not the default single GPU 0, because
            // only a missing element triggers the fallback.
            this.TargetGPUList = (gpuListXElement != null) ? GetInstanceGPUList(gpuListXElement) : defaultModel.TargetGPUList;

            // ネットワーク情報リスト
            XElement networkListXElement = element.Element(ns + CommunicationList_Element_Name);
            // The same rule applies to ports: an empty CommunicationList gives no ports, not the
            // eight defaults.
            this.PortList = (networkListXElement != null) ? GetInstanceCommunicationList(networkListXElement) : defaultModel.PortList;

            // ディープラーニングログ出力フォルダのパス
            XElement pythonLogElement = element.Element(ns + LogFolder_Element_Name);
            this.LogFolder = (pythonLogElement != null) ? ValueData<string>.GetInstance(pythonLogElement) : defaultModel.LogFolder;

            // 学習処理設定
            XElement trainProcessSetting = element.Element(ns + "TrainProcessSetting");
            // The child name is a literal here, while GetElement adds whatever element
            // TrainProcessSetting.GetElement produces. If the two names differed, the stored value
            // would not be read back, and the default would be used instead.
            this.TrainProcessSetting = (trainProcessSetting != null) ? TrainProcessSetting.GetInstance(trainProcessSetting) : defaultModel.TrainProcessSetting;

            // preTrainFileInfo
            XElement preTrainFileInfoListElement = element.Element(ns + PreTrainFileInfoList_Element_Name);
            // With no list element, the whole dictionary comes from the disk scan.
            this.PreTrainFileInfoDic = (preTrainFileInfoListElement != null) ? GetInstancePreTrainFileInfoList(preTrainFileInfoListElement) : defaultModel.PreTrainFileInfoDic;

            // PreTrainファイルの情報は全て存在するように初期化
            foreach (KeyValuePair<DeepLearningStructureType, PreTrainFileInfo> kvp in defaultModel.PreTrainFileInfoDic)
            {
                // In this merge step, every structure type found on disk but absent from the XML
                // is added. Entries from the XML stay as they are, even if their file no longer
                // exists. For example, if the XML lists only FCN and the folder holds FCN and VGG
                // files, FCN keeps its XML path and VGG gets the scanned path.
                if(this.PreTrainFileInfoDic.ContainsKey(kvp.Key) == false)
                {
                    // The default value object is added directly; defaultModel is not used after
                    // this method, so nothing else holds it.
                    this.PreTrainFileInfoDic.Add(kvp.Key, kvp.Value);
                }
            }

        }

        /// <summary>
        /// GPU情報 To XElement
        /// </summary>
        /// <returns></returns>
        private XElement GetElementGPUList(XNamespace ns, string targetElementName, List<GPUInfo> outputList)
        {
            XElement element = new XElement(ns + targetElementName);

            // 出力するGPUIDリストを回して要素を作成
            for (int i = 0; i < outputList.Count; i++)
            {
                // One element is written per GPU, in list order; the list must not be null.
                element.Add(outputList[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// XElement To GPU情報
        /// </summary>
        /// <returns></returns>
        private static List<GPUInfo> GetInstanceGPUList(XElement element)
        {
            List<GPUInfo> instance = new List<GPUInfo>();

            // GPUID情報の要素を取得
            var gpuIDelmList = element.Elements();

            // GPUID情報の要素を回してLIst情報を作成
            foreach (XElement gpuIDElm in gpuIDelmList)
            {
                // Every child is parsed as a GPUInfo whatever its name.
                instance.Add(GPUInfo.GetInstance(gpuIDElm));
            }

            return instance;
        }

        /// <summary>
        /// Network情報 To XElement
        /// </summary>
        /// <returns></returns>
        private XElement GetElementCommunicationList(XNamespace ns, string targetElementName, List<NetworkNode> outputList)
        {
            XElement element = new XElement(ns + targetElementName);

            // 出力する通信情報リストを回して要素を作成
            for (int i = 0; i < outputList.Count; i++)
            {
                // The layout matches the GPU list: one NetworkNode element per node, in order.
                element.Add(outputList[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// XElement To Network情報
        /// </summary>
        /// <returns></returns>
        private static List<NetworkNode> GetInstanceCommunicationList(XElement element)
        {
            List<NetworkNode> instance = new List<NetworkNode>();

            // Port情報の要素を取得
            var NetworkElmList = element.Elements();

            // Port情報の要素を回してLIst情報を作成
            foreach (XElement NetworkElm in NetworkElmList)
            {
                // Each child becomes a NetworkNode through NetworkNode.GetInstance, which needs
                // the Port and LocalPort attributes.
                instance.Add(NetworkNode.GetInstance(NetworkElm));
            }

            return instance;
        }

        /// <summary>
        /// PreTrainFileInfo情報 To XElement
        /// </summary>
        /// <returns></returns>
        private XElement GetElementPreTrainFileInfoList(XNamespace ns, string targetElementName, Dictionary<DeepLearningStructureType, PreTrainFileInfo> outputDic)
        {
            XElement element = new XElement(ns + targetElementName);

            // 出力するPreTrainファイル情報を回して要素を作成
            foreach (KeyValuePair<DeepLearningStructureType, PreTrainFileInfo> kvp in outputDic)
            {
                // Only the values are written. The key is not stored separately; reading restores
                // it from each value's StructureType.
                element.Add(kvp.Value.GetElement());
            }

            return element;
        }

        /// <summary>
        /// XElement To PreTrainFileInfo情報
        /// </summary>
        /// <returns></returns>
        private static Dictionary<DeepLearningStructureType, PreTrainFileInfo> GetInstancePreTrainFileInfoList(XElement element)
        {
            Dictionary<DeepLearningStructureType, PreTrainFileInfo> instance = new Dictionary<DeepLearningStructureType, PreTrainFileInfo>();

            // PreTrainファイル情報の要素を取得
            var elmList = element.Elements();

            // PreTrainファイル情報の要素を回して辞書を作成
            foreach (XElement elm in elmList)
            {
                PreTrainFileInfo pti = PreTrainFileInfo.GetInstance(elm);
                // Entries are keyed by StructureType, so two elements with the same type make
                // Dictionary.Add throw an ArgumentException.
                instance.Add(pti.StructureType, pti);
            }

            return instance;
        }
        #endregion
        #region GenDefault
        /// <summary>
        /// 設定クラスのデフォルト値定義
        /// </summary>
        /// <returns></returns>
        public static DeepLearningEngineSetting GenDefault()
        {
            // The defaults are ThreadMemorySize 4, the standard nvidia-smi path, the default
            // script paths, GPU 0 with MemorySize 16, the FolderUtil.PythonLog folder and the
            // default training settings. Ports and pretrain files are filled in below.
            DeepLearningEngineSetting retSetting = new DeepLearningEngineSetting()
            {
                ThreadMemorySize = 4,
                NvidiaSmiExe = DefaultNvidiaSmiPath,
                TrainPythonFile = new ValueData<string>() { Value = DefaultTrainPythonFile },
                PredictPythonFile = new ValueData<string>() { Value = DefaultPredictPythonFile },
                TargetGPUList = new List<GPUInfo>() { new GPUInfo() { ID = 0, MemorySize = 16} },
                PortList = new List<NetworkNode>(),
                LogFolder = new ValueData<string>() { Value = FolderUtil.PythonLog},
                TrainProcessSetting = TrainProcessSetting.GenDefault()
            };

            // ポート
            for (int i = 0; i < 8; i++)
            {
                // The loop makes eight nodes with two consecutive ports each: i = 0 gives
                // 50001/50002 and i = 7 gives 50015/50016, so ports 50001 to 50016 are used.
                int port = DefaultBasePortNum + i * 2;

                NetworkNode networkNode = new NetworkNode()
                {
                    IP = "localhost",
                    Port = port,
                    LocalIP = "localhost",
                    LocalPort = port + 1
                };

                // The field is used directly here; it refers to the same list that the initializer
                // assigned through PortList.
                retSetting.portList.Add(networkNode);
            }

            // The result depends on the folder contents at the time of the call, so two calls can
            // give different dictionaries.
            retSetting.PreTrainFileInfoDic = GenDefault_PreTrainFileInfoList();

            return retSetting;
        }

        /// <summary>
        /// Looks up one model file per structure type in FolderUtil.DeepLearningParameter and
        /// returns only the types for which a file was found, so the dictionary can hold from zero
        /// to five entries.
        /// </summary>
        public static Dictionary<DeepLearningStructureType, PreTrainFileInfo> GenDefault_PreTrainFileInfoList()
        {
            // PreTrainファイル格納フォルダ
            System.IO.DirectoryInfo dInfo = new DirectoryInfo(FolderUtil.DeepLearningParameter);

            // 出力先
            Dictionary<DeepLearningStructureType, PreTrainFileInfo> outputDic = new Dictionary<DeepLearningStructureType, PreTrainFileInfo>();

            // FCN
            PreTrainFileInfo fcnModel = InitPretrainModelBase(DeepLearningStructureType.FCN, FCN_PreTrain_File_Name, dInfo);
            if (fcnModel != null) outputDic.Add(DeepLearningStructureType.FCN, fcnModel);

            // YSD
            PreTrainFileInfo ysdModel = InitPretrainModelBase(DeepLearningStructureType.YSD, YSD_PreTrain_File_Name, dInfo);
            if (ysdModel != null) outputDic.Add(DeepLearningStructureType.YSD, ysdModel);

            // SLC
            PreTrainFileInfo slcModel = InitPretrainModelBase(DeepLearningStructureType.SLC, SLC_PreTrain_File_Name, dInfo);
            if (slcModel != null) outputDic.Add(DeepLearningStructureType.SLC, slcModel);

            // VGG
            PreTrainFileInfo vggModel = InitPretrainModelBase(DeepLearningStructureType.VGG, VGG_PreTrain_File_Name, dInfo);
            if (vggModel != null) outputDic.Add(DeepLearningStructureType.VGG, vggModel);

            // VGGW
            PreTrainFileInfo vggwModel = InitPretrainModelBase(DeepLearningStructureType.VGGW, VGG_PreTrain_File_Name, dInfo);
            // VGGW is searched with the VGG prefix, so when a VGG file exists, both entries hold
            // the same path, each with its own StructureType.
            if (vggwModel != null) outputDic.Add(DeepLearningStructureType.VGGW, vggwModel);

            return outputDic;
        }

        /// <summary>
        /// preTrainモデルの初期化のベース
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="modelFileName"></param>
        /// <param name="dInfo"></param>
        /// <returns></returns>
        private static PreTrainFileInfo InitPretrainModelBase(DeepLearningStructureType modelName, string modelFileName, DirectoryInfo dInfo)
        {
            // GetFiles applies the prefix followed by the *.dl? wildcard, and it throws a
            // DirectoryNotFoundException when the folder does not exist.
            FileInfo[] fInfos = dInfo.GetFiles(modelFileName + "*.dl?");

            if (fInfos != null && fInfos.Count() > 0)
            {
                // When several files match, the first one GetFiles returns is used, and .NET does
                // not guarantee the order of that result.
                return new PreTrainFileInfo()
                {
                    StructureType = modelName,
                    FilePath = fInfos.First().FullName
                };
            }

            // A null result tells GenDefault_PreTrainFileInfoList to leave this type out.
            return null;
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns>このインスタンスのコピー</returns>
        public object Clone()
        {
            // 値型とインスタンス共通のものをコピーする
            DeepLearningEngineSetting copyInstance = this.MemberwiseClone() as DeepLearningEngineSetting;

            // MemberwiseClone copies ThreadMemorySize and NvidiaSmiExe by value but would share
            // every reference member, so each of those is replaced with its own Clone result.
            copyInstance.TrainPythonFile = this.TrainPythonFile.Clone() as ValueData<string>;
            copyInstance.PredictPythonFile = this.PredictPythonFile.Clone() as ValueData<string>;
            copyInstance.LogFolder = this.LogFolder.Clone() as ValueData<string>;
            copyInstance.TrainProcessSetting = this.TrainProcessSetting.Clone() as TrainProcessSetting;

            // GPU情報
            copyInstance.TargetGPUList = new List<GPUInfo>();
            // The lists are rebuilt from cloned elements, so adding, removing or editing GPUs or
            // nodes on the copy does not change the source.
            foreach (GPUInfo gpu in this.targetGPUList)
            {
                copyInstance.TargetGPUList.Add(gpu.Clone() as GPUInfo);
            }

            // IP情報
            copyInstance.PortList = new List<NetworkNode>();
            foreach (NetworkNode port in this.PortList)
            {
                copyInstance.PortList.Add(port.Clone() as NetworkNode);
            }

            // PreTrainFileInfoDic
            copyInstance.PreTrainFileInfoDic = new Dictionary<DeepLearningStructureType, PreTrainFileInfo>();
            foreach (KeyValuePair<DeepLearningStructureType, PreTrainFileInfo> kvp in this.PreTrainFileInfoDic)
            {
                if (kvp.Value != null)
                {
                    PreTrainFileInfo cloneInstance = kvp.Value.Clone() as PreTrainFileInfo;
                    // The copy is keyed by the cloned value's StructureType, which equals the
                    // original key for dictionaries built by the methods in this class.
                    copyInstance.PreTrainFileInfoDic.Add(cloneInstance.StructureType, cloneInstance);
                }
                else
                {
                    // A null entry is carried over under its original key instead of being cloned.
                    copyInstance.PreTrainFileInfoDic.Add(kvp.Key, null);
                }
            }

            // The copy holds none of the source's lists, dictionary or setting objects; any
            // sharing below that level depends on each member's own Clone.
            return copyInstance;
        }
        #endregion
    }
}
