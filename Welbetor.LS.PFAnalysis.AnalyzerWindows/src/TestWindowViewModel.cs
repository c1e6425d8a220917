/*
 * Backs a window that shows one measurement's images well by well, lets the user pick field, time
 * and Z indices and a projection mode, and runs a single analysis job while reporting its
 * progress. All shared state lives in the providers on AppProvider.Current: Initialize subscribes
 * to their events and Dispose removes the same handlers. A change of source, block, protocol,
 * well, index or projection ends in UpdateImage. UpdateImage asks ViewMeasurement.GetImageDic for
 * per-channel data, and LoadedImage merges that data into one colour bitmap. The IsEnable* flags
 * are computed on each read and re-raised whenever login or software status changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Analysis;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.TiledImageCache;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TestWindowViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Created on the first StartAnalysis and reused after that. Each one-second tick refreshes
        /// the elapsed and remaining times. It is stopped only when a Normal-mode completion
        /// arrives.
        /// </summary>
        private DispatcherTimer timer;
        private StatusBarViewModel statusBarViewModel = new StatusBarViewModel();
        /// <summary>
        /// These properties read AppProvider.Current on every access and cache nothing, so they
        /// always return whatever provider is current at that moment.
        /// </summary>
        public AccountProvider AccountProvider { get => AppProvider.Current.AccountProvider; }
        public SettingProvider SettingProvider { get => AppProvider.Current.SettingProvider; }
        public SoftwareStatusProvider StatusProvider { get => AppProvider.Current.StatusProvider; }
        public LogProvider Logger { get => AppProvider.Current.Logger; }
        public SingleAnalysisProvider Analyzer { get => AppProvider.Current.Analyzer; }
        public BatchJobProvider BatchJobProvider { get => AppProvider.Current.BatchJobProvider; }
        public AutoAnalysisProvider AutoAnalysisProvider { get => AppProvider.Current.AutoAnalysisProvider; }
        public WindowItemProvider WindowItemProvider { get => AppProvider.Current.WindowItem; }

        public StatusBarViewModel StatusBarViewModel => statusBarViewModel;

        #region Field
        private string measurementFolder;
        public string MeasurementFolder
        {
            get { return measurementFolder; }
            set { measurementFolder = value; RaisePropertyChanged(nameof(MeasurementFolder)); }
        }
        private string analysisFolder;
        public string AnalysisFolder
        {
            get { return analysisFolder; }
            set { analysisFolder = value; RaisePropertyChanged(nameof(AnalysisFolder)); }
        }
        /// <summary>
        /// Gates UpdateImage and the image refresh in several handlers.
        /// ViewMeasurement_ChangeMeasurementBlock clears it for a while so that the many property
        /// sets there do not each start an image load.
        /// </summary>
        private bool isUpdateImage = true;
        public bool IsUpdateImage
        {
            get { return isUpdateImage; }
            set { isUpdateImage = value; RaisePropertyChanged(nameof(IsUpdateImage)); }
        }
        /// <summary>
        /// These flags are computed on read and hold no state. The view only learns that they
        /// changed through the RaisePropertyChanged calls in the event handlers and in
        /// CanExcuteAllOperation.
        /// </summary>
        public bool IsEnableLogin { get => (!AccountProvider.IsLogin && StatusProvider.IsIdle); }
        public bool IsEnableLogout { get => (AccountProvider.IsLogin && StatusProvider.IsIdle); }
        public bool IsEnableOpen { get => (AccountProvider.IsLogin && StatusProvider.IsIdle); }
        public bool IsEnableAnalysisStart { get => (this.IsViewOperation && StatusProvider.IsIdle); }
        public bool IsEnableAnalysisStop { get => (AccountProvider.IsLogin && StatusProvider.Status == SoftwareStatus.RunningMain); }
        public bool IsViewOperation { get => (block != null) && StatusProvider.IsIdle; }

        private MeasurementBlock block;
        public MeasurementBlock Block
        {
            get { return block; }
            set { block = value; RaisePropertyChanged(nameof(Block)); }
        }

        private List<MeasurementWell> wellList;
        public List<MeasurementWell> WellList
        {
            get { return wellList; }
            set { wellList = value; RaisePropertyChanged(nameof(WellList)); }
        }
        private MeasurementWell selectWell;
        public MeasurementWell SelectWell
        {
            get { return selectWell; }
            set
            {
                // The indices are clamped before the Max properties are raised, so the view never
                // sees an index above its new range. UpdateImage runs last, so it loads with the
                // clamped values.
                selectWell = value; RaisePropertyChanged(nameof(SelectWell));
                if (UpdateTFZIndex())
                {
                    RaisePropertyChanged(nameof(FIndex));
                    RaisePropertyChanged(nameof(TIndex));
                    RaisePropertyChanged(nameof(ZIndex));
                }
                RaisePropertyChanged(nameof(FMax));
                RaisePropertyChanged(nameof(TMax));
                RaisePropertyChanged(nameof(ZMax));
                UpdateImage();
            }
        }
        /// <summary>
        /// Each maximum is 1 when no well is selected. T and Z come from the block, not the well,
        /// so they need block to be set whenever a well is selected.
        /// </summary>
        public int FMax { get => (selectWell == null) ? 1 : selectWell.FieldCount; }
        public int TMax { get => (selectWell == null) ? 1 : block.TMax; }
        public int ZMax { get => (selectWell == null) ? 1 : block.ZMax; }
        /// <summary>
        /// The Z slider is enabled unless the current protocol is 2D. Projecting all channels
        /// makes it 2D.
        /// </summary>
        public bool IsEnableZIndex
        {
            get
            {
                var protocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
                return (protocol == null) ? false : protocol.ChannelSetting.ZTarget != ZTargetEnum.TwoD;
            }
        }

        /// <summary>
        /// Starts at 1. Only the upper bound is enforced in this class, by UpdateTFZIndex against
        /// FMax.
        /// </summary>
        private int fIndex = 1;
        public int FIndex
        {
            get => fIndex;
            set
            {
                // Setting the same value again does not reload the image.
                if (fIndex != value)
                {
                    fIndex = value;
                    RaisePropertyChanged(nameof(FIndex));
                    UpdateImage();
                }
            }
        }
        private int tIndex = 1;
        public int TIndex
        {
            get => tIndex;
            set
            {
                if (tIndex != value)
                {
                    tIndex = value;
                    RaisePropertyChanged(nameof(TIndex));
                    UpdateImage();
                }
            }
        }
        private int zIndex = 1;
        public int ZIndex
        {
            get => zIndex;
            set
            {
                if (zIndex != value)
                {
                    zIndex = value;
                    RaisePropertyChanged(nameof(ZIndex));
                    UpdateImage();
                }
            }
        }
        public bool IsEnableProjection
        {
            get
            {
                var protocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
                // True only when a block is loaded and its type is not TwoD.
                return (this.block != null && this.block.Type != MeasurementBlockType.TwoD);
            }
        }

        /// <summary>
        /// A clone of the protocol's channel setting, taken on each protocol change. Projection
        /// edits the live protocol setting in place, so this copy is what "Original" restores.
        /// </summary>
        internal ChannelSetting OriginalChSetting { get; set; }

        /// <summary>
        /// Entry 0, "Original", is the no-projection marker and is compared by index elsewhere. The
        /// other entries are enum names, so Enum.Parse in UpdateProjectionAllChannel can turn them
        /// back into ProjectionType values.
        /// </summary>
        private List<string> projectionTypeList = new List<string>(new string[] { "Original", ProjectionType.MaxIP.ToString(), ProjectionType.MinIP.ToString(), ProjectionType.AveIP.ToString(), ProjectionType.SumIP.ToString(), ProjectionType.DPC.ToString() });
        public List<string> ProjectionTypeList
        {
            get { return projectionTypeList; }
            set { projectionTypeList = value; RaisePropertyChanged(nameof(ProjectionTypeList)); }
        }
        private string selectedProjectionType = "Original";
        public string SelectedProjectionType
        {
            get { return selectedProjectionType; }
            set
            {
                // The protocol is changed before the image is reloaded, so the load uses the new
                // projection. While IsUpdateImage is false, only the protocol changes and no image
                // is loaded.
                selectedProjectionType = value; RaisePropertyChanged(nameof(SelectedProjectionType));
                UpdateProjectionAllChannel(selectedProjectionType);
                if (this.isUpdateImage)
                {
                    UpdateImage();
                }
            }
        }

        /// <summary>
        /// Set to true when an image request is sent. It is cleared only by a LoadedImage call that
        /// was not stopped.
        /// </summary>
        private bool doCreateImaging;
        public bool DoCreateImaging
        {
            get { return doCreateImaging; }
            set { doCreateImaging = value; RaisePropertyChanged(nameof(DoCreateImaging)); }
        }

        private Dictionary<int, ImageData> viewImageSourceDic;
        public Dictionary<int, ImageData> ViewImageSourceDic
        {
            get { return viewImageSourceDic; }
            set
            {
                // Before the dictionary is replaced, Info and Data are disposed for each non-null
                // entry in the old one. Assigning null, as ChangeSource and Dispose do, therefore
                // releases the images. Old ImageData must not be used after a replacement.
                if (viewImageSourceDic != null)
                {
                    foreach (var image in viewImageSourceDic.Values)
                    {
                        if (image != null)
                        {
                            image.Info.Dispose();
                            image.Data.Dispose();
                        }
                    }
                }
                viewImageSourceDic = value;
                RaisePropertyChanged(nameof(ViewImageSourceDic)); ;
            }
        }

        private BitmapSource viewImage;
        public BitmapSource ViewImage
        {
            get { return viewImage; }
            set { viewImage = value; RaisePropertyChanged(nameof(ViewImage)); RaisePropertyChanged(nameof(ImageWidth)); RaisePropertyChanged(nameof(ImageHeight)); }
        }
        /// <summary>
        /// Falls back to 1 when there is no image, so the size is never zero.
        /// </summary>
        public int ImageWidth { get => (viewImage == null) ? 1 : viewImage.PixelWidth; }
        public int ImageHeight { get => (viewImage == null) ? 1 : viewImage.PixelHeight; }

        private string locationStr = "---, ---";
        public string LocationStr
        {
            get { return locationStr; }
            set { locationStr = value; RaisePropertyChanged(nameof(LocationStr)); }
        }
        private string intensityStr = "---";
        public string IntensityStr
        {
            get { return intensityStr; }
            set { intensityStr = value; RaisePropertyChanged(nameof(IntensityStr)); }
        }
        #endregion

        #region Monitoring
        private int jobCount;
        public int JobCount
        {
            get { return jobCount; }
            set { jobCount = value; RaisePropertyChanged(nameof(JobCount)); }
        }
        private int maxJobCount = 1;
        public int MaxJobCount
        {
            get { return maxJobCount; }
            set { maxJobCount = value; RaisePropertyChanged(nameof(MaxJobCount)); }
        }
        private string analysisMessage;
        public string AnalysisMessage
        {
            get { return analysisMessage; }
            set { analysisMessage = value; RaisePropertyChanged(nameof(AnalysisMessage)); }
        }
        /// <summary>
        /// The value and its unit arrive together as a tuple from Analyzer and are split in
        /// UpdateAnalysisTimes.
        /// </summary>
        private decimal elapsedTime;
        public decimal ElapsedTime
        {
            get { return elapsedTime; }
            set { elapsedTime = value; RaisePropertyChanged(nameof(ElapsedTime)); }
        }
        private string elapsedUnit = "s";
        public string ElapsedUnit
        {
            get { return elapsedUnit; }
            set { elapsedUnit = value; RaisePropertyChanged(nameof(ElapsedUnit)); }
        }
        private decimal remainingTime;
        public decimal RemainingTime
        {
            get { return remainingTime; }
            set { remainingTime = value; RaisePropertyChanged(nameof(RemainingTime)); }
        }
        private string remainingUnit = "s";
        public string RemainingUnit
        {
            get { return remainingUnit; }
            set { remainingUnit = value; RaisePropertyChanged(nameof(RemainingUnit)); }
        }
        public SoftwareStatus Status { get => StatusProvider.Status; }
        #endregion

        #region Function
        /// <summary>
        /// Must run before any provider event can reach this object. Dispose removes each handler
        /// added here.
        /// </summary>
        public void Initialize()
        {
            AccountProvider.LoginEvent += AccountProvider_LoginEvent;
            AccountProvider.LogoutEvent += AccountProvider_LogoutEvent;
            WindowItemProvider.ViewMeasurement.ChangeSource += ViewMeasurement_ChangeSource;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock += ViewMeasurement_ChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.Protocol.ChangeProtocol += Protocol_ChangeProtocol;
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += AnalysisData_ChangeAnalysisData;
            Analyzer.ProgressChange += Analyzer_ProgressChange;
            Analyzer.Complete += Analyzer_Complete;
            StatusProvider.SoftwareSatusChanged += StatusProvider_SoftwareSatusChanged;
            this.StatusBarViewModel.Initialize();
        }

        #region Event
        private void AccountProvider_LoginEvent(AccountInfo obj)
        {
            RaisePropertyChanged(nameof(IsEnableLogin));
            RaisePropertyChanged(nameof(IsEnableLogout));
            RaisePropertyChanged(nameof(IsEnableOpen));
        }
        private void AccountProvider_LogoutEvent()
        {
            RaisePropertyChanged(nameof(IsEnableLogin));
            RaisePropertyChanged(nameof(IsEnableLogout));
            RaisePropertyChanged(nameof(IsEnableOpen));
            // Besides refreshing the flags, logging out closes the measurement that is open.
            WindowItemProvider.ViewMeasurement.CloseMeasurement();
        }
        private void ViewMeasurement_ChangeSource(MeasurementDataProvider obj)
        {
            // Clears images, wells and selection. Setting SelectWell to null makes every Max equal
            // 1, so an index of 4 is clamped to 1. The UpdateImage call from that setter returns
            // early because no well is selected.
            MeasurementFolder = obj.OpenFolder;
            this.ViewImageSourceDic = null;
            this.ViewImage = null;
            this.WellList = null;
            this.SelectWell = null;
        }
        private void ViewMeasurement_ChangeMeasurementBlock(MeasurementDataProvider obj)
        {
            // The caller's IsUpdateImage value is saved and the flag is turned off, so the
            // SelectWell setter below does not load an image. The value is restored at the end and
            // at most one load follows.
            var isUpdateImage = IsUpdateImage;
            IsUpdateImage = false;
            this.Block = obj.MeasurementBlock;
            if (this.block != null)
            {
                this.WellList = obj.MeasurementBlock.WellList;
                // Selects the first well, or null when the block has no wells.
                this.SelectWell = (WellList.Count > 0) ? WellList.First() : null;
            }
            // Resets the combo box to "Original" and, when a projection was selected, restores
            // the protocol's original channel setting before the image is loaded.
            var wasProjected = selectedProjectionType != projectionTypeList[0];
            // Writes the backing field directly, which skips the SelectedProjectionType setter and
            // its extra image load.
            selectedProjectionType = "Original";
            if (wasProjected)
            {
                UpdateProjectionAllChannel(selectedProjectionType);
            }
            RaisePropertyChanged(nameof(SelectedProjectionType));
            RaisePropertyChanged(nameof(IsEnableProjection));
            RaisePropertyChanged(nameof(IsViewOperation));
            RaisePropertyChanged(nameof(IsEnableAnalysisStart));
            IsUpdateImage = isUpdateImage;
            if (this.isUpdateImage)
            {
                UpdateImage();
            }
        }
        private void Protocol_ChangeProtocol(ProtocolProvider obj)
        {
            RaisePropertyChanged(nameof(IsEnableZIndex));
            // Cloned so that later projection edits to the live protocol leave this copy
            // unchanged. It is null when there is no protocol source.
            OriginalChSetting = (obj.Source != null) ? (obj.Source.ChannelSetting.Clone() as ChannelSetting) : null;
            if (this.isUpdateImage)
            {
                UpdateImage();
            }
        }
        public void StartAnalysis()
        {
            // Every well in AnalysisWells is marked for analysis before the job is built. This
            // step needs Protocol.Source to be non-null.
            this.WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.AnalysisWells.ForEach(item => item.IsAnalysis = true);
            if (this.timer == null)
            {
                this.timer = new DispatcherTimer(DispatcherPriority.Normal);
                this.timer.Interval = TimeSpan.FromSeconds(1);
                this.timer.Tick += timer_Tick;
            }
            // The job is initialized from the current measurement and protocol, then started with
            // a fixed label. The timer starts only after the analysis has started.
            this.Analyzer.InitJob(this.WindowItemProvider.ViewMeasurement, this.WindowItemProvider.ViewMeasurement.Protocol.Source, true);//solo
            this.Analyzer.StartAnalysis("Test(Nov)");
            this.timer.Start();
        }
        public void StopAnalysis()
        {
            this.Analyzer.Stop();
        }
        /// <summary>
        /// A null value or max means that count is left unchanged. The message is always replaced,
        /// even by null.
        /// </summary>
        private void Analyzer_ProgressChange(AnalysisJobProvider sender, int? value, int? max, string message)
        {
            if (value != null)
            {
                JobCount = (int)value;
            }
            if (max != null)
            {
                MaxJobCount = (int)max;
            }
            AnalysisMessage = message;
        }
        private void Analyzer_Complete(AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string message)
        {
            // Completions in any other mode are ignored completely, and the timer keeps ticking in
            // that case.
            if (mode != AnalysisJobProvider.Mode.Normal) return;
            if (this.timer != null)
            {
                this.timer.Stop();
            }
            // Takes one last reading after the timer stops, so the displayed times match the end
            // of the run.
            UpdateAnalysisTimes();
            AnalysisMessage = message;
            var image = MessageBoxImage.Information;
            string messageBoxText = "Exit Analysis";
            // The owner window comes from GetTargetWindow. MessageBox.Show blocks this handler
            // until the user clicks OK.
            MessageBox.Show(GetTargetWindow(this), message, messageBoxText, MessageBoxButton.OK, image);
        }
        private void timer_Tick(object sender, EventArgs e)
        {
            UpdateAnalysisTimes();
        }
        private void UpdateAnalysisTimes()
        {
            var etimeTuple = this.Analyzer.ElapsedTime;
            this.ElapsedTime = etimeTuple.Item1;
            this.ElapsedUnit = etimeTuple.Item2;
            var rtimeTuple = this.Analyzer.RemainingTime;
            this.RemainingTime = rtimeTuple.Item1;
            this.RemainingUnit = rtimeTuple.Item2;
        }
        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider obj)
        {
            AnalysisFolder = obj.AnalysisFolder;
        }
        /// <summary>
        /// The old status, the new status and the mode are all ignored. Every enable flag and
        /// Status are re-raised regardless.
        /// </summary>
        private void StatusProvider_SoftwareSatusChanged(SoftwareStatus arg1, SoftwareStatus arg2, AnalysisMode mode)
        {
            CanExcuteAllOperation();
            RaisePropertyChanged(nameof(Status));
        }
        private void CanExcuteAllOperation()
        {
            RaisePropertyChanged(nameof(IsEnableLogin));
            RaisePropertyChanged(nameof(IsEnableLogout));
            RaisePropertyChanged(nameof(IsEnableOpen));
            RaisePropertyChanged(nameof(IsViewOperation));
            RaisePropertyChanged(nameof(IsEnableAnalysisStart));
            RaisePropertyChanged(nameof(IsEnableAnalysisStop));
        }
        #endregion

        #region Portocol
        /// <summary>
        /// Lowers any index above its maximum and writes the backing field directly, so the index
        /// setters and their image loads do not run. Example: with FIndex 5 and a new well with
        /// FieldCount 3, fIndex becomes 3 and the method returns true, so the caller raises all
        /// three index properties.
        /// </summary>
        private bool UpdateTFZIndex()
        {
            var isChange = false;
            if (FIndex > FMax)
            {
                fIndex = FMax;
                isChange = true;
            }
            if (TIndex > TMax)
            {
                tIndex = TMax;
                isChange = true;
            }
            if (ZIndex > ZMax)
            {
                zIndex = ZMax;
                isChange = true;
            }
            return isChange;
        }
        private void UpdateImage()
        {
            // Returns without loading when image updates are off, or when no block, well or
            // protocol is present.
            if (!IsUpdateImage || Block == null || SelectWell == null || this.WindowItemProvider.ViewMeasurement.Protocol.Source == null) return;
            this.DoCreateImaging = true;
            // Requests the images at the well's column and row and the current indices. The result
            // comes back through LoadedImage.
            this.WindowItemProvider.ViewMeasurement.GetImageDic(this, SelectWell.Well.Column, SelectWell.Well.Row, fIndex, tIndex, zIndex, LoadedImage);
        }
        private void LoadedImage(bool isStop, Dictionary<int, ImageData> arg2)
        {
            // A stopped load leaves the previous image in place and does not clear
            // DoCreateImaging.
            if (isStop) return;
            // Assigning through the property disposes the images of the previous dictionary.
            this.ViewImageSourceDic = arg2;
            this.ViewImage = (arg2 != null) ? GetRBGImage() : null;
            this.DoCreateImaging = false;
        }
        /// <summary>
        /// Builds one display parameter per channel that has data. The contrast range is skipped
        /// for bright-field and phase-contrast channels and computed by the Otsu mode otherwise,
        /// with contrast[0] used as the minimum and contrast[1] as the maximum. Every channel's
        /// Index is looked up as a key, and a null entry is skipped.
        /// </summary>
        private BitmapSource GetRBGImage()
        {
            var paramList = new List<IScreenImageParameter>();
            foreach (var channel in Block.ChannelList)
            {
                var imageData = ViewImageSourceDic[channel.Index];
                if (imageData != null)
                {
                    var contrastMode = (channel.OpticalMethod == OpticalMethodType.BrightField || channel.OpticalMethod == OpticalMethodType.PhaseContrast) ? AdjustmentOfContrast.Mode.Skip : AdjustmentOfContrast.Mode.Otsu;
                    var contrast = AdjustmentOfContrast.GetContrastValueU16(imageData.Data.ImageData, imageData.Data.Width, imageData.Data.Height, imageData.Data.Stride, contrastMode);
                    paramList.Add(new ScreenImageParameter() { MinContrast = contrast[0], MaxContrast = contrast[1], Gamma = 1, Mode = 0, Color = channel.Color });
                }
            }
            Func<BitmapSource> func = () =>
            {
                if (ViewImageSourceDic == null) return null;
                // Only non-null images are merged, ordered by channel key.
                return ScreenImageManager.MergeImage(ViewImageSourceDic.Where(image => image.Value != null).OrderBy(image => image.Key).Select(image => (IImage)image.Value.Data).ToList(), paramList);
            };
            // Dispatcher.Invoke runs the merge on the UI thread and waits for it, so the returned
            // BitmapSource belongs to the UI thread.
            return Application.Current.Dispatcher.Invoke(func);
        }
        /// <summary>
        /// Changes the live protocol's channel setting to match the chosen projection. Nothing
        /// happens when there is no protocol, but IsEnableZIndex is raised in every case.
        /// </summary>
        private void UpdateProjectionAllChannel(string projectionStr)
        {
            var protocol = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
            if (protocol != null)
            {
                if (projectionStr == projectionTypeList[0])
                {
                    // Assigns a fresh clone, so OriginalChSetting itself stays untouched for the
                    // next restore.
                    protocol.ChannelSetting = OriginalChSetting.Clone() as ChannelSetting;
                }
                else
                {
                    // A projection collapses Z, so the protocol becomes 2D. This also
                    // disables the Z index control through IsEnableZIndex.
                    protocol.ChannelSetting.ZTarget = ZTargetEnum.TwoD;
                    var projection = (ProjectionType)Enum.Parse(typeof(ProjectionType), selectedProjectionType);
                    // DPC gets a new DPCParameter. Every other projection stores null as its Z
                    // parameter.
                    IProjectionParameter isNotDpc = (projection == ProjectionType.DPC) ? new DPCParameter() : (IProjectionParameter)null;
                    foreach (var item in protocol.ChannelSetting)
                    {
                        // Every channel gets the same projection.
                        item.ZProjection = projection;
                        item.ProjectionParameterDic[ParameterTarget.Z] = isNotDpc;
                    }
                }
            }
            RaisePropertyChanged(nameof(IsEnableZIndex));
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            // The images are cleared first, which disposes them through the ViewImageSourceDic
            // setter. Each handler subscribed in Initialize is then removed.
            ViewImageSourceDic = null;
            ViewImage = null;
            AccountProvider.LoginEvent -= AccountProvider_LoginEvent;
            AccountProvider.LogoutEvent -= AccountProvider_LogoutEvent;
            WindowItemProvider.ViewMeasurement.ChangeSource -= ViewMeasurement_ChangeSource;
            WindowItemProvider.ViewMeasurement.ChangeMeasurementBlock -= ViewMeasurement_ChangeMeasurementBlock;
            WindowItemProvider.ViewMeasurement.Protocol.ChangeProtocol -= Protocol_ChangeProtocol;
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= AnalysisData_ChangeAnalysisData;
            Analyzer.ProgressChange -= Analyzer_ProgressChange;
            Analyzer.Complete -= Analyzer_Complete;
            StatusProvider.SoftwareSatusChanged -= StatusProvider_SoftwareSatusChanged;
            statusBarViewModel.Dispose();
        }
        #endregion
        #endregion
    }
}
