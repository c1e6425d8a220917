/*
 * Abstract base view model for a dialog that shows up to four image views while machine-learning
 * class regions are edited. A subclass supplies each image view model and the preview logic.
 * CreateImageViewModels wires every view's scale and preview-completed events back here, so
 * zooming one view can resize the others and a finished load can trigger an automatic preview.
 * Region display settings and per-channel contrast parameters fan their change notifications out
 * to every image view. The selected tab decides which views GetTargetImageVMs returns and whether
 * preview is allowed. EditMLCommonClassViewModel must be set before any command's can-execute
 * check runs, because those checks dereference it.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Infragistics.Windows.Controls;
using MeasurementMetadataManager.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.Image;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.Region;
using Welbetor.LS.PFRegion;
using Welbetor.LS.PFUtility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class AssembleMLCommonRegionViewModel : ViewModelBase,IDisposable
    {
        /// <summary>
        /// Number of image views created by CreateImageViewModels; GetTargetImageVMs indexes
        /// ImageVMs up to [3], so it relies on this being at least four.
        /// </summary>
        protected const int Max_ImageCount = 4;
        /// <summary>
        /// Filled only by CreateImageViewModels, or replaced through the ImageVMs setter; Dispose
        /// unhooks whatever it holds at that time.
        /// </summary>
        private List<ImageViewMLCommonRegionViewModel> imageVMs = new List<ImageViewMLCommonRegionViewModel>();
        private List<RegionViewMLSettingViewModel> regionSettingVMs = new List<RegionViewMLSettingViewModel>();
        /// <summary>
        /// Appended to by InitializeContrast; exposed read-only, with its items' callbacks cleared
        /// in Dispose.
        /// </summary>
        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams = new List<ChannelImagePresentationParamViewModel>();

        /// <summary>
        /// WindowItemProvider取得
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }
        /// <summary>
        /// ログ
        /// </summary>
        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }
        /// <summary>
        /// SettingProvider取得
        /// </summary>
        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        /// <summary>
        /// AccountProvider取得
        /// </summary>
        public AccountProvider AccountProvider
        {
            get
            {
                return AppProvider.Current.AccountProvider;
            }
        }
        private EditMLCommonClassViewModel editMLCommonClassViewModel;
        
        /// <summary>
        /// クラス編集VMをセット/取得
        /// </summary>
        public EditMLCommonClassViewModel EditMLCommonClassViewModel
        {
            get
            {
                return editMLCommonClassViewModel;
            }
            set
            {
                editMLCommonClassViewModel = value;
            }
        }

        /// <summary>
        /// イメージビューVM取得/セット
        /// </summary>
        public List<ImageViewMLCommonRegionViewModel> ImageVMs
        {
            get
            {
                return imageVMs;
            }
            set
            {
                imageVMs = value;
            }
        }

        /// <summary>
        /// キャプションビューVM取得/セット
        /// </summary>
        public List<RegionViewMLSettingViewModel> RegionSettingVMs
        {
            get
            {
                return regionSettingVMs;
            }
            set
            {
                regionSettingVMs = value;
            }
        }

        /// <summary>
        /// チャンネルイメージ取得
        /// </summary>
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return channelImagePresentationParams; }
        }

        /// <summary>
        /// Compared against ClassifyTabType values to choose target views and preview availability.
        /// </summary>
        private int selectedIndex = 0;
        /// <summary>
        /// 選択中のタブのインデックス。変更時にタブ切り替えイベントを発行する。
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // The property change is raised before TabIndexChanged, so bound UI sees the new
                // index before subscribers react.
                selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
                TabIndexChanged(value);
            }
        }
        /// <summary>
        ///  全て同期処理
        /// </summary>
        private bool isScaleSync = true;
        /// <summary>
        /// Defaults to true, so a zoom on one view is mirrored to all others until the user
        /// unchecks it.
        /// </summary>
        public bool IsScaleSync
        {
            get { return isScaleSync; }
            set
            {
                isScaleSync = value;
                RaisePropertyChanged("IsScaleSync");
            }
        }

        /// <summary>
        /// スケールバー更新イベントを行う
        /// 全て更新にチェックが入っていたら同期するようにしている
        /// </summary>
        private void ImageScale_Changed(ViewerBaseViewModel arg1, double arg2, int arg3, int arg4)
        {
            var vm = arg1 as ImageViewMLCommonRegionViewModel;
            // The view that raised the event always updates its own scale bar, even when sync is
            // off.
            vm.UpdateScaleBar(arg3, arg4, arg2);
            if (!IsScaleSync)
            {
                return;
            }
            foreach (var item in ImageVMs)
            {
                if (item != vm)
                {
                    // Passes the difference between the source key and this view's key; for
                    // example, a source ScaleKey of 5 and a view key of 3 pass 2.
                    item.SetScaleKey(vm.ScaleKey - item.ScaleKey, true);
                    item.UpdateScaleBar(arg3, arg4, arg2);
                }
            }
        }

        /// <summary>
        /// 自動プレビューチェックボックス
        /// </summary>
        private bool isAutoPreview = true;
        public bool IsAutoPreview
        {
            get { return isAutoPreview; }
            set
            {
                isAutoPreview = value;
                RaisePropertyChanged("IsAutoPreview");
            }
        }

        /// <summary>
        /// 分析データを使っているか
        /// </summary>
        private bool hasAnalysisData = false;
        public bool HasAnalysisData
        {
            get { return hasAnalysisData; }
            set
            {
                hasAnalysisData = value;
                RaisePropertyChanged("HasAnalysisData");
            }
        }

        /// <summary>
        /// プレビュー画像を作ってくれる
        /// </summary>
        private void ImageViewPreview_Completed(ImageViewMLCommonRegionViewModel arg1)
        {
            // Auto-preview needs both the checkbox and CanExcutePreviewCommad, so it is skipped on
            // tabs that allow no preview.
            if (IsAutoPreview && CanExcutePreviewCommad())
            {
                Preview(arg1);
            }
        }

        public abstract ImageViewMLCommonRegionViewModel CreateImageViewModel();
        public abstract void Preview(ImageViewMLCommonRegionViewModel vm);


        /// <summary>
        /// ImageViewControlViewModelを最大の数作る
        /// </summary>
        public void CreateImageViewModels()
        {
            // Each call appends four more views, because ImageVMs is not cleared first.
            for (int i = 0; i < Max_ImageCount; i++)
            {
                var child = CreateImageViewModel();
                // Each child gets the HasAnalysisData value current at creation; the setter here
                // only raises a property change and does not push later values to the children.
                child.HasAnalysisData = HasAnalysisData;
                // ControlIndex is the view's position in ImageVMs, from 0 to 3.
                child.ControlIndex = i;
                child.ImageScale_Changed += ImageScale_Changed;
                child.ImageViewPreview_Completed += ImageViewPreview_Completed;
                ImageVMs.Add(child);
            }
        }

        /// <summary>
        /// RegionView_SettingViewModelを作る
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="caption">UIでの表示</param>
        /// <param name="useColor">色</param>
        /// <param name="color">値</param>
        public void CreateRegionViewMLSettingViewModel(string name, string caption, bool useColor, System.Windows.Media.Color color = default(System.Windows.Media.Color))
        {
            // The handler is attached after Initialize, so settings applied during initialization
            // do not refresh the image views.
            var regionViewSettting = new RegionViewMLSettingViewModel();
            regionViewSettting.Initialize(name, caption, useColor, color);
            RegionSettingVMs.Add(regionViewSettting);
            regionViewSettting.SettingChanged += regionViewSettting_SettingChanged;
        }

        /// <summary>
        /// RgionViewの設定が変更されたときに、ImageViewControlのリージョン表示を更新する
        /// </summary>
        private void regionViewSettting_SettingChanged()
        {
            // Every image view refreshes, including views not shown on the current tab.
            foreach (var vm in ImageVMs)
            {
                vm.UpdateRegionView();
            }
        }


        /// <summary>
        /// チャンネルごとのコントラスト設定を初期化する
        /// </summary>
        /// <returns>チャンネルの表示設定のリスト</returns>
        public List<ChannelViewSetting> InitializeContrast()
        {
            // The channel view settings are built from the current measurement's analysis view
            // setting, the edited protocol and the measurement block, and are also returned to the
            // caller.
            var viewSettingList = ViewSettingProvider.UpdateChannelViewSettingList(WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting.ChannelViewSettingList
                                                                                                , WindowItemProvider.EditProtocol.Source
                                                                                                , WindowItemProvider.ViewMeasurement.MeasurementBlock);
            foreach (var vs in viewSettingList)
            {
                var cis = new ChannelImagePresentationParamViewModel(new ChannelImagePresentationParam());
                // All three user actions, contrast, visibility and auto-contrast, route to the
                // same handler, which reloads every image view for that channel.
                cis.OnUserContrastChanged = OnContrastChanged;
                cis.OnUserIsVisibleChanged = OnContrastChanged;
                cis.OnIsAutoContrastEnabledChanged = OnContrastChanged;
                cis.Source.ViewSetting = vs;
                // Ch is 1-based, so channel 1 maps to ChannelSetting[0].
                cis.Source.Channel = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting[vs.Ch - 1];
                cis.UpdateViewSetting(vs);
                ChannelImagePresentationParams.Add(cis);
            }
            return viewSettingList;
        }

        /// <summary>
        /// ターゲットが渡されたときはそのImageVM1つを渡して返す。
        /// ターゲットが渡されない時は選択中のタブに応じてImageVMsの中の1つ、2つまたは4つを返す。
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="target">ターゲット</param>
        /// <returns>ターゲットのVMか選択中のタブに応じたImageVMs</returns>
        public List<T> GetTargetImageVMs<T>(ImageViewMLCommonRegionViewModel target = null)
        {
            // Each entry is cast through object to T, so T must be a type an
            // ImageViewMLCommonRegionViewModel converts to, or an InvalidCastException is thrown.
            // With no target and a tab index matching none of the three types, the list comes back
            // empty. For example, the DoubleMLComon tab yields ImageVMs[0] and ImageVMs[1].
            var resultVMs = new List<T>();
            if (target == null)
            {
                if (SelectedIndex == (int)ClassifyTabType.Single)
                {
                    resultVMs.Add((T)(object)ImageVMs[0]);
                }
                else if (SelectedIndex == (int)ClassifyTabType.DoubleMLComon)
                {
                    resultVMs.Add((T)(object)ImageVMs[0]);
                    resultVMs.Add((T)(object)ImageVMs[1]);
                }
                else if (SelectedIndex == (int)ClassifyTabType.QuadrupleMLCommon)
                {
                    resultVMs.Add((T)(object)ImageVMs[0]);
                    resultVMs.Add((T)(object)ImageVMs[1]);
                    resultVMs.Add((T)(object)ImageVMs[2]);
                    resultVMs.Add((T)(object)ImageVMs[3]);
                }
            }
            else
            {
                resultVMs.Add((T)(object)target);
            }
            return resultVMs;
        }

        /// <summary>
        /// setValすることで変更がないときも更新が可能。
        /// </summary>
        /// <param name="setVal">分析フォルダの有無</param>
        protected void SetHasAnalysisData(bool? setVal)
        {
            // An explicit value always goes through the setter, so a property change is raised
            // even when the value is unchanged.
            if (setVal != null)
            {
                HasAnalysisData = (bool)setVal;
            }
            else
            {
                var metaData = WindowItemProvider.ViewMeasurement;
                // True only when analysis data exists and Folders.IsPreview is non-null and false;
                // analysis data with IsPreview null gives false.
                var hasChache = (metaData.AnalysisData.HasAnalysisData && (metaData.Folders.IsPreview != null)) ? !(bool)metaData.Folders.IsPreview : false;
                HasAnalysisData = hasChache;
            }
        }

        /// <summary>
        /// タブが切り替わった。
        /// </summary>
        public event Action<int> TabIndexChanged = delegate { };

        /// <summary>
        /// ユーザーがコントラスト調整を行った
        /// </summary>
        private void OnContrastChanged(int chNumber)
        {
            foreach (var vm in ImageVMs)
            {
                // Every image view is reloaded for the changed channel number, whatever tab is
                // selected.
                vm.LoadImageByContrastChanged(chNumber);

            }
        }


        /// <summary>
        /// プレビューが可能か
        /// </summary>
        /// <returns>可否</returns>
        public bool CanExcutePreviewCommad()
        {
            // EditMLCommonClassViewModel is checked first; the tab test allows only the Single,
            // DoubleMLComon and QuadrupleMLCommon tabs.
            return this.EditMLCommonClassViewModel.CanExcutePreviewCommad() && (SelectedIndex == (int)ClassifyTabType.Single || SelectedIndex == (int)ClassifyTabType.DoubleMLComon || SelectedIndex == (int)ClassifyTabType.QuadrupleMLCommon);
        }

        /// <summary>
        /// ユニットコンバーターに渡す値を集める
        /// </summary>
        /// <returns>値</returns>
        public Tuple<ChannelSetting, List<Welbetor.LS.PFData.MetaData.Channel>, SampleContainer, int> GetUnitConverterParameter()
        {
            // The tuple order is the protocol's channel settings, the measurement block's metadata
            // channels, the sample container, then the analysis Z-stack step.
            return new Tuple<ChannelSetting, List<Welbetor.LS.PFData.MetaData.Channel>, SampleContainer, int>(WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting
                                                                                                        , WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList
                                                                                                        , WindowItemProvider.ViewMeasurement.Source.SampleContainer
                                                                                                        , WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.AnalysisZStack.Step);
        }

        private RelayCommand previewCommand;
        /// <summary>
        /// プレビューボタン
        /// </summary>
        public System.Windows.Input.ICommand PreviewCommand
        {
            get
            {
                if (previewCommand == null)
                {
                    // Created on first access. Preview gets a null target, which GetTargetImageVMs
                    // turns into the views chosen by the selected tab.
                    previewCommand = new RelayCommand(
                        () => { Preview(null); },
                        () => { return CanExcutePreviewCommad(); });
                }
                return previewCommand;
            }
        }
        private RelayCommand<System.Windows.Window> okCommand;
        /// <summary>
        /// OKボタン
        /// </summary>
        public System.Windows.Input.ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // PreProcessOKCommand runs before the dialog result is set. DialogResult can
                    // be set only on a window opened with ShowDialog; otherwise WPF throws
                    // InvalidOperationException.
                    okCommand = new RelayCommand<System.Windows.Window>(
                        (window) =>
                        {
                            PreProcessOKCommand();
                            window.DialogResult = true;
                            window.Close();
                        },
                        (window) => { return this.EditMLCommonClassViewModel.CanExcuteOKCommad(); });
                }
                return okCommand;
            }
        }
        
        public abstract void PreProcessOKCommand();
        
        /// <summary>
        /// クローズボタン
        /// </summary>
        private RelayCommand<System.Windows.Window> cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    // Cancel sets a false dialog result; whether it is enabled is decided by the
                    // class-edit view model.
                    cancelCommand = new RelayCommand<System.Windows.Window>(
                        (window) => { window.DialogResult = false; window.Close(); },
                        (window) => { return EditMLCommonClassViewModel.CanExcuteCancelCommad(); });
                }
                return cancelCommand;
            }
        }
        /// <summary>
        /// Detaches this object's handlers from every child and disposes the image views; the lists
        /// themselves are left filled.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var item in ImageVMs)
            {
                item.ImageScale_Changed -= ImageScale_Changed;
                item.ImageViewPreview_Completed -= ImageViewPreview_Completed;
                item.Dispose();
            }
            foreach (var item in channelImagePresentationParams)
            {
                item.OnIsAutoContrastEnabledChanged = null;
                item.OnUserContrastChanged = null;
                item.OnUserIsVisibleChanged = null;
            }
            foreach (var item in this.RegionSettingVMs)
            {
                item.SettingChanged -= regionViewSettting_SettingChanged;
            }
        }

    }
}
