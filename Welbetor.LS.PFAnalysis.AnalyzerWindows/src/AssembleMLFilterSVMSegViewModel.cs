/*
 * Edits the parameters and classes of an SVM segmentation filter and previews its result on a set
 * of image views. Initialize must run first: it copies the filter object-detection settings into a
 * preview list with a machine-learning step added, creates the channel display settings and the
 * image view models, and loads the method's MLParameter into the provider and the class editor.
 * Size, intensity, morphology and visibility settings and the selected class are pushed from here
 * into every image view model. PreviewAreaFinder swaps the shared edit protocol for a modified
 * clone while the previews run. The parameter dialog command reloads everything from the edited
 * MLParameter when it is confirmed.
 */
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleMLFilterSVMSegWindowのビューモデルクラスです。
    /// </summary>
    public class AssembleMLFilterSVMSegViewModel : AssembleMLCommonRegionViewModel, IDisposable
    {

        #region プロパティ

        /// <summary>
        /// 編集中のMLFilterクラス
        /// </summary>
        public EditMLFilterSVMSegClassViewModel EditMLFilterSVMSegClassViewModel
        {
            // Uses an as-cast on the base class's editor, so this is null unless the editor is the
            // segmentation type that the constructor assigns.
            get { return EditMLCommonClassViewModel as EditMLFilterSVMSegClassViewModel; }
        }

        /// <summary>
        /// チャンネル画像表示設定
        /// </summary>
        public ChannelImagePresentationParamViewModel ChannelImagePresentationParamViewModel
        {
            // First() throws while the list is empty, and Initialize adds the only entry this
            // class creates, so this property can't be read before Initialize.
            get { return ChannelImagePresentationParams.First(); }
        }
        /// <summary>
        /// Preview用のObjectDetectSettingList
        /// </summary>
        private ObjectDetectSettingList previewObjectDetectSettingList;
        /// <summary>
        /// 編集中のOBJECT
        /// </summary>
        private ImagingMethod source;
        /// <summary>
        /// Set by Initialize; SetDisplaySaveWidth reads its MLParameter and PreProcessOKCommand
        /// replaces it.
        /// </summary>
        public ImagingMethod 
            
            Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <summary>プロバイダ</summary>
        private MLFilterSVMSegProvider MLFilterProvider = new MLFilterSVMSegProvider();

        /// <summary>表示上サイズプロパティ</summary>
        private int displayWidth;
        /// <summary>
        /// Like the setters below, this stores the value, raises the change, then copies it to
        /// every image view model; the cast assumes each entry is the type that
        /// CreateImageViewModel returns.
        /// </summary>
        public int DisplayWidth
        {
            get
            {
                return displayWidth;
            }
            set
            {
                displayWidth = value;
                RaisePropertyChanged("DisplayWidth");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).PointSize = value;
                }
            }
        }

        /// <summary>保存上サイズプロパティ</summary>
        private int saveWidth;
        public int SaveWidth
        {
            get
            {
                return saveWidth;
            }
            set
            {
                saveWidth = value;
                RaisePropertyChanged("SaveWidth");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).SaveWidth = value;
                }
            }
        }

        /// <summary>マスク内のサイズサイズプロパティ</summary>
        private int displayInMaskWidth;
        /// <summary>
        /// In the image view models this value is stored as InMaskSize.
        /// </summary>
        public int DisplayInMaskWidth
        {
            get
            {
                return displayInMaskWidth;
            }
            set
            {
                displayInMaskWidth = value;
                RaisePropertyChanged("DisplayInMaskWidth");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).InMaskSize = value;
                }
            }
        }

        /// <summary>Intensity選択プロパティ</summary>
        private bool isIntensity = false;
        public bool IsIntensity
        {
            get
            {
                return isIntensity;
            }
            set
            {
                isIntensity = value;
                RaisePropertyChanged("IsIntensity");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).IsIntensity = value;
                }
            }
        }

        /// <summary>Intensityエリアプロパティ</summary>
        private RecognitionArea intensityArea;
        public RecognitionArea IntensityArea
        {
            get
            {
                return intensityArea;
            }
            set
            {
                intensityArea = value;
                RaisePropertyChanged("IntensityArea");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).IntensityArea = value;
                }
            }
        }

        /// <summary>Morophology選択プロパティ</summary>
        private bool isMorophology = false;
        public bool IsMorophology
        {
            get
            {
                return isMorophology;
            }
            set
            {
                isMorophology = value;
                RaisePropertyChanged("IsMorophology");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).IsMorophology = value;
                }
            }
        }

        /// <summary>Morophologyエリアプロパティ</summary>
        private RecognitionArea morophologyArea;
        public RecognitionArea MorophologyArea
        {
            get
            {
                return morophologyArea;
            }
            set
            {
                morophologyArea = value;
                RaisePropertyChanged("MorophologyArea");

                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).MorophologyArea = value;
                }
            }
        }

        /// <summary>画像を表示するかのプロパティ</summary>
        private bool isResultVisible = true;
        /// <summary>
        /// Unlike the other setters, this one raises the change only after the image view models
        /// are updated.
        /// </summary>
        public bool IsResultVisible
        {
            get
            {
                return isResultVisible;
            }
            set
            {
                isResultVisible = value;
                
                foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
                {
                    (tmp as ImageViewMLFilterSVMSegViewModel).IsResultVisible = value;
                }
                RaisePropertyChanged("IsResultVisible");
            }
        }

        #endregion

        /// <summary>
        /// The editor gets the same provider instance that Initialize and MLParameterChanged later
        /// load, so both work on one provider.
        /// </summary>
        public AssembleMLFilterSVMSegViewModel()
        {
            EditMLCommonClassViewModel = new EditMLFilterSVMSegClassViewModel();
            EditMLFilterSVMSegClassViewModel.Provider = MLFilterProvider;
        }

        /// <summary>
        /// Every cast of an ImageVMs entry to ImageViewMLFilterSVMSegViewModel in this class
        /// depends on entries coming from here.
        /// </summary>
        public override ImageViewMLCommonRegionViewModel CreateImageViewModel()
        {
            return new ImageViewMLFilterSVMSegViewModel();
        }

        public override void Preview(ImageViewMLCommonRegionViewModel vm)
        {
            PreviewAreaFinder(vm);
        }
        /// <summary>
        /// Writes the editor's result back to the method before the OK action goes on.
        /// </summary>
        public override void PreProcessOKCommand()
        {
            Source.MLParameter = EditMLFilterSVMSegClassViewModel.UpdateSource();
        }
        
        /// <summary>
        /// 初期化処理（エリア画像結果取得に必要な値を受け取る）
        /// </summary>
        public void Initialize(ObjectDetectSettingList keepObjectDetectSettingList, ObjectDetectSettingList filterObjectDetectSettingList, ImagingMethod method,
            int selectedTabIndex, List<Tuple<int, int, int, int, int>> indexes, ChannelViewSetting viewSetting, Channel channel)
        {
            // Makes sure the provider, the editor and SetDisplaySaveWidth below have a parameter
            // object to work on.
            if (method.MLParameter == null)
                method.MLParameter = new MLParameter();

            Source = method;
            // The preview list is a clone, so adding the machine-learning step doesn't touch the
            // list that was passed in.
            previewObjectDetectSettingList = filterObjectDetectSettingList.Clone() as ObjectDetectSettingList;
            // Scans from the end and adds the step only to the last setting that already has
            // algorithms. With counts [2, 0, 0], indexes 2 and 1 are skipped and the step is added
            // at index 0. If every count is zero, nothing is added.
            for (int i = 0; i < previewObjectDetectSettingList.Count; i++)
            {
                if (previewObjectDetectSettingList[previewObjectDetectSettingList.Count - 1 - i].ImagingAlgorithm.Count != 0)
                {
                    previewObjectDetectSettingList[previewObjectDetectSettingList.Count - 1 - i].ImagingAlgorithm.Add(CreateMachineLearningImagingMethod(method));
                    break;
                }
            }
            SetHasAnalysisData(false);
            SelectedIndex = selectedTabIndex;

            // This must come before the lines below, which reach the entry through
            // ChannelImagePresentationParamViewModel (First()). Contrast, visibility and
            // auto-contrast changes all go to OnContrastChanged.
            ChannelImagePresentationParams.Add(new ChannelImagePresentationParamViewModel(new ChannelImagePresentationParam())
            {
                OnUserContrastChanged = OnContrastChanged,
                OnUserIsVisibleChanged = OnContrastChanged,
                OnIsAutoContrastEnabledChanged = OnContrastChanged,
            });

            ChannelImagePresentationParamViewModel.Source.ViewSetting = viewSetting;
            // The display color is forced to white, whatever color the passed setting had.
            ChannelImagePresentationParamViewModel.Source.ViewSetting.Color = System.Windows.Media.Colors.White;
            ChannelImagePresentationParamViewModel.Source.Channel = channel;
            ChannelImagePresentationParamViewModel.UpdateViewSetting(viewSetting);
            ChannelImagePresentationParamViewModel.IsAdvance = true; //契約高度詳細対応

            //Indexリストの数だけImageVMListにアイテムを追加しておく
            //Exitで直接ImageVMListを触っているので
            CreateImageViewModels();
            // indexes is matched to the image view models by position, so it needs at least
            // ImageVMs.Count entries. The auto-preview lambda is passed as a delegate and
            // evaluated each time it is called.
            for (int i = 0; i < ImageVMs.Count; i++)
            {
                ImageViewMLFilterSVMSegViewModel tmp = ImageVMs[i] as ImageViewMLFilterSVMSegViewModel;
                Tuple<int, int, int, int, int> index = indexes[i];
                tmp.Initialize(keepObjectDetectSettingList, filterObjectDetectSettingList, index, ChannelImagePresentationParamViewModel, () =>
                {
                    return IsAutoPreview && CanExcutePreviewCommad();
                });
            }
            // The provider and the class editor are loaded from the same MLParameter instance.
            MLFilterProvider.Initialize(method.MLParameter);
            EditMLFilterSVMSegClassViewModel.Initialize(method.MLParameter);

            // Removed again in Dispose.
            EditMLFilterSVMSegClassViewModel.SelectedClassVMChanged += SelectedClassVMChanged;

            // Runs after the image view models exist, so the property setters can pass the stored
            // values on to them.
            SetDisplaySaveWidth();
        }

        /// <summary>
        /// プレビュー用の機械学習ImagingMethodを作成する
        /// </summary>
        private ImagingMethod CreateMachineLearningImagingMethod(ImagingMethod method)
        {
            // Builds a classification step that takes the previous output as its source and shares
            // the method's MLParameter instance.
            ImagingMethod returnMethod = new ImagingMethod();
            returnMethod.MethodName = AnalysisMethodName.MachineLearning;
            returnMethod.MethodType = AnalysisMethodType.Classification;
            returnMethod.MLParameter = method.MLParameter;

            // Keeps the text up to and including the first ']' and appends "MachineLearning":
            // "[A]Cells" becomes "[A]MachineLearning". With no ']', IndexOf gives -1, the
            // substring is empty and the name is just "MachineLearning".
            returnMethod.OutputObjectName = method.OutputObjectName.Substring(0, method.OutputObjectName.IndexOf(']') + 1) + "MachineLearning";
            returnMethod.ParameterList = new List<IValueData>()
            {
                new ValueData<string>(){Name = "src",Value = "PreviousOutput"},
                new ValueData<string>(){Name = "ml",Value = "ml"},
            };

            return returnMethod;
        }

        /// <summary>
        /// EditMLClassViewModelの選択が完了し生成した場合の処理
        /// ViewModelを保持しているリストにも反映させる
        /// </summary>
        /// <param name="viewModel"></param>
        private void SelectedClassVMChanged(IMLClass viewModel)
        {
            // Gives every image view model the class that was just selected in the editor.
            foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
            {
                (tmp as ImageViewMLFilterSVMSegViewModel).SelectedClass = viewModel;
            }
        }

        /// <summary>保存・表示サイズを設定</summary>
        public void SetDisplaySaveWidth()
        {
            // Each assignment goes through its property setter, so the stored parameter values
            // also reach every image view model.
            SaveWidth = Source.MLParameter.SaveWidth;
            DisplayWidth = Source.MLParameter.DisplayWidth;
            DisplayInMaskWidth = Source.MLParameter.DisplayInWidth;
            IsIntensity = Source.MLParameter.IsIntensity;
            IntensityArea = Source.MLParameter.IntensityArea;
            IsMorophology = Source.MLParameter.IsMorophology;
            MorophologyArea = Source.MLParameter.MorophologyArea;
        }
        /// <summary>
        /// 分類の学習データを登録する処理
        /// </summary>
        /// <param name="obj">プレビューを指定された画像</param>
        public void RegistrateSample(Image.YImage obj, double min, double max)
        {
            // Passes the image and its min/max to the class editor.
            EditMLFilterSVMSegClassViewModel.RegistrateSample(obj, min, max);
        }

        /// <summary>エリア画像のプレビュー</summary>
        /// <param name="target"></param>
        public void PreviewAreaFinder(ImageViewMLCommonRegionViewModel target)
        {
            // Builds the class color table once and gives it to every target below.
            List<System.Windows.Media.Color> beforeList = GetColorList();

            var targets = GetTargetImageVMs<ImageViewMLFilterSVMSegViewModel>(target);
            // For the duration of the previews the shared edit protocol is replaced by a clone
            // with the preview detection list and empty feature lists, and afterwards the saved
            // protocol is set back.
            AnalysisProtocol beforeProtocol = WindowItemProvider.EditProtocol.Source;
            AnalysisProtocol editingProtocol = (AnalysisProtocol)beforeProtocol.Clone();
            WindowItemProvider.EditProtocol.SetProtocol(editingProtocol, true);
            //プレビュー用にPreviousの設定
            editingProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList = previewObjectDetectSettingList;

            //一部設定は消す
            foreach (var setting in editingProtocol.ImagingAnalysisProtocol.FeatureSettingList)
            {
                // The feature lists are cleared on the clone that was just set as the edit
                // protocol.
                setting.FeatureInfoList.Clear();
                setting.ExpressionFeatureInfoList.Clear();
            }

            // Each target gets its position in the target sequence, starting at 0.
            int count = 0;

            //ImageViewMLFilterSVMSegViewModel対応
            foreach (var vm in targets)
            {
                vm.CurrentColorList = beforeList;
                vm.StartSinglePreviewAnalysis(count);
                count++;
            }

            //編集プロトコルの状態を戻す
            WindowItemProvider.EditProtocol.SetProtocol(beforeProtocol, true);
        }


        /// <summary>
        /// 選択したデータを基づいて色を作る。ウィンドウ機能使用で必要リスト
        /// </summary>
        /// <returns>色リスト</returns>
        private List<System.Windows.Media.Color> GetColorList()
        {
            // Returns 255 entries where entry i is the color for class label i, so labels 0 to 254
            // are covered.
            List<System.Windows.Media.Color> beforeList = new List<System.Windows.Media.Color>();

            for (int i = 0; i < 255; i++)
            {
                // SingleOrDefault throws if two classes share a label, so labels must be unique.
                IMLClass mlClass = EditMLFilterSVMSegClassViewModel.ClassesVM.SingleOrDefault(c => c.Label == i);
                if (mlClass != null && (mlClass as MLFilterSVMSegClassViewModel).IsValid)
                {
                    System.Windows.Media.Color color = mlClass.Color;
                    // Keeps the class RGB and sets alpha to 70. A valid class with label 3 and
                    // color (255, 0, 0) gives entry 3 = A70 R255 G0 B0.
                    System.Windows.Media.Color newColor = new System.Windows.Media.Color() { A = 70, R = color.R, G = color.G, B = color.B };
                    beforeList.Add(newColor);
                }
                else
                {
                    // A missing or invalid class still adds an entry, so each label keeps its
                    // index.
                    beforeList.Add(System.Windows.Media.Colors.Transparent);//透明色
                }
            }

            return beforeList;
        }

        /// <summary>
        /// MLFilterSVMSegParameterViewModel対応
        /// </summary>
        /// <param name="mLParameterViewModel"></param>
        private void MLParameterChanged(MLFilterSVMSegParameterViewModel mLParameterViewModel)
        {
            // Applies the confirmed parameter: the provider and the editor are reloaded, and the
            // size and filter settings are passed to the image views again.
            MLFilterProvider.Initialize(mLParameterViewModel.Source);
            EditMLFilterSVMSegClassViewModel.Source = mLParameterViewModel.Source;
            //保存・表示サイズを再設定が必要
            SetDisplaySaveWidth();

            // The delete flag wins: all images are deleted and the rebuild branch is not reached,
            // even if its flag is also set.
            if (mLParameterViewModel.IsDeteteImageFlag)
            {
                //AllDelete
                EditMLFilterSVMSegClassViewModel.AllDeleteImage();
                return;
            }

            if (mLParameterViewModel.IsRebuildFlag)
            {
                // Rebuild runs through the modal wait window that belongs to this view model's
                // window.
                var waitWindow = new WaitTimeWindow();
                waitWindow.Owner = ViewModelBase.GetTargetWindow(this);
                waitWindow.Title = "Rebuild";
                waitWindow.Message = "Rebuilding now. Please wait.";
                waitWindow.Width = 250;

                Action action = () =>
                {
                    EditMLFilterSVMSegClassViewModel.Rebuild();
                };
                waitWindow.ShowDialog(action);
            }
        }


        private void OnContrastChanged(int chNumber)
        {
            // The channel number is ignored. Every image view model that already has a filter
            // image stack is redrawn.
            foreach (ImageViewMLCommonRegionViewModel tmp in ImageVMs)
            {
                var vm = tmp as ImageViewMLFilterSVMSegViewModel;
                if (vm.FilterImageStack != null)
                    vm.UpdateImageByContrastChange();
            }
        }

        #region OpenParameterWindowCommand -OpenMLParameterWindow-
        /// <summary>
        /// OpenMLParameterウインドウを立ち上げるためのコマンドです。
        /// </summary>
        private RelayCommand openMLPrameterWindowCommand;

        public System.Windows.Input.ICommand OpenMLPrameterWindowCommand
        {
            get
            {
                // Created on first read and then reused.
                if (openMLPrameterWindowCommand == null)
                {
                    openMLPrameterWindowCommand = new RelayCommand(
                        () =>
                        {
                            var mLParameterWindow = new MLFilterSVMSegParameterWindow();
                            MLFilterSVMSegParameterViewModel mLParameterViewModel = new MLFilterSVMSegParameterViewModel();
                            var block = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                            var ch = WindowItemProvider.EditProtocol.Source.ChannelSetting;
                            // The pixel size comes from the viewed measurement block and the
                            // channel settings of the current edit protocol.
                            double pixelSize = MeasurementDataProvider.GetPixelSize(block, ch);

                            // Sample loading is allowed only while no class has any sample view.
                            bool isSampleLoadingAllowed = true;
                            foreach (IMLClass mlClass in EditMLFilterSVMSegClassViewModel.ClassesVM)
                            {
                                if (mlClass.SampleViews.Count != 0)
                                {
                                    isSampleLoadingAllowed = false;
                                    break;
                                }
                            }
                            mLParameterViewModel.Initialize(Source.MLParameter,isSampleLoadingAllowed, pixelSize);
                            mLParameterWindow.DataContext = mLParameterViewModel;
                            // The parameter is applied only when the dialog returns true.
                            if (mLParameterWindow.ShowDialog().Value)
                            {
                                MLParameterChanged(mLParameterViewModel);
                            }

                        },
                        () =>
                        {
                            // The command can always run.
                            return true;
                        });
                }
                return openMLPrameterWindowCommand;
            }
        }
        #endregion
        public override void Dispose()
        {
            // The base class is cleaned up first, then the selection handler is removed and the
            // class editor is disposed.
            base.Dispose();

            EditMLFilterSVMSegClassViewModel.SelectedClassVMChanged -= SelectedClassVMChanged;
            EditMLFilterSVMSegClassViewModel.Dispose();
        }
    }
}
