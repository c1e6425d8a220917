/*
 * Holds the state of one image viewer pane: the selected well with its field, time point and Z
 * index and their ranges, the per-channel image data for that location, the merged bitmap shown on
 * screen, the region overlay and the overlay tools. Initialize reads the measurement block, resets
 * the location and rebuilds the field map and Z selector, giving them ChangeField and ChangeZ as
 * callbacks. Location changes from ChangeLocation or UpdateImageForcedForJumpFromChart end in
 * UpdateImage, which fetches the channel images and passes them to LoadedImage. LoadedImage merges
 * the images into a bitmap, reloads regions from the analysis database and refreshes the time
 * stamp and Z text overlays. The IsUpdateImage flag suppresses loading while several location
 * values change together, so the image loads once afterwards.
 */
using Euclid;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Exceptions;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFImage;
using RelationshipType = Welbetor.LS.PFAnalysis.Region.RelationshipType;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Owns the per-channel image data it is given: replacing ViewImageSourceDic or calling Dispose
    /// disposes the previous entries.
    /// </summary>
    public class ImageViewBaseViewModel : ViewerBaseViewModel, IDisposable
    {
        #region Event
        #region TemporaryChangedEvent
        /// <summary>
        /// Raised as the last step of ChangeLocation, with that call's arguments, after the
        /// location and the selectors are updated. The empty default handler lets it be invoked
        /// without a null check.
        /// </summary>
        public event Action<MeasurementWell, int, int, int, ImageLocationControl.OperationType> Change_Location = (well, timepoint, field, z, type) => { };
        #endregion

        #region Change JumpInfoItems
        /// <summary>
        /// 領域ファイルからのJumpが選択された時に発生するイベント
        /// </summary>
        public event Action<List<Model.JumpInfoItem>> JumpInfoItems_Changed = (item) => { };
        #endregion

        #region CurrentChanged
        /// <summary>
        /// Troubleshooting tracking file unresponsive behavior when switching between charts
        /// </summary>
        public event Action CurrentChanged = () => { };
        #endregion

        #endregion

        #region Property
        #region IsCurrent
        /// <summary>
        /// SetIsCurrentFalse writes this field directly, which skips InitializeIsCurrent and
        /// CurrentChanged.
        /// </summary>
        private bool isCurrent;
        /// <summary>
        /// Troubleshooting tracking file unresponsive behavior when switching between charts
        /// </summary>
        public bool IsCurrent
        {
            get { return isCurrent; }
            // Every assignment, even of the same value, first runs the InitializeIsCurrent
            // callback, then stores the value, notifies bindings and raises CurrentChanged, in
            // that order.
            set
            {
                this.InitializeIsCurrent();
                isCurrent = value;
                RaisePropertyChanged("IsCurrent");
                CurrentChanged();
            }
        }
        #endregion

        #region Number
        /// <summary>
        /// 表示番号
        /// </summary>
        private int number;
        /// <summary>
        /// A notifying display number that this class only stores.
        /// </summary>
        public int Number
        {
            get { return this.number; }
            set
            {
                this.number = value;
                this.RaisePropertyChanged("Number");
            }
        }
        #endregion

        #region ImageLocationParameterViewModel
        private ImageLocationParameterViewModel imageLocationParameterViewModel;
        /// <summary>
        /// When this is null, UpdateImage shows no image and the field and Z ignore lists passed to
        /// the selectors are null. Dispose sets it to null.
        /// </summary>
        public ImageLocationParameterViewModel ImageLocationParameterViewModel
        {
            get { return this.imageLocationParameterViewModel; }
            set
            {
                this.imageLocationParameterViewModel = value;
                this.RaisePropertyChanged("ImageLocationParameterViewModel");
            }
        }
        #endregion

        #region Block
        private MeasurementBlock block;
        /// <summary>
        /// Set by Initialize from the viewed measurement. Whenever a well is selected, the range
        /// getters and SetZRange read their limits from it.
        /// </summary>
        public MeasurementBlock Block
        {
            get { return this.block; }
            set
            {
                this.block = value;
                this.RaisePropertyChanged("Block");
            }
        }
        #endregion

        #region ContainerInfo
        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo;
        /// <summary>
        /// Pairs the sample container with the block's well list. The SelectedWellID setter
        /// searches Item2, and is ignored while this is null (no block loaded).
        /// </summary>
        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return this.containerInfo; }
            set
            {
                this.containerInfo = value;
                this.RaisePropertyChanged("ContainerInfo");
            }
        }
        #endregion

        #region FieldMapViewModel
        /// <summary>
        /// Created eagerly so Initialize can call it before any external assignment. Initialize
        /// wires ChangeField into it.
        /// </summary>
        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
        public FieldMapViewModel FieldMapViewModel
        {
            get { return this.fieldMapViewModel; }
            set
            {
                this.fieldMapViewModel = value;
                this.RaisePropertyChanged("FieldMapViewModel");
            }
        }
        #endregion

        #region ZIndexSelecterViewModel
        /// <summary>
        /// Created eagerly like the field map. Initialize wires ChangeZ into it.
        /// </summary>
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();
        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return this.zIndexSelecterViewModel; }
            set
            {
                this.zIndexSelecterViewModel = value;
                this.RaisePropertyChanged("ZIndexSelecterViewModel");
            }
        }
        #endregion

        #region SelectWell
        private MeasurementWell selectWell;
        /// <summary>
        /// SelectedWellID is derived from this value, so both names are notified. The setter does
        /// not compare values and does not reload the image by itself.
        /// </summary>
        public MeasurementWell SelectWell
        {
            get { return this.selectWell; }
            set
            {
                selectWell = value;
                RaisePropertyChanged("SelectWell");
                RaisePropertyChanged("SelectedWellID");
            }
        }
        #endregion

        #region SelectedWellID
        /// <summary>
        /// Returns 0 when no well is selected. The setter does nothing when no container info
        /// exists or the ID already matches, and otherwise looks the well up by ID. For example,
        /// with wells 3 and 5, setting 5 selects well 5 and setting 9 clears the selection.
        /// SingleOrDefault throws if two wells share an ID.
        /// </summary>
        public int SelectedWellID
        {
            get { return (SelectWell == null) ? 0 : SelectWell.WellID; }
            set
            {
                if (containerInfo != null)
                {
                    if (SelectWell == null || SelectWell.WellID != value)
                    {
                        SelectWell = containerInfo.Item2.SingleOrDefault(item => item.WellID == value);
                    }
                }
            }
        }
        #endregion

        #region F_Max
        /// <summary>
        /// Fallback used only while no well is selected. With a well selected, F_Min comes from the
        /// block. The property has no setter and raises no notification.
        /// </summary>
        private int f_Min = 1;
        /// <summary>
        /// Fieldの最小値
        /// </summary>
        public int F_Min
        {
            get { return selectWell == null ? f_Min : block.FMin; }
        }

        /// <summary>
        /// Timeの最小値
        /// </summary>
        private int t_Min = 1;
        /// <summary>
        /// Like F_Min: 1 with no well selected, otherwise the block's TMin.
        /// </summary>
        public int T_Min
        {
            get { return selectWell == null ? t_Min : block.TMin; }
        }

        /// <summary>
        /// ZIndexの最小値
        /// </summary>
        private int z_Min = 1;
        /// <summary>
        /// Written by SetZRange: pinned to 1 for the TwoD target, otherwise taken from the block
        /// when a well is selected.
        /// </summary>
        public int Z_Min
        {
            get { return z_Min; }
            set
            {
                z_Min = value;
                RaisePropertyChanged("Z_Min");
            }
        }
        #endregion

        #region F_Max
        /// <summary>
        /// The setter always writes this field, but the getter reads it only while no well is
        /// selected. With a well selected, the getter returns that well's FieldCount.
        /// </summary>
        private int f_Max = 1;
        /// <summary>
        /// Fieldの最大値
        /// </summary>
        public int F_Max
        {
            get { return selectWell == null ? f_Max : selectWell.FieldCount; }
            set
            {
                f_Max = value;
                RaisePropertyChanged("F_Max");
            }
        }
        #endregion

        #region T_Max
        /// <summary>
        /// Timeの最大値
        /// </summary>
        private int t_Max = 1;
        /// <summary>
        /// With a well selected the getter returns block.TMax, so the stored t_Max (1 when
        /// Initialize finds no block) matters only while no well is selected.
        /// </summary>
        public int T_Max
        {
            get { return selectWell == null ? t_Max : block.TMax; }
            set
            {
                t_Max = value;
                RaisePropertyChanged("T_Max");
            }
        }
        #endregion

        #region Z_Max
        /// <summary>
        /// ZIndexの最大値
        /// </summary>
        private int z_Max = 1;
        /// <summary>
        /// Stored as given. SetZRange sets it before Z_Min.
        /// </summary>
        public int Z_Max
        {
            get { return z_Max; }
            set
            {
                z_Max = value;
                RaisePropertyChanged("Z_Max");
            }
        }

        #endregion

        #region F_Current
        private int f_Current = 1;
        /// <summary>
        /// Notifies only on a real change. None of the current-location setters reloads the image,
        /// so callers follow them with UpdateImage, directly or through ChangeLocation.
        /// </summary>
        public int F_Current
        {
            get { return this.f_Current; }
            set
            {
                if (this.f_Current != value)
                {
                    this.f_Current = value;
                    this.RaisePropertyChanged("F_Current");
                }
            }
        }
        #endregion

        #region T_Current
        private int t_Current = 1;
        /// <summary>
        /// Same change-only notification as F_Current, for the time point.
        /// </summary>
        public int T_Current
        {
            get { return this.t_Current; }
            set
            {
                if (this.t_Current != value)
                {
                    this.t_Current = value;
                    this.RaisePropertyChanged("T_Current");
                }
            }
        }
        #endregion

        #region Z_Current
        private int z_Current = 1;
        /// <summary>
        /// Same change-only notification, for the Z index. SetZRange forces it to 1 for the TwoD
        /// target.
        /// </summary>
        public int Z_Current
        {
            get { return this.z_Current; }
            set
            {
                if (this.z_Current != value)
                {
                    this.z_Current = value;
                    this.RaisePropertyChanged("Z_Current");
                }
            }
        }
        #endregion

        #region IsEnabledT
        private bool isEnabledT = true;
        /// <summary>
        /// A notifying enable flag for the time control. It is only stored here.
        /// </summary>
        public bool IsEnabledT
        {
            get { return this.isEnabledT; }
            set
            {
                this.isEnabledT = value;
                this.RaisePropertyChanged("IsEnabledT");
            }
        }
        #endregion

        #region IsEnabledZ
        private bool isEnabledZ = true;
        /// <summary>
        /// A notifying enable flag for the Z control. It is only stored here.
        /// </summary>
        public bool IsEnabledZ
        {
            get { return this.isEnabledZ; }
            set
            {
                this.isEnabledZ = value;
                this.RaisePropertyChanged("IsEnabledZ");
            }
        }

        #endregion

        #region DoCreateImaging
        private bool doCreateImaging;
        /// <summary>
        /// Set to true in UpdateImage just before the image dictionary is fetched, and back to
        /// false as the last step of LoadedImage.
        /// </summary>
        public bool DoCreateImaging
        {
            get { return this.doCreateImaging; }
            set
            {
                this.doCreateImaging = value;
                this.RaisePropertyChanged("DoCreateImaging");
            }
        }
        #endregion

        #region IsUpdateImage
        private bool isUpdateImage = true;
        /// <summary>
        /// Gate checked at the start of UpdateImage. Initialize and
        /// UpdateImageForcedForJumpFromChart save it, clear it and restore it in a finally block,
        /// so that calls reached during their work return early and the image loads once at the
        /// end.
        /// </summary>
        public bool IsUpdateImage
        {
            get { return this.isUpdateImage; }
            set
            {
                this.isUpdateImage = value;
                this.RaisePropertyChanged("IsUpdateImage");
            }
        }
        #endregion

        #region ImageLocationControlVisibility
        private Visibility imageLocationControlVisibility;
        /// <summary>
        /// A plain notifying visibility flag.
        /// </summary>
        public Visibility ImageLocationControlVisibility
        {
            get { return this.imageLocationControlVisibility; }
            set
            {
                this.imageLocationControlVisibility = value;
                this.RaisePropertyChanged("ImageLocationControlVisibility");
            }
        }
        #endregion

        #region ScrollBarVisibility
        /// <summary>
        /// Defaults to Auto until the view assigns another value.
        /// </summary>
        private System.Windows.Controls.ScrollBarVisibility scrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
        public System.Windows.Controls.ScrollBarVisibility ScrollBarVisibility
        {
            get { return this.scrollBarVisibility; }
            set
            {
                this.scrollBarVisibility = value;
                this.RaisePropertyChanged("ScrollBarVisibility");
            }
        }
        #endregion

        #region ImageViewPropertyControlVisibility
        /// <summary>
        /// A plain notifying visibility flag.
        /// </summary>
        private Visibility imageViewPropertyControlVisibility;
        public Visibility ImageViewPropertyControlVisibility
        {
            get { return this.imageViewPropertyControlVisibility; }
            set
            {
                this.imageViewPropertyControlVisibility = value;
                this.RaisePropertyChanged("ImageViewPropertyControlVisibility");
            }
        }
        #endregion

        #region StatusProvider
        /// <summary>
        /// Read from the application-wide provider on every access. ChangeRangeSetting checks its
        /// IsIdle flag.
        /// </summary>
        public Provider.SoftwareStatusProvider StatusProvider
        {
            get { return Provider.AppProvider.Current.StatusProvider; }
        }
        #endregion 

        #region ContrastSettingViewModel
        private ContrastSettingViewModel contrastSettingViewModel;
        /// <summary>
        /// No change notification. It must be assigned before an image loads, because GetRBGImage
        /// writes the dictionary into it and reads its per-channel parameters.
        /// </summary>
        public ContrastSettingViewModel ContrastSettingViewModel
        {
            get { return contrastSettingViewModel; }
            set { contrastSettingViewModel = value; }
        }
        #endregion

        #region ViewImageSourceDic
        private Dictionary<int, ImageData> viewImageSourceDic;
        public Dictionary<int, ImageData> ViewImageSourceDic
        {
            get { return viewImageSourceDic; }
            // Before the reference is replaced, each old entry's Info is disposed, and its Data
            // too when present. Ownership passes to this view model: images from a previous
            // dictionary must not be used after a new dictionary or null is assigned.
            set 
            {
                if (viewImageSourceDic != null)
                {
                    foreach (var item in viewImageSourceDic.Values)
                    {
                        item.Info.Dispose();
                        if(item.Data != null)
                        {
                            item.Data.Dispose();
                        }
                    }
                }
                viewImageSourceDic = value;
                RaisePropertyChanged("ViewImageSourceDic");

                // Recomputed after every swap. A non-null bitmap takes precedence over the
                // dictionary sizes (see GetImageWidth).
                ImageWidth = GetImageWidth(viewImage, viewImageSourceDic);
                ImageHeight = GetImageHeight(viewImage, viewImageSourceDic);
            }
        }
        #endregion

        #region ViewImage
        private System.Windows.Media.Imaging.BitmapSource viewImage;

        public System.Windows.Media.Imaging.BitmapSource ViewImage
        {
            get { return viewImage; }
            set 
            { 
                // Assigning the merged bitmap also recomputes ImageWidth and ImageHeight, now from
                // the bitmap's pixel size.
                viewImage = value; 
                RaisePropertyChanged("ViewImage");
                
                ImageWidth = GetImageWidth(viewImage, ViewImageSourceDic);
                ImageHeight = GetImageHeight(viewImage, ViewImageSourceDic);
            }
        }
        #endregion

        #region IntensityInfo
        /// <summary>
        /// Text built by SetMouseInfo, one entry per channel. It is null while the pointer is
        /// outside the image.
        /// </summary>
        private string intensityInfo;
        /// <summary>
        /// IntensityInfo
        /// </summary>
        public string IntensityInfo
        {
            get { return this.intensityInfo; }
            set
            {
                this.intensityInfo = value;
                this.RaisePropertyChanged("IntensityInfo");
            }
        }
        #endregion
        #region LocationStr
        /// <summary>
        /// Placeholder shown while the pointer is outside the image. SetMouseInfo restores it.
        /// </summary>
        private string locationStr = "---, ---";
        /// <summary>
        /// LocationStr
        /// </summary>
        public string LocationStr
        {
            get { return this.locationStr; }
            set
            {
                this.locationStr = value;
                this.RaisePropertyChanged("LocationStr");
            }
        }
        #endregion

        #region DataBaseRegionUpdateDic
        private Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> dataBaseRegionUpdateDic;
        public Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>> DataBaseRegionUpdateDic
        {
            get
            {
                // Built lazily with a single entry for the image view tab. The callback forwards
                // to UpdateRegionSetting and ignores its job index argument. Callers pass a null
                // source to clear the region overlay.
                if (dataBaseRegionUpdateDic == null)
                {
                    dataBaseRegionUpdateDic = new Dictionary<ViewerTabSelection, Action<RegionSourceViewModel, int, int, int>>()
                   {
                       {ViewerTabSelection.ImageView,(regionSource,jobIndex,zIndex,timepoint) =>
                            {
                                this.UpdateRegionSetting(regionSource,zIndex,timepoint);
                            }}
                   };
                }
                return dataBaseRegionUpdateDic;
            }
        }
        #endregion


        #region RegionControlViewModel
        /// <summary>
        /// Receives region sources and view settings from this class. Initialize and Dispose call
        /// its Reset.
        /// </summary>
        private RegionControlViewModel regionControlViewModel = new RegionControlViewModel();
        /// <summary>
        /// RegionControlViewModel
        /// </summary>
        public RegionControlViewModel RegionControlViewModel
        {
            get { return this.regionControlViewModel; }
            set {
                this.regionControlViewModel = value;
                this.RaisePropertyChanged("RegionControlViewModel");
            }
        }
        #endregion

        /// <summary>
        /// 単一領域へ移動する
        /// </summary>
        /// <param name="rect"></param>
        public void MoveToSingleRegion(Rect rect)
        {
            // Delegates to the scroll action assigned by the view. That action is null until set.
            this.ScrollChangeToMoveRegion(rect);
        }

        /// <summary>
        /// 単一領域へ移動するアクション
        /// </summary>
        public Action<Rect> ScrollChangeToMoveRegion { get; set; } = null;

        #region TextBlockContainer
        /// <summary>
        /// Free text overlays. AddTextBlock gives each one DeleteTextBlock as its Delete callback,
        /// so an item can remove itself.
        /// </summary>
        private ObservableCollection<ViewerTextBoxViewModel> textBlockContainer = new ObservableCollection<ViewerTextBoxViewModel>();
        /// <summary>
        /// テキストボックスのコンテナ
        /// </summary>
        public ObservableCollection<ViewerTextBoxViewModel> TextBlockContainer
        {
            get { return this.textBlockContainer; }
            set
            {
                this.textBlockContainer = value;
                this.RaisePropertyChanged("TextBlockContainer");
            }
        }
        #endregion
        #region ZTextContainer
        /// <summary>
        /// Read-only Z position texts. UpdateZText refreshes them after every image load.
        /// </summary>
        private ObservableCollection<ViewerTextBoxViewModel> zTextContainer = new ObservableCollection<ViewerTextBoxViewModel>();
        /// <summary>
        /// テキストボックスのコンテナ
        /// </summary>
        public ObservableCollection<ViewerTextBoxViewModel> ZTextContainer
        {
            get { return this.zTextContainer; }
            set
            {
                this.zTextContainer = value;
                this.RaisePropertyChanged("ZTextContainer");
            }
        }
        #endregion

        #region TimeStampContainer
        /// <summary>
        /// Time stamp overlays. UpdateTimeStamp refreshes them with GetTimeSpan after every image
        /// load.
        /// </summary>
        private ObservableCollection<TimeStampControlViewModel> timeStampContainer = new ObservableCollection<TimeStampControlViewModel>();
        /// <summary>
        /// テキストボックスのコンテナ
        /// </summary>
        public ObservableCollection<TimeStampControlViewModel> TimeStampContainer
        {
            get { return this.timeStampContainer; }
            set
            {
                this.timeStampContainer = value;
                this.RaisePropertyChanged("TimeStampContainer");
            }
        }
        #endregion

        #region ScaleBarContainer
        /// <summary>
        /// Scale bar overlays. UpdateScaleBar rescales them when the frame size or zoom changes.
        /// </summary>
        private ObservableCollection<ScaleBarControlViewModel> scaleBarContainer = new ObservableCollection<ScaleBarControlViewModel>();
        /// <summary>
        /// スケールバーのコンテナ
        /// </summary>
        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get { return this.scaleBarContainer; }
            set
            {
                this.scaleBarContainer = value;
                this.RaisePropertyChanged("ScaleBarContainer");
            }
        }
        #endregion

        #region ViewZImageType
        /// <summary>
        /// Set by Initialize from the protocol's Z target. The setter raises no notification.
        /// SetZRange treats TwoD specially.
        /// </summary>
        private ZTargetEnum viewZImageType = ZTargetEnum.Slice;
        /// <summary>
        /// ViewZImageType
        /// </summary>
        public ZTargetEnum ViewZImageType
        {
            get { return this.viewZImageType; }
            set { this.viewZImageType = value; }
        }
        #endregion


        #endregion

        #region Method

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(bool isReset = true, bool updateImage = true)
        {
            // Saves the caller's gate value and disables loading while the block, well and indices
            // are reset, so the finally block can load the image once.
            bool falseUpdate = IsUpdateImage;
            IsUpdateImage = false;

            try
            {
                //計測の取得
                this.Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

                // With no block, the container info and selection are cleared and T_Max falls back
                // to 1.
                if (Block != null)
                {
                    //ContainerーInfoの更新
                    ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(WindowItemProvider.ViewMeasurement.Source.SampleContainer, Block.WellList);

                    //SelectedWellの更新
                    if (isReset)
                    {
                        // Only a reset picks a well: the first well of the block, or null when the
                        // block has no wells. Without a reset the previous SelectWell is kept.
                        SelectWell = Block.WellList.Count > 0 ? Block.WellList.First() : null;
                    }                    

                    //T_Maxの更新
                    T_Max = Block.TMax;
                }
                else
                {
                    ContainerInfo = null;
                    SelectWell = null;
                    T_Max = 1;
                }

                // F_Max changes only when a well is selected. Otherwise the stored f_Max is what
                // the getter returns.
                if (selectWell != null)
                {
                    F_Max = SelectWell.FieldCount;
                }

                // A reset moves field, time point and Z back to 1 before SetZRange runs. Z_Current
                // is pinned again for the TwoD target.
                if (isReset)
                {
                    //F_Current、T_Current、Z_Currentを1に初期化
                    this.F_Current = 1;
                    this.T_Current = 1;
                    this.Z_Current = 1;
                }

                //表示Z設定
                ViewZImageType = WindowItemProvider.ViewMeasurement.Protocol.Source != null ? WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget : ZTargetEnum.TwoD;

                //Zの範囲を更新
                this.SetZRange();


                //領域関係の初期化
                this.RegionControlViewModel.Reset();
                
                if (isReset)
                {
                    //ツールの廃棄
                    ClearTool();
                }                

                // Notifies bindings to re-read PixelSize now that the measurement may have
                // changed.
                RaisePropertyChanged("PixelSize");

                //FieldMapViewModelの更新
                HashSet<int> ignoreFieldList = this.ImageLocationParameterViewModel != null
                    ? ImageLocationParameterViewModel.GetIgnoreFieldList(this.SelectWell) : null;
                // The map receives the well's ignored fields (null without location parameters)
                // and the current field. ChangeField becomes the callback that writes a chosen
                // field back into F_Current.
                this.FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, this.SelectWell, ignoreFieldList, this.F_Current, FieldMapViewModel.EMode.Single, ChangeField);

                //ZIndexSelecterViewModelの更新
                Model.ZTargetEnum zTarget = WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.ViewMeasurement.Protocol != null && WindowItemProvider.ViewMeasurement.Protocol.Source != null ?
                    WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget : ZTargetEnum.TotalFocus;
                // Unlike the ViewZImageType fallback (TwoD), the Z target here falls back to
                // TotalFocus and also checks Source and Protocol. Ignored Z indices are passed
                // only while the range setting is in use.
                List<int> ignoreZIndexList =
                    (this.ImageLocationParameterViewModel != null && this.ImageLocationParameterViewModel.UsingRangeSetting)
                        ? ImageLocationParameterViewModel.ZIndexListOFAnalysisRange : null;
                // ChangeZ is wired as the callback that writes a chosen Z index back into
                // Z_Current.
                this.ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement, zTarget, ignoreZIndexList, this.Z_Current, ZIndexSelecterViewModel.EMode.Single, ChangeZ);

            }
            finally
            {
                //画像更新                
                UIThreadUtil.DoEvents();
                // Runs after pending UI work is pumped, even when the try block threw. The gate is
                // restored before UpdateImage, so the load still returns early if the caller's
                // gate was already off.
                IsUpdateImage = falseUpdate;
                if (updateImage)
                {
                    this.UpdateImage();
                }                                

            }

        }

        /// <summary>
        /// Clears the flag and notifies bindings without running InitializeIsCurrent or raising
        /// CurrentChanged, unlike the IsCurrent setter.
        /// </summary>
        public void SetIsCurrentFalse()
        {
            isCurrent = false;
            RaisePropertyChanged("IsCurrent");
        }

        /// <summary>
        /// Zの範囲を変更する。
        /// </summary>
        private void SetZRange()
        {
            //(0)None→z_Min,z_Max,Z_Currentを1で固定
            if (this.ViewZImageType == ZTargetEnum.TwoD)
            {
                // The 2D target shows a single plane, so both limits and the current Z are forced
                // to 1 and the block's Z range is not read.
                this.Z_Min = 1;
                this.Z_Max = 1;
                this.Z_Current = 1;
                return;
            }

            // Without a selected well, the previous Z range stays. With the 2D target the range and
            // current Z are pinned to 1 above, so a single slice is shown.
            this.Z_Max = (this.selectWell != null) ? this.block.ZMax : this.z_Max;
            // Z_Max is assigned before Z_Min. Z_Current is not clamped to the new range here.
            this.Z_Min = (this.selectWell != null) ? this.block.ZMin : this.z_Min;
        }

        /// <summary>
        /// 画像(viewImageもしくはviewImageSourceDicの中)の横板の大きさを取得する
        /// </summary>
        /// <param name="viewImage"></param>
        /// <param name="viewImageSourceDic"></param>
        /// <returns></returns>
        public static int GetImageWidth(System.Windows.Media.Imaging.BitmapSource viewImage, Dictionary<int, ImageData> viewImageSourceDic)
        {
            // A non-null bitmap wins. Otherwise the result is the largest Data.Width among entries
            // with data, never below 1. For example, channel widths 512 and 1024 give 1024. A null
            // or empty dictionary, or one whose entries all lack data, gives 1.
            if (viewImage != null)
            {
                return viewImage.PixelWidth;
            }
            if (viewImageSourceDic != null && viewImageSourceDic.Count > 0)
            {
                int width = 1;
                foreach (var item in viewImageSourceDic)
                {
                    if (item.Value != null && item.Value.Data != null)
                    {
                        if (width < item.Value.Data.Width)
                        {
                            width = item.Value.Data.Width;
                        }
                    }
                }
                return width;
            }
            return 1;
        }
        /// <summary>
        /// 画像(viewImageもしくはviewImageSourceDicの中)の縦板の大きさを取得する
        /// </summary>
        /// <param name="viewImage"></param>
        /// <param name="viewImageSourceDic"></param>
        /// <returns></returns>
        public static int GetImageHeight(System.Windows.Media.Imaging.BitmapSource viewImage, Dictionary<int, ImageData> viewImageSourceDic)
        {
            // Mirrors GetImageWidth for heights: bitmap height first, else the tallest channel
            // data, with 1 as the floor.
            if (viewImage != null)
            {
                return viewImage.PixelHeight;
            }
            if (viewImageSourceDic != null && viewImageSourceDic.Count > 0)
            {
                int height = 1;
                foreach (var item in viewImageSourceDic)
                {
                    if (item.Value != null && item.Value.Data != null)
                    {
                        if (height < item.Value.Data.Height)
                        {
                            height = item.Value.Data.Height;
                        }
                    }
                }
                return height;
            }
            return 1;
        }
        /// <summary>
        /// 位置の変更
        /// </summary>
        /// <param name="well"></param>
        /// <param name="timepoint"></param>
        /// <param name="field"></param>
        /// <param name="z"></param>
        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // Each value is written only when it differs. This avoids the unconditional
            // notifications of the SelectWell setter; the other setters already ignore equal
            // values.
            if (this.SelectWell != well)
            {
                this.SelectWell = well;
            }
            if (this.T_Current != timepoint)
            {
                this.T_Current = timepoint;
            }
            if (this.F_Current != field)
            {
                this.F_Current = field;
            }
            if (this.Z_Current != z)
            {
                this.Z_Current = z;
            }

            // For All or Well, the field map is re-pointed to the new well with that well's
            // ignored fields and the current field. The ignore list is built only when a well is
            // selected and location parameters exist.
            if (type == ImageLocationControl.OperationType.All || type == ImageLocationControl.OperationType.Well)
            {
                //FieldMapViewModelの更新
                HashSet<int> ignoreFieldList = (this.SelectWell != null && this.ImageLocationParameterViewModel != null)
                    ? ImageLocationParameterViewModel.GetIgnoreFieldList(well) : null;
                this.FieldMapViewModel.UpdateSelectWell(well, ignoreFieldList, this.f_Current);
            }
            // A field-only change just moves the map's selection to the current field.
            if (type == ImageLocationControl.OperationType.Field)
            {
                this.FieldMapViewModel.SelectField(this.F_Current, true);
            }
            // For All, the Z selector's visible indices are refreshed from the analysis range when
            // range setting is on. For Z alone, only the selection moves.
            if (type == ImageLocationControl.OperationType.All)
            {
                //ZIndexSelecterViewModelの更新
                List<int> ignoreZIndexList =
                    (this.ImageLocationParameterViewModel != null && this.ImageLocationParameterViewModel.UsingRangeSetting)
                        ? ImageLocationParameterViewModel.ZIndexListOFAnalysisRange : null;
                this.ZIndexSelecterViewModel.UpdateVisibleZ(ignoreZIndexList, this.Z_Current);
            }
            if (type == ImageLocationControl.OperationType.Z)
            {
                this.ZIndexSelecterViewModel.SelectZ(this.Z_Current, true);
            }


            // The image reloads for every operation type except All. With All, this method does
            // not reload.
            if (type != ImageLocationControl.OperationType.All)
            {
                UpdateImage();
            }


            (this.Change_Location)(well, timepoint, field, z, type);
        }

        /// <summary>
        /// Reloads only while the software reports idle. A change arriving while busy is not queued
        /// here.
        /// </summary>
        internal void ChangeRangeSetting()
        {
            if (StatusProvider.IsIdle)
            {
                UpdateImage();
            }
        }
        /// <summary>
        /// Fieldの変更
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <param name="changeVal"></param>
        private void ChangeField(int fieldIndex, bool changeVal)
        {
            // Callback from the field map. When changeVal is false the selection did not change
            // and nothing is written. This does not reload the image.
            if (changeVal)
            {
                this.F_Current = fieldIndex;
            }
        }

        /// <summary>
        /// Zの変更
        /// </summary>
        /// <param name="zIndex"></param>
        /// <param name="changeVal"></param>
        private void ChangeZ(int zIndex, bool changeVal)
        {
            // Callback from the Z selector with the same changeVal rule as ChangeField. It does
            // not reload the image either.
            if (changeVal)
            {
                this.Z_Current = zIndex;
            }
        }

        /// <summary>
        /// A channel change re-merges the bitmap from the data already loaded, without fetching
        /// images. A region change reapplies the whole analysis view setting with the current image
        /// size, Z and time point. It takes precedence over a common-setting change, which redraws
        /// only when UpdateCommonSettingOnly reports that something changed.
        /// </summary>
        internal void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeCommon, bool changeRegion, int chNumber)
        {
            if (changeCh)
            {
                UpdateImageByChannel(chNumber);
            }

            if(changeRegion)
            {
                this.RegionControlViewModel.UpdateRegionView(obj.AnalysisViewSetting, ImageWidth, ImageHeight, this.Z_Current, this.T_Current);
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
        /// 画像の更新
        /// </summary>
        private void UpdateImage()
        {
            // Returns at once while a batch of location changes is in progress (see
            // IsUpdateImage).
            if(!IsUpdateImage)
            {
                return;
            }

            // The view is cleared when there is no block, no well or no location parameters, or
            // when the range setting restricts the selected well's fields and the current field is
            // outside them. For example, with the range set to fields 1 and 2, F_Current 3 shows
            // nothing. The range indexer is read with the selected well as key.
            if(Block == null
                || SelectWell == null
                || this.ImageLocationParameterViewModel == null
                || (this.ImageLocationParameterViewModel.UsingRangeSetting
                && this.ImageLocationParameterViewModel.FieldIndexOfAnalysisRange != null && !this.ImageLocationParameterViewModel.FieldIndexOfAnalysisRange[this.SelectWell].RangeItem.IsFullRange
                && !this.ImageLocationParameterViewModel.FieldIndexOfAnalysisRange[this.SelectWell].RangeItem.ValueList.Contains(this.F_Current)))
            {
                // Assigning null disposes the previous channel data through the setter. The region
                // overlay is then cleared by passing a null source.
                this.ViewImageSourceDic = null;
                this.ViewImage = null;
                this.DataBaseRegionUpdateDic[ViewerTabSelection.ImageView](null, 0, this.Z_Current, this.T_Current);
                return;
            }

            this.DoCreateImaging = true;
            // Fetches one image per channel for the selected well's column and row at the current
            // field, time point and Z.
            var dic = WindowItemProvider.ViewMeasurement.GetImageDic(this.SelectWell.Well.Column, this.SelectWell.Well.Row, this.f_Current, this.T_Current, this.Z_Current);
            this.LoadedImage(false, dic);
        }

        /// <summary>
        /// Force update by selecting an object from the tracking file chart.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="f"></param>
        /// <param name="z"></param>
        public void UpdateImageForcedForJumpFromChart(int t, int f, int w, int z)
        {
            // Applies the jump's location with loading disabled, then loads once. Note the
            // argument order t, f, w, z. A z of 0 keeps the current Z index, and a well ID
            // matching the current one skips the lookup.
            bool falseUpdate = IsUpdateImage;
            IsUpdateImage = false;
            try
            {
                if(z != 0)
                {
                    this.Z_Current = z;
                }
                this.F_Current = f;
                this.T_Current = t;
                if(SelectedWellID != w)
                {
                    SelectedWellID = w;
                }
            }
            finally 
            {
                // Restores the saved gate before loading, even if applying the location threw. If
                // the gate was already off, UpdateImage returns early.
                IsUpdateImage = falseUpdate;
                UpdateImage();
            }
        }

        private void LoadedImage(bool isStop, Dictionary<int, ImageData> arg2)
        {
            // With isStop set, nothing is replaced and the previous image stays.
            if (isStop)
            {
                return;
            }

            // The dictionary is assigned first because GetRBGImage reads it. ViewImage is then
            // assigned, which recomputes the image size from the merged bitmap. A null dictionary
            // leaves no bitmap.
            this.ViewImageSourceDic = arg2;
            this.ViewImage = (arg2 != null) ? this.GetRBGImage() : null;

            // Regions load after the bitmap, since UpdateRegionSetting passes the new ImageWidth
            // and ImageHeight to the region view model.
            ViewModelBase.ExecInSTAThread(new Action(SetRegionViewModel));

            // Overlays follow the new location: time stamps get the minimum time span, and Z texts
            // recompute their own positions.
            this.UpdateTimeStamp(GetTimeSpan());
            this.UpdateZText(this.Z_Current);

            DoCreateImaging = false;

        }
        #region GetRBGImage
        /// <summary>
        /// RGB画像を取得
        /// </summary>
        /// <returns></returns>
        private System.Windows.Media.Imaging.BitmapSource GetRBGImage()
        {
            // With no channel images there is nothing to merge and the bitmap becomes null.
            if (this.ViewImageSourceDic == null || this.ViewImageSourceDic.Count == 0)
            {
                return null;
            }

            //コントラストの設定を更新する。
            this.ContrastSettingViewModel.ViewImageSourceDic = this.ViewImageSourceDic;

            // Reads the protocol's channel setting without a null check, so a protocol source is
            // required here.
            ChannelSetting cs = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
            List<Tuple<Model.AnalysisChannel, Model.ChannelViewSetting>> chViewSettingList = WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(cs, this.block, false); //グラフの表示設定
            
            //ViewSetting値、および、ヒストグラムの更新
            foreach (var item in chViewSettingList)
            {
                // For each channel that has image data and a matching contrast parameter, the
                // parameter receives the new data. Auto channels compute their range and write it
                // back into the view setting as MinContrast and MaxContrast. Manual channels keep
                // their range and refresh only the histogram.
                if (this.ViewImageSourceDic.ContainsKey(item.Item1.VirtualCh.Number))
                {
                    var contrastParam = this.ContrastSettingViewModel.ChannelImagePresentationParams.SingleOrDefault(prm => prm.ChannelNumber == item.Item1.VirtualCh.Number);
                    if (contrastParam != null)
                    {
                        contrastParam.SetImageData(this.ViewImageSourceDic[item.Item1.VirtualCh.Number]);
                        if (item.Item2.IsAuto)
                        {
                            int[] range = contrastParam.GetContrast(item);
                            item.Item2.MinContrast = range[0];
                            item.Item2.MaxContrast = range[1];
                        }
                        else
                        {
                            contrastParam.UpdateHistogram();
                            contrastParam.UpdateHistogramPlotPoints();
                        }
                    }
                }
            }

            var imageList = new List<IImage>();
            var paramList = new List<IScreenImageParameter>();
            //画像の作成
            foreach (var item in chViewSettingList)
            {
                // Only visible channels with data are merged. paramList and imageList are filled
                // together, so entry i of one belongs to entry i of the other. Auto channels use
                // gamma 1.0.
                if (this.ViewImageSourceDic.ContainsKey(item.Item1.VirtualCh.Number) && item.Item2.IsVisible)
                {
                    paramList.Add(new ScreenImageParameter()
                    {
                        MinContrast = item.Item2.MinContrast,
                        MaxContrast = item.Item2.MaxContrast,
                        Gamma = item.Item2.IsAuto ? 1.0 : item.Item2.GammaValue,
                        Color = item.Item2.Color,
                        Mode = (int)item.Item2.ViewMode
                    });
                    imageList.Add(this.ViewImageSourceDic[item.Item1.VirtualCh.Number].Data);
                }
            }

            // The merge runs synchronously on the UI dispatcher. The current bitmap is passed by
            // ref as the target when it is a WriteableBitmap, otherwise null is passed, so
            // MergeImage supplies the bitmap it writes into.
            System.Func<System.Windows.Media.Imaging.BitmapSource> func = () =>
            {
                System.Windows.Media.Imaging.WriteableBitmap image = this.viewImage as System.Windows.Media.Imaging.WriteableBitmap;
                ScreenImageManager.MergeImage(ref image, imageList, paramList);
                return image;
            };
            return App.Current.Dispatcher.Invoke(func);
        }

        /// <summary>
        /// チャンネル指定してViewImageの再描画
        /// </summary>
        /// <param name="chNumber"></param>
        public void UpdateImageByChannel(int chNumber)
        {
            // Re-merges the loaded data without refetching images or updating histograms. Only the
            // channel numbered chNumber recomputes its auto contrast; the other channels use their
            // stored Min and Max contrast.
            if (this.ViewImageSourceDic == null || this.ViewImageSourceDic.Count == 0)
            {
                return;
            }

            System.Windows.Media.Imaging.BitmapSource image = null;
            try
            {
                ChannelSetting cs = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
                List<Tuple<Model.AnalysisChannel, Model.ChannelViewSetting>> chViewSettingList = WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(cs, this.block, false); //グラフの表示設定

                var paramList = new List<IScreenImageParameter>();
                var imageList = new List<IImage>();
                //画像の作成
                foreach (var item in chViewSettingList)
                {
                    // Membership is checked in the contrast view model's dictionary while pixels
                    // come from this dictionary. GetRBGImage assigns both to the same instance on
                    // each load.
                    if (item.Item2.IsVisible && this.ContrastSettingViewModel.ViewImageSourceDic.ContainsKey(item.Item1.VirtualCh.Number))
                    {
                        if (item.Item2.IsAuto && chNumber == item.Item1.VirtualCh.Number)
                        {
                            // Single requires exactly one contrast parameter for chNumber and
                            // throws otherwise.
                            var cvm = this.ContrastSettingViewModel.ChannelImagePresentationParams.Single(prm => prm.ChannelNumber == chNumber);
                            int[] range = cvm.GetContrast(item);
                            ScreenImageParameter p = new ScreenImageParameter()
                            {
                                MinContrast = range[0],
                                MaxContrast = range[1],
                                Gamma = 1.0,
                                Color = item.Item2.Color,
                                Mode = (int)item.Item2.ViewMode
                            };
                            paramList.Add(p);
                        }
                        else
                        {
                            ScreenImageParameter p = new ScreenImageParameter()
                            {
                                MinContrast = item.Item2.MinContrast,
                                MaxContrast = item.Item2.MaxContrast,
                                Gamma = item.Item2.IsAuto ? 1.0 : item.Item2.GammaValue,
                                Color = item.Item2.Color,
                                Mode = (int)item.Item2.ViewMode
                            };
                            paramList.Add(p);
                        }
                        imageList.Add(this.ViewImageSourceDic[item.Item1.VirtualCh.Number].Data);
                    }
                }

                // Unlike GetRBGImage, this merge runs on the calling thread, not through the
                // dispatcher.
                System.Windows.Media.Imaging.WriteableBitmap w = this.viewImage as System.Windows.Media.Imaging.WriteableBitmap;
                ScreenImageManager.MergeImage(ref w, imageList, paramList);
                image = w;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Assigned even when the merge throws. In that case image is still null, so
                // ViewImage is cleared before the exception propagates.
                this.ViewImage = image;
            }
        }
        #endregion
        #region SetMouseInfo
        /// <summary>
        /// マウスカーソルの座標にデータを設定
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetMouseInfo(int x, int y)
        {
            // Coordinates are checked against ImageWidth and ImageHeight, the largest channel
            // size. A single channel can still be smaller than the point, and that is checked per
            // channel below.
            if (x > -1 && x < ImageWidth &&
                y > -1 && y < ImageHeight)
            {
                this.LocationStr = x + ", " + y;

                StringBuilder intensityInfo = new StringBuilder();
                // Channels are listed in ascending channel number. A channel without data, or
                // smaller than the point, shows "----". For example, at (10, 20) with channel 2
                // lacking data the text reads "Ch1:<value>, Ch2:----". Pixel values are cast to
                // int.
                foreach (var imageData in (this.ViewImageSourceDic ?? new Dictionary<int, ImageData>()).OrderBy(item => item.Key))
                {
                    int ch = imageData.Key;
                    string intensity = (imageData.Value != null && imageData.Value.Data != null &&
                        x < imageData.Value.Data.Width && y < imageData.Value.Data.Height) ?
                        ((int)imageData.Value.Data[x, y]).ToString() : "----";
                    intensityInfo.Append("Ch" + ch.ToString() + ":" + intensity + ", ");
                }
                // Drops the trailing ", " from the last entry. With no channel data the text is
                // empty.
                this.IntensityInfo = (intensityInfo.Length > 0) ? intensityInfo.ToString(0, intensityInfo.Length - 2) : "";
            }
            else
            {
                // Outside the image the location shows the placeholder and the intensity text is
                // cleared to null.
                this.LocationStr = "---, ---";
                this.IntensityInfo = null;
            }
        }
        #endregion        
        #endregion

        #region 領域関係(表示更新用)
        /// <summary>
        /// 選択された領域
        /// </summary>
        /// <param name="item"></param>
        public void SelectedRegion(RegionViewModel vm)
        {
            // The jump item records the viewer's current field, time point, Z index and well, plus
            // the linked tree's name.
            List<JumpInfoItem> items = new List<JumpInfoItem>();
            //リソースから取得したもの
            if (vm != null && vm.LinkTreeSource != null)
            {
                JumpInfoItem jumpInfo = new JumpInfoItem();
                jumpInfo.F = this.F_Current;
                jumpInfo.T = this.T_Current;
                jumpInfo.Z = this.Z_Current;
                jumpInfo.WellID = this.SelectedWellID;
                jumpInfo.TreeName = vm.LinkTreesSource.TreeInfo.Name;
                
                //レイヤーの場合
                if (vm.LinkNode.Relationship == RelationshipType.OneToMany)
                {
                    INode parentNode = vm.LinkNode;
                    int index = parentNode.ObjectIndices.IndexOf((int)vm.SourceObject.ObjectID);
                    long i = parentNode.UniqueIndices[index];

                    jumpInfo.ObjectIDs = new HashSet<long>() { i };
                    jumpInfo.TrackIDs = new HashSet<long>();
                    jumpInfo.NodeName = vm.ParentSource.ObjectName;
                    jumpInfo.SourceName = vm.ParentSource.ObjectName;
                }
                else//レイヤー以外の場合
                {
                    // For any other link, the feature data ID and track ID identify the object, no
                    // node name is set, and the tree name doubles as the source name.
                    jumpInfo.ObjectIDs = new HashSet<long>() { vm.LinkTreeSource.FeatureDataID };
                    jumpInfo.TrackIDs = new HashSet<long>() { vm.LinkTreeSource.TrackID };
                    jumpInfo.NodeName = null;
                    jumpInfo.SourceName = jumpInfo.TreeName;
                }

                items.Add(jumpInfo);
            }
            else
            {
                // Deselecting, or selecting a region without a link, clears the highlight. The
                // empty list is still raised.
                this.RegionControlViewModel.ResetHighlight();
            }
            this.JumpInfoItems_Changed(items);
        }

        /// <summary>
        /// チャートから一部の領域のハイライト
        /// </summary>
        /// <param name="jumpInfos"></param>
        public void JumpFromChart(JumpInfoItem jumpInfos)
        {
            // Passes the chart's jump item to the region view model for highlighting. This does
            // not change the location or the image.
            this.RegionControlViewModel.UpdateJumpHighlight(jumpInfos);
        }

        /// <summary>
        /// 選択領域を表示している中央に持ってくる
        /// </summary>
        /// <returns></returns>
        public Rect GetRectOfHighlightedRegion()
        {
            // Returns the highlighted region's bounds from the region view model, for use with
            // MoveToSingleRegion.
            return this.RegionControlViewModel.GetRectOfHighlightedRegion();
        }

        /// <summary>
        /// 領域表示関係
        /// </summary>
        public void SetRegionViewModel()
        {
            // Regions load only when images are loaded, the analysis data has a region database
            // with analysis data, and a well is selected. Otherwise the overlay is cleared.
            if (this.viewImageSourceDic != null &&
                WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB != null &&
                WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData &&
                this.SelectWell != null)
            {
                var regionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;
                int column = this.SelectWell.Well.Column;
                int row = this.SelectWell.Well.Row;
                // The existing source object is reused, so data for an unchanged part of the
                // location survives. A new one is made only when there is none.
                var regionSource = (this.RegionControlViewModel.Source != null) ? this.RegionControlViewModel.Source : new RegionSourceViewModel();

                // The database has no regions at this location, so the overlay is cleared. The
                // location fields below are still recorded.
                if (regionDB.GetIsValidLocation(column, row, this.F_Current, this.T_Current, this.Z_Current) == false)
                {
                    this.DataBaseRegionUpdateDic[ViewerTabSelection.ImageView](null, 0, this.Z_Current, this.T_Current);
                }
                else if (this.RegionControlViewModel.Source == null ||
                    this.RegionControlViewModel.Source.Column != column ||
                    this.RegionControlViewModel.Source.Row != row ||
                    this.RegionControlViewModel.Source.FieldIndex != F_Current ||
                    (this.RegionControlViewModel.Source.IsSliceData &&
                     this.RegionControlViewModel.Source.ZIndex != Z_Current))
                { //Well情報かZIndex以外のField情報がのTimePointが異なる場合
                    // A full reload happens when there is no source yet, or when the well or field
                    // changed, or when the Z index changed for per-slice data. Only this branch
                    // also loads tracking objects.
                    regionSource.YRegionsDic = regionDB.GetYRegions(column, row, this.F_Current, this.T_Current, this.Z_Current);
                    regionSource.LinkTreesDic = regionDB.GetLinkTrees(column, row, this.F_Current, this.T_Current, this.Z_Current);
                    regionSource.GateTreeDic = regionDB.GetGateTreeDic(column, row, this.F_Current, this.T_Current, this.Z_Current);
                    regionSource.TrackingObjectsDic = regionDB.GetTrackingObjectsDic(column, row, this.F_Current, this.T_Current, this.Z_Current);

                    this.DataBaseRegionUpdateDic[ViewerTabSelection.ImageView](regionSource, 0, this.Z_Current, this.T_Current);
                }
                else if (this.RegionControlViewModel.Source.TimePoint != this.T_Current)
                {//同一FieldのTimePointのみ異なる場合
                    // Same well and field at a new time point: the regions, link trees and gate
                    // trees are reloaded, while tracking objects are kept. For example, moving
                    // from T 1 to T 2 in the same field takes this branch.
                    regionSource.YRegionsDic = regionDB.GetYRegions(column, row, this.F_Current, this.T_Current, this.Z_Current);
                    regionSource.LinkTreesDic = regionDB.GetLinkTrees(column, row, this.F_Current, this.T_Current, this.Z_Current);
                    regionSource.GateTreeDic = regionDB.GetGateTreeDic(column, row, this.F_Current, this.T_Current, this.Z_Current);

                    this.DataBaseRegionUpdateDic[ViewerTabSelection.ImageView](regionSource, 0, this.Z_Current, this.T_Current);
                }
                else if (!this.RegionControlViewModel.Source.IsSliceData && this.RegionControlViewModel.Source.ZIndex != this.Z_Current)
                {//同一FieldのZIndexのみ異なる場合  
                  // When the region data is not per-slice, a Z change needs no database query.
                  // Only the displayed Z index moves.
                  this.RegionControlViewModel.UpdateZIndex(this.Z_Current);
                }                

                // Records the location this source now reflects, so the comparisons above can pick
                // the cheapest branch on the next call. IsSliceData comes from the database's
                // EnabledZIndex flag.
                regionSource.Column = column;
                regionSource.Row = row;
                regionSource.FieldIndex = this.F_Current;
                regionSource.TimePoint = this.T_Current;
                regionSource.ZIndex = this.Z_Current;
                regionSource.IsSliceData = regionDB.DBInfo.EnabledZIndex;

            }
            else
            {//領域ファイルがなかったら
                this.DataBaseRegionUpdateDic[ViewerTabSelection.ImageView](null, 0, this.Z_Current, this.T_Current);
            }

            //表示関係の取得処理
            this.RegionControlViewModel.UpdateRegionView();
        }

        /// <summary>
        /// 領域設定の再描画
        /// </summary>
        /// <param name="regionSource"></param>
        /// <param name="zIndex"></param>
        /// <param name="timepoint"></param>
        public void UpdateRegionSetting(RegionSourceViewModel regionSource, int zIndex, int timepoint)
        {
            // Target of the DataBaseRegionUpdateDic callback. It sends the source, the analysis
            // view setting and the current image size, so regions line up with the bitmap. A null
            // source clears the overlay.
            Model.AnalysisViewSetting av = WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            this.RegionControlViewModel.UpdateRegionSource(regionSource, av, this.ImageWidth, this.ImageHeight, zIndex, timepoint);
        }
        internal RegionsViewModel CreateRegionViewModelList(List<Region.YRegions> regionsArray, int targetZIndex)
        {
            // Builds region view models from the given regions with the current analysis view
            // setting and the target Z index.
            return RegionControlViewModel.CreateRegionViewModelList(WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting, regionsArray, targetZIndex);
        }
        #endregion

        #region ツール作成の延長で必要な箇所
        /// <summary>
        /// スケールバーの追加
        /// </summary>
        public void AddScaleBar()
        {
            //使用しているカメラの取得
            Camera camera = this.Block.ChannelList[0].Camera;
            //使用している対物レンズ
            ObjectiveLens objectiveLens = this.Block.ChannelList[0].ObjectiveLens;
            //使用する最小のビニング値
            int binning = MeasurementDataProvider.GetMinimumBinning(this.Block);

            // The camera and lens come from the first channel and the binning is the block's
            // minimum, so ChannelList must contain at least one channel. The current image size
            // and ImageScale set the bar's initial scale.
            ScaleBarControlViewModel scaleBarControlViewModel = new ScaleBarControlViewModel(objectiveLens, camera, binning, this.ImageWidth, this.ImageHeight, this.ImageScale);
            scaleBarControlViewModel.Delete = this.DeleteScaleBar;
            this.ScaleBarContainer.Add(scaleBarControlViewModel);
        }
        /// <summary>
        /// テキストボックスを追加する。
        /// </summary>
        public void AddTextBlock()
        {
            // The new box gets DeleteTextBlock so it can remove itself from the container.
            ViewerTextBoxViewModel viewModel = new ViewerTextBoxViewModel();
            viewModel.Delete = this.DeleteTextBlock;
            this.TextBlockContainer.Add(viewModel);
        }

        public void AddTimeStamp()
        {
            // Filled with the current minimum time span so it is correct before the next load.
            // GetTimeSpan reads SelectWell, so a well must be selected.
            TimeStampControlViewModel viewModel = new TimeStampControlViewModel();
            viewModel.Delete = this.DeleteTimeStamp;
            viewModel.UpdateTimeStamp(GetTimeSpan());
            this.TimeStampContainer.Add(viewModel);
        }
        public void AddZText()
        {
            //Z位置計算
            var zPos = GetZPos();
            // The box is read-only and keeps GetZPos, so UpdateDisplay can recompute its text
            // after later Z changes. Its first text comes from the Z index, the corrected Z and
            // the uncorrected Z.
            ViewerTextBoxViewModel viewModel = new ViewerTextBoxViewModel();
            viewModel.Delete = this.DeleteZText;
            viewModel.GetZPos = this.GetZPos;
            viewModel.ZMenuVisivility = Visibility.Visible;
            viewModel.IsReadOnly = true;
            viewModel.CreateText(zPos.Item1, zPos.Item2, zPos.Item3);
            this.ZTextContainer.Add(viewModel);

        }

        #region TimeStamp
        /// <summary>
        /// 最小時間間隔を取得し、返却する
        /// </summary>
        /// <returns></returns>
        private TimeSpan GetTimeSpan()
        {
            // An empty ChannelSetting stands in when the protocol has no source. SelectWell is
            // dereferenced, so a well must be selected.
            var cs = (WindowItemProvider.ViewMeasurement.Protocol.Source != null) ? WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting : new ChannelSetting();
            return MeasurementDataProvider.GetMinTimeSpan(Block,
                                                cs,
                                                SelectWell.Well.Column,
                                                SelectWell.Well.Row,
                                                F_Current,
                                                T_Current);
        }


        #endregion

        #region GetZPos
        /// <summary>
        /// ZPosの取得
        /// </summary>
        private Tuple<int, double, double> GetZPos()
        {


            // mlri takes the first channel lens's ImmersionRefractiveIndex (1.0 if that channel is
            // null), and mrri takes the container's MediumRefractiveIndex (1.0 without a source or
            // container). invodZ is the provider's Z position for the current location, converted
            // with both into z. The tuple holds the Z index, z and invodZ.
            MeasurementDataProvider dataProvider = WindowItemProvider.ViewMeasurement;
            var channel = dataProvider.MeasurementBlock.ChannelList.First();
            var mlri = channel != null ? channel.ObjectiveLens.ImmersionRefractiveIndex : 1.0;
            var mrri = (dataProvider.Source != null && dataProvider.Source.SampleContainer != null) ? dataProvider.Source.SampleContainer.MediumRefractiveIndex : 1.0;
            var cs = (WindowItemProvider.ViewMeasurement.Protocol.Source != null) ? WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting : new ChannelSetting();
            var invodZ = MeasurementDataProvider.GetZPosition(Block,
                                                cs,
                                                SelectWell.Well.Column,
                                                SelectWell.Well.Row,
                                                F_Current,
                                                T_Current,
                                                Z_Current);
            var z = UnitConverter.GetCorrectZ(invodZ, mlri, mrri);
            return new Tuple<int, double, double>(z_Current, z, invodZ);


        }
        #endregion

        /// <summary>
        /// ToolContainerプロパティのリセット
        /// </summary>
        public void ClearTool()
        {
            // Drops every overlay tool. Initialize calls this on a reset.
            this.ScaleBarContainer.Clear();
            this.TextBlockContainer.Clear();
            this.TimeStampContainer.Clear();
            this.ZTextContainer.Clear();
        }

        /// <summary>
        /// スケールバーの更新
        /// </summary>
        /// <param name="frameWidth"></param>
        /// <param name="frameHeight"></param>
        /// <param name="scale"></param>
        public void UpdateScaleBar(double frameWidth, double frameHeight, double scale)
        {
            //使用しているカメラの取得
            Camera camera = this.Block.ChannelList[0].Camera;
            //使用している対物レンズ
            ObjectiveLens objectiveLens = this.Block.ChannelList[0].ObjectiveLens;
            //使用する最小のビニング値
            int binning = MeasurementDataProvider.GetMinimumBinning(this.Block);

            // Every scale bar is recomputed from the first channel's camera and lens, the minimum
            // binning, and the new frame size and scale.
            foreach (ScaleBarControlViewModel item in this.ScaleBarContainer)
            {
                item.UpdateScale(objectiveLens, camera, binning, frameWidth, frameHeight, scale);
            }
        }

        public void UpdateTimeStamp(TimeSpan ts)
        {
            // Pushes the same time span to every time stamp overlay.
            foreach (TimeStampControlViewModel item in this.TimeStampContainer)
            {
                item.UpdateTimeStamp(ts);
            }
        }

        public void UpdateZText(int z)
        {
            // Each Z text recomputes its position through the GetZPos callback it received in
            // AddZText.
            foreach (ViewerTextBoxViewModel item in this.ZTextContainer)
            {
                item.UpdateDisplay();
            }
        }

        /// <summary>
        /// スケールバーの削除
        /// </summary>
        /// <param name="scaleBarControlViewModel"></param>
        public void DeleteScaleBar(ScaleBarControlViewModel scaleBarControlViewModel)
        {
            // Passed to each scale bar as its Delete callback.
            this.ScaleBarContainer.Remove(scaleBarControlViewModel);
        }
        /// <summary>
        /// テキストボックスの削除
        /// </summary>
        /// <param name="viewerTextBoxViewModel"></param>
        public void DeleteTextBlock(ViewerTextBoxViewModel viewerTextBoxViewModel)
        {
            // Passed to each free text box as its Delete callback.
            this.TextBlockContainer.Remove(viewerTextBoxViewModel);
        }
        public void DeleteZText(ViewerTextBoxViewModel viewerTextBoxViewModel)
        {
            // Passed to each Z text box as its Delete callback.
            this.ZTextContainer.Remove(viewerTextBoxViewModel);
        }
        public void DeleteTimeStamp(TimeStampControlViewModel timeStampControlViewModel)
        {

            // Passed to each time stamp as its Delete callback.
            this.TimeStampContainer.Remove(timeStampControlViewModel);
        }
        #endregion

        /// <summary>
        /// 画像などをリセットする
        /// </summary>
        public void Reset()
        {
            // A full reset: first well, location back to 1, overlay tools removed and the image
            // reloaded.
            this.Initialize(true, true);
        }

        #region Action
        /// <summary>
        /// Assigned by the owner. The IsCurrent setter invokes it on every assignment, before the
        /// new value is stored.
        /// </summary>
        public Action InitializeIsCurrent { get; set; }
        #endregion

        #region IDispose
        public void Dispose()
        {
            // Clears regions, drops the callbacks and location parameters, and assigns null to the
            // image dictionary so its setter disposes the channel data. The merged bitmap is not
            // cleared.
            this.RegionControlViewModel.Reset();
            this.InitializeIsCurrent = null;
            this.ScrollChangeToMoveRegion = null;
            this.ImageLocationParameterViewModel = null;
            this.ViewImageSourceDic = null;
        }
        #endregion
    }
}
