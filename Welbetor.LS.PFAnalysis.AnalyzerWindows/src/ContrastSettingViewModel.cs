/*
 * Keeps one presentation view model per channel in step with the channel view settings of the
 * measurement shown by the window provider, and turns edits on those view models into the
 * UpdateAnalysisViewSetting event. Initialize picks the 2D or 3D channel list, rebuilds the
 * collection and wires each new channel view model's callbacks to OnContrastChanged.
 * UpdateHistogramPlotPoints pushes images from ViewImageSourceDic into each channel and refreshes
 * its histogram, so the dictionary must be assigned before it is called. SetDefault rewrites the
 * shared view setting from the measurement data and then re-notifies every channel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>画像表示に関するView・IO用ViewModel</summary>
    public class ContrastSettingViewModel : ViewModelBase
    {
        /// <summary>標準値に戻すボタンの使用可否</summary>
        private bool isEnableDefaltButton;

        /// <summary>保存ボタンの使用可否</summary>
        private bool isEnableSaveButton;

        /// <summary>ビューイングソース辞書</summary>
        private Dictionary<int, ImageData> viewImageSourceDic;

        /// <summary>各Ch用の表示コントローラリスト</summary>
        private ObservableCollection<ChannelImagePresentationParamViewModel> channelImagePresentationParams = new ObservableCollection<ChannelImagePresentationParamViewModel>();

        /// <summary>変更通知イベント</summary>
        public event System.Action<ContrastSettingViewModel, bool, int> UpdateAnalysisViewSetting = delegate { };

        /// <summary>使用可能な Account を提供するプロバイダを取得します。</summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>使用可能な SettingProvider を提供するプロバイダを取得します。</summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        /// <summary>使用可能な SoftwareStatus を提供するプロバイダを取得します。</summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>使用可能な Log を提供するプロバイダを取得します。</summary>
        public Provider.LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>使用可能な SingleAnalysisProvider を提供するプロバイダを取得します。</summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>バッチ管理プロバイダを取得します。</summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>データ分析設定プロバイダを取得します。</summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>Window管理プロバイダを取得します。</summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 各Ch用の表示コントローラリスト
        /// </summary>
        public ObservableCollection<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return this.channelImagePresentationParams; }
        }

        /// <summary>
        /// 標準値に戻すボタンの使用可否
        /// </summary>
        public bool IsEnableDefaltButton
        {
            get
            {
                return this.isEnableDefaltButton;
            }

            set
            {
                this.isEnableDefaltButton = value;
                this.RaisePropertyChanged("IsEnableDefaltButton");
            }
        }

        /// <summary>
        /// 保存ボタンの使用可否
        /// </summary>
        public bool IsEnableSaveButton
        {
            get
            {
                return this.isEnableSaveButton;
            }

            set
            {
                this.isEnableSaveButton = value;
                this.RaisePropertyChanged("IsEnableSaveButton");
            }
        }

        /// <summary>
        /// ビューイングソース辞書
        /// </summary>
        public Dictionary<int, ImageData> ViewImageSourceDic
        {
            get
            {
                return this.viewImageSourceDic;
            }

            set
            {
                this.viewImageSourceDic = value;
                this.RaisePropertyChanged("ViewImageSourceDic");
            }
        }

        /// <summary>
        /// 初期化する処理
        /// </summary>
        /// <param name="allReset">全項目リセットフラグ</param>
        public void Initialize(bool allReset = true, bool is3DView = false)
        {
            // The settings come from the measurement currently shown; when it has no analysis view
            // setting, nothing is touched and the existing channel list stays as it was.
            AnalysisViewSetting viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            if (viewSetting != null)
            {
                // The flag only chooses the list: Channel3DViewSettingList for the 3D viewer,
                // ChannelViewSettingList otherwise.
                if (is3DView)
                {
                    this.Initialize(viewSetting.Channel3DViewSettingList, allReset);
                }
                else
                {
                    this.Initialize(viewSetting.ChannelViewSettingList, allReset);
                }
            }
        }

        /// <summary>
        /// 初期化する処理
        /// </summary>
        /// <param name="channelViewList">Chごとの表示設定リスト</param>
        /// <param name="allReset">全項目リセットフラグ</param>
        private void Initialize(List<ChannelViewSetting> channelViewList, bool allReset)
        {
            // Without a loaded measurement source there is nothing to present, so every channel
            // view model is dropped and the list is left empty.
            if (this.WindowItemProvider.ViewMeasurement.Source == null)
            {
                this.ChannelImagePresentationParams.Clear();
                return;
            }

            // Maps channel number to an existing view model; it stays empty on a full reset, so
            // every channel then gets a fresh view model.
            Dictionary<int, ChannelImagePresentationParamViewModel> createdContrastList = new Dictionary<int, ChannelImagePresentationParamViewModel>();

            // 全更新ではない場合
            if (!allReset)
            {
                // Keying by ChannelNumber means the existing entries must have distinct channel
                // numbers, since Dictionary.Add throws on a duplicate key.
                foreach (ChannelImagePresentationParamViewModel current in this.ChannelImagePresentationParams)
                {
                    createdContrastList.Add(current.ChannelNumber, current);
                }
            }

            // 初期化
            this.ChannelImagePresentationParams.Clear();
            foreach (ChannelViewSetting viewSetting in channelViewList)
            {
                ChannelImagePresentationParamViewModel paramViewModel = null;
                // A reused view model keeps its own state and the callbacks it was created with;
                // channels missing from the new list are not added back, and channels new to the
                // list get a fresh view model.
                if (createdContrastList.ContainsKey(viewSetting.Ch))
                {
                    paramViewModel = createdContrastList[viewSetting.Ch];
                }
                else
                {
                    // All three user edits (contrast, visibility, auto-contrast toggle) report
                    // through the same handler, so listeners learn only the channel number, not
                    // which setting changed.
                    paramViewModel = new ChannelImagePresentationParamViewModel(new ChannelImagePresentationParam())
                    {
                        OnUserContrastChanged = this.OnContrastChanged,
                        OnUserIsVisibleChanged = this.OnContrastChanged,
                        OnIsAutoContrastEnabledChanged = this.OnContrastChanged,
                    };
                }

                paramViewModel.Source.ViewSetting = viewSetting;
                // Ch is 1-based while ChannelSetting is 0-based: Ch 1 reads index 0, Ch 3 reads
                // index 2.
                Channel ch = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting[viewSetting.Ch - 1];
                paramViewModel.Source.Channel = ch;
                // The view setting and channel are attached to the source before UpdateViewSetting
                // runs, so that call sees the new setting together with its channel.
                paramViewModel.UpdateViewSetting(viewSetting);

                this.ChannelImagePresentationParams.Add(paramViewModel);
            }
        }

        /// <summary>
        /// コントラスト設定値変更通知
        /// </summary>
        /// <param name="chNumber">Ch番号</param>
        private void OnContrastChanged(int chNumber)
        {
            // The second argument is always true here; the third carries the number of the edited
            // channel.
            this.UpdateAnalysisViewSetting(this, true, chNumber);
        }

        /// <summary>
        /// ヒストグラムのデータを更新します。
        /// </summary>
        public void UpdateHistogramPlotPoints()
        {
            // Each channel's image is looked up by its Channel.Number, so when the dictionary is
            // non-empty it must hold an entry for every listed channel or the indexer throws
            // KeyNotFoundException.
            foreach (ChannelImagePresentationParamViewModel channelParam in this.ChannelImagePresentationParams)
            {
                // With an empty dictionary no image is assigned, but the histogram and its plot
                // points are still updated for every channel.
                if (this.viewImageSourceDic.Count > 0)
                {
                    ImageData imageData = this.viewImageSourceDic[channelParam.Source.Channel.Number];
                    // An image whose native data pointer is IntPtr.Zero is skipped and
                    // SetImageData is not called for that channel.
                    if (imageData.Data.ImageData != System.IntPtr.Zero)
                    {
                        channelParam.SetImageData(imageData);
                    }
                }

                // For every channel the histogram is updated first and its plot points second,
                // whether or not new image data was set.
                channelParam.UpdateHistogram();

                channelParam.UpdateHistogramPlotPoints();
            }
        }

        /// <summary>
        /// デフォルト値設定
        /// </summary>
        public void SetDefault()
        {
            // The public entry point always resets the 2D defaults; the 3D variant is reachable
            // only through the protected overload.
            this.SetDefault(false);
        }

        /// <summary>
        /// デフォルト値設定
        /// </summary>
        protected void SetDefault(bool is3DView)
        {
            var measurementBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            var analysisProtocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
            // Defaults are derived from the measurement block and analysis protocol of the shown
            // measurement and written into the shared view setting; the channel view models
            // themselves are not rebuilt here.
            this.WindowItemProvider.ViewMeasurement.ViewSetting.SetDefaultFromMeasurementData(
                measurementBlock,
                analysisProtocol,
                is3DView);

            // Each existing channel view model re-raises all its property notifications so
            // bindings re-read the new values, and the change event fires once per channel, e.g.
            // three channels give three events.
            foreach (ChannelImagePresentationParamViewModel paramVM in this.ChannelImagePresentationParams)
            {
                paramVM.OnAllRaisePropertyChanged();
                this.OnContrastChanged(paramVM.ChannelNumber);
            }
        }
    }
}
