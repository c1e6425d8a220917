/*
 * Runs a window that assembles training data for a deep-learning segmentation filter. Initialize
 * builds the region, image and class/training view models. Setters then push display and paint
 * settings to every image view model. PreviewAreaFinder temporarily swaps in a cloned analysis
 * protocol reduced to a single DeepAreaFinder step and runs a preview on each target image, and
 * the preview colours come from the class labels. Region outlines or preview results can be
 * painted into training images, or a training set can be converted through the train-setting
 * provider. Dispose saves the train setting and detaches the handlers that Initialize attached.
 */
using CommonLib.Classes;
using DeepLearningTool;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Model.Common;
using PFControlLibrary;
using PFControlLibrary.CustomControls.Plot.Model;
using PFUtility;
using Provider;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WelbetorLS.PFAnalysis.Common.AnalysisCommon;
using WelbetorLS.PFAnalysis.Common.FeatureCommon;
using WelbetorLS.PFAnalysis.Common.ObjectLinkCommon;
using WelbetorLS.PFAnalysis.Common.Region;
using WelbetorLS.PFAnalysis.Common.Utility;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using ViewModelBase = Welbetor.LS.PF.ControlLibrary.ViewModelBase;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Image view models are created by CreateImageViewModel, so every entry of ImageVMs is cast to
    /// ImageViewMLFilterDeepSegViewModel throughout the class.
    /// </summary>
    public class AssembleMLFilterDeepSegViewModel : AssembleMLCommonRegionViewModel, IDisposable
    {

        /// <summary>
        /// Starts true, so results show until a caller turns them off.
        /// </summary>
        private bool isResultVisible = true;

        /// <summary>
        /// 結果の表示
        /// </summary>
        public bool IsResultVisible
        {
            get { return isResultVisible; }
            set
            {
                // The new value is copied to every image view model so the overlays of all viewers
                // toggle together.
                isResultVisible = value;
                foreach (var item in ImageVMs)
                {
                    var mod = item as ImageViewMLFilterDeepSegViewModel;
                    mod.IsResultVisible = value;
                }
                RaisePropertyChanged("IsResultVisible");
            }
        }
        private bool isPreviewed;

        public bool IsPreviewed
        {
            get { return isPreviewed; }
            set
            {
                // Only false is stored here; the backing field is set to true only by
                // PreviewAreaFinder, which writes it directly and raises the notification itself.
                if (!value)
                {
                    isPreviewed = value;
                    // Leaving preview returns the window to Paint mode, and that setter also
                    // updates the mouse and polygon flags of every image.
                    MLFilterDeepSegMode = MLFilterDeepSegMode.Paint;
                    //プレビューがfalseのときは、ドットを消去して、RegionSourceをリセット
                    foreach (var item in ImageVMs)
                    {
                        var mod = item as ImageViewMLFilterDeepSegViewModel;
                        mod.ResetResult();
                        mod.ResetRegionSource();
                        mod.UpdateImage();

                        //訓練用画像に変更
                        mod.SetTrainImage();
                    }
                }

                RaisePropertyChanged("IsPreviewed");
            }
        }

        /// <summary>
        /// Defaults to Region; Initialize switches to Paint when there is no analysis data.
        /// </summary>
        private MLFilterDeepSegMode mlFilterDeepSegMode = MLFilterDeepSegMode.Region;

        public MLFilterDeepSegMode MLFilterDeepSegMode
        {
            get { return mlFilterDeepSegMode; }
            set
            {
                mlFilterDeepSegMode = value;
                foreach (var image in ImageVMs)
                {
                    var model = image as ImageViewMLFilterDeepSegViewModel;
                    model.MLFilterDeepSegMode = value;
                    // Mouse-move handling on the image area is ignored only while painting with a
                    // tool other than Move. The MLFilterDeepSegPaintMode setter computes the same
                    // two flags, so a change to this rule must be made in both setters.
                    model.IgnoreImageAreaMouseMove = value == MLFilterDeepSegMode.Paint && !(MLFilterDeepSegPaintMode == MLFilterDeepSegPaintMode.Move);
                    // Polygon mode needs both the PaintPolygion tool and Paint mode, for example
                    // PaintPolygion in Preview mode gives false.
                    model.IsPolygonMode = mlFilterDeepSegPaintMode == MLFilterDeepSegPaintMode.PaintPolygion && value == MLFilterDeepSegMode.Paint;
                }
                RaisePropertyChanged("MLFilterDeepSegMode");
                // Bindings are told to re-read the region-control visibility whenever the mode
                // changes.
                RaisePropertyChanged("RegionControlVisivility");
            }
        }

        /// <summary>
        /// Filled in Initialize from TrainObjectNameSettingViewModelList.PointSizeList;
        /// DownPointSize and UpPointSize step through it.
        /// </summary>
        private List<double> pointSizeList;

        public List<double> PointSizeList
        {
            get { return pointSizeList; }
            set { pointSizeList = value; }
        }

        private double selectedPointSize;

        public double SelectedPointSize
        {
            get { return selectedPointSize; }
            set
            {
                // The size is stored and announced before it is pushed to every image view model.
                selectedPointSize = value;
                RaisePropertyChanged("SelectedPointSize");
                foreach (var item in ImageVMs)
                {
                    var model = item as ImageViewMLFilterDeepSegViewModel;
                    model.PointSize = value;
                }
            }
        }

        /// <summary>
        /// Defaults to Move, the only tool for which image-area mouse moves are not ignored.
        /// </summary>
        private MLFilterDeepSegPaintMode mlFilterDeepSegPaintMode = MLFilterDeepSegPaintMode.Move;

        public MLFilterDeepSegPaintMode MLFilterDeepSegPaintMode
        {
            get { return mlFilterDeepSegPaintMode; }
            set
            {
                mlFilterDeepSegPaintMode = value;
                RaisePropertyChanged("MLFilterDeepSegPaintMode");

                foreach (var image in ImageVMs)
                {
                    var model = image as ImageViewMLFilterDeepSegViewModel;
                    model.MLFilterDeepSegPaintMode = value;
                    // Same rule as in the MLFilterDeepSegMode setter: for example, Paint mode with
                    // PaintPolygion gives IgnoreImageAreaMouseMove true and IsPolygonMode true,
                    // while Move gives both false.
                    model.IgnoreImageAreaMouseMove = (value != MLFilterDeepSegPaintMode.Move && MLFilterDeepSegMode == MLFilterDeepSegMode.Paint);
                    model.IsPolygonMode = mlFilterDeepSegPaintMode == MLFilterDeepSegPaintMode.PaintPolygion && MLFilterDeepSegMode == MLFilterDeepSegMode.Paint;
                }
            }
        }

        private Visibility regionControlVisivility;

        public Visibility RegionControlVisivility
        {
            get { return regionControlVisivility; }
            set
            {
                // Each region setting view model is made visible only when the value is Visible;
                // Collapsed and Hidden both hide them.
                regionControlVisivility = value;
                foreach (var item in RegionSettingVMs)
                {
                    item.IsVisible = value == Visibility.Visible;
                }
                RaisePropertyChanged("RegionControlVisivility");
            }
        }



        private string deepParameterKey;

        public string DeepParameterKey
        {
            get { return deepParameterKey; }
            set { deepParameterKey = value; }
        }

        /// <summary>
        /// Typed view of the class editor that the constructor stores in
        /// EditMLCommonClassViewModel; it is null if that base property is replaced by another
        /// type.
        /// </summary>
        public EditMLFilterDeepSegClassViewModel EditMLFilterDeepSegClassViewModel
        {
            get { return EditMLCommonClassViewModel as EditMLFilterDeepSegClassViewModel; }
        }

        /// <summary>
        /// Deep parameter given to Initialize (or a new one), placed into the preview protocol as
        /// the DeepAreaFinder parameter.
        /// </summary>
        private DeepParameter source;

        public DeepParameter Source
        {
            get { return source; }
            set { source = value; }
        }


        public DeepLearningEngineSetting DeepLearningEngineSetting
        {
            get
            {
                return AppProvider.Current.SettingProvider.DeepLearningEngineSetting;
            }
        }


        public PythonSetting PythonSetting
        {
            get
            {
                return AppProvider.Current.SettingProvider.SystemSetting.PythonSetting;
            }
        }

        private ConvertRegionToTrainImageSettingViewModel convertRegionToTrainImageSettingViewModel;
        private ConvertPreviewToTrainImageSettingViewModel convertPreviewToTrainImageSettingViewModel;

        public AssembleMLFilterDeepSegViewModel()
        {
            // The class editor is created here so it exists before Initialize reads its TrainVM.
            EditMLCommonClassViewModel = new EditMLFilterDeepSegClassViewModel();
        }

        public override ImageViewMLCommonRegionViewModel CreateImageViewModel()
        {
            return new ImageViewMLFilterDeepSegViewModel();
        }

        public override void Preview(ImageViewMLCommonRegionViewModel vm)
        {
            // Preview requests from the base class always go to the DeepAreaFinder preview.
            PreviewAreaFinder(vm);
        }

        public override void PreProcessOKCommand()
        {
        }

        public void Initialize(AnalysisMethodName methodName, Action windowClose, Tuple<TrainSetting, string> reOpenParam, string basicMode = null, DeepParameter parameter = null, Tuple<decimal, decimal, decimal, int> sizes = null, int? selectedTabIndex = null, List<Tuple<int, int, int, int, int>> indexes = null, List<int> defaultInputChannelList = null, Tuple<int, int> inputAndOutputLockCount = null, bool? useAnalysisData = null)
        {
            var protocol = WindowItemProvider.EditProtocol.Source;
            // A missing parameter becomes a new DeepParameter, so Source and the class editor
            // never get null.
            parameter = parameter ?? new DeepParameter();
            Source = parameter;
            // HasAnalysisData is set first because later steps (class editor, region visibility,
            // default mode) read it.
            SetHasAnalysisData(useAnalysisData);

            if (selectedTabIndex != null)
            {
                // The initial tab is applied before the tab-change handler is attached.
                SelectedIndex = selectedTabIndex.Value;
            }
            TabIndexChanged += AssembleMLFilterDeepSegViewModel_TabIndexChanged;

            #region 可視化チャンネル
            var objList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            // Each "All Link" region gets a region view model captioned "<object caption> -
            // <region caption>"; Single throws if a region's parent name matches no object link or
            // more than one.
            foreach (var alllikitem in GetAllLinkRegionViewSettingList())
            {
                var objName = objList.Single(item => item.Name == alllikitem.ParentName).Caption;
                CreateRegionViewMLSettingViewModel(alllikitem.Name, objName + " - " + alllikitem.Caption, true, alllikitem.Color);
            }
            #endregion

            var contrasts = InitializeContrast();
            // Image view models are created after the region view models, because each one is
            // initialized with RegionSettingVMs.
            CreateImageViewModels();
            for (int i = 0; i < ImageVMs.Count; i++)
            {
                var model = ImageVMs[i] as ImageViewMLFilterDeepSegViewModel;

                // When indexes is given, it is read by image position and needs at least one entry
                // per image view model.
                var index = indexes == null ? null : indexes[i];
                model.Initialize(index, protocol.ImagingAnalysisProtocol.ObjectLinkSettingList, RegionSettingVMs, ChannelImagePresentationParams, contrasts, EditMLFilterDeepSegClassViewModel.TrainVM);
            }
            // The class editor is initialized after the images, which already hold a reference to
            // its TrainVM.
            EditMLFilterDeepSegClassViewModel.Initialize(parameter, methodName, basicMode, defaultInputChannelList, sizes, inputAndOutputLockCount, HasAnalysisData, windowClose);
            EditMLFilterDeepSegClassViewModel.TrainVM.ChannelImagePresentationParams = ChannelImagePresentationParams;

            EditMLFilterDeepSegClassViewModel.SelectedClassVMChanged += SelectedClassVMChanged;
            EditMLFilterDeepSegClassViewModel.SelectedClassDeleted += UpdateImage;

            if (reOpenParam != null)
            {
                // Reopening loads an earlier training setting and its folder into the map view
                // model.
                EditMLFilterDeepSegClassViewModel.TrainVM.MapVM.LoadPastData(reOpenParam.Item1, reOpenParam.Item2);
            }

            SetRegionControlVisivility();
            PointSizeList = TrainObjectNameSettingViewModelList.PointSizeList();
            // Setting the first size pushes it to every image view model through the setter.
            SelectedPointSize = PointSizeList.First();
            EditMLFilterDeepSegClassViewModel.TrainVM.MapChanged += TrainVM_MapChanged;

            if (!HasAnalysisData)
            {
                // Without analysis data there are no regions to show, so the window starts in
                // Paint mode.
                MLFilterDeepSegMode = MLFilterDeepSegMode.Paint;
            }
            // The region-to-training-image dialog model is built once here and only re-initialized
            // later.
            CreateConvertRegionToTrainImageSetting();


        }

        private void AssembleMLFilterDeepSegViewModel_TabIndexChanged(int tabIndex)
        {
            // Forwards the new tab index to the training information view model.
            EditMLFilterDeepSegClassViewModel.TrainVM.InformationVM.TabSelectedChanged(tabIndex);
        }

        public RegionViewSettingList GetAllLinkRegionViewSettingList()
        {
            // Single throws unless exactly one view target is named "All Link". The list is cloned
            // so removing entries below leaves the shared view setting untouched.
            var regionViewSettingList = WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting.RegionViewTargetList.Single(item => item.Name == @"All Link").RegionViewSettingList.Clone() as RegionViewSettingList;
            // ToList copies the matches first, so items are not removed from the list while it is
            // being enumerated.
            foreach (var r in regionViewSettingList.Where(r => r.Name == "TrackLine").ToList())
            {
                regionViewSettingList.Remove(r);
            }

            return regionViewSettingList;
        }

        /// <summary>
        /// The bool argument is not used; any map change triggers the same refresh.
        /// </summary>
        private void TrainVM_MapChanged(bool obj)
        {
            RaisePropertyChanged("RegionControlVisivility");
            //プレビュークラスの変化に合わせて、色を更新
            UpdateImage();
            // Returning to the Move tool also recomputes the mouse and polygon flags of every
            // image.
            MLFilterDeepSegPaintMode = MLFilterDeepSegPaintMode.Move;
        }

        private void UpdateImage()
        {
            foreach (var item in ImageVMs)
            {
                // Images with no view image yet are skipped; the others drop their result before
                // redrawing so the new class colours apply.
                if (item.ViewImage != null)
                {
                    var model = item as ImageViewMLFilterDeepSegViewModel;
                    model.ResetResult();
                    item.UpdateImage();
                }
            }
        }

        private void SelectedClassVMChanged(IMLClass obj)
        {
            foreach (var item in ImageVMs)
            {

                var model = item as ImageViewMLFilterDeepSegViewModel;
                // Every viewer paints with the same selected class.
                model.SelectedClass = obj;
            }
        }

        private void SetRegionControlVisivility()
        {
            // Region controls are shown only when analysis data exists.
            RegionControlVisivility = HasAnalysisData ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// プレビュー画像抽出実行
        /// </summary>
        /// <param name="target"></param>
        public void PreviewAreaFinder(ImageViewMLCommonRegionViewModel target)
        {
            // The field is written directly because the IsPreviewed setter stores only false.
            isPreviewed = true;
            RaisePropertyChanged("IsPreviewed");
            MLFilterDeepSegMode = MLFilterDeepSegMode.Preview;

            //プレビューの色リストを作成
            var colorList = GetColorList();

            // With no target given, the base class decides which image view models are used.
            var imageVMs = GetTargetImageVMs<ImageViewMLFilterDeepSegViewModel>(target);

            //エディットプロトコルの変更通知を飛ばさないようにクローンを作って変更していく
            var prot = WindowItemProvider.EditProtocol.Source;
            // The live protocol is swapped for a clone so the edits made for the preview land on
            // the copy.
            WindowItemProvider.EditProtocol.SetProtocol(prot.Clone() as AnalysisProtocol, true);
            try
            {
                // This must run after the swap, since it reads
                // WindowItemProvider.EditProtocol.Source and rewrites it in place.
                EditProtocolForSingleAnalysisPreview();

                int i = 0;

                foreach (var imgVM in imageVMs)
                {
                    imgVM.CurrentColorList = colorList;
                    // The index passed is the image's position in the target list, counting from
                    // 0, not its ControlIndex.
                    imgVM.StartSinglePreviewAnalysis(i);
                    i++;
                }
            }
            
            finally
            {
                // Restores the original protocol instance captured before the swap, also when a
                // preview call throws.
                WindowItemProvider.EditProtocol.SetProtocol(prot, true);
            }
        }

        /// <summary>
        /// クラスの色を取得
        /// </summary>
        /// <returns></returns>
        private List<Color> GetColorList()
        {
            // The list index is the class label: 255 entries for labels 0 to 254. For example,
            // classes labelled 0, 1 and 2 give coloured entries at 1 and 2 and transparent entries
            // everywhere else.
            List<Color> lst = new List<Color>();
            {
                // SingleOrDefault throws if two classes share a label.
                for (int i = 0; i < 255; i++)
                {
                    //数値が見つからなかった場合は存在しさせない
                    var model = EditMLFilterDeepSegClassViewModel.ClassesVM.SingleOrDefault(c => c.Label == i);

                    //指定したラベルに存在する場合
                    //透明以外なら
                    if (model != null && model.Label != 0)
                    {
                        var modelColor = model.Color;
                        var color = new Color()
                        {
                            A = 178, //ImageViewで100%を表現するとき断層画像と保有するエリアのマッチがとれない為透過率%に見合った不透明度を保有する。
                            R = modelColor.R,
                            G = modelColor.G,
                            B = modelColor.B,
                        };

                        lst.Add(color);
                    }
                    else
                    {
                        lst.Add(Colors.Transparent);
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// プレビューのためのAnalysisMethod定義
        /// </summary>
        private void EditProtocolForSingleAnalysisPreview()
        {
            // Builds the preview protocol: a single object-detect setting whose only algorithm is
            // a DeepAreaFinder filter fed by up to three input channels.
            var trainVM = EditMLFilterDeepSegClassViewModel.TrainVM;
            var inputChannelList = trainVM.ParameterVM.InputChannelList;
            var objSizeVm = trainVM.ObjectSizeVM;

            // Size_um is converted to double for the "size" parameter.
            var size = (double)objSizeVm.Size_um;
            //入力画像
            var src = inputChannelList.Count >= 1 ? WorkingDataViewModel.GetChannelSourceName(inputChannelList[0]) : EWorkType.ReferenceNone.ToString();
            var src2 = inputChannelList.Count >= 2 ? WorkingDataViewModel.GetChannelSourceName(inputChannelList[1]) : EWorkType.ReferenceNone.ToString();
            var src3 = inputChannelList.Count >= 3 ? WorkingDataViewModel.GetChannelSourceName(inputChannelList[2]) : EWorkType.ReferenceNone.ToString();

            //ObjectDetect
            var objDetect = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList.First();
            objDetect.ImagingAlgorithm.Clear();
            objDetect.ImagingAlgorithm.Add(new ImagingMethod()
            {
                MethodName = AnalysisMethodName.DeepAreaFinder,
                MethodType = AnalysisMethodType.Filter,
                DeepParameter = Source,
                OutputObjectName = objDetect.Name + "[1]" + "DeepAreaFinder",
                ParameterList = new System.Collections.Generic.List<IValueData>()
                {
                    new ValueData<string>{Name="src",Value = src},
                    new ValueData<string>{Name="src2",Value = src2 },
                    new ValueData<string>{Name="src3",Value = src3 },
                    new ValueData<string>{Name="deepEngine",Value = "deepEngine"},
                    new ValueData<string>{Name="paramKey",Value = "paramKey"},
                    new ValueData<double>{Name="size",Value = size }
                }
            });
            // Every other object-detect setting is dropped, leaving only the rewritten one.
            WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList.Clear();
            WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList.Add(objDetect);
            foreach (var feature in WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.FeatureSettingList)
            {
                // Feature lists are emptied so the preview analysis computes no features.
                feature.FeatureInfoList.Clear();
                feature.ExpressionFeatureInfoList.Clear();
            }

        }

        /// <summary>
        /// ポイントサイズDOWN
        /// </summary>
        public void DownPointSize()
        {
            // IndexOf gives -1 if the selected size is not in the list; then nothing changes here.
            var currentIndex = PointSizeList.IndexOf(SelectedPointSize);
            // At the first entry (index 0) the size stays where it is.
            if (currentIndex - 1 >= 0)
            {
                SelectedPointSize = PointSizeList[currentIndex - 1];
            }
        }

        /// <summary>
        /// ポイントサイズUP
        /// </summary>
        public void UpPointSize()
        {
            // If the selected size is not in the list, IndexOf gives -1 and this selects the first
            // entry (index 0).
            var currentIndex = PointSizeList.IndexOf(SelectedPointSize);
            // At the last entry the size stays where it is.
            if (currentIndex + 1 <= PointSizeList.Count - 1)
            {
                SelectedPointSize = PointSizeList[currentIndex + 1];
            }
        }

        /// <summary>
        /// 訓練画像保存
        /// </summary>
        public void SaveTrainImages()
        {

            // Each target image view model saves its own training image.
            var imgVMs = GetTargetImageVMs<ImageViewMLFilterDeepSegViewModel>();

            foreach (var image in imgVMs)
            {
                image.SaveTrainImage();
            }
        }

        /// <summary>
        /// リージョンの塗りたい対象と、塗られる対象のペアの取得
        /// </summary>
        /// <returns></returns>
        private void CreateConvertRegionToTrainImageSetting()
        {
            this.convertRegionToTrainImageSettingViewModel = new ConvertRegionToTrainImageSettingViewModel();
            var allLinkRegionViewSettingList = this.GetAllLinkRegionViewSettingList();
            var objList = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectLinkSettingList;
            List<Tuple<string, string, string>> regionPairList = new List<Tuple<string, string, string>>();
            // Each triple holds the object link name, the region name and the display caption;
            // Single throws unless exactly one object link matches the parent name.
            foreach (var alllikitem in allLinkRegionViewSettingList)
            {
                var objLink = objList.Single(item => item.Name == alllikitem.ParentName);
                var objName = objLink.Caption;
                var objNameBase = objLink.Name;
                var regionName = alllikitem.Name;
                var regionCaption = objName + " - " + alllikitem.Caption;
                regionPairList.Add(new Tuple<string, string, string>(objNameBase, regionName, regionCaption));
            }

            //outputChannelの色のクラス
            var outputClassLabel = this.EditMLCommonClassViewModel.ClassesVM.Count - 1;

            convertRegionToTrainImageSettingViewModel.Initialize(regionPairList, outputClassLabel);
        }

        /// <summary>
        /// リージョンを訓練画像に取り込む
        /// </summary>
        private void ImportRegionToTrainImage()
        {
            // The label is recomputed because classes may have been added or removed since
            // Initialize.
            var outputClassLabel = this.EditMLCommonClassViewModel.ClassesVM.Count - 1;
            this.convertRegionToTrainImageSettingViewModel.UpdateInitialize(outputClassLabel);
            ConvertRegionToTrainImageSettingWindow cnvWindow = new ConvertRegionToTrainImageSettingWindow()
            {
                Owner = ViewModelBase.GetTargetWindow(this.convertRegionToTrainImageSettingViewModel),
                DataContext = this.convertRegionToTrainImageSettingViewModel,
                BoundaryOptionPannel = { Visibility = this.EditMLFilterDeepSegClassViewModel.TrainVM.TrainSettingProvider.HasWeightmap ? Visibility.Visible : Visibility.Collapsed }
            };
            bool? result = cnvWindow.ShowDialog();

            // Only an OK result (true) imports; Cancel or closing the window gives false or null
            // and nothing is changed.
            if (result != null && (bool)result == true)
            {

                List<TrainSegmentationPaintInformation> paintInfomations = this.convertRegionToTrainImageSettingViewModel.Result;

                // The boundary option passed to the images follows HasWeightmap, not any choice
                // made in the dialog.
                var isBoundaryOption = this.EditMLFilterDeepSegClassViewModel.TrainVM.TrainSettingProvider.HasWeightmap;

                int boundaryThickness = this.convertRegionToTrainImageSettingViewModel.BoundaryThickness;

                //Regionリストの後ろから入力されるか
                bool isPaintLinkOrderFromChildToParent = this.convertRegionToTrainImageSettingViewModel.IsPaintLinkOrderFromChildToParent;

                Action<ImageViewMLFilterDeepSegViewModel> action = rvm =>
                {
                    rvm.ImportRegionToTrainImage(paintInfomations, isBoundaryOption, boundaryThickness, isPaintLinkOrderFromChildToParent);
                };

                // The paint action is applied to each target image by
                // ImportRegionToTrainImageBase, which collects failures.
                ImportRegionToTrainImageBase(action);
            }
        }

        private void CreateConvertPreviewToTrainImageSetting()
        {
            DeepParameterBinary.HeaderInformation headerInformation = this.EditMLFilterDeepSegClassViewModel.TrainVM.ParameterVM.HeaderInformation;

            // Without header information nothing is built or updated, so an earlier dialog model,
            // if any, keeps its old lists.
            if (headerInformation == null)
            {
                return;
            }

            List<string> sourceClassCaptionList;
            // Model output descriptions are used only when there is one per output channel. For
            // example, 3 output channels with 2 descriptions give three "Unknown" captions.
            if (headerInformation.OutputChannelDescriptions.Count == headerInformation.OutputChannel)
            {
                sourceClassCaptionList = headerInformation.OutputChannelDescriptions;
            }
            else
            {
                sourceClassCaptionList = new List<string>();
                for (int i = 0; i < headerInformation.OutputChannel; i++)
                {
                    sourceClassCaptionList.Add("Unknown");
                }
            }

            List<string> destinationClassCaptionList = this.EditMLCommonClassViewModel.ClassesVM.Select(c => c.Caption).ToList();

            // Same rule as the region import: the last class index, for example 3 when there are
            // four classes.
            int preClassCount = this.EditMLCommonClassViewModel.ClassesVM.Count - 1;

            if (convertPreviewToTrainImageSettingViewModel == null)
            {
                convertPreviewToTrainImageSettingViewModel = new ConvertPreviewToTrainImageSettingViewModel();
                convertPreviewToTrainImageSettingViewModel.Initialize(destinationClassCaptionList, sourceClassCaptionList, preClassCount);
            }
            else
            {
                convertPreviewToTrainImageSettingViewModel.UpdateInitialize(destinationClassCaptionList, sourceClassCaptionList, preClassCount);
            }
        }

        #region ImportPreviewToTrainImage's Method

        private bool CanImportPreviewToTrainImage()
        {
            // Import is possible once at least one target image has a segmentation image.
            return this.GetTargetImageVMs<ImageViewMLFilterDeepSegViewModel>().Any(imgVM => imgVM.SegmentationImage != null);
        }

        private void ImportPreviewToTrainImage()
        {
            this.CreateConvertPreviewToTrainImageSetting();

            // Still null when no header information has ever been available, so no dialog opens.
            if (convertPreviewToTrainImageSettingViewModel == null)
            {
                return;
            }

            ConvertPreviewToTrainImageSettingWindow cnvWindow = new ConvertPreviewToTrainImageSettingWindow()
            {
                Owner = ViewModelBase.GetTargetWindow(this.convertPreviewToTrainImageSettingViewModel),
                DataContext = this.convertPreviewToTrainImageSettingViewModel
            };
            bool? result = cnvWindow.ShowDialog();

            if (result != null && (bool)result == true)
            {
                // The dialog result maps preview output values to training class values; each
                // image applies it.
                Dictionary<byte, byte> paintDic = convertPreviewToTrainImageSettingViewModel.Result;
                Action<ImageViewMLFilterDeepSegViewModel> action = rvm => rvm.ImportPreviewToTrainImage(paintDic);
                ImportRegionToTrainImageBase(action);
            }
        }

        #endregion

        #region ImportToTrainImageBase
        private void ImportRegionToTrainImageBase(Action<ImageViewMLFilterDeepSegViewModel> ImportRegionToTrainImageAction)
        {
            var imgVMs = GetTargetImageVMs<ImageViewMLFilterDeepSegViewModel>();

            List<int> ExceptedIndexList = new List<int>();

            foreach (var image in imgVMs)
            {
                // Each image is tried on its own, so one failure doesn't stop the rest; any
                // exception is recorded by that image's ControlIndex.
                try
                {
                    ImportRegionToTrainImageAction.Invoke(image);
                }
                catch
                {
                    ExceptedIndexList.Add(image.ControlIndex);
                }
            }
            if (ExceptedIndexList.Count != 0)
            {
                string IndexString = " ";
                foreach (var index in ExceptedIndexList)
                {
                    // Indexes are shown counting from 1. For ControlIndex 0 and 2 the text is " 1,
                    // 3, ".
                    IndexString += (index + 1).ToString() + ", ";
                }
                // Removes the trailing ", ", turning " 1, 3, " into " 1, 3".
                IndexString = IndexString.Substring(0, IndexString.Length - 2);
                IndexString = $"It couldn't import region datas at the {IndexString} viewer because these fields don't have analysis data.";
                MessageBox.Show(IndexString, "Error");
            }
        }
        #endregion

        public ICommand SaveTrainImagesCommand
        {
            get
            {
                // Each command is created on first access and then reused.
                if (this.saveTrainImagesCommand == null)
                {
                    this.saveTrainImagesCommand = new RelayCommand(
                        () => this.SaveTrainImages(),
                        () => true);
                }

                return this.saveTrainImagesCommand;
            }
        }

        public ICommand ImportRegionToTrainImageCommand
        {
            get
            {
                if (this.importRegionToTrainImageCommand == null)
                {
                    this.importRegionToTrainImageCommand = new RelayCommand(
                        () => this.ImportRegionToTrainImage(),
                        () => HasAnalysisData);
                }

                return this.importRegionToTrainImageCommand;
            }
        }
        public ICommand ImportPreviewToTrainImageCommand
        {
            get
            {
                if (this.importPreviewToTrainImageCommand == null)
                {
                    this.importPreviewToTrainImageCommand = new RelayCommand(
                        () => this.ImportPreviewToTrainImage(),
                        () => this.CanImportPreviewToTrainImage());
                }

                return this.importPreviewToTrainImageCommand;
            }
        }

        #region ConvertTrainDataCommands

        private RelayCommand saveTrainImagesCommand;
        private RelayCommand importRegionToTrainImageCommand;
        private RelayCommand importPreviewToTrainImageCommand;
        private RelayCommand convertTrainDataForAnalysisDataCommand;
        /// <summary>
        /// 解析データから学習データに変換するコマンド
        /// </summary>
        /// <returns></returns>
        public ICommand ConvertTrainDataForAnalysisDataCommand
        {
            get
            {
                if (this.convertTrainDataForAnalysisDataCommand == null)
                {
                    this.convertTrainDataForAnalysisDataCommand = new RelayCommand(
                        () => this.ConvertTrainDataFromAnalysisData(),
                        () =>
                        {
                            TrainSettingViewModel trainSettingVM = this.EditMLFilterDeepSegClassViewModel.TrainVM;

                            if (trainSettingVM.TrainSettingProvider == null)
                            {
                                return false;
                            }
                            // Conversion needs analysis data, a completed mapping and training
                            // data in the provider; a missing provider disables it.
                            return HasAnalysisData && trainSettingVM.IsAlreadyMapped && trainSettingVM.TrainSettingProvider.HasTrainningData;
                        });
                }

                return this.convertTrainDataForAnalysisDataCommand;
            }
        }

        private RelayCommand convertTrainDataForPaintDataCommand;
        /// <summary>
        /// ペイントデータから学習データに変換するコマンド
        /// </summary>
        /// <returns></returns>
        public ICommand ConvertTrainDataForPaintDataCommand
        {
            get
            {
                if (this.convertTrainDataForPaintDataCommand == null)
                {
                    this.convertTrainDataForPaintDataCommand = new RelayCommand(
                        () => this.ConvertTrainDataFromPaintData(),
                        () =>
                        {
                            TrainSettingViewModel trainSettingVM = this.EditMLFilterDeepSegClassViewModel.TrainVM;

                            if (trainSettingVM.TrainSettingProvider == null)
                            {
                                return false;
                            }
                            // Same condition as the analysis-data conversion.
                            return HasAnalysisData && trainSettingVM.IsAlreadyMapped && trainSettingVM.TrainSettingProvider.HasTrainningData;
                        });
                }

                return this.convertTrainDataForPaintDataCommand;
            }
        }

        /// <summary>
        /// 解析データから学習データに変換
        /// </summary>
        public void ConvertTrainDataFromAnalysisData()
        {
            // Unlike the region import, this passes the full class count rather than the last
            // class index.
            this.convertRegionToTrainImageSettingViewModel.UpdateInitialize(this.EditMLCommonClassViewModel.ClassesVM.Count);
            ConvertRegionToTrainImageSettingWindow cnvWindow = new ConvertRegionToTrainImageSettingWindow()
            {
                Owner = ViewModelBase.GetTargetWindow(this.convertRegionToTrainImageSettingViewModel),
                DataContext = this.convertRegionToTrainImageSettingViewModel
            };
            // The boundary choice is asked before the dialog opens and decides whether its
            // boundary panel is shown.
            bool useBoundaryOption = MessageBox.Show(ViewModelBase.GetTargetWindow(this), "Would you like to use boundary option?", "Option", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            cnvWindow.BoundaryOptionPannel.Visibility = useBoundaryOption ? Visibility.Visible : Visibility.Collapsed;

            bool? result = cnvWindow.ShowDialog();

            // Only an OK result converts; cancelling skips the provider call.
            if (result != null && (bool)result == true)
            {
                List<TrainSegmentationPaintInformation> paintInfomations = this.convertRegionToTrainImageSettingViewModel.Result;
                int boundaryThickness = this.convertRegionToTrainImageSettingViewModel.BoundaryThickness;
                bool isOrderFromChildToParent = this.convertRegionToTrainImageSettingViewModel.IsPaintLinkOrderFromChildToParent;
                string resultFolder;
                // The provider returns null on success and an error text otherwise, and gives the
                // output folder through resultFolder.
                string convertResult = this.EditMLFilterDeepSegClassViewModel.TrainVM.TrainSettingProvider.ConvertDataForAnalysisData(paintInfomations, useBoundaryOption, boundaryThickness, isOrderFromChildToParent, out resultFolder);
                this.ConvertCommon(resultFolder, convertResult);
            }
        }

        public void ConvertTrainDataFromPaintData()
        {
            bool useBoundaryOption = MessageBox.Show(ViewModelBase.GetTargetWindow(this), "Would you like to use boundary option?", "Option", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            string resultFolder;
            // No region dialog is shown here; only the boundary choice is passed to the provider.
            string convertResult = this.EditMLFilterDeepSegClassViewModel.TrainVM.TrainSettingProvider.ConvertDataForPaintData(useBoundaryOption, out resultFolder);
            this.ConvertCommon(resultFolder, convertResult);
        }

        private void ConvertCommon(string resultFolder, string convertResult)
        {
            // A non-null result is shown as the error text, and no folder is opened.
            if (convertResult != null)
            {
                MessageBox.Show(ViewModelBase.GetTargetWindow(this), convertResult, "Error", MessageBoxButton.OK);
            }
            else
            {
                var directory = new DirectoryInfo(resultFolder);
                if (MessageBox.Show(ViewModelBase.GetTargetWindow(this), $"Would you like to open the train data ({directory.Name}) ?", "Completed", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // On success the new training set is loaded from TrainSetting.xml in the
                    // result folder and becomes the current map data.
                    var trainSetting = TrainSetting.Load(Path.Combine(resultFolder, "TrainSetting.xml"));
                    this.EditMLFilterDeepSegClassViewModel.TrainVM.MapVM.LoadPastData(trainSetting, resultFolder);
                }
            }
        }
        #endregion // ConvertTrainDataCommands


        /// <summary>
        /// 再オープン用の情報
        /// </summary>
        public Tuple<bool, TrainSetting, string> ReOpenObj
        {
            // Taken directly from the map view model of the training settings.
            get { return this.EditMLFilterDeepSegClassViewModel.TrainVM.MapVM.ReOpenObj; }
        }


        public override void Dispose()
        {
            // The training setting is saved before anything is torn down.
            EditMLFilterDeepSegClassViewModel.TrainVM.InformationVM.UpdateCaptionAndSaveTrainSetting();
            // Detaches each handler that Initialize attached, so the class editor and training
            // model no longer call back into this object.
            EditMLFilterDeepSegClassViewModel.SelectedClassVMChanged -= SelectedClassVMChanged;
            EditMLFilterDeepSegClassViewModel.SelectedClassDeleted -= UpdateImage;
            EditMLFilterDeepSegClassViewModel.TrainVM.MapChanged -= TrainVM_MapChanged;
            TabIndexChanged -= AssembleMLFilterDeepSegViewModel_TabIndexChanged;

            // The base class is disposed before the class editor it holds.
            base.Dispose();
            EditMLFilterDeepSegClassViewModel.Dispose();
        }
    }
}
