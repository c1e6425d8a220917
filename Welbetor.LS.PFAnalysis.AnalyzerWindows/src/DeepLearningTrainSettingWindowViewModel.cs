/*
 * Backs the dialog that starts a deep learning training run, owning a
 * DeepLearningTrainSettingViewModel for the options plus the dataset path and an output suffix.
 * The suffix setter revalidates on every change. StarCommand stays disabled until the dataset path
 * exists, the suffix is valid and a pretrained model file exists for the selected structure;
 * running it closes the window with DialogResult true. The caller can then build the training
 * protocol from the chosen options through CreateDeepLearningTrainProtocol.
 */
using Welbetor.LS.PF.ControlLibrary;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.Utility;
using System.IO;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 深層学習ウィンドウの ViewModel クラス
    /// </summary>
    public class DeepLearningTrainSettingWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="trainModeType">深層学習タイプ</param>
        /// <param name="dataFolder">学習データセットフォルダ</param>
        public DeepLearningTrainSettingWindowViewModel(DeepLearningTrainModeType trainModeType, string dataFolder, string fileSuffix)
        {
            this.deepLearningTrainSettingViewModel = new DeepLearningTrainSettingViewModel();
            // Uses the default stop count of 3000, so the inner model starts with the mode's
            // default structure and the Stable optimizer.
            this.deepLearningTrainSettingViewModel.Initialize(trainModeType);
            this.DatasetFolder = dataFolder;
            // Assigned through the setter so IsFileSuffixError is computed for the initial suffix.
            this.FileSuffix = fileSuffix;
        }

        /// <summary>
        /// SettingProvider へアクセスするときは、この AppProvider を使う事を推奨します。
        /// </summary>
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        private string datasetFolder = null;
        /// <summary>
        /// 学習データセットフォルダ
        /// </summary>
        public string DatasetFolder
        {
            get { return datasetFolder; }
            set { datasetFolder = value; RaisePropertyChanged("DatasetFolder"); }
        }

        /// <summary>
        /// 出力フォルダのサフィックス（予定）
        /// </summary>
        private string fileSuffix = "";
        /// <summary>
        /// 出力フォルダのサフィックス（予定）
        /// </summary>
        public string FileSuffix
        {
            get { return fileSuffix; }
            set
            {
                fileSuffix = value;
                // The flag is recomputed only here; changing MaxSuffixByteCount later does not
                // recheck the current suffix.
                this.IsFileSuffixError = CheackFileSuffix(value);
                RaisePropertyChanged("FileSuffix");
            }
        }

        private bool isFileSuffixError = false;
        public bool IsFileSuffixError
        {
            get { return isFileSuffixError; }
            set { isFileSuffixError = value; RaisePropertyChanged("IsFileSuffixError"); }
        }

        /// <summary>
        /// サフィックス 24 バイト制限
        /// </summary>
        private int maxSuffixByteCount = 24;
        /// <summary>
        /// サフィックス 24 バイト制限
        /// </summary>
        public int MaxSuffixByteCount
        {
            get { return maxSuffixByteCount; }
            set { maxSuffixByteCount = value; RaisePropertyChanged("MaxSuffixByteCount"); }
        }

        private DeepLearningTrainSettingViewModel deepLearningTrainSettingViewModel = null;
        public DeepLearningTrainSettingViewModel DeepLearningTrainSettingViewModel
        {
            get { return deepLearningTrainSettingViewModel; }
            set { deepLearningTrainSettingViewModel = value; RaisePropertyChanged("DeepLearningTrainSettingViewModel"); }
        }

        private RelayCommand<Window> starCommand = null;
        /// <summary>
        /// 解析実行コマンド
        /// </summary>
        public ICommand StarCommand
        {
            get
            {
                if (this.starCommand == null)
                {
                    this.starCommand = new RelayCommand<Window>(window =>
                    {
                        // Setting DialogResult to true is what tells the caller of ShowDialog that
                        // the user chose to start.
                        window.DialogResult = true;
                        window.Close();
                    }, window =>
                    {
                        // The dataset may be either a folder or a single file; a null or missing
                        // path makes both checks false and disables the command.
                        if (!Directory.Exists(this.DatasetFolder) && !File.Exists(this.DatasetFolder))
                        {
                            return false;
                        }
                        if (IsFileSuffixError)
                        {
                            return false;
                        }
                        if (!this.CheckPretrainModel())
                        {
                            return false;
                        }
                        return true;
                    });
                }
                return this.starCommand;
            }
        }

        private Visibility debugVisibility = Visibility.Collapsed;
        /// <summary>
        /// デバッグメニューの表示非表示
        /// </summary>
        public Visibility DebugVisibility
        {
            get
            {
                return this.debugVisibility;
            }
            set
            {
                this.debugVisibility = value;
                RaisePropertyChanged("DebugVisibility");
            }
        }

        /// <summary>
        /// 現在の設定状態から、AnalysisProtcol を作成。
        /// </summary>
        /// <returns>深層学習の解析プロトコル</returns>
        public AnalysisProtocol CreateDeepLearningTrainProtocol()
        {
            var trainSetting = this.DeepLearningTrainSettingViewModel.GetDeepLearningTrainSetting();
            // The protocol is built for the user name of AppProvider's current account, read at
            // call time.
            return ProtocolProvider.GetDeepLearningTrainProtocol(AppProvider.Current.AccountProvider.Account.UserName, trainSetting);
        }

        /// <summary>
        /// 禁則文字チェック
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool CheackFileSuffix(string str)
        {
            // An empty suffix is not treated as an error, so leaving it blank still allows a
            // start.
            if (str == "")
            {
                return false;
            }
            var forbiddenCharExsits = FileUtil.CheckInvalidCharInFileName(str) == false;
            // The limit counts UTF-8 bytes, not characters: eight three-byte characters make 24
            // bytes and pass, a ninth makes 27 and fails, while 24 ASCII characters pass.
            var byteCount = Encoding.UTF8.GetByteCount(str);
            // Returns true when the suffix is invalid, matching the meaning of IsFileSuffixError
            // rather than that of a pass check.
            return forbiddenCharExsits || byteCount > maxSuffixByteCount;
        }

        private bool CheckPretrainModel()
        {
            var pretrainFileInfoDic = this.SettingProvider.DeepLearningEngineSetting.PreTrainFileInfoDic;
            var structureType = this.DeepLearningTrainSettingViewModel.SelectedStructureMenu.StructureType;
            // A structure without an entry gives a null path, and File.Exists(null) returns false,
            // so the start command stays disabled instead of throwing.
            var filePath = pretrainFileInfoDic.ContainsKey(structureType) ? pretrainFileInfoDic[structureType].FilePath : null;
            return File.Exists(filePath);
        }
    }
}
