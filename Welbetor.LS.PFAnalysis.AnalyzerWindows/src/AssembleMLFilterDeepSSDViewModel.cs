/*
 * Runs the deep-learning object-detection training screen. It builds one image viewer model per
 * viewer, wires their events and those of the class and training view models, and keeps a shared
 * work mode (Region, Paint or Preview) and paint tool in step across every viewer. Rectangles
 * drawn by the user come in through RegistrateSample, where they are resized or clipped, cut out
 * as bitmaps and handed to the class view model as training samples. Preview swaps in a clone of
 * the edited protocol and rewrites it to a single DeepCellDetector step, runs each target viewer's
 * analysis, then restores the saved protocol. Initialize creates the viewers and subscribes the
 * handlers that Dispose later removes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Welbetor.LS.DeepLearningTool;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleMLFilterDeepSSD画面
    /// </summary>
    public class AssembleMLFilterDeepSSDViewModel : AssembleMLCommonRegionViewModel, IDisposable
    {
        #region Field
        /// <summary>
        /// 教師画像ファイルへの変換画面VM
        /// </summary>
        private ConvertRegionToTrainBoxImageSettingViewModel convertRegionToTrainBoxImageSettingViewModel;

        /// <summary>
        /// 選択した教師物体のID
        /// </summary>
        private long? selectedTrainObjectInfoID;

        /// <summary>
        /// ディープラーニングパラメータファイルキー
        /// </summary>
        private string deepParameterKey;

        /// <summary>
        /// ディープラーニングパラメータ
        /// </summary>
        private DeepParameter source;

        /// <summary>
        /// プレビュー実行済み
        /// </summary>
        private bool isPreviewed = false;

        /// <summary>
        /// Region関連コントロールの表示状態
        /// </summary>
        private Visibility regionControlVisivility;

        /// <summary>
        /// 教師画像保存コマンド
        /// </summary>
        private RelayCommand saveTrainImagesCommand;

        /// <summary>
        /// 教師画像取り込みコマンド
        /// </summary>
        private RelayCommand importRegionToTrainImageCommand;

        /// <summary>
        /// プレビュー画像取り込み
        /// </summary>
        private RelayCommand importPreviewToTrainImageCommand;

        /// <summary>
        /// 選択物体削除コマンド
        /// </summary>
        private RelayCommand removeTrainObjectCommand;
        #endregion

        #region Property

        /// <summary>
        /// ディープラーニングエンジンセッティング
        /// </summary>
        public DeepLearningEngineSetting DeepLearningEngineSetting
        {
            get
            {
                // Read from the application-wide setting provider on every access and not stored
                // in this view model.
                return AppProvider.Current.SettingProvider.DeepLearningEngineSetting;
            }
        }

        /// <summary>
        /// Python設定情報
        /// </summary>
        public PythonSetting PythonSetting
        {
            get
            {
                return AppProvider.Current.SettingProvider.SystemSetting.PythonSetting;
            }
        }

        /// <summary>
        /// ディープラーニングパラメータファイルのキー
        /// </summary>
        public string DeepParameterKey
        {
            get { return deepParameterKey; }
            set { deepParameterKey = value; }
        }

        /// <summary>
        /// MLFilterDeepSSDクラスViewMode
        /// </summary>
        public EditMLFilterDeepSSDClassViewModel EditMLFilterDeepSSDClassViewModel
        {
            get
            {
                // The constructor assigns an EditMLFilterDeepSSDClassViewModel to the base
                // property, and this cast relies on that; with any other type it yields null, and
                // the TrainVM paths used throughout this class would then throw
                // NullReferenceException.
                return this.EditMLCommonClassViewModel as EditMLFilterDeepSSDClassViewModel;
            }
        }

        /// <summary>
        /// ディープラーニングパラメータ
        /// </summary>
        public DeepParameter Source
        {
            get { return this.source; }
            set { this.source = value; }
        }

        /// <summary>
        /// 取得情報の表示
        /// </summary>
        public new bool IsResultVisible
        {
            // Hides the base member of the same name, so code that reaches the property through a
            // base-typed reference gets the base property, not this one.
            get { return this.isResultVisible; }
            set
            {
                this.isResultVisible = value;
                // The cast assumes every viewer was made by CreateImageViewModel; any other viewer
                // type gives null here and a NullReferenceException.
                foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
                {
                    (imageVM as ImageViewMLFilterDeepSSDViewModel).IsResultVisible = value;
                }
                this.RaisePropertyChanged("IsResultVisible");
            }
        }

        /// <summary>
        /// プレビュー実行済みかどうか
        /// </summary>
        public bool IsPreviewed
        {
            get
            {
                return isPreviewed;
            }
            set
            {
                // Only false is handled. Setting true stores nothing and only raises the
                // notification, because PreviewAreaFinder writes the true state to the field
                // directly.
                if (value == false)
                {
                    this.isPreviewed = value;
                    // Leaving preview goes back to Paint mode first, so each viewer's mode and
                    // mouse flags are reset before its results and regions are cleared.
                    this.MLFilterDeepSSDMode = MLFilterDeepSSDMode.Paint;
                    // For each viewer the preview results are dropped, the region source is reset
                    // and the image is redrawn, and SetTrainImage runs last, after the image has
                    // been rebuilt.
                    foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
                    {
                        (imageVM as ImageViewMLFilterDeepSSDViewModel).ResetResult();
                        (imageVM as ImageViewMLFilterDeepSSDViewModel).ResetRegionSource();
                        (imageVM as ImageViewMLFilterDeepSSDViewModel).UpdateImage();
                        (imageVM as ImageViewMLFilterDeepSSDViewModel).SetTrainImage();
                    }
                }
                this.RaisePropertyChanged("IsPreviewed");
            }
        }

        /// <summary>
        /// MLFilterDeepSSDの作業モード
        /// </summary>
        public MLFilterDeepSSDMode MLFilterDeepSSDMode
        {
            get { return this.mlFilterDeepSSDMode; }
            set
            {
                this.mlFilterDeepSSDMode = value;
                foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
                {
                    ImageViewMLFilterDeepSSDViewModel imageViewMLCellClassifierVM = imageVM as ImageViewMLFilterDeepSSDViewModel;
                    imageViewMLCellClassifierVM.MLFilterDeepSSDMode = value;
                    // Rectangle drawing and ignoring image mouse-move are on only in Paint mode
                    // with a tool other than Move. For example, Paint with PaintStamp gives true,
                    // while Paint with Move, or Region with any tool, gives false.
                    imageViewMLCellClassifierVM.IgnoreImageAreaMouseMove = value == MLFilterDeepSSDMode.Paint && this.MLFilterDeepSSDPaintMode != MLFilterDeepSSDPaintMode.Move ? true : false;
                    imageViewMLCellClassifierVM.IsRectangleMode = value == MLFilterDeepSSDMode.Paint && this.MLFilterDeepSSDPaintMode != MLFilterDeepSSDPaintMode.Move ? true : false;
                }
                this.RaisePropertyChanged("MLFilterDeepSSDMode");
                // Also raises RegionControlVisivility although its stored value is unchanged, so
                // bound views re-read it when the mode changes.
                this.RaisePropertyChanged("RegionControlVisivility");
            }
        }

        /// <summary>
        /// ペイントモードの表示状態
        /// </summary>
        public bool IsPaintShow
        {
            get { return this.isPaintShow; }
            set
            {
                this.isPaintShow = value;
                this.RaisePropertyChanged("IsPaintShow");
            }
        }

        /// <summary>
        /// MLFilterDeepSSDの作業モード
        /// </summary>
        public MLFilterDeepSSDPaintMode MLFilterDeepSSDPaintMode
        {
            get { return this.mlFilterDeepSSDPaintMode; }
            set
            {
                // Unlike the mode setter, this one notifies before the viewers are updated.
                this.mlFilterDeepSSDPaintMode = value;
                this.RaisePropertyChanged("MLFilterDeepSSDPaintMode");
                foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
                {
                    // Same rule as in the mode setter, written through the base viewer type so no
                    // cast is needed: true only when a non-Move tool meets Paint mode.
                    imageVM.IgnoreImageAreaMouseMove = this.mlFilterDeepSSDPaintMode != MLFilterDeepSSDPaintMode.Move && this.MLFilterDeepSSDMode == MLFilterDeepSSDMode.Paint ? true : false;
                    imageVM.IsRectangleMode = this.mlFilterDeepSSDPaintMode != MLFilterDeepSSDPaintMode.Move && this.MLFilterDeepSSDMode == MLFilterDeepSSDMode.Paint ? true : false;
                }
            }
        }

        /// <summary>
        /// Region関連コントロールの表示状態
        /// </summary>
        public Visibility RegionControlVisivility
        {
            get { return this.regionControlVisivility; }
            set
            {
                this.regionControlVisivility = value;
                foreach (RegionViewMLSettingViewModel regionVM in this.RegionSettingVMs)
                {
                    // Visible turns every region setting on; Collapsed or Hidden turns every one
                    // off.
                    regionVM.IsVisible = value == Visibility.Visible;
                }
                this.RaisePropertyChanged("RegionControlVisivility");
            }
        }

        /// <summary>
        /// 領域データ再オープン用オブジェクト
        /// </summary>
        public Tuple<bool, TrainSetting, string> ReOpenObj
        {
            get
            {
                // Passes the training map's tuple straight through; the flag, training setting and
                // string are held there, not here.
                return EditMLFilterDeepSSDClassViewModel.TrainVM.MapVM.ReOpenObj;
            }
        }

        /// <summary>
        /// 線画モードによる最後のサンプル登録時の矩形
        /// </summary>
        private Int32Rect lastFreeHandRect = Int32Rect.Empty;

        /// <summary>
        /// 取得情報の表示
        /// </summary>
        private bool isResultVisible = true;

        /// <summary>
        /// 作業モード
        /// </summary>
        private MLFilterDeepSSDMode mlFilterDeepSSDMode = MLFilterDeepSSDMode.Region;

        /// <summary>
        /// ペイントコントローラ显示状态
        /// </summary>
        private bool isPaintShow = true;

        /// <summary>
        /// ペイントモード
        /// </summary>
        private MLFilterDeepSSDPaintMode mlFilterDeepSSDPaintMode = MLFilterDeepSSDPaintMode.Move;
        #endregion

        #region Constructor 
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssembleMLFilterDeepSSDViewModel() : base()
        {
            // Set before anything else, because EditMLFilterDeepSSDClassViewModel and every
            // TrainVM path in this class cast this base property.
            this.EditMLCommonClassViewModel = new EditMLFilterDeepSSDClassViewModel();
        }
        #endregion

        #region Method
        /// <summary>
        /// 画像VMを生成する
        /// </summary> 
        public override ImageViewMLCommonRegionViewModel CreateImageViewModel()
        {
            // Override called through the base's viewer creation; every cast to
            // ImageViewMLFilterDeepSSDViewModel in this class depends on it.
            return new ImageViewMLFilterDeepSSDViewModel();
        }

        /// <summary>
        /// プレビューボタンの処理
        /// </summary> 
        public override void Preview(ImageViewMLCommonRegionViewModel vm)
        {
            // The viewer argument goes straight to PreviewAreaFinder, which uses it to pick the
            // target viewers.
            this.PreviewAreaFinder(vm);
        }

        public override void PreProcessOKCommand()
        {
        }

        /// <summary>
        /// Viewmodelを初期化する
        /// </summary>
        /// <param name="methodName">解析種名</param>
        /// <param name="windowClose">画面クローズイベント</param>
        /// <param name="reOpenParam">再オープン用画像</param>
        /// <param name="basicMode">GPUorCPU</param>
        /// <param name="parameter">DeepParameter</param>
        /// <param name="sizes">Cell Size</param>
        /// <param name="detectFactors">Nucleus Detect Factor</param>
        /// <param name="splitFactors">Nuccleus Split Factor</param>
        /// <param name="splitFactorsZ">Nuccleus　Split Factor Z</param>
        /// <param name="selectedTabIndex">選択中のタブIndex</param>
        /// <param name="indexes">Indexes</param>
        /// <param name="defaultInputChannelList">DeepCellClassifierChannel</param>
        /// <param name="useAnalysisData">Use Analysis Data</param>
        public void Initialize(AnalysisMethodName methodName, Action windowClose, Tuple<TrainSetting, string> reOpenParam, 
            string basicMode = null, DeepParameter parameter = null, Tuple<decimal, decimal, decimal, int> sizes = null, 
            Tuple<decimal, decimal, decimal, int> detectFactors = null, Tuple<decimal, decimal, decimal, int> splitFactors = null, 
            Tuple<decimal, decimal, decimal, int> splitFactorsZ = null, int? selectedTabIndex = null, 
            List<Tuple<int, int, int, int, int>> indexes = null, List<int> defaultInputChannelList = null, bool? useAnalysisData = null)
        {
            // The edited protocol is read once; its object-link list supplies the caption prefixes
            // and is also handed to each viewer.
            AnalysisProtocol source = WindowItemProvider.EditProtocol.Source;
            // A null parameter means a new setup, so an empty DeepParameter is created; Source and
            // the class view model therefore always receive a non-null value.
            if (parameter == null)//New
            {
                parameter = new DeepParameter();
            }
            this.Source = parameter;
            // Called with the nullable flag before HasAnalysisData is read further down by the
            // class view model, the region visibility and the mode choice.
            this.SetHasAnalysisData(useAnalysisData);

            if (selectedTabIndex.HasValue)
            {
                this.SelectedIndex = selectedTabIndex.Value;
            }
            // Dispose removes this subscription with an equal delegate to the same method on this
            // instance.
            this.TabIndexChanged += new Action<int>(AssembleMLFilterDeepSSDViewModel_TabIndexChanged);

            //Annotation Data
            //Region PropertyInfo(AssembleMLCommonRegionViewModel)の実装
            ObjectLinkSettingList objectLinkSettingList = source.ImagingAnalysisProtocol.ObjectLinkSettingList;
            // One region setting is made per All Link region, with TrackLine excluded, captioned
            // as object caption plus " - " plus region caption, for example "Cell - Nucleus".
            foreach (RegionViewSetting alllikitem in this.GetAllLinkRegionViewSettingList())
            {
                // Single throws unless exactly one object-link setting has the region's parent
                // name.
                string captionPrefix = objectLinkSettingList.Single(item => item.Name == alllikitem.ParentName).Caption;
                this.CreateRegionViewMLSettingViewModel(alllikitem.Name, captionPrefix + " - " + alllikitem.Caption, true, alllikitem.Color);
            }
            //Contrast Setting
            List<ChannelViewSetting> contrastVMList = this.InitializeContrast();

            //ImageViewerと各種コントローラの初期化
            this.CreateImageViewModels();
            // ImageVMs was just filled by CreateImageViewModels. When indexes is given, it needs
            // at least as many entries as there are viewers, matched by position.
            for (int i = 0; i < this.ImageVMs.Count; i++)
            {
                ImageViewMLFilterDeepSSDViewModel imageViewMLFilterDeepSSDViewmodel = this.ImageVMs[i] as ImageViewMLFilterDeepSSDViewModel;
                Tuple<int, int, int, int, int> singleIndex = indexes == null ? null : indexes[i];
                imageViewMLFilterDeepSSDViewmodel.Initialize(singleIndex, source.ImagingAnalysisProtocol.ObjectLinkSettingList, this.RegionSettingVMs, this.ChannelImagePresentationParams, contrastVMList, this.EditMLFilterDeepSSDClassViewModel.TrainVM);
                // When a viewer reports a selected training box, the handler makes the other
                // viewers release their selection.
                imageViewMLFilterDeepSSDViewmodel.SelectedTrainObjectInfoChanged += new Action<int, Int32Rect, long?>(ImageView_SelectedTrainObjectInfoChanged);
            }

            //MLFilterDeepSSDクラスViewModel
            this.EditMLFilterDeepSSDClassViewModel.Initialize(parameter, methodName, basicMode, defaultInputChannelList, sizes, detectFactors, splitFactors, splitFactorsZ, this.HasAnalysisData, windowClose);
            this.EditMLFilterDeepSSDClassViewModel.TrainVM.ChannelImagePresentationParams = ChannelImagePresentationParams;
            this.EditMLFilterDeepSSDClassViewModel.SelectedClassVMChanged += new Action<IMLClass>(SelectedClassVMChanged);
            // Redraws training boxes in one viewer or in all of them when the class view model
            // reports a registered sample.
            this.EditMLFilterDeepSSDClassViewModel.SampleRegisteredChanged += new Action<int?>(EditMLFilterDeepSSDClassViewModel_SampleRegistered);

            //Reopen
            if (reOpenParam != null)
            {
                // On reopen, the saved training setting and its string are loaded into the map
                // before region visibility and mode are chosen.
                this.EditMLFilterDeepSSDClassViewModel.TrainVM.MapVM.LoadPastData(reOpenParam.Item1, reOpenParam.Item2);
            }

            //Region関連コントロールの表示切替
            this.SetRegionControlVisivility();
            // Subscribed after LoadPastData, so nothing that call raises on this event reaches the
            // handler.
            this.EditMLFilterDeepSSDClassViewModel.TrainVM.MapChanged += new Action<bool>(TrainVM_MapChanged);
            if (this.HasAnalysisData == false)
            {
                // Without analysis data the screen starts in Paint mode instead of the default
                // Region mode, and the region controls are already collapsed.
                MLFilterDeepSSDMode = MLFilterDeepSSDMode.Paint;
            }

            // Built last, after the class view model that supplies ClassesVM has been initialized.
            this.CreateRegionToTrainBoxImageSetting();
        }

        /// <summary>
        /// 選択教師オブジェクト情報変更イベントのハンドラ
        /// </summary>
        /// <param name="controlIndex">操作するImageViewerのIndex</param>
        /// <param name="obj">操作画像Rectオブジェクト</param>
        /// <param name="selectedObjectID">教師オブジェクトのID</param>
        private void ImageView_SelectedTrainObjectInfoChanged(int controlIndex, Int32Rect obj, long? selectedObjectID)
        {
            // Every viewer except the one that raised the event releases its selection, which
            // keeps a single selected box across all viewers.
            foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
            {
                if (imageVM.ControlIndex != controlIndex)
                {
                    (imageVM as ImageViewMLFilterDeepSSDViewModel).ReleaseSelectedObjectInfo();
                }
            }
            // This stored ID is what RemoveTrainObjectCommand checks and what
            // RemoveSelectedTrainObject deletes by; null means nothing is selected.
            this.selectedTrainObjectInfoID = selectedObjectID;
        }

        /// <summary>
        /// タブIndex変更のハンドラ
        /// </summary>
        /// <param name="tabIndex">TabIndex</param>
        private void AssembleMLFilterDeepSSDViewModel_TabIndexChanged(int tabIndex)
        {
            // Forwards the new tab index to the training information view model.
            this.EditMLFilterDeepSSDClassViewModel.TrainVM.InformationVM.TabSelectedChanged(tabIndex);
        }

        /// <summary>
        /// AllLinkのRegionViewSettingListを返す
        /// </summary>
        public RegionViewSettingList GetAllLinkRegionViewSettingList()
        {
            // Single throws unless exactly one region target is named "All Link". The removals
            // below act on the list returned by Clone.
            RegionViewSettingList regionViewSettingList = WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting.RegionViewTargetList.Single(item => item.Name == "All Link").RegionViewSettingList.Clone() as RegionViewSettingList;
            // ToList takes the matches first, so the TrackLine entries are removed after the query
            // over the list has finished.
            foreach (RegionViewSetting r in regionViewSettingList.Where(item => item.Name == "TrackLine").ToList())
            {
                regionViewSettingList.Remove(r);
            }
            return regionViewSettingList;
        }

        /// <summary>
        /// サンプルのRegister
        /// </summary>
        /// <param name="controlIndex">対象のViewer</param>
        /// <param name="rect">対象の領域</param>
        /// <param name="parentWidth">親領域の幅</param>
        /// <param name="parentHeight">親領域の高さ</param>
        /// <param name="func">対象の画像ビットマップを返す関数</param>
        /// <param name="location">対象の画像の位置情報</param>
        public void RegistrateSample(int controlIndex, Int32Rect rect, int parentWidth, int parentHeight, Func<Int32Rect, BitmapSource> func, object[] location)
        {
            // A rectangle narrower or shorter than 3 pixels is not kept as drawn. A 1x1 rectangle
            // is treated as a click that may select an existing box.
            if (rect.Width < 3 || rect.Height < 3)//追加しようとしたサンプルが小さすぎる場合
            {
                //オブジェクトの選択
                bool isSelectTrainObject = false;

                if (rect.Width == 1 && rect.Height == 1)
                {
                    // The click coordinates go to the clicked viewer, which returns whether a
                    // training box was hit.
                    isSelectTrainObject = (this.ImageVMs[controlIndex] as ImageViewMLFilterDeepSSDViewModel).SelectTrainObjectInfo(rect.X, rect.Y);
                }

                //線画の場合は例外
                if (this.MLFilterDeepSSDPaintMode == MLFilterDeepSSDPaintMode.PaintFreeHand || isSelectTrainObject == true)
                {
                    // Stops when a box was selected or in free-hand mode. Otherwise the small
                    // rectangle continues, and in PaintStamp mode it is replaced by a full-size
                    // stamp below.
                    return;
                }
            }

            if (this.MLFilterDeepSSDPaintMode == MLFilterDeepSSDPaintMode.PaintFreeHand)
            {
                // Remembers the last free-hand rectangle so later stamps reuse its size; nothing
                // in this class resets it.
                lastFreeHandRect = rect;
            }

            if (this.MLFilterDeepSSDPaintMode == MLFilterDeepSSDPaintMode.PaintStamp)
            {
                // With a remembered free-hand size, the stamp takes that size and its top-left
                // moves up and left by half of it. For example, a click at (100,80) with a 20x10
                // last rectangle gives (90,75,20,10); odd sizes lose the half pixel to integer
                // division.
                if (lastFreeHandRect.IsEmpty == false)
                {
                    //線画の最後サンプルと同じサイズを使用する
                    rect.X -= lastFreeHandRect.Width / 2;
                    rect.Y -= lastFreeHandRect.Height / 2;
                    rect.Width = lastFreeHandRect.Width;
                    rect.Height = lastFreeHandRect.Height;
                }
                else
                {
                    //推奨サイズ(DeepCell用)
                    int sizeAdvised = this.EditMLFilterDeepSSDClassViewModel.TrainVM.ObjectSizeVM.GetSize_pixel();
                    //例外
                    if (sizeAdvised < 3)
                    {
                        // A recommended size under 3 pixels could only give a sample below the
                        // minimum, so nothing is registered.
                        return;
                    }

                    // Takes the right and bottom edges of the incoming rectangle and centres a
                    // square of the recommended size on that point. For example, a 1x1 click at
                    // (50,40) with size 16 gives edges 51 and 41 and the rectangle (43,33,16,16).
                    int recentWidthCenter = rect.X + rect.Width;
                    int recentHeightCenter = rect.Y + rect.Height;
                    // The cast to int truncates, so an odd size such as 15 gives 51 - 7.5 = 43.5,
                    // which becomes 43.
                    rect = new Int32Rect((int)(recentWidthCenter - sizeAdvised / 2.0), (int)(recentHeightCenter - sizeAdvised / 2.0), sizeAdvised, sizeAdvised);
                }

                //画像範囲からはみ出た時に補正をかける
                if (rect.X < 0)
                {
                    // Clipping to the image: a negative X first shrinks the width by the overflow
                    // and is then set to 0. For example, X=-5 and Width=20 become X=0 and
                    // Width=15; Y is handled the same way.
                    rect.Width += rect.X;
                    rect.X = 0;
                }
                if (rect.Y < 0)
                {
                    rect.Height += rect.Y;
                    rect.Y = 0;
                }
                // Overflow past the right or bottom edge is trimmed so the rectangle ends at the
                // parent size. For example, X=90, Width=20 and parentWidth=100 give Width=10.
                if (rect.X + rect.Width > parentWidth)
                {
                    rect.Width -= rect.X + rect.Width - parentWidth;
                }
                if (rect.Y + rect.Height > parentHeight)
                {
                    rect.Height -= rect.Y + rect.Height - parentHeight;
                }

                //サンプル生成の修正
                if (rect.Width < 3 || rect.Height < 3)
                {
                    // A stamp clipped near a corner can drop under 3 pixels, and it is then
                    // rejected like a too-small drawing.
                    return;
                }
            }

            // Only stamp rectangles are resized and clipped; in the other tools the rectangle goes
            // to the bitmap callback exactly as drawn.
            BitmapSource source = func.Invoke(rect);
            // The cut-out bitmap, its rectangle, the viewer index and the location array all go to
            // the class view model's registration.
            this.EditMLFilterDeepSSDClassViewModel.RegistrateSample(controlIndex, rect, source, location);
        }

        /// <summary>
        /// サンプル登録変更イベントハンドラ
        /// </summary>
        /// <param name="controlIndex"></param>
        private void EditMLFilterDeepSSDClassViewModel_SampleRegistered(int? controlIndex)
        {
            // A viewer index redraws the training boxes of that viewer only; null redraws them in
            // every viewer.
            if (controlIndex.HasValue)
            {
                (this.ImageVMs[controlIndex.Value] as ImageViewMLFilterDeepSSDViewModel).SetTrainImage();
            }
            else
            {
                this.ImageVMs.ForEach(vm => (vm as ImageViewMLFilterDeepSSDViewModel).SetTrainImage());
            }
        }

        /// <summary>
        /// Map部分の変更イベントハンドラ
        /// </summary>
        /// <param name="isUpdateRegion">測定リージョンを更新するかどうか</param>
        private void TrainVM_MapChanged(bool isUpdateRegion)
        {
            // Raised without changing the stored visibility, so bound views re-read it after the
            // map changes.
            this.RaisePropertyChanged("RegionControlVisivility");
            foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
            {
                //ViewImageがnullのときは、なにもしない
                if (imageVM.ViewImage != null)
                {
                    (imageVM as ImageViewMLFilterDeepSSDViewModel).ResetResult();
                    // Viewers with no image yet are skipped; the others drop preview results and
                    // regions and then redraw.
                    imageVM.ResetRegionSource();
                    imageVM.UpdateImage();
                }
            }
            // Any map change puts the paint tool back to Move, which through its setter also turns
            // off rectangle drawing in every viewer.
            this.MLFilterDeepSSDPaintMode = MLFilterDeepSSDPaintMode.Move;

            // Tab 3 is the one the inline note labels PreviewRegion. When regions are not being
            // updated, the screen falls back from it to tab 0.
            if (isUpdateRegion == false && this.SelectedIndex == 3)//PreviewRegion
            {
                this.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 選択画像クラス変更のハンドラ
        /// </summary>
        /// <param name="obj">対象のクラス</param>
        private void SelectedClassVMChanged(IMLClass obj)
        {
            // Pushes the newly selected class to every viewer.
            foreach (ImageViewMLCommonRegionViewModel imageVM in this.ImageVMs)
            {
                (imageVM as ImageViewMLFilterDeepSSDViewModel).SelectedClass = obj;
            }
        }

        /// <summary>
        /// Region関連コントロールの表示状態を変更する
        /// </summary>
        private void SetRegionControlVisivility()
        {
            // Regions are shown only when analysis data exists; the property setter then switches
            // every region setting to match.
            this.RegionControlVisivility = this.HasAnalysisData ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// プレビューを実行する
        /// </summary>
        public void PreviewAreaFinder(ImageViewMLCommonRegionViewModel target)
        {
            //プレビュー表示
            this.isPreviewed = true;
            // Writes the field directly and then notifies, because the IsPreviewed setter acts
            // only on false.
            this.RaisePropertyChanged("IsPreviewed");
            // Preview mode turns off rectangle drawing and mouse-move ignoring in every viewer
            // through the mode setter.
            this.MLFilterDeepSSDMode = MLFilterDeepSSDMode.Preview;

            //プレビュー実行
            List<ImageViewMLFilterDeepSSDViewModel> targetVMs = this.GetTargetImageVMs<ImageViewMLFilterDeepSSDViewModel>(target);
            AnalysisProtocol currentp = WindowItemProvider.EditProtocol.Source;
            // The preview runs against an edited clone of the protocol; the original is put back
            // afterwards, even when the analysis throws.
            WindowItemProvider.EditProtocol.SetProtocol((AnalysisProtocol)currentp.Clone(), true);
            try
            {
                // Runs after the clone is installed, because it edits whatever
                // WindowItemProvider.EditProtocol.Source returns at that point.
                EditProtocolForSingleAnalysisPreview();
                int index = 0;
                foreach (ImageViewMLFilterDeepSSDViewModel imageVM in targetVMs)
                {
                    // Each target viewer receives its position in the target list, starting at 0,
                    // not its ControlIndex.
                    imageVM.StartSinglePreviewAnalysis(index);
                    index++;
                }
            }
            finally
            {
                WindowItemProvider.EditProtocol.SetProtocol(currentp, true);
            }
        }

        /// <summary>
        /// プレビュー用プロトコルを作成する
        /// </summary>
        private void EditProtocolForSingleAnalysisPreview()
        {
            TrainSettingViewModel trainVM = this.EditMLFilterDeepSSDClassViewModel.TrainVM;
            List<int>inputChannelIndexList = trainVM.ParameterVM.InputChannelList;

            // Size and factor values are cast from the object-size view model to double for the
            // ValueData<double> parameters below.
            double size = (double)trainVM.ObjectSizeVM.Size_um;
            double detectFactor = (double)trainVM.ObjectSizeVM.DetectFactor;
            double splitFactor = (double)trainVM.ObjectSizeVM.SplitFactor;
            double splitFactorZ = (double)trainVM.ObjectSizeVM.SplitFactorZ;

            // Up to three input channels are used by position, and missing ones become the
            // ReferenceNone name. For example, two channels fill src and src2 from channel source
            // names and set src3 to ReferenceNone.
            string inputChannel1 = inputChannelIndexList.Count >= 1 ? WorkingDataViewModel.GetChannelSourceName(inputChannelIndexList[0]) : EWorkType.ReferenceNone.ToString();
            string inputChannel2 = inputChannelIndexList.Count >= 2 ? WorkingDataViewModel.GetChannelSourceName(inputChannelIndexList[1]) : EWorkType.ReferenceNone.ToString();
            string inputChannel3 = inputChannelIndexList.Count >= 3 ? WorkingDataViewModel.GetChannelSourceName(inputChannelIndexList[2]) : EWorkType.ReferenceNone.ToString();

            // First throws if the detect list is empty. Only this first setting is kept, and its
            // algorithm list is replaced by a single DeepCellDetector step.
            ObjectDetectSetting os = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList.First();
            os.ImagingAlgorithm.Clear();
            // The step carries this view model's DeepParameter, and its output object name is the
            // setting's name followed by "[1]DeepCellDetector".
            os.ImagingAlgorithm.Add(new ImagingMethod
            {
                MethodName = AnalysisMethodName.DeepCellDetector,
                MethodType = AnalysisMethodType.Detection,
                DeepParameter = this.Source,
                OutputObjectName = os.Name + "[1]DeepCellDetector",
                ParameterList = new List<IValueData>() 
                {
                    new ValueData<string>(){ Name = "src", Value = inputChannel1 },
                    new ValueData<string>(){ Name = "src2", Value = inputChannel2  },
                    new ValueData<string>(){ Name = "src3", Value = inputChannel3  },
                    new ValueData<string>(){ Name = "deepEngine", Value = "deepEngine" },
                    new ValueData<string>(){ Name = "paramKey", Value = "paramKey" },
                    new ValueData<double>(){ Name = "size", Value = size  },
                    new ValueData<double>(){ Name = "detectFactor", Value = detectFactor  },
                    new ValueData<double>(){ Name = "splitFactor", Value = splitFactor },
                    new ValueData<double>(){ Name = "splitFactorZ", Value = splitFactorZ }                        
                }
            });

            // Clearing and re-adding leaves os as the only object-detect setting in the protocol.
            WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList.Clear();
            WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList.Add(os);

            // The as-cast yields null if FeatureSettingList is not a List<FeatureSetting>, and the
            // foreach would then throw. Each feature and expression-feature list is emptied in the
            // protocol now installed.
            foreach (FeatureSetting fs in (WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.FeatureSettingList as List<FeatureSetting>))
            {
                fs.FeatureInfoList.Clear();
                fs.ExpressionFeatureInfoList.Clear();
            }
        }

        /// <summary>
        /// 教師画像を保存する
        /// </summary>
        public void SaveTrainImages()
        {
            // Passes null as the target, the same call the import steps use, and has each returned
            // viewer save its own training image.
            List<ImageViewMLFilterDeepSSDViewModel> targetVMs = this.GetTargetImageVMs<ImageViewMLFilterDeepSSDViewModel>(null);
            foreach (ImageViewMLFilterDeepSSDViewModel imageVM in targetVMs)
            {
                imageVM.SaveTrainImage();
            }
        }

        /// <summary>
        /// 教師画像取り込み設定VM生成
        /// </summary>
        private void CreateRegionToTrainBoxImageSetting()
        {
            // A new dialog view model is built once here, and the same instance is reused each
            // time the import dialog opens.
            this.convertRegionToTrainBoxImageSettingViewModel = new ConvertRegionToTrainBoxImageSettingViewModel();
            RegionViewSettingList alllinkRegionViewSettingList = this.GetAllLinkRegionViewSettingList();
            ObjectLinkSettingList objectList = WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectLinkSettingList;
            List<Tuple<string, string, string>> regionList = new List<Tuple<string, string, string>>();
            foreach (RegionViewSetting alllikitem in alllinkRegionViewSettingList)
            {
                // Single throws unless exactly one object-link setting matches the region's parent
                // name.
                ObjectLinkSetting objectLinkSetting = objectList.Single(item => item.Name == alllikitem.ParentName);
                string captionPrefix = objectLinkSetting.Caption;
                string objectName = objectLinkSetting.Name;
                string regionName = alllikitem.Name;
                string regionCaptionSource = captionPrefix + " - " + alllikitem.Caption;

                // Each entry is (object name, region name, display caption), with the caption
                // built the same way as in Initialize.
                regionList.Add(new Tuple<string,string,string>(objectName, regionName, regionCaptionSource));
            }
            // The class list comes from the class view model, so this must run after that model
            // has been initialized.
            this.convertRegionToTrainBoxImageSettingViewModel.Initialize(regionList, EditMLFilterDeepSSDClassViewModel.ClassesVM);
        }

        /// <summary>
        /// 教師画像取り込み処理
        /// </summary>
        private void ImportRegionToTrainImage()
        {
            ConvertRegionToTrainBoxImageSettingWindow window = new ConvertRegionToTrainBoxImageSettingWindow();
            // The dialog's owner is looked up from the settings view model, and ShowDialog blocks
            // until the dialog closes.
            window.Owner = Welbetor.LS.PF.ControlLibrary.ViewModelBase.GetTargetWindow(this.convertRegionToTrainBoxImageSettingViewModel);
            window.DataContext = this.convertRegionToTrainBoxImageSettingViewModel;

            var dialogResult = window.ShowDialog();

            // ShowDialog returns a nullable bool; only true continues, while false or null leaves
            // the samples untouched.
            if (dialogResult == true)
            {
                var res = convertRegionToTrainBoxImageSettingViewModel.Result;
                // The whole dialog result goes to each viewer's import, and its fourth item is the
                // class label given to every imported sample.
                Func<ImageViewMLFilterDeepSSDViewModel, Tuple<List<Int32Rect>, List<BitmapSource>>> importRegionToTrainImage = rvm => rvm.ImportRegionToTrainImage(res);
                int label = res.Item4;
                ImportRegionToTrainImageBase(importRegionToTrainImage, label);
            }
        }

        /// <summary>
        /// プレビュー取り込み処理
        /// </summary>
        private void ImportPreviewToTrainImage()
        {
            Func<ImageViewMLFilterDeepSSDViewModel, Tuple<List<Int32Rect>, List<BitmapSource>>> importRegionToTrainImage = rvm => rvm.ImportPreviewToTrainImage();
            // Preview imports use the label of the currently selected class, so SelectedClassVM
            // must be set or this line throws.
            int label = this.EditMLFilterDeepSSDClassViewModel.SelectedClassVM.Label;
            ImportRegionToTrainImageBase(importRegionToTrainImage, label);
        }

        /// <summary>
        /// 教師画像取り込み処理・基礎部分
        /// </summary>
        private void ImportRegionToTrainImageBase(Func<ImageViewMLFilterDeepSSDViewModel, Tuple<List<Int32Rect>, List<BitmapSource>>> ImportRegionToTrainImageFunc, int label)
        {
            // Each target viewer is handled on its own, so one failure does not stop the others.
            List<ImageViewMLFilterDeepSSDViewModel> targetVMs = this.GetTargetImageVMs<ImageViewMLFilterDeepSSDViewModel>(null);
            List<int> unImportedViewer = new List<int>();
            foreach (ImageViewMLFilterDeepSSDViewModel imageVM in targetVMs)
            {
                try
                {
                    //プレビュー画像の場合は、結果がないなら例外をスローする
                    if ((this.MLFilterDeepSSDMode == MLFilterDeepSSDMode.Preview) && (imageVM.ResultYRegions == null))
                    {
                        // Throwing here sends the viewer to the catch block, so in Preview mode a
                        // viewer without results is counted as not imported.
                        throw new Exception();
                    }

                    //上書きしたらサンプル削除
                    Annotation exist = this.EditMLFilterDeepSSDClassViewModel.TrainVM.TrainSettingProvider.GetAnnotation(imageVM.Block.ID, imageVM.SelectWell.Well.ID, imageVM.SelectWell.Well.Row, imageVM.SelectWell.Well.Column, imageVM.TIndex, imageVM.FIndex, imageVM.ZIndex);
                    if (exist != null)
                    {
                        HashSet<long> ids = exist.GetObjectIDs();
                        Func<MLCommonSampleImage, bool> predicate = item => !ids.Contains(item.ObjectID);
                        this.EditMLFilterDeepSSDClassViewModel.DeleteImages(predicate);
                    }

                    // The mode-specific import returns rectangles and bitmaps; a null result is
                    // skipped and not counted as a failure.
                    Tuple<List<Int32Rect>, List<BitmapSource>> res = ImportRegionToTrainImageFunc.Invoke(imageVM);
                    // Location order is block ID, well ID, row, column, well name, T, F, Z, and it
                    // is passed on to registration as given.
                    object[] location = new object[] { imageVM.Block.ID, imageVM.SelectWell.Well.ID, imageVM.SelectWell.Well.Row, imageVM.SelectWell.Well.Column, imageVM.SelectWellName, imageVM.TIndex, imageVM.FIndex, imageVM.ZIndex };

                    if (res != null)
                    {
                        this.EditMLFilterDeepSSDClassViewModel.RegistrateSample(imageVM.ControlIndex, res.Item1, res.Item2, location, label);
                    }
                }
                catch
                {
                    // Any exception, including ones from the import or from registration, records
                    // the viewer's ControlIndex, and the loop moves on.
                    unImportedViewer.Add(imageVM.ControlIndex);
                }
            }

            // Failed viewers are listed 1-based. For example, indexes 0 and 2 build " 1, 3, ", and
            // Substring drops the trailing ", " to leave " 1, 3".
            if (unImportedViewer.Count != 0)//ImportできなかったViewerがあるときのみ
            {
                string unImportedViewerText = " ";
                foreach (int i in unImportedViewer)
                {
                    unImportedViewerText = unImportedViewerText + (i + 1).ToString() + ", ";
                }
                unImportedViewerText = unImportedViewerText.Substring(0, unImportedViewerText.Length - 2);
                unImportedViewerText = "It couldn't import region datas at the " + unImportedViewerText + " viewer because these fields don't have analysis data.";
                MessageBox.Show(unImportedViewerText, "Error");
            }
        }

        /// <summary>
        /// プレビュー取り込み実行可能か判定する
        /// </summary>
        /// <returns></returns>
        private bool CanImportPreviewToTrainImage()
        {
            // Enabled when any target viewer has Regions; an empty target list gives false.
            return this.GetTargetImageVMs<ImageViewMLFilterDeepSSDViewModel>(null).Any(imgVM => imgVM.Regions != null);
        }

        /// <summary>
        /// 選択した教師物体を削除する
        /// </summary>
        private void RemoveSelectedTrainObject()
        {
            // Does nothing when no box is selected. Otherwise DeleteImages gets a predicate that
            // is false only for images with the selected object ID, and the selection is then
            // cleared.
            if (this.selectedTrainObjectInfoID.HasValue)
            {
                Func<MLCommonSampleImage, bool> predicate = item => !(item.ObjectID == this.selectedTrainObjectInfoID.Value);
                this.EditMLFilterDeepSSDClassViewModel.DeleteImages(predicate);
                this.selectedTrainObjectInfoID = null;
                this.RemoveTrainObjectCommand.CanExecute(null);
            }
        }
        #endregion

        #region COMMAND
        /// <summary>
        /// 教師画像保存コマンド
        /// </summary>
        public ICommand SaveTrainImagesCommand
        {
            get
            {
                // Each command is created on first read and reused after that; this one can always
                // execute.
                if (this.saveTrainImagesCommand == null)
                {
                    this.saveTrainImagesCommand
                        = new RelayCommand(() => this.SaveTrainImages(), () => { return true; });
                }
                return this.saveTrainImagesCommand;
            }
        }

        /// <summary>
        /// 教師画像取り込みコマンド
        /// </summary>
        public ICommand ImportRegionToTrainImageCommand
        {
            get
            {
                // Can-execute reads base.HasAnalysisData each time it is queried, so it follows
                // the current data state.
                if (this.importRegionToTrainImageCommand == null)
                {
                    this.importRegionToTrainImageCommand
                        = new RelayCommand(() => this.ImportRegionToTrainImage(), () => { return base.HasAnalysisData; });
                }
                return this.importRegionToTrainImageCommand;
            }
        }

        /// <summary>
        /// プレビュー画像取り込みのコマンド
        /// </summary>
        public ICommand ImportPreviewToTrainImageCommand
        {
            get
            {
                if (this.importPreviewToTrainImageCommand == null)
                {
                    this.importPreviewToTrainImageCommand
                        = new RelayCommand(() => this.ImportPreviewToTrainImage(), () => this.CanImportPreviewToTrainImage());
                }
                return this.importPreviewToTrainImageCommand;
            }
        }

        /// <summary>
        /// 選択物体削除コマンド
        /// </summary>
        public ICommand RemoveTrainObjectCommand
        {
            get
            {
                if (this.removeTrainObjectCommand == null)
                {
                    // Enabled only while a training object is selected; RemoveSelectedTrainObject
                    // clears that selection after deleting.
                    this.removeTrainObjectCommand
                        = new RelayCommand(() => this.RemoveSelectedTrainObject(), () => { return this.selectedTrainObjectInfoID.HasValue; });
                }
                return this.removeTrainObjectCommand;
            }
        }
        #endregion

        /// <summary>
        /// IDisposableを実装
        /// </summary>
        public override void Dispose()
        {
            // The training setting is saved first, while the class and training view models are
            // still live.
            this.EditMLFilterDeepSSDClassViewModel.TrainVM.InformationVM.UpdateCaptionAndSaveTrainSetting();

            // Each handler is removed with a new delegate to the same method on this instance,
            // which equals the delegate added in Initialize.
            for (int i = 0; i < this.ImageVMs.Count; i++)
            {
                (this.ImageVMs[i] as ImageViewMLFilterDeepSSDViewModel).SelectedTrainObjectInfoChanged -= new Action<int, Int32Rect, long?>(ImageView_SelectedTrainObjectInfoChanged);
            }
            this.EditMLFilterDeepSSDClassViewModel.SelectedClassVMChanged -= new Action<IMLClass>(SelectedClassVMChanged);
            this.EditMLFilterDeepSSDClassViewModel.SampleRegisteredChanged -= new Action<int?>(EditMLFilterDeepSSDClassViewModel_SampleRegistered);
            this.EditMLFilterDeepSSDClassViewModel.TrainVM.MapChanged -= new Action<bool>(TrainVM_MapChanged);
            this.TabIndexChanged -= new Action<int>(AssembleMLFilterDeepSSDViewModel_TabIndexChanged);

            // The base is disposed before the class view model, which is disposed last.
            base.Dispose();

            this.EditMLFilterDeepSSDClassViewModel.Dispose();
        }
    }
}
