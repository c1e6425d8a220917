/*
 * Drives the detail panel for one measurement folder. Set stores the folder, its metadata
 * convertor and its report folder, then UpdateMetaData opens the named measurement metadata file
 * and fills MetaDataViewModel. Analysis details go to the nested
 * AnalysisDataDetailControlViewModel, which loads them only when metadata exists without error and
 * gets block channel lists through GetMetaDataChannelList. After an analysis loads, its well list
 * is placed on the protocol's measurement block. IsMetaDataError and IsConverted decide whether
 * ConvertDataCommand may run. A successful conversion reloads metadata and analysis, then raises
 * Conveted.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.CQ1;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>メタデータ表示コントロールユニット詳細パネル内のAnalysisに関する情報を表示するコントロールの
    /// </summary>
    public class MetaDataDetailControlViewModel : ViewModelBase
    {
        /// <summary>AccountProviderを取得する。</summary>
        public AccountProvider AccountProvider
        { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>SettingProviderを取得する。</summary>
        public SettingProvider SettingProvider
        { get { return AppProvider.Current.SettingProvider; } }

        /// <summary>StatusProviderを取得する。</summary>
        public SoftwareStatusProvider StatusProvider
        { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>Loggerを取得する。</summary>
        public LogProvider Logger
        { get { return AppProvider.Current.Logger; } }

        /// <summary>WindowItemProviderを取得する。</summary>
        public WindowItemProvider WindowItemProvider
        { get { return AppProvider.Current.WindowItem; } }

        private string path;
        /// <summary>対象データのフォルダパスを取得する。</summary>
        public string Path
        {
            get { return path; }
            private set
            {
                path = value;
                RaisePropertyChanged("Path");
            }
        }

        private IMetaDataConvertor convertor;
        /// <summary>対象データに適したConvvertorを取得する。</summary>
        public IMetaDataConvertor Convertor
        {
            get { return convertor; }
            private set
            {
                convertor = value;
                RaisePropertyChanged("Convertor");
                // IsCQ1Convertor is derived from Convertor, so it is raised with it.
                RaisePropertyChanged("IsCQ1Convertor");
            }
        }

        private string metaDataFileName;
        /// <summary>表示対象のMeasurementMetaDataファイル名を取得する。</summary>
        public string MetaDataFileName
        {
            get { return metaDataFileName; }
            private set
            {
                metaDataFileName = value;
                RaisePropertyChanged("MetaDataFileName");
                // IsConverted is derived from the file name: null means no measurement metadata
                // file is known for this folder.
                RaisePropertyChanged("IsConverted");
            }
        }

        /// <summary>表示対象のデータがMeasurementMetaDataに変換済みかどうかのフラグを取得する。</summary>
        public bool IsConverted
        { get { return metaDataFileName != null; } }

        /// <summary>表示対象のデータがCQ1MetaDataに変換済みかどうかのフラグを取得する。</summary>
        public bool IsCQ1Convertor
        { get { return Convertor != null && Convertor is CQ1MetaDataConvertor; } }

        /// <summary>
        /// ConvertMeasurement passes this as the only element of the parameter array given to
        /// ConvertMeasurementAction.
        /// </summary>
        private CQ1MetaDataConvertParameter.ImagingTimeMode selectedTimeMode;
        /// <summary>MeasurementMetaData変換の撮影時刻情報取得元を取得する。 </summary>
        public CQ1MetaDataConvertParameter.ImagingTimeMode SelectedTimeMode
        {
            get { return selectedTimeMode; }
            set
            {
                selectedTimeMode = value;
                RaisePropertyChanged("SelectedTimeMode");
            }
        }

        // Measurementメタデータ情報
        private MeasurementMetaDataViewModel metaDataViewModel = new MeasurementMetaDataViewModel();
        /// <summary>MeasurementMetaDataの情報を表示するコントロールのViewModelを取得または設定する。</summary>
        public MeasurementMetaDataViewModel MetaDataViewModel
        {
            get { return metaDataViewModel; }
            set
            {
                metaDataViewModel = value;
                RaisePropertyChanged("MetaDataViewModel");
            }
        }

        private string descriptionFolder;
        /// <summary>
        /// MeasurementMetaDataの情報を表示するコントロールのビュー情報
        /// </summary>
        public string DescriptionFolder
        {
            get { return descriptionFolder; }
            set
            {
                descriptionFolder = value;
                RaisePropertyChanged("DescriptionFolder");
            }
        }

        /// <summary>
        /// Created once and kept. ResetAnalysis resets it through this field, and UpdateAnalysis
        /// reads its stored path and file name.
        /// </summary>
        private AnalysisDataDetailControlViewModel analysisViewModel = new AnalysisDataDetailControlViewModel();
        /// <summary>Analysisの情報を表示するコントロールのViewModelを取得または設定する。</summary>
        public AnalysisDataDetailControlViewModel AnalysisViewModel
        {
            get { return analysisViewModel; }
            set
            {
                analysisViewModel = value;
                RaisePropertyChanged("AnalysisViewModel");
            }
        }

        private ReportFolderControlViewModel reportFolderViewModel;
        /// <summary>同梱情報として、ReportFolderのViewModelを取得または設定する。</summary>
        public ReportFolderControlViewModel ReportFolderViewModel
        {
            get { return reportFolderViewModel; }
            set
            {
                reportFolderViewModel = value;
                RaisePropertyChanged("ReportFolderViewModel");
            }
        }

        private bool isMetaDataError;
        /// <summary>MeasurementMetaDataまたはAnalysisの情報にエラーがあるかどうかのフラグを取得または設定する。</summary>
        public bool IsMetaDataError
        {
            get { return isMetaDataError; }
            set
            {
                isMetaDataError = value;
                RaisePropertyChanged("IsMetaDataError");
                RaisePropertyChanged("VisibleData");
                RaisePropertyChanged("VisibleReConvert");
                // IsMetaDataError drives VisibleData and, through it, VisibleReConvert, which the
                // can-execute check of ConvertDataCommand reads. ForceControlToCallCanExecute is
                // called after these notifications.
                ForceControlToCallCanExecute();
            }
        }

        private string errorMessage;
        /// <summary>MeasurementMetaDataまたはAnalysisの情報に関するエラーメッセージを取得する。</summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
                // VisibleData is not raised here because it depends on IsMetaDataError, not on the
                // message.
                RaisePropertyChanged("VisibleError");
            }
        }

        /// <summary>MeasurementMetaDataまたはAnalysisの情報のコントロールの表示状態を取得する。</summary>
        public Visibility VisibleData
        {
            get
            {
                if (IsMetaDataError)
                { return Visibility.Collapsed; }
                else
                { return Visibility.Visible; }
            }
        }

        /// <summary>MeasurementMetaDataまたはAnalysisの情報に関するエラーメッセージのコントロールの表示状態を取得する。</summary>
        public Visibility VisibleError
        {
            get
            {
                if (errorMessage is null)
                { return Visibility.Collapsed; }
                else
                { return Visibility.Visible; }
            }
        }

        /// <summary>データの再変換を行う条件を満たしているかどうかに対応付けたコントロールの表示状態を取得する。</summary>
        public Visibility VisibleReConvert
        {
            get
            {
                // VisibleData is collapsed exactly when IsMetaDataError is true, so this is
                // Visible only after a metadata error, which is when reconversion is offered.
                if (VisibleData == Visibility.Collapsed)
                { return Visibility.Visible; }
                else
                { return Visibility.Collapsed; }
            }
        }

        /// <summary>
        /// The default returns null, which ConvertMeasurement treats as no result, so the command
        /// changes nothing until a caller supplies a real action.
        /// </summary>
        private Func<string, IMetaDataConvertor, object[], string> convertMeasurementAction = (path, convertor, param) => null;
        /// <summary>測定データをメタデータへ変換する処理を取得または設定する。</summary>
        public Func<string, IMetaDataConvertor, object[], string> ConvertMeasurementAction
        {
            get { return convertMeasurementAction; }
            set
            {
                convertMeasurementAction = value;
                RaisePropertyChanged("ConvertMeasurementAction");
            }
        }

        /// <summary>Measurementデータをメタデータ変換させる機能を持つコマンドを取得する。 </summary>
        public ICommand ConvertDataCommand
        {
            get
            {
                // Created on first access and reused. Both lambdas read Path, Convertor and the
                // flags when they run, not when the command was built.
                if (convertDataCommand == null)
                {
                    convertDataCommand = new RelayCommand(
                        () =>
                        {
                            // The previous status is restored afterwards, also when
                            // ConvertMeasurement throws.
                            var oldStatus = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.Convert;

                            try
                            {
                                // メタデータ化
                                ConvertMeasurement(Path, Convertor);
                            }
                            finally
                            {
                                StatusProvider.Status = oldStatus;
                            }
                        },
                        () =>
                        {
                            // Runs only when logged in, idle and a folder is set, and either no
                            // metadata file exists yet or the existing one failed to load.
                            // Example: a converted folder with valid metadata has IsConverted true
                            // and VisibleReConvert Collapsed, so the command is disabled.
                            return AccountProvider.IsLogin
                            && StatusProvider.IsIdle
                            && Path != null && (IsConverted is false || VisibleReConvert == Visibility.Visible);
                        });
                }
                return convertDataCommand;
            }
        }

        /// <summary>MeasurmentMetaDataファイル変換完了を通知するイベント。</summary>
        public event Action<string, string> Conveted = (path, metadataName) => { };

        /// <summary>表示対象データのパス、Convertor、MeasurementMetaDataファイル名、ReportFolder名、を設定する。</summary>
        /// <param name="path">表示対象のデータのパス。</param>
        /// <param name="conv">表示対象のデータに対応するメタデータの変換に必要な情報を持つConvertor。</param>
        /// <param name="metaDataName">表示すべきMeasurementMetaDataファイル名。</param>
        /// <param name="reportFolder">表示すべき同梱のReportFolder名。</param>
        /// <param name="descriptionFolder">Virw表示すべきデータ拡張説明情報のルートフォルダパス。</param>
        public void Set(string path, IMetaDataConvertor conv, string metaDataName, string reportFolder, string descriptionFolder)
        {
            Path = path;
            Convertor = conv;
            DescriptionFolder = descriptionFolder;
            // A fresh report folder view model is made on every Set; only the selected folder name
            // carries over.
            ReportFolderViewModel = new ReportFolderControlViewModel() { SelectedFolder = reportFolder };

            // Runs last because AccessMetaData reads path and DescriptionFolder, which are set
            // above.
            UpdateMetaData(metaDataName);
        }

        /// <summary>MeasurementMetaDataファイル名の情報を更新する。</summary>
        /// <param name="metaDataName">更新するMeasurementMetaDataファイル名。</param>
               public void UpdateMetaData(string metaDataName)
        {
            // Clearing the error state first makes VisibleData visible again. If metaDataName is
            // null nothing is loaded, and the previous MetaDataViewModel content stays as it was.
            MetaDataFileName = metaDataName;
            IsMetaDataError = false;
            ErrorMessage = null;

            if (IsConverted)
            {
                // AccessMetaData opens the file named by the metaDataFileName field set above.
                var readMetaError = AccessMetaData();
                IsMetaDataError = !readMetaError.Item1;
                ErrorMessage = readMetaError.Item2;

                // On error the metadata view, the analysis view and the block well lists are
                // cleared, so only the message remains.
                if (isMetaDataError)
                {
                    ResetMetaItems();
                    return;
                }
            }
        }

        /// <summary>Analysis情報を表示するコントロールのViewModelを更新する。</summary>
        public void UpdateAnalysis()
        {
            // The current report folder choice is carried over into the new
            // ReportFolderControlViewModel made by SetAnalysis or ResetAnalysis.
            var reportFolder = ReportFolderViewModel is null ? null : ReportFolderViewModel.SelectedFolder;

            var path = AnalysisViewModel.Path;
            var analysisResultName = AnalysisViewModel.AnalysisResultName;

            // The analysis already shown is reloaded from AnalysisViewModel's own path and file
            // name only when that path is set and differs from the file name; otherwise the
            // analysis view is reset.
            if (path != null && path != analysisResultName)
            {
                SetAnalysis(path, analysisResultName, reportFolder);
            }
            else
            {
                ResetAnalysis(reportFolder);
            }
        }

        /// <summary>Analysisの情報を設定する。</summary>
        /// <param name="path">解析結果、解析プロトコル、解析に関する情報を持ったファイルが含まれるフォルダパス。</param>
        /// <param name="analysisResultName">解析結果ファイル名。</param>
        /// <param name="reportFolder">ReportFolder名。</param>
        public void SetAnalysis(string path, string analysisResultName, string reportFolder)
        {
            // The analysis details load only if metadata exists and loaded without error, since
            // their channels come from MetaDataViewModel blocks; otherwise AnalysisViewModel just
            // stores the path and name and clears its views.
            ReportFolderViewModel = new ReportFolderControlViewModel() { SelectedFolder = reportFolder };

            // Analysis情報の更新
            AnalysisViewModel.Set(path,
                analysisResultName,
                GetMetaDataChannelList,
                IsConverted && !IsMetaDataError);

            // スケールライン更新
            if (AnalysisViewModel.Protocol != null && MetaDataViewModel.BlockViewModelList != null)
            {
                // This index comes from the protocol. A block beyond the loaded ones is not
                // selected and shows no wells, as GetMetaDataChannelList gives it no channels. The
                // wells are shown on that block only, after clearing them on all blocks.
                int i = AnalysisViewModel.Protocol.AnalysisRangeSetting.MeasurementBlockIndex;
                // Example: with three blocks loaded, index 1 selects block 1 and gives it the
                // wells, while index 3 selects nothing and only clears all blocks.
                bool isLoadedBlock = i < MetaDataViewModel.BlockViewModelList.Count;
                if (isLoadedBlock) MetaDataViewModel.ChangeSelectedBlock(i, true);
                MetaDataViewModel.BlockViewModelList.ForEach(item => item.AnalysisWellList = null);
                if (isLoadedBlock) MetaDataViewModel.BlockViewModelList[i].AnalysisWellList = AnalysisViewModel.AnalysisWellList;
            }
        }

        /// <summary>ViewModelの情報をリセットする。</summary>
        public void Reset()
        {
            Path = null;
            Convertor = null;
            MetaDataFileName = null;
            // Clearing the error collapses VisibleReConvert, and the null Path keeps
            // ConvertDataCommand from running.
            IsMetaDataError = false;
            ErrorMessage = null;

            ResetMetaItems();
        }

        /// <summary>MeasurementMetaDataとAnalysisの情報のビューをリセットする。</summary>
        private void ResetMetaItems()
        {
            MetaDataViewModel.Reset();
            // This null does not last: ResetAnalysis below replaces it with a new instance that
            // has no folder selected.
            ReportFolderViewModel = null;

            ResetAnalysis(null);
        }

        /// <summary>Analysisの情報をリセットする。</summary>
        /// <param name="reportFolder">ReportFolder名。</param>
        public void ResetAnalysis(string reportFolder)
        {
            // Unlike ResetMetaItems, callers can keep a report folder selection here.
            ReportFolderViewModel = new ReportFolderControlViewModel() { SelectedFolder = reportFolder };

            // スケールライン更新
            if (MetaDataViewModel.BlockViewModelList != null)
            { MetaDataViewModel.BlockViewModelList.ForEach(item => item.AnalysisWellList = null); }
            // The already selected block is selected again after its well list was cleared, with
            // the same call SetAnalysis uses to show a block.
            if (MetaDataViewModel.SelectedBlockViewModel != null)
            { MetaDataViewModel.ChangeSelectedBlock(MetaDataViewModel.SelectedBlockViewModel.Block, true); }

            // Analysis情報のリセット
            analysisViewModel.Reset();
        }

        /// <summary>MeasurementMetaDataのロード及びプロパティ情報をロードする。</summary>
        /// <returns>エラーのを示すフラグを第1引数に、エラーメッセージを第2引数にした結果を返す。</returns>
        private Tuple<bool, string> AccessMetaData()
        {
            bool isSuccess = true;
            string errorMessage = null;

            MeasurementMetaData mmd = null;
            try
            {
                // The file is looked up in the metadata folder that MeasurementFolderUtil derives
                // from path. When Initialize doesn't throw, its own (success, message) result is
                // returned.
                mmd = Welbetor.LS.PFData.MetaData.MeasurementMetaData.Open(System.IO.Path.Combine(MeasurementFolderUtil.GetMetadataFolder(path), metaDataFileName));
                var result = MetaDataViewModel.Initialize(mmd, DescriptionFolder);
                isSuccess = result.Item1;
                errorMessage = result.Item2;
            }
            catch (Exception ex)
            {
                isSuccess = false;
                errorMessage = "MeasurementMetaData load or access error";
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENTMETADATA_LOAD_OR_ACCESS_ERROR, ex));
            }
            finally
            {
                // The metadata file is disposed whether Initialize succeeds, reports failure or
                // throws.
                if (mmd != null)
                {
                    mmd.Dispose();
                }
            }

            return new Tuple<bool, string>(isSuccess, errorMessage);
        }

        /// <summary>指定したインデックスの測定ブロックのチャンネル情報を取得する。</summary>
        /// <param name="index">指定のインデックス。</param>
        /// <returns>取得したチャンネル情報のリストを返す。</returns>
        private System.Collections.Generic.List<Channel> GetMetaDataChannelList(int index)
        {
            // Example: with two blocks loaded, index 2 gives null, which
            // AnalysisDataDetailControlViewModel passes on to its Detect and feature views.
            if (MetaDataViewModel.BlockViewModelList is null || MetaDataViewModel.BlockViewModelList.Count <= index)
            { return null; }
            return MetaDataViewModel.BlockViewModelList[index].Block.ChannelList;
        }

        private ICommand convertDataCommand = null;

        /// <summary>測定データのメタデータへの変換を行い、Measurementメタデータ、Analysisの情報を更新する。</summary>
        /// <param name="path">対象測定データ情報のパス。</param>
        /// <param name="convertor">メタデータへの変換方法を保持したConvertor。</param>
        private void ConvertMeasurement(string path, IMetaDataConvertor convertor)
        {
            // The action gets the folder, the convertor and SelectedTimeMode, and returns the new
            // metadata file name.
            string newMetaDataName = ConvertMeasurementAction(path, convertor, new object[] { SelectedTimeMode });

            // 失敗時（キャンセルを除く）はnewMetaDataNameはnull

            if (newMetaDataName != null)
            {
                // The order matters: UpdateMetaData loads the new file and sets IsMetaDataError,
                // which UpdateAnalysis relies on through SetAnalysis to decide whether analysis
                // details load.
                UpdateMetaData(newMetaDataName);
                UpdateAnalysis();

                // Conveted starts with an empty handler, so it can be raised without a null check.
                Conveted(path, newMetaDataName);
            }
        }
    }
}
