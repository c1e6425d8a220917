/*
 * Keeps one contrast view model per channel for the analysis view, rebuilt from the current view
 * measurement's 2D or 3D channel view settings. Each new channel view model gets callbacks that
 * run OnContrastChanged when the user changes contrast, visibility or auto contrast.
 * OnContrastChanged sends a TabInfo message holding the 3D flag and then raises
 * UpdateAnalysisViewSetting. UpdateHistogramPlotPoints copies image data from ViewImageSourceDic
 * into each channel and refreshes its histogram. SetDefault resets the stored view settings and
 * notifies every channel again. Initialize fills the collection, and ViewImageSourceDic must be
 * set before UpdateHistogramPlotPoints, which reads its Count.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ContrastSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check. The arguments
        /// are the sender, a flag that OnContrastChanged always passes as true, and the channel
        /// number.
        /// </summary>
        public event Action<ContrastSettingViewModel, bool, int> UpdateAnalysisViewSetting = (vm, changeCh, chNumber) => { };

        /// <summary>
        /// Cleared and refilled in place, never replaced, so anything bound to this collection
        /// keeps the same instance.
        /// </summary>
        private ObservableCollection<ChannelImagePresentationParamViewModel> channelImagePresentationParams = new ObservableCollection<ChannelImagePresentationParamViewModel>();
        private bool isEnableDefaltButton;
        private bool isEnableSaveButton;

        /// <summary>
        /// Keyed by channel number and matched against Source.Channel.Number in
        /// UpdateHistogramPlotPoints.
        /// </summary>
        private Dictionary<int, ImageData> viewImageSourceDic;

        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;

        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

        public LogProvider Logger => AppProvider.Current.Logger;

        public SingleAnalysisProvider Analyzer => AppProvider.Current.Analyzer;

        public BatchJobProvider BatchJobProvider => AppProvider.Current.BatchJobProvider;

        public AutoAnalysisProvider AutoAnalysisProvider => AppProvider.Current.AutoAnalysisProvider;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        public ObservableCollection<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get
            {
                return this.channelImagePresentationParams;
            }
        }

        public bool IsEnableDefaltButton
        {
            get
            {
                return this.isEnableDefaltButton;
            }

            set
            {
                this.isEnableDefaltButton = value;
                this.RaisePropertyChanged(nameof(this.IsEnableDefaltButton));
            }
        }

        public bool IsEnableSaveButton
        {
            get
            {
                return this.isEnableSaveButton;
            }

            set
            {
                this.isEnableSaveButton = value;
                this.RaisePropertyChanged(nameof(this.IsEnableSaveButton));
            }
        }

        public Dictionary<int, ImageData> ViewImageSourceDic
        {
            get
            {
                return this.viewImageSourceDic;
            }

            set
            {
                this.viewImageSourceDic = value;
                this.RaisePropertyChanged(nameof(this.ViewImageSourceDic));
            }
        }

        /// <summary>
        /// Picks the 3D or the 2D channel list from the current AnalysisViewSetting. If that
        /// setting is null, nothing changes. Is3DContrast is only set to true here, in the 3D
        /// branch; this method never sets it back to false.
        /// </summary>
        public void Initialize(bool allReset = true, bool is3DView = false)
        {
            AnalysisViewSetting analysisSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            if (analysisSetting != null)
            {
                if (is3DView)
                {
                    this.Initialize(
                        analysisSetting.Channel3DViewSettingList,
                        allReset,
                        source => { return new Channel3DImagePresentationParamViewModel(source); });
                    this.Is3DContrast = true;
                }
                else
                {
                    this.Initialize(
                        analysisSetting.ChannelViewSettingList,
                        allReset,
                        source => { return new ChannelImagePresentationParamViewModel(source); });
                }
            }
        }

        /// <summary>
        /// With allReset false, existing view models are reused by channel number, so they keep
        /// their state and callbacks. Only new ones are created through the factory and wired. Two
        /// existing entries with the same ChannelNumber make Dictionary.Add throw. Any view model
        /// whose channel is missing from channelViewList is dropped.
        /// </summary>
        private void Initialize(List<ChannelViewSetting> channelViewList, bool allReset, Func<ChannelImagePresentationParam, ChannelImagePresentationParamViewModel> getViewModelFunc)
        {
            // With no source measurement there is nothing to show, so the list is emptied rather
            // than left stale.
            if (WindowItemProvider.ViewMeasurement.Source == null)
            {
                this.ChannelImagePresentationParams.Clear();
                return;
            }

            var chViewmodelMap = new Dictionary<int, ChannelImagePresentationParamViewModel>();
            if (allReset == false)
            {
                foreach (ChannelImagePresentationParamViewModel chViewModel in this.ChannelImagePresentationParams)
                {
                    chViewmodelMap.Add(chViewModel.ChannelNumber, chViewModel);
                }
            }

            this.ChannelImagePresentationParams.Clear();
            foreach (ChannelViewSetting channelViewSetting in channelViewList)
            {
                ChannelImagePresentationParamViewModel viewModel;
                if (chViewmodelMap.ContainsKey(channelViewSetting.Ch))
                {
                    viewModel = chViewmodelMap[channelViewSetting.Ch];
                }
                else
                {
                    viewModel = getViewModelFunc(new ChannelImagePresentationParam());
                    // All three change callbacks go to the same handler, so any user edit triggers
                    // one message and one event for that channel.
                    viewModel.OnUserContrastChanged = this.OnContrastChanged;
                    viewModel.OnUserIsVisibleChanged = this.OnContrastChanged;
                    viewModel.OnIsAutoContrastEnabledChanged = this.OnContrastChanged;
                }

                viewModel.Source.ViewSetting = channelViewSetting;
                // Channel numbers are 1-based, so Ch 1 reads ChannelSetting[0].
                Channel channel = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting[channelViewSetting.Ch - 1];
                viewModel.Source.Channel = channel;
                viewModel.UpdateViewSetting(channelViewSetting);

                this.ChannelImagePresentationParams.Add(viewModel);
            }
        }

        /// <summary>
        /// Sends the message before raising the event. The message carries the current 3D flag, so
        /// receivers can tell which tab the change came from.
        /// </summary>
        private void OnContrastChanged(int chNumber)
        {
            // 自動更新
            this.MessengerInstance.Send<TabInfo>(new TabInfo { Value = _is3DContrast });
            this.UpdateAnalysisViewSetting(this, true, chNumber);
        }

        /// <summary>
        /// Histograms are recomputed for every channel even when no image is attached. If the
        /// dictionary has entries but lacks a channel's number, the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void UpdateHistogramPlotPoints()
        {
            foreach (ChannelImagePresentationParamViewModel viewModel in this.ChannelImagePresentationParams)
            {
                if (this.viewImageSourceDic.Count > 0)
                {
                    ImageData imageData = this.viewImageSourceDic[viewModel.Source.Channel.Number];
                    // An image with a zero data pointer is skipped, and the view model keeps its
                    // previous image.
                    if (imageData.Data.ImageData != IntPtr.Zero)
                    {
                        viewModel.SetImageData(imageData);
                    }
                }

                viewModel.UpdateHistogram();
                viewModel.UpdateHistogramPlotPoints();
            }
        }

        /// <summary>
        /// The 2D entry point. The 3D subclass hides it with new and calls the protected overload
        /// with true.
        /// </summary>
        public void SetDefault()
        {
            SetDefault(false);
        }

        /// <summary>
        /// Defaults are written into the shared view setting first. Then each view model re-raises
        /// all its properties and runs OnContrastChanged, so the message and the event fire once
        /// per channel.
        /// </summary>
        protected void SetDefault(bool is3DView)
        {
            MeasurementBlock measurement = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            AnalysisProtocol protocol = WindowItemProvider.ViewMeasurement.Protocol.Source;
            WindowItemProvider.ViewMeasurement.ViewSetting.SetDefaultFromMeasurementData(measurement, protocol, is3DView);

            foreach (ChannelImagePresentationParamViewModel viewModel in this.ChannelImagePresentationParams)
            {
                viewModel.OnAllRaisePropertyChanged();
                OnContrastChanged(viewModel.ChannelNumber);
            }
        }

        public bool Is3DContrast
        {
            get
            {
                return _is3DContrast;
            }
            set
            {
                _is3DContrast = value;
                RaisePropertyChanged(nameof(Is3DContrast));
            }
        }

        /// <summary>
        /// Stays false unless Initialize runs with is3DView true.
        /// </summary>
        private bool _is3DContrast = false;
    }

    /// <summary>
    /// Messenger payload whose Value is the sender's Is3DContrast flag.
    /// </summary>
    public class TabInfo
    {
        public bool Value { get; set; }
    }
}
