/*
 * Drives an image viewer for one measurement: it tracks which well, field, time point and Z slice
 * are shown, loads the images for each channel, and merges them into one bitmap. Changing the well
 * or any current index calls UpdateImage, which asks the view measurement for images and passes
 * LoadedImage as the callback. LoadedImage stores the channel dictionary, builds the merged bitmap
 * in GetRBGImage, then rebuilds region overlays through SetRegionViewModel. Initialize must run
 * first, because it loads the block, the Z range, and the well labels that the W_Current and
 * W_Index setters search. Scale bars, text boxes and time stamps live in overlay collections, and
 * each item removes itself through its Delete callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageViewerViewModel : ViewModelBase, IDisposable
    {
        MeasurementBlock block;
        List<MeasurementWell> wellList;
        MeasurementWell selectWell;
        /// <summary>
        /// Ranges and current values for field, time point, Z slice and well are 1-based and start
        /// at 1. The F, T and W minimums here are reported only while no well is selected.
        /// </summary>
        int f_Min = 1, f_Max = 1, f_Current=1;
        int t_Min = 1, t_Max = 1, t_Current=1;
        int z_Min = 1, z_Max = 1, z_Current = 1;
        int w_Min = 1, w_Max = 1, w_Current = 1;
        /// <summary>
        /// Chooses the region update action in SetRegionViewModel. It starts on ImageView, the only
        /// tab with an entry in DataBaseRegionUpdateDic.
        /// </summary>
        ViewerTabSelection? tabSelection = ViewerTabSelection.ImageView;
        public ViewerTabSelection? TabSelection { get { return tabSelection; } set { tabSelection = value; RaisePropertyChanged("TabSelection"); } }
        /// <summary>
        /// Set to true when an image request starts, and back to false when LoadedImage finishes
        /// with a result that was not stopped.
        /// </summary>
        bool doCreateImaging;
        /// <summary>
        /// When false, UpdateImage returns at once, so index changes update the values without
        /// loading images.
        /// </summary>
        bool isUpdateImage = true;
        double imageScale = 0.5;
        ContrastSettingViewModel contrastSettingViewModel;
        RegionControlViewModel regionControlViewModel = new RegionControlViewModel();

        ObservableCollection<ViewerTextBoxViewModel> textBlockContainer = new ObservableCollection<ViewerTextBoxViewModel>();
        ObservableCollection<TimeStampControlViewModel> timeStampContainer = new ObservableCollection<TimeStampControlViewModel>();
        ObservableCollection<ScaleBarControlViewModel> scaleBarContainer = new ObservableCollection<ScaleBarControlViewModel>();
        #region プロパティ
        public MeasurementBlock Block{ get { return block; } set { block = value;  RaisePropertyChanged("Block"); } }
        public List<MeasurementWell> WellList { get { return wellList; } set { wellList = value; RaisePropertyChanged("WellList"); } }
        /// <summary>
        /// Setting a well clamps the current F, T and Z values to the new limits through
        /// UpdateTFZIndex. It raises their notifications only if something was clamped, always
        /// re-announces the maxima (which now read from the well and block), and requests a new
        /// image.
        /// </summary>
        public MeasurementWell SelectWell
        { 
            get { return selectWell; } 
            set {
                selectWell = value;
                RaisePropertyChanged("SelectWell");
                if (UpdateTFZIndex())
                {
                    RaisePropertyChanged("F_Current");
                    RaisePropertyChanged("T_Current");
                    RaisePropertyChanged("Z_Current");
                }
                RaisePropertyChanged("F_Max");
                RaisePropertyChanged("T_Max");
                RaisePropertyChanged("Z_Max");
                UpdateImage();
            }
        }
        MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();
        /// <summary>
        /// Once a well is selected, the F, T and W minimums and the T maximum come from the block,
        /// and the F maximum from the well's FieldCount; the backing fields apply only before that.
        /// Z limits are plain fields because SetZRange writes them.
        /// </summary>
        public int F_Min { get { return selectWell == null ? f_Min : block.FMin; } } 
        public int T_Min { get { return selectWell == null ? t_Min : block.TMin; } } 
        public int Z_Min { get { return z_Min; } set { z_Min = value; RaisePropertyChanged("Z_Min"); } } 
        public int W_Min { get { return selectWell == null ? w_Min : block.WMin; } }
        /// <summary>
        /// The setter stores f_Max and notifies, but while a well is selected the getter ignores
        /// f_Max and returns the well's FieldCount.
        /// </summary>
        public int F_Max { get { return selectWell == null ? f_Max : selectWell.FieldCount; } set { f_Max = value; RaisePropertyChanged("F_Max"); } } 
        public int T_Max { get { return selectWell == null ? t_Max : block.TMax; } } 
        public int Z_Max { get { return z_Max; } set { z_Max = value; RaisePropertyChanged("Z_Max"); } } 
        public int W_Max { get { return w_Max; } set { w_Max = value; RaisePropertyChanged("W_Max"); } }
        /// <summary>
        /// Each current-index setter requests a new image only when the value actually changes, so
        /// assigning the same index causes no reload.
        /// </summary>
        public int F_Current { get { return f_Current; } set { if (f_Current != value) { f_Current = value; RaisePropertyChanged("F_Current"); UpdateImage(); } } } 
        public int T_Current { get { return t_Current; } set { if (t_Current != value) { t_Current = value; RaisePropertyChanged("T_Current"); UpdateImage(); } } }
        public int Z_Current {
            get { return z_Current; }
            set {
                if (z_Current != value)
                {
                    z_Current = value;
                    RaisePropertyChanged("Z_Current");
                    UpdateImage();
                }
            }
        }
        /// <summary>
        /// Gives the 1-based position of WellLabel in EnabledWellLabels, and maps it back to a well
        /// number on set. Example: with enabled wells numbered 3, 5 and 8, setting 2 gives
        /// W_Current 5, and the getter then returns 2. If WellLabel is not in the list, IndexOf
        /// gives -1 and the getter returns 0.
        /// </summary>
        public int W_Index { get { return EnabledWellLabels == null ? 1 : EnabledWellLabels.IndexOf(WellLabel) + 1;  } set { W_Current = EnabledWellLabels[value - 1].WellNumber; RaisePropertyChanged("W_Index");
            } }
        public int W_Current { get { return w_Current; } set {
                if (w_Current != value)
                {
                    // W_Index is re-announced because it derives from the label chosen on the next
                    // line.
                    w_Current = value; RaisePropertyChanged("W_Current"); RaisePropertyChanged("W_Index");
                    this.WellLabel = EnabledWellLabels.SingleOrDefault(item => item.WellNumber == w_Current);
                    // The field limit of the new well is read before SelectWell is set, and
                    // f_Current is clamped directly so no image request starts here. Example:
                    // field 6 is shown and the new well has 4 fields, so f_Current becomes 4.
                    f_Max = GetFieldMaxInCurrentWell(w_Current);
                    if (f_Current > f_Max)
                    {
                        f_Current = f_Max;
                        RaisePropertyChanged("F_Current");
                    }
                    // Looks up the well by WellID. Single throws unless exactly one measurement
                    // well in the container matches, and the assignment requests the image.
                    SelectWell = ContainerViewModel.MeasurementWellList.Single(item => item.WellID == W_Current);
                }
            }
        }
        public bool DoCreateImaging { get { return doCreateImaging; } set { doCreateImaging = value; RaisePropertyChanged("DoCreateImaging"); } }
        public bool IsUpdateImage { get { return isUpdateImage; } set { isUpdateImage = value; RaisePropertyChanged("IsUpdateImage"); } }
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        public ContrastSettingViewModel ContrastSettingViewModel { get { return contrastSettingViewModel; } set { contrastSettingViewModel = value; } }
        Dictionary<int, ImageData> viewImageSourceDic;
        /// <summary>
        /// Keyed by virtual channel number. Replacing the dictionary disposes the Info and Data of
        /// every image in the old one, so images from a replaced dictionary must not be used
        /// afterwards.
        /// </summary>
        public Dictionary<int, ImageData> ViewImageSourceDic
        {
            get { return viewImageSourceDic; }
            set 
            {
                if (viewImageSourceDic != null)
                {
                    foreach (ImageData imageData in viewImageSourceDic.Values)
                    {
                        imageData.Info.Dispose();
                        ((IDisposable)imageData.Data).Dispose();
                    }
                }
                viewImageSourceDic = value;
                RaisePropertyChanged("ViewImageSourceDic");
            }
        }
        BitmapSource viewImage;
        public BitmapSource ViewImage
        {
            get { return viewImage; }
            set 
            {
                viewImage = value;
                RaisePropertyChanged("ViewImage");
                RaisePropertyChanged("ImageWidth");
                RaisePropertyChanged("ImageHeight");
            }
        }
        /// <summary>
        /// Width and height fall back to 1, not 0, while no image is loaded. Region and scale-bar
        /// updates use these values.
        /// </summary>
        public int ImageWidth
        {
            get { return ViewImage == null ? 1 : this.ViewImage.PixelWidth; }
        }
        public int ImageHeight
        {
            get { return ViewImage == null ? 1 : this.ViewImage.PixelHeight; }
        }
        /// <summary>
        /// A zoom change also pushes the scale to the region overlay and rescales every scale bar
        /// to the current image size. UpdateScaleBar reads Block.ChannelList[0], so this needs a
        /// loaded block with at least one channel.
        /// </summary>
        public double ImageScale { get { return imageScale; } set { imageScale = value; RaisePropertyChanged("ImageScale"); this.RegionControlViewModel.Scale = value; UpdateScaleBar(ImageWidth, ImageHeight, ImageScale); } }

        Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> dataBaseRegionUpdateDic;
        public Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> DataBaseRegionUpdateDic
        {
            get
            {
                // Built on first use with a single ImageView entry. That entry forwards the Z
                // index and time point and does not use the job index.
                if (dataBaseRegionUpdateDic == null)
                {
                    dataBaseRegionUpdateDic = new Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>>
                        {
                            {ViewerTabSelection.ImageView, (regionSource, jobIndex, zIndex, timepoint) => 
                                {
                                    DataBaseRegionUpdate(regionSource, zIndex, timepoint); 
                                }},
                        };
                }
                return dataBaseRegionUpdateDic; 
            }
        }

        public RegionControlViewModel RegionControlViewModel { get { return regionControlViewModel; } set { regionControlViewModel = value; RaisePropertyChanged("RegionControlViewModel"); } }
        public Action<RegionViewModel> MoveToSingleRegion { get; set; }
        public ObservableCollection<ViewerTextBoxViewModel> TextBlockContainer { get { return textBlockContainer; } set { textBlockContainer = value; RaisePropertyChanged("TextBlockContainer"); } }
        public ObservableCollection<TimeStampControlViewModel> TimeStampContainer { get { return timeStampContainer; } set { timeStampContainer = value; RaisePropertyChanged("TimeStampContainer"); } }
        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer { get { return scaleBarContainer; } set { scaleBarContainer = value; RaisePropertyChanged("ScaleBarContainer"); } }
        public MeasurementContainerViewModel ContainerViewModel { get { return containerViewModel; } set { containerViewModel = value; RaisePropertyChanged("ContainerViewModel"); } }
        #endregion

        #region メソッド
        /// <summary>
        /// Reads the field count from the block held by the window provider, not from Block. Single
        /// throws unless exactly one well has that ID.
        /// </summary>
        int GetFieldMaxInCurrentWell(int wellNumber)
        {
            //井戸のFieldPointsを取得
            return AppProvider.Current.WindowItem.ViewMeasurement.MeasurementBlock.WellList.Single(item => item.WellID == wellNumber).FieldCount;
        }
        /// <summary>
        /// When no enabled label sits at the given column and row, WellLabel becomes null and
        /// W_Current stays unchanged.
        /// </summary>
        public void SetCurrentWell(int col, int row)
        {
            this.WellLabel = EnabledWellLabels.SingleOrDefault(w => w.Col == col && w.Row == row);
            if (this.WellLabel != null)
            {
                W_Current = this.WellLabel.WellNumber;
            }
        }
        WellLabel wellLabel;
        public WellLabel WellLabel { get { return wellLabel; } set { wellLabel = value; RaisePropertyChanged("WellLabel"); } }

        /// <summary>
        /// well配置文字の設定
        /// </summary>
        /// <param name="ws">well情報</param>
        /// <param name="IsShowRowLabel">Trueの場合Rowのチェンバー名を表示</param>
        public void SetWellLabels(AnalysisWells ws, bool IsShowRowLabel = true)
        {
            // The grid size is the largest row and column number present, or 1 by 1 when there are
            // no wells. Example: wells in rows 1–2 and columns 1–3 give a 2 by 3 grid.
            int rows = ws.Count > 0 ? ws.Max(selector => selector.Row) : 1;
            int cols = ws.Count > 0 ? ws.Max(selector => selector.Column) : 1;

            WellRows = rows;
            WellColumns = cols;

            // With IsShowRowLabel false, every label gets row 0. ws2 is a deferred query, so each
            // ToList below creates its own WellLabel objects, and the enabled list holds different
            // instances from WellLabels.
            IEnumerable<WellLabel> ws2 = ws.Select(w => new WellLabel(w.Column, IsShowRowLabel? w.Row : 0, w.Number, w.IsAnalysis));
            WellLabels = ws2.ToList();
            EnabledWellLabels = ws2.Where(w => w.IsEnabled).ToList();

            // W_Max counts only enabled wells, which matches the range of W_Index.
            W_Max = EnabledWellLabels.Count();
        }
        List<WellLabel> wellLabels;
        public List<WellLabel> WellLabels { get { return wellLabels; } set { wellLabels = value; RaisePropertyChanged("WellLabels"); } }
        /// <summary>
        /// 有効なWellのラベル
        /// </summary>
        public List<WellLabel> EnabledWellLabels { get; set; }

        int wellRows;
        /// <summary>
        /// Well配置の行数
        /// </summary>
        public int WellRows
        { 
            get { return wellRows; } 
            set 
            { 
                wellRows = value;
                RaisePropertyChanged("WellRows");
                RaisePropertyChanged("IsMultiRow");
            }
        }

        /// <summary>
        /// 複数行かどうか
        /// </summary>
        public bool IsMultiRow
        {
            get { return wellRows > 1; }
        }

        int wellColumns;

        /// <summary>
        /// WellLabel配置の列数
        /// </summary>
        public int WellColumns { get { return wellColumns; } set { wellColumns = value; RaisePropertyChanged("WellColumns"); } }

        ZTargetEnum viewZImageType = ZTargetEnum.Slice;
        public ZTargetEnum ViewZImageType { get { return viewZImageType; } set { viewZImageType = value; } }

        /// <summary>
        /// Order matters here. The well is selected first so the limits read from the block.
        /// SetWellLabels must run before W_Current is assigned, because that setter searches
        /// EnabledWellLabels. SetZRange runs after selection so it can use the block's Z limits.
        /// </summary>
        public void Initialize()
        {
            this.Block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            if(Block != null)
            {
                WellList = this.Block.WellList;
                // Selecting the first well already triggers UpdateImage when IsUpdateImage is
                // true.
                SelectWell = WellList.Count > 0 ? WellList.First() : null;
            }

            //表示モードに合わせてWellの表示を変える
            SetWellLabels(this.WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.AnalysisWells);

            //Field初期表示用
            var first = SelectWell == null ? null : EnabledWellLabels.SingleOrDefault(w => w.Col == SelectWell.Well.Column && w.Row == SelectWell.Well.Row);
            // The starting label is matched by the selected well's column and row. If that well
            // has no enabled label, W_Current and WellLabel keep their earlier values.
            if (first != null)
            {
                this.WellLabel = first;
                W_Current = WellLabel.WellNumber;
                int tmp = GetFieldMaxInCurrentWell(W_Current);
                // Sets f_Max, which takes effect only while no well is selected.
                F_Max = tmp;
            }

            ViewZImageType = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget;
            SetZRange();
            ClearTool();
        }

        /// <summary>
        /// Without a block, the container is initialized with nulls and WellList keeps its previous
        /// value.
        /// </summary>
        internal void InitializeContainerViewModel()
        {
            this.Block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            if (Block != null)
            {
                WellList = this.Block.WellList;
                ContainerViewModel.Initialize(WindowItemProvider.ViewMeasurement.Source.SampleContainer, Block.WellList);
            }
            else
            {
                ContainerViewModel.Initialize(null, null);
            }
        }

        /// <summary>
        /// Acts only on a selected well, which becomes the container's only selection. SelectWell
        /// is assigned here, and again by the W_Current setter inside SetCurrentWell when the well
        /// number changes; each assignment requests an image.
        /// </summary>
        public void ChangeSelectWell(MeasurementContainerControl.WellData selectWell)
        {
            if(selectWell != null && selectWell.Selected)
            {
                ContainerViewModel.SelectedWellList = new List<Region.PointInt>() { new Region.PointInt() { X = selectWell.Column, Y = selectWell.Row } };
                // Single throws unless exactly one measurement well has that column and row.
                SelectWell = ContainerViewModel.MeasurementWellList.Single(item => item.Well.Column == selectWell.Column && item.Well.Row == selectWell.Row);
                SetCurrentWell(SelectWell.Well.Column, SelectWell.Well.Row);
            }
        }

        public void ChangeViewZImageType()
        {
            // Reads the Z target from EditProtocol, whereas Initialize reads it from the view
            // measurement's protocol.
            ViewZImageType = this.WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget;
            SetZRange();
        }

        /// <summary>
        /// When ZTarget is TwoD, the range collapses to the current slice, so Z cannot be moved.
        /// Otherwise the range follows the block's Z limits once a well is selected.
        /// </summary>
        private void SetZRange()
        {
            if (ViewZImageType == ZTargetEnum.TwoD)
            {
                Z_Max = z_Current;
                Z_Min = z_Current;
            }
            else
            {
                // Without a selected well, the current limits are written back unchanged, which
                // only raises notifications.
                Z_Max = selectWell == null ? z_Max : block.ZMax;
                Z_Min = selectWell == null ? z_Min : block.ZMin;
            }
        }

        /// <summary>
        /// 解析条件の変更を受ける。
        /// </summary>
        internal void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider obj)
        {
            // Rebuilds the region overlays for the current well, field, time point and Z slice.
            SetRegionViewModel();
        }

        internal void ViewSetting_UpdateViewSettingParameter(Provider.ViewSettingProvider obj, bool changeCh, bool changeCommon, bool changeRegion)
        {
            // A region change rebuilds the overlay from the new analysis view setting at the
            // current image size, Z and T. A common-setting change redraws only when
            // UpdateCommonSettingOnly returns true. When both flags are set, the region branch
            // wins.
            if (changeRegion)
            {
                //Regionの場合はすべてやり直し
                this.RegionControlViewModel.UpdateRegionView(obj.AnalysisViewSetting, this.ImageWidth, this.ImageHeight, this.Z_Current, this.T_Current);
                this.RegionControlViewModel.UpdateRegionView();
            }
            else if (changeCommon)
            {
                if (this.RegionControlViewModel.UpdateCommonSettingOnly(obj.AnalysisViewSetting))
                {
                    this.RegionControlViewModel.UpdateRegionView();
                }
            }
        }

        /// <summary>
        /// Clamps current F, T and Z down to the new maxima by writing the fields directly, so no
        /// setter fires UpdateImage. Returns true when any value moved, so the caller can raise
        /// notifications. Example: T at 10 with a TMax of 5 leaves T at 5. Values below the minimum
        /// are not raised.
        /// </summary>
        bool UpdateTFZIndex()
        {
            bool ret = false;
            //次のウェルで数値の大きいものがなければ最大値に入る
            if (F_Current > F_Max) 
            { 
                f_Current = F_Max;
                ret = true; 
            }
            if (T_Current > T_Max) 
            { 
                t_Current = T_Max;
                ret = true; 
            }
            if (Z_Current > Z_Max) 
            { 
                z_Current = Z_Max; 
                ret = true; 
            }
            return ret;
        }

        private void UpdateImage()
        {
            // Returns without a request when updating is switched off or no block or well is set.
            // The images arrive through the LoadedImage callback.
            if (!IsUpdateImage) return;
            if (Block == null) return;
            if (SelectWell == null) return;

            DoCreateImaging = true;
            WindowItemProvider.ViewMeasurement.GetImageDic(this, this.SelectWell.Well.Column, this.SelectWell.Well.Row, F_Current, T_Current, Z_Current, this.LoadedImage);
        }

        private void LoadedImage(bool isStop, Dictionary<int, ImageData> arg2)
        {
            // A stopped load is discarded: nothing is replaced and DoCreateImaging is left as it
            // was.
            if (isStop) return;

            // The dictionary is stored first because GetRBGImage reads it. ViewImage is set before
            // the region rebuild because regions are sized from ImageWidth and ImageHeight.
            ViewImageSourceDic = arg2;
            ViewImage = arg2 == null ? null : GetRBGImage();
            ViewModelBase.ExecInSTAThread(new Action(SetRegionViewModel), null, false);
            DoCreateImaging = false;
        }

        private BitmapSource GetRBGImage()
        {
            if (this.ViewImageSourceDic == null) return null;

            ChannelSetting chSetting = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
            var viewChSettingList = this.WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(chSetting, block, false);

            // First pass: for each auto-mode channel that has an image, computes a contrast range
            // from its 16-bit pixels. Bright-field and phase-contrast channels use Skip mode, and
            // all others use Otsu. c[0] is the minimum and c[1] the maximum.
            foreach (var item in viewChSettingList )
            {
                if (item.Item2.IsAuto && this.ViewImageSourceDic.ContainsKey(item.Item1.VirtualCh.Number))
                {
                    var pfChannel = item.Item1.MetaCh;
                    var imgData = this.ViewImageSourceDic[item.Item1.VirtualCh.Number];

                    AdjustmentOfContrast.Mode mode = (pfChannel.OpticalMethod == OpticalMethodType.BrightField || pfChannel.OpticalMethod == OpticalMethodType.PhaseContrast)? AdjustmentOfContrast.Mode.Skip : AdjustmentOfContrast.Mode.Otsu;
                    var c = AdjustmentOfContrast.GetContrastValueU16(imgData.Data.ImageData, imgData.Data.Width, imgData.Data.Height, imgData.Data.Stride, Colors.Gray, 1, mode);
                    // When the contrast panel has per-channel parameters, the result goes to index
                    // channel number minus 1, so channel numbers are 1-based. Otherwise it is
                    // written straight into the view setting.
                    if (this.ContrastSettingViewModel.ChannelImagePresentationParams.Count > 0)
                    {
                        this.ContrastSettingViewModel.ChannelImagePresentationParams[item.Item1.VirtualCh.Number - 1].UpdateContrast(new double[] { c[0], c[1] });
                    }
                    else
                    {
                        item.Item2.MinContrast = c[0];
                        item.Item2.MaxContrast = c[1];
                    }
                }
            }

            List<IImage> imageList = new List<IImage>();
            List<IScreenImageParameter> paramList = new List<IScreenImageParameter>();

            // Second pass: builds matching lists of images and display parameters for visible
            // channels that have an image, in view-setting order. Auto channels get gamma 1.0.
            foreach (var item in viewChSettingList)
            {
                if (this.ViewImageSourceDic.ContainsKey(item.Item1.VirtualCh.Number) && item.Item2.IsVisible)
                {
                    paramList.Add(new ScreenImageParameter() { MinContrast = item.Item2.MinContrast, MaxContrast = item.Item2.MaxContrast, Color = item.Item2.Color, Gamma = item.Item2.IsAuto? 1.0 : item.Item2.GammaValue, Mode = (int)item.Item2.ViewMode });
                    imageList.Add(this.ViewImageSourceDic[item.Item1.VirtualCh.Number].Data);
                }
            }

            // The merge runs through the application dispatcher, so the resulting BitmapSource is
            // created on the UI thread.
            Func<BitmapSource> action = () =>
            {
                return (Welbetor.LS.PFAnalysis.Image.ScreenImageManager.MergeImage(imageList, paramList));
            };
            return Application.Current.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Re-merges the images already loaded, using the current contrast and visibility, without
        /// reloading or recomputing auto contrast. Every visible channel must have an entry in
        /// ViewImageSourceDic, because it is indexed directly.
        /// </summary>
        public void UpdateImageByChannel()
        {
            viewImage = null;

            try
            {
                ChannelSetting chSetting = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
                var viewChSettingList = this.WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(chSetting, block, false);

                List<IScreenImageParameter> paramList = new List<IScreenImageParameter>();
                List<IImage> imageList = new List<IImage>();

                foreach (var item in viewChSettingList)
                {
                    if (item.Item2.IsVisible)
                    {
                        var imgParam = new ScreenImageParameter() { MaxContrast = item.Item2.MaxContrast, 
                            MinContrast = item.Item2.MinContrast, Color = item.Item2.Color, Gamma = item.Item2.IsAuto? 1.0 : item.Item2.GammaValue, Mode = (int)item.Item2.ViewMode };
                        paramList.Add(imgParam);
                        imageList.Add(this.ViewImageSourceDic[item.Item1.VirtualCh.Number].Data);
                    }
                }

                this.ViewImage = ScreenImageManager.MergeImage(imageList, paramList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SetRegionViewModel()
        {
            var regionSource = new RegionSourceViewModel();
            // Region data is read only when a region database exists and the software status is
            // Analyzed; otherwise the source stays empty.
            if(this.WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB != null && AppProvider.Current.StatusProvider.Status == SoftwareStatus.Analyzed)
            {
                var region = this.WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;
                // Needs SelectWell to be set. Region lookups are keyed by column, row, field, time
                // point and Z.
                int column = this.SelectWell.Well.Column;
                int row = this.SelectWell.Well.Row;
                int framIndex = this.F_Current;
                int tpIndex = this.T_Current;
                int zIndex = this.Z_Current;

                regionSource.YRegionsDic = region.GetYRegions(column, row, framIndex, tpIndex, zIndex);
                regionSource.LinkTreesDic = region.GetLinkTrees(column, row, framIndex, tpIndex, zIndex);
                regionSource.GateTreeDic = region.GetGateTreeDic(column, row, framIndex, tpIndex, zIndex);
                regionSource.TrackingObjectsDic = region.GetTrackingObjectsDic(column, row, framIndex, tpIndex, zIndex);
            }
            var updateDic = DataBaseRegionUpdateDic;
            // The action is picked by the current tab, with RegionManager as the key when no tab
            // is set, and the job index passed is 0. The source is applied only when images are
            // loaded, but the view is redrawn either way.
            Action<RegionSourceViewModel, int, int, int> updateAction = updateDic[this.TabSelection ?? ViewerTabSelection.RegionManager];
            if (ViewImageSourceDic != null)
            {
                updateAction(regionSource, 0, Z_Current, T_Current);
            }
            this.RegionControlViewModel.UpdateRegionView();
        }

        public void DataBaseRegionUpdate(RegionSourceViewModel regionSource, int zIndex, int timepoint)
        {
            var analysisViewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            // Regions are laid out against the current image width and height.
            this.RegionControlViewModel.UpdateRegionSource(regionSource, analysisViewSetting, this.ImageWidth, this.ImageHeight, zIndex, timepoint);
        }

        internal RegionsViewModel CreateRegionViewModelList(List<Region.YRegions> regionsArray, int targetZIndex)
        {
            return RegionControlViewModel.CreateRegionViewModelList(this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting, regionsArray, targetZIndex);
        }

        public void AddScaleBar()
        {
            // Scale bars are sized from the first channel's camera and objective lens, the block's
            // minimum binning, the image size and the current zoom.
            var cameraMetadata = this.Block.ChannelList[0].Camera;
            var objectiveLensMetadata = this.Block.ChannelList[0].ObjectiveLens;
            int mb = MeasurementDataProvider.GetMinimumBinning(this.Block);
            ScaleBarControlViewModel scaleBarControlViewModel = new ScaleBarControlViewModel(objectiveLensMetadata, cameraMetadata, mb, this.ImageWidth, this.ImageHeight, this.imageScale);
            // Each overlay gets a Delete callback that removes it from its own collection.
            scaleBarControlViewModel.Delete = new Action<ScaleBarControlViewModel>(DeleteScaleBar);
            this.ScaleBarContainer.Add(scaleBarControlViewModel);
        }

        public void AddTextBlock()
        {
            ViewerTextBoxViewModel viewerTextBoxViewModel = new ViewerTextBoxViewModel();
            viewerTextBoxViewModel.Delete = new Action<ViewerTextBoxViewModel>(DeleteTextBlock);
            this.TextBlockContainer.Add(viewerTextBoxViewModel);
        }

        public void AddTimeStamp()
        {
            TimeStampControlViewModel timeStampControlViewModel = new TimeStampControlViewModel();
            timeStampControlViewModel.Delete = new Action<TimeStampControlViewModel>(DeleteTimeStamp);
            this.TimeStampContainer.Add(timeStampControlViewModel);
        }

        /// <summary>
        /// Empties all three overlay collections; Initialize and Reset call it.
        /// </summary>
        public void ClearTool()
        {
            this.ScaleBarContainer.Clear();
            this.TextBlockContainer.Clear();
            this.TimeStampContainer.Clear();
        }

        /// <summary>
        /// Recomputes every existing scale bar from the first channel's metadata, the given frame
        /// size and the zoom.
        /// </summary>
        public void UpdateScaleBar(double frameWidth, double frameHeight, double scale)
        {
            var cameraMetadata = this.Block.ChannelList[0].Camera;
            var objectiveLensMetadata = this.Block.ChannelList[0].ObjectiveLens;
            int mb = MeasurementDataProvider.GetMinimumBinning(this.Block);
            foreach (var scaleBarView in this.ScaleBarContainer)
            {
                scaleBarView.UpdateScale(objectiveLensMetadata, cameraMetadata, mb, frameWidth, frameHeight, scale);
            }
        }

        public void DeleteScaleBar(ScaleBarControlViewModel scaleBarControlViewModel)
        {
            this.ScaleBarContainer.Remove(scaleBarControlViewModel);
        }

        public void DeleteTextBlock(ViewerTextBoxViewModel viewerTextBoxViewModel)
        {
            this.TextBlockContainer.Remove(viewerTextBoxViewModel);
        }

        public void DeleteTimeStamp(TimeStampControlViewModel timeStampControlViewModel)
        {
            this.TimeStampContainer.Remove(timeStampControlViewModel);

        }
        public void Reset()
        {
            this.ClearTool();
        }

        /// <summary>
        /// Only the region control view model is reset here.
        /// </summary>
        public void Dispose( )
        {
            this.RegionControlViewModel.Reset();
        }
        #endregion
    }
}
