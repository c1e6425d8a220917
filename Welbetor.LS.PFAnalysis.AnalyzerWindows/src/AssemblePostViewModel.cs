/*
 * Backs the result-output screen: it loads an analysis protocol copy, either from the viewed
 * measurement's feature database in report mode or from the edit protocol, and finds the first
 * valid output-feature post-process, or builds a default one. The tab list is laid out with the
 * shared OutputSettingViewModel at index 0, followed by one OutputFeatureTreeViewModel per feature
 * setting. UpdateIsOK is subscribed to the settings view model's ChangeIsOK and sets IsOK from the
 * chosen output folder. GetOutputFeatureSettingList walks the tabs in order to rebuild the output
 * settings, and Dispose unsubscribes and disposes each tab.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 「結果出力」画面のViewModelクラス
    /// </summary>
    public class AssemblePostViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase, IDisposable
    {
        #region イベント
        /// <summary>
        /// IsOKの変更イベント
        /// </summary>
        public event Action<bool> ChangeIsOK = delegate { };

        #endregion

        #region プロパティ
        /// <summary>
        /// Accountのプロバイダ
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }
        /// <summary>
        /// Settingのプロバイダ
        /// </summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        /// <summary>
        /// ステータスのプロバイダ
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>
        /// ログのプロバイダ
        /// </summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>
        /// 単独解析のプロバイダ
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>
        /// バッチ
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// 自動解析
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>
        /// ウィンドウのプロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 入力元データ
        /// </summary>
        private FeatureSettingList source;
        /// <summary>
        /// 入力元データ
        /// </summary>
        public FeatureSettingList Source
        {
            get { return this.source; }
            set
            {
                this.source = value;
                base.RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 出力するレポートの設定情報
        /// </summary>
        private OutputFeatureSettingList outputSource;
        /// <summary>
        /// 出力するレポートの設定情報
        /// </summary>
        public OutputFeatureSettingList OutputSource
        {
            get { return this.outputSource; }
            set
            {
                this.outputSource = value;
                base.RaisePropertyChanged("OutputSource");
            }
        }

        /// <summary>
        /// 結果出力画面のタブのインデックス
        /// </summary>
        private int outputTabSelectedIndex;
        /// <summary>
        /// 結果出力画面のタブのインデックス
        /// </summary>
        public int OutputTabSelectedIndex
        {
            get { return this.outputTabSelectedIndex; }
            set
            {
                this.outputTabSelectedIndex = value;
                base.RaisePropertyChanged("OutputTabSelectedIndex");
            }
        }


        /// <summary>
        /// 結果出力をOKできるかどうかのフラグ
        /// </summary>
        private bool isOK = true;
        /// <summary>
        /// 結果出力をOKできるかどうかのフラグ
        /// </summary>
        public bool IsOK
        {
            get { return this.isOK; }
            set
            {
                this.isOK = value;
                base.RaisePropertyChanged("IsOK");
            }
        }

        /// <summary>
        /// 結果出力画面のタブのViewModel
        /// </summary>
        private ObservableCollection<Welbetor.LS.PF.ControlLibrary.ViewModelBase> outputTabViewModels =
            new ObservableCollection<Welbetor.LS.PF.ControlLibrary.ViewModelBase>();
        /// <summary>
        /// 結果出力画面のタブのViewModel
        /// </summary>
        public ObservableCollection<Welbetor.LS.PF.ControlLibrary.ViewModelBase> OutputTabViewModels
        {
            get { return this.outputTabViewModels; }
            set
            {
                this.outputTabViewModels = value;
                base.RaisePropertyChanged("OutputTabViewModels");
            }
        }

        /// <summary>
        /// 出力設定画面のViewModel
        /// </summary>
        private OutputSettingViewModel outputSettingViewModel = new OutputSettingViewModel();
        /// <summary>
        /// 出力設定画面のViewModel
        /// </summary>
        public OutputSettingViewModel OutputSettingViewModel
        {
            get { return this.outputSettingViewModel; }
            set
            {
                this.outputSettingViewModel = value;
                base.RaisePropertyChanged("OutputSettingViewModel");
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// オブジェクト抽出情報、特徴量情報から初期化を行う
        /// </summary>
        /// <param name="isReportMode">レポートを表示するかどうか</param>
        public void Initialize(bool isReportMode)
        {
            AnalysisProtocol protocol;
            ChannelSetting chSetting;
            if (isReportMode)
            {
                // Report mode reads the protocol stored with the viewed measurement's analysis
                // data rather than the one being edited. Both paths clone, so later changes here
                // do not reach the source protocol.
                protocol = this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetFeatureDBInfo().AnalysisProtocol.Clone() as AnalysisProtocol;
                chSetting = protocol.ChannelSetting;
            }
            else
            {
                protocol = this.WindowItemProvider.EditProtocol.Source.Clone() as AnalysisProtocol;
                chSetting = protocol.ChannelSetting;
            }

            // The channel setting comes from the cloned protocol, so it matches the protocol the
            // tabs are built from.
            Initialize(protocol, chSetting, isReportMode);
        }

        /// <summary>
        /// 後処理情報、特徴量情報から初期化を行う
        /// </summary>
        private void Initialize(AnalysisProtocol protocol, ChannelSetting chSetting, bool isShow)
        {
            //特徴量設定リストの初期化
            var featureSettingList = protocol.ImagingAnalysisProtocol.FeatureSettingList.Clone() as FeatureSettingList;
            // Copied so the tree tabs and GetOutputFeatureSettingList work on a list that is
            // separate from the protocol's own feature settings.
            this.Source = featureSettingList;

            OutputFeatureSettingList outputFeatureSettingList = null;

            if (protocol.PostProcessList != null)
            {
                foreach (var pp in protocol.PostProcessList)
                {
                    // Only the first post-process that is both an output-feature type and valid is
                    // used. Others are ignored.
                    if (pp.ProcessType == PostProcessType.OutputFeature && pp.IsValid)
                    {
                        outputFeatureSettingList = pp.OutputFeatureSettingList;
                        break;
                    }
                }
            }


            bool isDefault = false;
            if (outputFeatureSettingList == null)
            {
                // When no such post-process exists, a default list is created and its output path
                // is set to the viewed measurement's reports folder.
                outputFeatureSettingList = ProtocolProvider.CreateDefaultOutputFeatureSettingList(protocol);
                outputFeatureSettingList.OutputPath = this.WindowItemProvider.ViewMeasurement.Folders.Reports;
                //新規作成
                isDefault = true;
            }

            //出力設定画面のViewModelの入力データを作成する
            OutputStatisticsSetting statisticsSetting = outputFeatureSettingList.OutputStatisticsSetting;
            // These two parts of the chosen output list are handed to the settings tab's
            // Initialize together with the list itself.
            OutputExcludeSetting excludeSetting = outputFeatureSettingList.OutputExcludeSetting;

            //出力レポート画面のViewModelの入力データを作成する
            this.OutputSource = outputFeatureSettingList;


            //計測対象リストの初期化
            var objDic = ProtocolProvider.GetObjectNameToCaptionDic(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList);

            // Clears the tabs so that they are rebuilt from scratch, with the settings tab
            // re-inserted at index 0 below.
            this.OutputTabViewModels.Clear();

            //オブジェクトのリンク設定を取得
            var objectLinkSettingList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;

            //タブの作成
            this.outputSettingViewModel.ChangeIsOK += UpdateIsOK;
            // Subscribing before Initialize means a ChangeIsOK raised during that call already
            // reaches UpdateIsOK.
            this.outputSettingViewModel.Initialize(protocol, objectLinkSettingList, outputFeatureSettingList, statisticsSetting, excludeSetting, isShow);

            // For a newly created default list, every output file entry starts unchecked.
            if (isDefault)
            {
                foreach (var vm in this.outputSettingViewModel.OutputFileViewModels)
                {
                    vm.IsChecked = false;
                }
            }

            this.OutputTabViewModels.Insert(0, this.outputSettingViewModel);
            // Tree tabs follow the settings tab in Source order. For example, three feature
            // settings give four tabs, indexed 0 to 3.
            int index = 1;
            foreach (FeatureSetting setting in this.Source)
            {
                // SingleOrDefault gives null when no link matches this target node and throws when
                // two or more do.
                ObjectLinkSetting linkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == setting.TargetNode);
                // The copy keeps only this target's link, so each tree tab sees just its own link
                // setting.
                AnalysisProtocol linkProtocol = protocol.Clone() as AnalysisProtocol;
                linkProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Clear();
                linkProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Add(linkSetting);

                OutputFeatureSetting outputSetting = new OutputFeatureSetting();
                // An empty output list leaves a fresh OutputFeatureSetting. Otherwise the match by
                // TargetNode replaces it, which is null when the target has no entry and throws
                // when it has several.
                if (outputFeatureSettingList.Count > 0)
                {
                    outputSetting = outputFeatureSettingList.SingleOrDefault(item => item.TargetNode == setting.TargetNode);
                }

                //ViewModelの初期化
                OutputFeatureTreeViewModel vm = new OutputFeatureTreeViewModel();
                vm.Initialize(setting, linkSetting, outputSetting, linkProtocol, chSetting, objDic);
                //Viewに反映
                this.OutputTabViewModels.Insert(index, vm);
                index++;
            }
            // Index 0 is the output settings tab, so the screen opens on it.
            this.OutputTabSelectedIndex = 0;
        }

        /// <summary>
        /// IsOK状態を更新する
        /// </summary>
        public void UpdateIsOK()
        {
            // With no settings view model or no folder path, IsOK keeps its current value.
            if (outputSettingViewModel == null || outputSettingViewModel.OutputFolderPath == null)
            {
                return;
            }

            //デフォルトフォルダの場合はOKのまま
            if (this.OutputSettingViewModel.IsAnalysisFolder)
            {
                // The analysis folder choice is always accepted without checking the file system.
                this.IsOK = true;
                return;
            }

            //結果レポート出力先存在チェック
            string folerPath = outputSettingViewModel.OutputFolderPath;
            // A custom folder is accepted only if its path is non-empty and the directory exists
            // now. An empty path or a missing folder sets IsOK to false.
            if (folerPath.Count() > 0 && Directory.Exists(folerPath))
            {
                this.IsOK = true;
            }
            else
            {
                this.IsOK = false;
            }
        }

        /// <summary>
        /// 特徴量設定リストの取得
        /// </summary>
        /// <returns>特徴量設定リスト</returns>
        public OutputFeatureSettingList GetOutputFeatureSettingList()
        {
            // The clone is cleared so that it starts with no items. If no settings tab is present,
            // the tree tabs' settings are added to this emptied clone.
            OutputFeatureSettingList outputFeatureSettingList = outputSource.Clone() as OutputFeatureSettingList;
            outputFeatureSettingList.Clear();

            foreach (Welbetor.LS.PF.ControlLibrary.ViewModelBase vm in this.OutputTabViewModels)
            {
                if (vm is OutputSettingViewModel)
                {
                    // This replaces the working list with the settings tab's own result. Because
                    // that tab is at index 0, the tree settings added afterwards land in this
                    // replacement list and none are lost.
                    outputFeatureSettingList = (vm as OutputSettingViewModel).GetOutputSetting();
                }
                else if (vm is OutputFeatureTreeViewModel)
                {
                    // Each tree tab builds its output setting from the screen's copied feature
                    // settings.
                    outputFeatureSettingList.Add((vm as OutputFeatureTreeViewModel).GetOutputFeatureSetting(this.Source));
                }
            }

            return outputFeatureSettingList;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Dispose()
        {
            // The settings tab is unsubscribed from UpdateIsOK before being disposed. Tree tabs
            // only need disposing.
            foreach (var vm in this.OutputTabViewModels)
            {
                if (vm is OutputSettingViewModel)
                {
                    (vm as OutputSettingViewModel).ChangeIsOK -= UpdateIsOK;
                    (vm as OutputSettingViewModel).Dispose();
                }
                else if (vm is OutputFeatureTreeViewModel)
                {
                    (vm as OutputFeatureTreeViewModel).Dispose();
                }
            }
        }
        #endregion
    }
}
