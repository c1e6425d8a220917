/*
 * Backs a training-settings screen by wrapping a TrainSettingProvider and forwarding annotation,
 * image, label and sample-folder operations to it. After each change that saves labels or
 * annotations, the annotation row list is rebuilt from the provider. Four channel toggle flags and
 * their enabled states are kept here and adjusted when the tab changes. The provider's
 * ProgressChanged event is forwarded to a wait window only while ReLabelAndSave runs. Initialize
 * must set the class view model, and TrainSettingProvider must be assigned, before the methods
 * that use them are called. Dispose drops the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Windows.Controls;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.DeepLearningTool;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Simple Selectionの設定画面の描画用データクラスです。
    /// </summary>
    public class TrainSettingInformationViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Non-null only while ReLabelAndSave shows its dialog, so the progress handler writes a
        /// percentage only during that call.
        /// </summary>
        private WaitProgressWindow waitProgressWindow;
        /// <summary>
        /// Backing field for TrainSettingProvider; the property setter also moves the
        /// ProgressChanged subscription from the old provider to the new one.
        /// </summary>
        private TrainSettingProvider trainSettingProvider;
        private IEditMLCommonDeepClassViewModel editMLClassViewModel;
        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;

        /// <summary>
        /// Returns 20.0 until Initialize replaces it; AddSegmentationImage calls it each time, so
        /// it always reads the current value from the delegate supplied.
        /// </summary>
        public Func<decimal> GetObjectSize_um = () => 20.0m;

        #region プロパティ

        /// <summary>
        /// AppProvider.Current.WindowItemProviderを取得します。
        /// </summary>
        public WindowItemProvider WindowItemProvider
        { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// TrainSettingProviderをセットする
        /// </summary>
        public TrainSettingProvider TrainSettingProvider
        {
            get { return trainSettingProvider; }
            set
            {
                // The old provider is unhooked before the field is replaced, so its progress
                // events stop reaching this view model and it no longer holds a reference to this
                // object through the handler.
                if (trainSettingProvider != null)
                    trainSettingProvider.ProgressChanged -= TrainSettingProvider_ProgressChanged;
                trainSettingProvider = value;
                // Assigning null leaves no subscription at all, so progress events are ignored
                // until a provider is set again.
                if (value != null)
                    trainSettingProvider.ProgressChanged += TrainSettingProvider_ProgressChanged;
            }
        }

        /// <summary>
        /// Imageクラス分けViewModelを取得します。
        /// </summary>
        public IEditMLCommonDeepClassViewModel EditClassVM
        {
            get { return editMLClassViewModel; }
            set { editMLClassViewModel = value; }
        }

        /// <summary>
        /// Channel1～4の画像表示を制御するためのパラメータのリストを取得または設定します。
        /// </summary>
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return channelImagePresentationParams; }
            set
            {
                channelImagePresentationParams = value;
            }
        }

        /// <summary>
        /// PathProvider.SampleFolderPathの値を取得します。
        /// </summary>
        public string SampleFolder
        {
            get
            {
                // Returns null instead of throwing when no provider is set, so a binding can read
                // this before setup.
                if (TrainSettingProvider == null) return null;
                return TrainSettingProvider.SampleFolder;
            }
        }

        /// <summary>
        /// 学習用画像とアノテーションファイルのリストを取得または設定します。
        /// </summary>
        public ObservableCollection<AnnotationFileViewModel> AnnotationListViewModels
        {
            get { return annotationListViewModels; }
            set { annotationListViewModels = value; }
        }

        /// <summary>
        /// Starts empty; UpdateAnnotationFileViewModels clears and refills this same instance, so
        /// views bound to it see the changes through collection notifications rather than a
        /// property change.
        /// </summary>
        private ObservableCollection<AnnotationFileViewModel> annotationListViewModels = new ObservableCollection<AnnotationFileViewModel>();

        /// <summary>
        ///  学習用画像が選択されているAnnotationFileを取得または設定します。
        /// </summary>
        public AnnotationFileViewModel SelectedAnnotationFileViewModel
        {
            get { return selectedAnnotationFileViewModel; }
            set
            {
                selectedAnnotationFileViewModel = value;
                // Raises change notification so the view can follow the current selection, unlike
                // the list setters above.
                RaisePropertyChanged(nameof(SelectedAnnotationFileViewModel));
            }
        }
        private AnnotationFileViewModel selectedAnnotationFileViewModel;

        #region タブ制御

        /// <summary>
        /// チャンネル1の表示をするかどうかの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonChecked1
        {
            get { return toggleButtonChecked1; }
            set
            {
                // 非表示↑を終わるタイミングで数値を変更したとき多重呼出しになることがあるため回避回避
                if (toggleButtonChecked1 == true && value == false)
                    return;

                // Setting a channel to true makes it the checked one and clears the other three.
                // For example, with channel 1 checked, setting ToggleButtonChecked3 = true leaves
                // 3 true and 1, 2 and 4 false. The guard above ignores an attempt to uncheck the
                // checked channel, so the usual way to move the check is to check another channel.
                toggleButtonChecked1 = value;
                toggleButtonChecked2 = !value;
                toggleButtonChecked3 = !value;
                toggleButtonChecked4 = !value;
                // All four notifications are raised because the sibling fields are written
                // directly, without going through their setters.
                this.RaisePropertyChanged(nameof(ToggleButtonChecked1));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked2));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked3));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked4));
            }
        }
        /// <summary>
        /// Channel 1 starts checked and the others start unchecked, which matches the tab-0 state
        /// in TabSelectedChanged.
        /// </summary>
        private bool toggleButtonChecked1 = true;

        /// <summary>
        /// チャンネル2の表示をするかどうかの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonChecked2
        {
            get { return toggleButtonChecked2; }
            set
            {
                // 非表示↑を終わるタイミングで数値を変更したとき多重呼出しになることがあるため回避回避
                if (toggleButtonChecked2 == true && value == false)
                    return;

                // Same exclusive pattern as channel 1, with channel 2 as the one being checked.
                toggleButtonChecked2 = value;
                toggleButtonChecked1 = !value;
                toggleButtonChecked3 = !value;
                toggleButtonChecked4 = !value;
                this.RaisePropertyChanged(nameof(ToggleButtonChecked1));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked2));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked3));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked4));
            }
        }
        private bool toggleButtonChecked2;

        /// <summary>
        /// チャンネル3の表示をするかどうかの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonChecked3
        {
            get { return toggleButtonChecked3; }
            set
            {
                // 非表示↑を終わるタイミングで数値を変更したとき多重呼出しになることがあるため回避回避
                if (toggleButtonChecked3 == true && value == false)
                    return;

                // Same exclusive pattern as channel 1, with channel 3 as the one being checked.
                toggleButtonChecked3 = value;
                toggleButtonChecked1 = !value;
                toggleButtonChecked2 = !value;
                toggleButtonChecked4 = !value;
                this.RaisePropertyChanged(nameof(ToggleButtonChecked1));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked2));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked3));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked4));
            }
        }
        private bool toggleButtonChecked3;

        /// <summary>
        /// チャンネル4の表示をするかどうかの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonChecked4
        {
            get { return toggleButtonChecked4; }
            set
            {
                // 非表示↑を終わるタイミングで数値を変更したとき多重呼出しになることがあるため回避回避
                if (toggleButtonChecked4 == true && value == false)
                    return;

                // Same exclusive pattern as channel 1, with channel 4 as the one being checked.
                toggleButtonChecked4 = value;
                toggleButtonChecked1 = !value;
                toggleButtonChecked2 = !value;
                toggleButtonChecked3 = !value;
                this.RaisePropertyChanged(nameof(ToggleButtonChecked1));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked2));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked3));
                this.RaisePropertyChanged(nameof(ToggleButtonChecked4));
            }
        }
        private bool toggleButtonChecked4;

        /// <summary>
        /// チャンネル1の活性制御を表すの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonEnable1
        {
            get { return toggleButtonEnable1; }
            set { toggleButtonEnable1 = value; this.RaisePropertyChanged(nameof(ToggleButtonEnable1)); }
        }
        /// <summary>
        /// Only channel 1 starts enabled, which is the same state TabSelectedChanged sets for index
        /// 0.
        /// </summary>
        private bool toggleButtonEnable1 = true;

        /// <summary>
        /// チャンネル2の活性制御を表すの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonEnable2
        {
            get { return toggleButtonEnable2; }
            set { toggleButtonEnable2 = value; this.RaisePropertyChanged(nameof(ToggleButtonEnable2)); }
        }
        private bool toggleButtonEnable2 = false;

        /// <summary>
        /// チャンネル3の活性制御を表すの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonEnable3
        {
            get { return toggleButtonEnable3; }
            set { toggleButtonEnable3 = value; this.RaisePropertyChanged(nameof(ToggleButtonEnable3)); }
        }
        private bool toggleButtonEnable3 = false;

        /// <summary>
        /// チャンネル4の活性制御を表すの値を取得または設定します。
        /// </summary>
        public bool ToggleButtonEnable4
        {
            get { return toggleButtonEnable4; }
            set { toggleButtonEnable4 = value; this.RaisePropertyChanged(nameof(ToggleButtonEnable4)); }
        }
        private bool toggleButtonEnable4 = false;

        /// <summary>
        /// 押されているボタンの番号を取得します。
        /// </summary>
        public int PressedToggleButtonNumber
        {
            get
            {
                // The first checked flag in the order 1 to 4 wins. If none is checked, 1 is
                // returned, so callers always get a value from 1 to 4.
                if (this.ToggleButtonChecked1)
                    return 1;
                if (ToggleButtonChecked2)
                    return 2;
                if (ToggleButtonChecked3)
                    return 3;
                if (ToggleButtonChecked4)
                    return 4;
                return 1;
            }
        }

        /// <summary>
        /// Simple Selection Channel Settingに表示する各チャンネル数を取得または設定します。
        /// </summary>
        public ObservableCollection<TrainChannelSettingItemViewModel> TrainChanelViews
        {
            get { return trainChanelViews; }
            set { trainChanelViews = value; }
        }
        /// <summary>
        /// Refilled in place by UpdateTrainChanelViewsAndSetContrastVisible, one item per training
        /// channel.
        /// </summary>
        private ObservableCollection<TrainChannelSettingItemViewModel> trainChanelViews = new ObservableCollection<TrainChannelSettingItemViewModel>();
        #endregion

        #endregion

        #region コンストラクタ

        #endregion

        /// <summary>
        /// Replaces both the class view model and the object-size delegate.
        /// UpdateCaptionAndSaveTrainSetting and GetBoxImage dereference EditClassVM, so this must
        /// run before they are called.
        /// </summary>
        public void Initialize(IEditMLCommonDeepClassViewModel editMLClassViewModel, System.Func<decimal> GetObjectSize_um)
        {
            this.editMLClassViewModel = editMLClassViewModel;
            this.GetObjectSize_um = GetObjectSize_um;
        }

        /// <summary>
        /// Veiwに表示されている情報を基にキャプションを更新し、TrainSettingを書き換え保存します。
        /// </summary>
        public void UpdateCaptionAndSaveTrainSetting()
        {
            // Without a provider nothing is saved and the annotation list is not refreshed.
            if (TrainSettingProvider != null)
            {
                // Labels are built in the order of the class list, one TrainLabel for each class
                // view model.
                var vmList = EditClassVM.GetMLClassList();
                TrainLabelList labels = new TrainLabelList();
                foreach (var vm in vmList)
                {
                    TrainLabel tlab = new TrainLabel { Caption = vm.Caption };
                    // A label weight is copied only from segmentation classes, and only when the
                    // provider has no weight map; otherwise the TrainLabel keeps its default
                    // weight.
                    if (vm is MLFilterDeepSegClassViewModel && !TrainSettingProvider.HasWeightmap)
                        tlab.LabelWeight = (vm as MLFilterDeepSegClassViewModel).LabelWeight;
                    // Only gate image classes pass their color into the saved label.
                    if (vm is MLGateDeepImageClassViewModel)
                        tlab.Color = vm.Color;
                    labels.Add(tlab);
                }
                // The labels are saved first and the rows are rebuilt afterwards, so they reflect
                // the provider's state after the save. This method is also passed as a callback to
                // the provider's add-cell and add-image calls.
                TrainSettingProvider.Save(labels);
                UpdateAnnotationFileViewModels();
            }
        }

        /// <summary>
        /// 学習用画像表示情報設定リストを作成し、必要なチャンネルの画像を表示します。
        /// </summary>
        public void UpdateTrainChanelViewsAndSetContrastVisible(TrainSetting setting)
        {
            // The measurement block's channel list is handed to each item so it can resolve its
            // channel.
            var movement = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // 画像表示の選択設定を作成
            TrainChanelViews.Clear();
            // Training channel numbers start at 1 and follow the order of TrainChannelList; for
            // example, three channels get 1, 2 and 3. The list above is cleared even when there is
            // no provider, which leaves it empty.
            int trainchanelnum = 1;
            if (TrainSettingProvider != null)
            {
                foreach(var ch in setting.TrainChannelList)
                {
                    TrainChannelSettingItemViewModel trainChannelSettingItemVM = new TrainChannelSettingItemViewModel();
                    trainChannelSettingItemVM.Initialize(ch.Channel, movement.ChannelList);
                    trainChannelSettingItemVM.TrainChannelNumber = trainchanelnum;
                    TrainChanelViews.Add(trainChannelSettingItemVM);
                    trainchanelnum++;
                }
                // Collects the Number of every item just created, for the visibility check below.
                var useChannelNumber = TrainChanelViews.Select(x =>
                {
                    return x.Number;
                }).ToList();
                foreach (var presentationParam in ChannelImagePresentationParams)
                {
                    // A presentation parameter is visible only when its ChannelNumber is among the
                    // collected numbers, and every other one is hidden.
                    // ChannelImagePresentationParams must already be assigned here.
                    presentationParam.IsVisible = useChannelNumber.Contains(presentationParam.ChannelNumber);
                }
            }
        }

        /// <summary>
        /// AnnotationFileUI用のViewModelリストを更新します。
        /// </summary>
        public void UpdateAnnotationFileViewModels()
        {
            // Cleared before the provider check, so the list ends up empty when no provider is
            // set.
            AnnotationListViewModels.Clear();
            if (TrainSettingProvider != null)
            {
                foreach (var annoAndFile in TrainSettingProvider.GetAllAnnotationAndAnotationFile())
                {
                    // The provider's tuple carries the annotation in Item1 and the file in Item2,
                    // while the constructor takes the file first, hence the swapped order.
                    AnnotationListViewModels.Add(new AnnotationFileViewModel(annoAndFile.Item2, annoAndFile.Item1));
                }
            }
        }

        /// <summary>
        /// タブ切り替えに制御地を更新します。
        /// </summary>
        /// <param name="index"></param>
        public void TabSelectedChanged(int index)
        {
            // Index 0 enables only channel 1 and moves the check to it if another channel was
            // checked. Index 1 enables channels 1 and 2 and moves the check to 1 only when 3 or 4
            // was checked. Index 2 enables all four channels without touching the check. Any other
            // index disables all four channels and leaves the checked flags as they are. The check
            // is moved before the enable flags are written.
            if (index == 0)
            {
                if (ToggleButtonChecked2 || ToggleButtonChecked3 || ToggleButtonChecked4)
                    ToggleButtonChecked1 = true;
                ToggleButtonEnable1 = true;
                ToggleButtonEnable2 = false;
                ToggleButtonEnable3 = false;
                ToggleButtonEnable4 = false;
            }
            else if (index == 1)
            {
                if (ToggleButtonChecked3 || ToggleButtonChecked4)
                    ToggleButtonChecked1 = true;
                ToggleButtonEnable1 = true;
                ToggleButtonEnable2 = true;
                ToggleButtonEnable3 = false;
                ToggleButtonEnable4 = false;
            }
            else if (index == 2)
            {
                ToggleButtonEnable1 = true;
                ToggleButtonEnable2 = true;
                ToggleButtonEnable3 = true;
                ToggleButtonEnable4 = true;
            }
            else
            {
                ToggleButtonEnable1 = false;
                ToggleButtonEnable2 = false;
                ToggleButtonEnable3 = false;
                ToggleButtonEnable4 = false;
            }
        }

        /// <summary>
        /// ROI設定ウインドウを表示し、ROIの状況に応じてアノテーションファイルを更新します。
        /// </summary>
        /// <param name="annotationFileViewModel"></param>
        public void SetROI(AnnotationFileViewModel annotationFileViewModel, BitmapSource bmp)
        {
            var vm = (AnnotationFileViewModel)annotationFileViewModel;
            var source = vm.Source;
            // The current ROI of the stored annotation seeds the dialog, so the user edits the
            // existing region.
            var annotation = TrainSettingProvider.GetAnnotation(vm.Source);
            var setRoiOnTrainImageViewModel = new SetROIOnTrainImageViewModel(bmp, annotation.GetROI());
            // The dialog is modal and owned by the window hosting this view model. Only an
            // explicit true result commits a change, so Cancel or closing the dialog leaves the
            // annotation untouched.
            bool? dialogResult = new SetROIOnTrainImageWindow() { DataContext = setRoiOnTrainImageViewModel, Owner = ViewModelBase.GetTargetWindow(this) }.ShowDialog();
            if (dialogResult != null && dialogResult == true)
            {
                var changedRect = setRoiOnTrainImageViewModel.GetROI();
                // A rectangle that, after truncation to int, covers the whole image from (0,0) to
                // (XMax,YMax) is stored as no ROI by nulling all four fields. For example, a
                // 512x512 image with a 0,0,512,512 selection clears the ROI, while 10,10,100,100
                // is stored as given. Fractional values are truncated, so a width of 99.7 becomes
                // 99.
                if ((int)(changedRect.Width) == setRoiOnTrainImageViewModel.XMax &&
                    (int)(changedRect.Height) == setRoiOnTrainImageViewModel.YMax &&
                    (int)(changedRect.X) == 0 &&
                    (int)(changedRect.Y) == 0)
                {
                    annotation.RoiX = null;
                    annotation.RoiY = null;
                    annotation.RoiWidth = null;
                    annotation.RoiHeight = null;
                }
                else
                {
                    annotation.RoiX = (int)(changedRect.X);
                    annotation.RoiY = (int)(changedRect.Y);
                    annotation.RoiWidth = (int)(changedRect.Width);
                    annotation.RoiHeight = (int)(changedRect.Height);
                }
                // The annotation object was changed in place above, and this call persists it by
                // its index coordinates. The rows are then rebuilt so the ROI column shows the new
                // values.
                TrainSettingProvider.SaveAnnotation(source.BlockID, source.WellID, source.Row, source.Column, source.TIndex, source.FIndex, source.ZIndex);
                UpdateAnnotationFileViewModels();
            }
        }

        /// <summary>
        /// 学習用画像から学習用画像から一つのアノテーションファイルとそれに応じた画像を削除する。
        /// </summary>
        /// <param name="annotationFileViewModel"></param>
        public void DeleteTrainImage(AnnotationFileViewModel annotationFileViewModel)
        {
            var vm = (AnnotationFileViewModel)annotationFileViewModel;
            var source = vm.Source;
            var annotation = TrainSettingProvider.GetAnnotation(vm.Source);
            // After removal, UpdateCaptionAndSaveTrainSetting saves the labels again and rebuilds
            // the rows, so the deleted entry disappears from the list.
            TrainSettingProvider.RemoveAnnoation(source);

            UpdateCaptionAndSaveTrainSetting();
        }

        /// <summary>
        /// 一つのAnnotationFileを作成する事で学習用画像の一つを追加し、学習用画像情報一覧の表示を更新します。
        /// </summary>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="colmun"></param>
        /// <param name="row"></param>
        /// <param name="wellName"></param>
        /// <param name="bitmapSource"></param>
        /// /// <param name="z_Index"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        public void AddSegmentationImage(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_Index, WriteableBitmap bitmapSource)
        {
            // The object size is read when the image is added, and
            // UpdateCaptionAndSaveTrainSetting is passed so the provider can save the labels and
            // refresh the rows afterwards.
            var objSize = GetObjectSize_um();
            TrainSettingProvider.AddSegmentationImage(blockID, wellID, row, colmun, wellName, t_index, f_index, z_Index, bitmapSource, UpdateCaptionAndSaveTrainSetting, objSize);
        }

        /// <summary>
        /// IndexからBitmapSourceを作成し返します。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="zIndex"></param>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public WriteableBitmap GetSegmentationImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int pixelWidth, int pixelHeight, out Rect rect)
        {
            // Direct pass-through to the provider, which also fills the output rectangle.
            return TrainSettingProvider.GetSegmentationImage(blockID, wellID, row, colmun, t_index, f_index, zIndex, pixelWidth, pixelHeight, out rect);
        }

        /// <summary>
        ///  SegmentationImageと同じOutKeyを持つAnnotationFileはBoxとしてAnnoatationに記録し、そのイメージを返します。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="zIndex"></param>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        /// <returns></returns>
        public List<long> AddCellToAnnotation(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int zIndex, List<System.Windows.Int32Rect> rects, int selectedLabel, bool isImportRegion)
        {
            // Box variant for SSD-style annotation; the provider's list of IDs is returned
            // unchanged, and the save-and-refresh method is passed as the callback.
            return TrainSettingProvider.AddSingleCellToAnnotationForSSD(blockID, wellID, row, colmun, wellName, t_index, f_index, zIndex, rects, selectedLabel, isImportRegion, UpdateCaptionAndSaveTrainSetting);
        }

        /// <summary>
        /// Indexから対応するBoxが書かれたBitmapSourceを作成し返します。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="zIndex"></param>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public WriteableBitmap GetBoxImage(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int pixelWidth, int pixelHeight, out Rect rect)
        {
            // Builds a color map keyed by Label - 1; for example, a class with Label 1 is stored
            // under key 0. Dictionary.Add throws ArgumentException if two classes share a Label.
            var labels = EditClassVM.GetMLClassList();
            Dictionary<int, Color> colors = new Dictionary<int, Color>();
            foreach (var label in labels)
            {
                colors.Add(label.Label - 1, label.Color);
            }
            return TrainSettingProvider.GetBoxImage(blockID, wellID, row, colmun, t_index, f_index, zIndex, pixelWidth, pixelHeight, colors, out rect);
        }

        /// <summary>
        /// 指定した指標に存在するすべてのCellを検索して、最も小さなRectを返します。また重なり合うCellのID番号を返します。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="zIndex"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Tuple<Int32Rect, long?> SelectObjectInfo(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int zIndex, int x, int y)
        {
            // Hit-tests the point against every object box of the annotation at these indices. If
            // there is no annotation, it returns Int32Rect.Empty with a null ID.
            var annotation = this.TrainSettingProvider.GetAnnotation(blockID, wellID, row, colmun, t_index, f_index, zIndex);
            Int32Rect maxRect = Int32Rect.Empty;
            long? featureID = null;
            if (annotation == null)
                return new Tuple<Int32Rect, long?>(maxRect, featureID);
            foreach (var info in annotation.TrainObjectInfoList)
            {
                // The comparisons are strict, so a point lying exactly on a box edge does not
                // count as inside it.
                if (x > info.MinX && x < info.MaxX && y > info.MinY && y < info.MaxY)
                {
                    // The first hit is taken, and a later hit replaces it only when its area is
                    // strictly smaller. For example, a point inside both a 100x100 box and a 20x20
                    // box yields the 20x20 box and its ID. When two hits have equal area, the
                    // earlier one is kept.
                    if (maxRect == Int32Rect.Empty || (maxRect != Int32Rect.Empty && maxRect.Width * maxRect.Height > info.Width * info.Height))
                    {
                        maxRect = new Int32Rect(info.MinX, info.MinY, info.Width, info.Height);
                        featureID = info.ID;
                    }
                }
            }
            return new Tuple<Int32Rect, long?>(maxRect, featureID);
        }

        /// <summary>
        /// Rectと未定義のFeatureIDを保存し、ラベル番号を指定しないCellをAnnoatationに記録します。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="wellName"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="z_index"></param>
        /// <param name="z_index"></param>
        /// <param name="maxRect"></param>
        /// <param name="featureID"></param>
        public void AddCellToAnnotation(int blockID, int wellID, int row, int colmun, string wellName, int t_index, int f_index, int z_index, Int32Rect maxRect, long featureID, int objectID, int selectedLabel)
        {
            // Gate variant: stores one rectangle with its feature and object IDs under the
            // selected label, then calls back to save and refresh.
            TrainSettingProvider.AddSingleCellToAnnotationForGate(blockID, wellID, row, colmun, wellName, t_index, f_index, z_index, maxRect, featureID, objectID, selectedLabel, UpdateCaptionAndSaveTrainSetting);
        }

        /// <summary>
        /// 記録されているすべてのアノテーションのTrainObjectInfoが持つLabel値とIDを返します。
        /// </summary>
        /// <returns></returns>
        public List<Tuple<int, long>> GetAllCellLabelAndID()
        {
            // Pass-through over all annotations held by the provider; each tuple pairs a label
            // value with an ID.
            return TrainSettingProvider.GetAllCellLabelAndID();
        }

        /// <summary>
        /// 記録されているアノテーションのうち指定したラベル番号が振られているCellを削除します。
        /// </summary>
        /// <param name="label"></param>
        public void RemoveObjectsAtLabel(int label)
        {
            // Pass-through; the rows are not rebuilt here, so the caller must refresh them if
            // needed.
            TrainSettingProvider.RemoveObjectsAtLabel(label);
        }

        /// <summary>
        /// 全TrainObjectを指定した順番で入れ替え
        /// </summary>
        /// <param name="dic">前の番号,後の番号</param>
        /// <returns></returns>
        public void ReLabelAndSave(Dictionary<int, int> dic)
        {
            // The window is stored in the field before ShowDialog, so
            // TrainSettingProvider_ProgressChanged can update its percentage while the relabel
            // action runs.
            waitProgressWindow = new WaitProgressWindow(false, false)
            {
                Owner = ViewModelBase.GetTargetWindow(this),
                Title = "Processing",
                Width = 250
            };
            // The dictionary maps each old label number to its new one and is handed unchanged to
            // the provider.
            Action act = () => { TrainSettingProvider.ReLabelAndSave(dic); };
            waitProgressWindow.ShowDialog(act);
            // Clearing the field afterwards makes later progress events a no-op.
            waitProgressWindow = null;
        }

        /// <summary>
        /// featureIDを持つTrainObjectInfoを削除します。
        /// </summary>
        /// <param name="feautereID"></param>
        public void RemoveObjectAtObjectID(HashSet<long> featureIDs)
        {
            // Pass-through that removes every object whose ID is in the set.
            TrainSettingProvider.RemoveObjectAtObjectID(featureIDs);
        }

        /// <summary>
        /// BitmapSourceをSampleFolderにIDの名で保存します。
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <param name="name"></param>
        public void SaveSampleAtSampleFolder(List<BitmapSource> bitmapSources, List<long> ids)
        {
            // Pass-through; each bitmap is paired with the ID at the same position in the list.
            TrainSettingProvider.SaveSampleAtSampleFolder(bitmapSources, ids);
        }

        /// <summary>
        /// SampleFolderからIDの名のついたファイルを削除をします。
        /// </summary>
        /// <param name="id"></param>

        public void DeleteSampleAtSampleFolder(long id)
        {
            // Uses the backing field directly, which is the same object the property returns.
            trainSettingProvider.DeleteSampleAtSampleFolder(id);
        }

        #region イベント

        /// <summary>
        /// 進捗率の更新をWaitProgressWindowに反映
        /// </summary>
        /// <param name="obj"></param>
        private void TrainSettingProvider_ProgressChanged(double obj)
        {
            // Progress events are ignored when no relabel dialog is open. The double is truncated,
            // so 42.9 is shown as 42.
            if (waitProgressWindow != null)
                waitProgressWindow.Percentage = (int)obj;
        }
        #endregion

        #region 子クラス
        /// <summary>
        /// One row of the annotation list, pairing an annotation file with its annotation. The
        /// index properties read through to the file on every access, and the ROI text comes from
        /// the annotation.
        /// </summary>
        public class AnnotationFileViewModel : ViewModelBase
        {
            private Annotation annotation;
            private AnnotationFile annotationFile;

            public AnnotationFileViewModel(AnnotationFile annotationFile, Annotation annotation)
            {
                this.annotationFile = annotationFile;
                this.annotation = annotation;
            }

            public AnnotationFile Source
            {
                get { return annotationFile; }
                set { annotationFile = value; }
            }

            public int Row
            {
                get { return annotationFile.Row; }
            }

            public int Column
            {
                get { return annotationFile.Column; }
            }

            public string WellName
            {
                get { return annotationFile.WellName; }
            }

            public int Field
            {
                get { return annotationFile.FIndex; }
            }

            public int Z
            {
                get { return annotationFile.ZIndex; }
            }

            public int Time
            {
                get { return annotationFile.TIndex; }
            }

            public string ROI
            {
                get { return GetROIString(); }
            }

            public string GetROIString()
            {
                Rect rect = annotation.GetROI();
                // A Rect.Empty ROI is shown as an empty string; otherwise the text looks like
                // "x=10,Y=20,W=100,H=50".
                if (rect == Rect.Empty)
                    return "";
                else
                    return "x=" + rect.X + ",Y=" + rect.Y + ",W=" + rect.Width + ",H=" + rect.Height;
            }

            /// <summary>
            /// Returns the file's indices in the order time, row, column, field, Z.
            /// </summary>
            public void GetIndexValue(out int t, out int row, out int col, out int f, out int z)
            {
                t = annotationFile.TIndex;
                row = annotationFile.Row;
                col = annotationFile.Column;
                f = annotationFile.FIndex;
                z = annotationFile.ZIndex;
            }

            /// <summary>
            /// Delegates to the annotation, so the result reflects its current objects.
            /// </summary>
            public HashSet<long> GetObjectIDs()
            {
                return annotation.GetObjectIDs();
            }
        }

        /// <summary>
        /// Adds the 1-based position that UpdateTrainChanelViewsAndSetContrastVisible assigns in
        /// TrainChannelList order.
        /// </summary>
        public class TrainChannelSettingItemViewModel : ChannelSettingItemViewModel
        {
            private int trainChannelNumber;
            public int TrainChannelNumber
            {
                get { return trainChannelNumber; }
                set { trainChannelNumber = value; this.RaisePropertyChanged(nameof(TrainChannelNumber)); }
            }
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// オブジェクトを破棄します。
        /// </summary>
        public void Dispose()
        {
            // Removes the same subscription the TrainSettingProvider setter makes, but leaves the
            // field set.
            if (trainSettingProvider != null)
                trainSettingProvider.ProgressChanged -= TrainSettingProvider_ProgressChanged;
        }
        #endregion
    }

}
