/*
 * Coordinates four child image view models, of which one, two or all four are displayed depending
 * on SelectedIndex. It pushes shared settings, cursor moves, view-setting updates and chart jump
 * requests out to those children. When a child's scale changes and sync is on, it carries that
 * scale to the other children. The report commands render a view element, supplied through
 * GetFrameworkElement, into a bitmap or movie. While they run, the software status is switched and
 * the saved value is put back afterwards. Providers are read from AppProvider.Current on each
 * access, and Dispose undoes the event wiring done in the constructor.
 */
using GalaSoft.MvvmLight.CommandWpf;
using MicroscopeManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PFData;
using Welbetor.LS.PFData.MetaData;
using ExportSettingViewModel = Welbetor.LS.PF.ControlLibrary.ImageExportSettingViewModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// SingleImageViewModel with scale synchronization
    /// </summary>
    public class MultiImageViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Starts with an empty handler, so JumpInfoItemsChanged can raise it without a null check
        /// even when nothing outside has subscribed.
        /// </summary>
        public event Action<List<JumpInfoItem>> JumpInfoItems_Changed = item => { };

        /// <summary>
        /// This and the following provider properties read AppProvider.Current on every access, so
        /// each call sees whichever provider instance is current at that moment rather than one
        /// held by this object.
        /// </summary>
        public AccountProvider AccountProvider {

            get {
                return AppProvider.Current.AccountProvider;
            }
        }

        public SettingProvider SettingProvider {
            get {
                return AppProvider.Current.SettingProvider;
            }
        }

        public SoftwareStatusProvider StatusProvider {
            get {
                return AppProvider.Current.StatusProvider;
            }
        }

        public LogProvider Logger {
            get {
                return AppProvider.Current.Logger;
            }
        }

        public SingleAnalysisProvider Analyzer {
            get {
                return AppProvider.Current.Analyzer;
            }
        }

        public BatchJobProvider BatchJobProvider {
            get {
                return AppProvider.Current.BatchJobProvider;
            }
        }

        public AutoAnalysisProvider AutoAnalysisProvider {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        public WindowItemProvider WindowItemProvider {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// Synchronize the scale of images
        /// </summary>
        private bool isScaleSync = true;

        /// <summary>
        /// Get/set the flag indicating synchronizing scale
        /// </summary>
        public bool IsScaleSync {
            get {
                return isScaleSync;
            }
            // Only the flag changes here. ImageScale_Changed reads it on the next scale change, so
            // children whose scales already differ are not realigned when sync is switched back
            // on.
            set {
                isScaleSync = value;
                RaisePropertyChanged("IsScaleSync");
            }
        }

        private ContrastSettingViewModel contrastSettingViewModel;

        /// <summary>
        /// Get/set the view model for image contrast setting
        /// </summary>
        public ContrastSettingViewModel ContrastSettingViewModel {
            get {
                return contrastSettingViewModel;
            }
            // The same instance is handed to every child, so all four children share one contrast
            // setting object.
            set {
                contrastSettingViewModel = value;
                foreach (var imgVM in ImageVMs)
                {
                    imgVM.ContrastSettingViewModel = value;
                }
                RaisePropertyChanged("ContrastSettingViewModel");
            }
        }

        private RegionViewSettingControlViewModel regionViewSettingViewModel;

        /// <summary>
        /// Get/set the view model for region view setting
        /// </summary>
        public RegionViewSettingControlViewModel RegionViewSettingViewModel {
            get {
                return regionViewSettingViewModel;
            }
            // Unlike the contrast and location setters, this value is kept only here and is not
            // forwarded to the children.
            set {
                regionViewSettingViewModel = value;
                RaisePropertyChanged("RegionViewSettingViewModel");
            }
        }

        private ImageLocationParameterViewModel imageLocationParameterViewModel;

        /// <summary>
        /// Get/set the view model for image location setting
        /// </summary>
        public ImageLocationParameterViewModel ImageLocationParameterViewModel {
            get {
                return imageLocationParameterViewModel;
            }
            set {
                // As with contrast, all four children receive this one shared location parameter
                // instance.
                imageLocationParameterViewModel = value;
                foreach (var imgVM in ImageVMs)
                {
                    imgVM.ImageLocationParameterViewModel = value;
                }
                RaisePropertyChanged("ImageLocationParameterViewModel");
            }
        }

        /// <summary>
        /// Displayed SingleImageViewModels
        /// </summary>
        private ObservableCollection<ImageViewBaseViewModel> imageVMs = new ObservableCollection<ImageViewBaseViewModel>();

        /// <summary>
        /// The constructor's event subscriptions exist only on the children it created. A
        /// collection assigned here brings no subscriptions from this class, and Dispose works on
        /// whichever collection is current.
        /// </summary>
        public ObservableCollection<ImageViewBaseViewModel> ImageVMs {
            get {
                return imageVMs;
            }
            set {
                imageVMs = value;
            }
        }

        /// <summary>
        /// Fixed number of children. GetShowedImageViewBaseViewModels and the label lookup in
        /// JumpFromThumbnailImageView index into this fixed set.
        /// </summary>
        private const int imageVM_MaxCount = 4;

        /// <summary>
        /// Builds the four children once, numbered 1 to 4. Each gets a delegate that clears
        /// IsCurrent on all siblings, and this class subscribes to each child's scale and jump
        /// events; Dispose later removes the two subscriptions.
        /// </summary>
        public MultiImageViewModel()
        {
            for (int i = 0; i < imageVM_MaxCount; i++)
            {
                var imageVM = new ImageViewBaseViewModel();
                // Number is one-based, which matches the label convention in
                // JumpFromThumbnailImageView, where label 3 maps to ImageVMs[2].
                imageVM.Number = i + 1;
                imageVM.InitializeIsCurrent = InitializeIsCurrent;
                imageVM.ImageScale_Changed += ImageScale_Changed;
                imageVM.JumpInfoItems_Changed += JumpInfoItemsChanged;
                ImageVMs.Add(imageVM);
            }
        }

        /// <summary>
        /// Displayed image 1/2/4
        /// </summary>
        private int selectedIndex = 0;

        /// <summary>
        /// 0 selects the first child, 1 the first two, and any other value all four, as decoded in
        /// GetShowedImageViewBaseViewModels. The setter raises no change notification.
        /// </summary>
        public int SelectedIndex {
            get {
                return selectedIndex;
            }
            set {
                selectedIndex = value;
            }
        }

        public void CheckControlEnable()
        {
            // Requires a logged-in account, an idle status and a loaded measurement source, the
            // same condition the report commands use as their CanExecute.
            IsControlEnable = AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
        }

        /// <summary>
        /// Initialize the data of viewmodel
        /// </summary>
        public void Initialize(bool isReset = true, bool updateImage = true)
        {
            // Evaluated before the null check so the enable flag is updated even when there is no
            // source and the method returns early.
            CheckControlEnable();

            if (WindowItemProvider.ViewMeasurement.Source == null)
            {
                // With no measurement loaded, every child is reset instead of being initialized.
                Reset();
                return;
            }

            foreach (var imgVM in ImageVMs)
            {
                imgVM.Initialize(isReset, updateImage);
                // The scale bar is refreshed after Initialize so it uses the width, height and
                // scale that Initialize just left on the child.
                imgVM.UpdateScaleBar(imgVM.ImageWidth, imgVM.ImageHeight, imgVM.ImageScale);
            }
        }

        public void InitializeIsCurrent()
        {
            // Clears the flag on every child, including the one that triggered the call.
            foreach (var imgVM in ImageVMs)
            {
                imgVM.SetIsCurrentFalse();
            }
        }

        public void Reset()
        {
            foreach (var imgVM in ImageVMs)
            {
                imgVM.Reset();
            }
        }

        /// <summary>
        /// Set scale key of synchronized images when image scale is changed
        /// </summary>
        private void ImageScale_Changed(ViewerBaseViewModel arg1, double arg2, int width, int height)
        {
            // arg1 is the child whose scale changed and arg2 its new scale. The source child is
            // updated first, and then, only when sync is on, all the others.
            ImageViewBaseViewModel imgVM = arg1 as ImageViewBaseViewModel;

            imgVM.RegionControlViewModel.Scale = imgVM.ImageScale;
            imgVM.UpdateScaleBar(width, height, arg2);
            if (!IsScaleSync)
            {
                return;
            }
            foreach (var item in ImageVMs)
            {
                if (item != imgVM)
                {
                    // Passes the difference between the two keys. For example, a source key of 5
                    // and another child's key of 2 give 3.
                    item.SetScaleKey(imgVM.ScaleKey - item.ScaleKey, true);
                    // Other children take the source's scale value arg2 for their region overlay
                    // rather than reading their own ImageScale.
                    item.RegionControlViewModel.Scale = arg2;
                    item.UpdateScaleBar(width, height, arg2);
                }
            }
        }

        void JumpInfoItemsChanged(List<JumpInfoItem> jumpInfoItems)
        {
            // Clears highlights in all four children whenever any one child reports a new jump
            // list, then forwards the list to this class's subscribers.
            foreach (var imgVM in ImageVMs)
            {
                imgVM.RegionControlViewModel.ResetHighlight();
            }

            JumpInfoItems_Changed(jumpInfoItems);

        }

        /// <summary>
        /// Returns the first image selected as the highlight
        /// </summary>
        /// <returns>SingleImageViewModel</returns>
        public ImageViewBaseViewModel GetCurrentImageViewBaseViewModel()
        {
            // Falls back to the first child when no child is flagged current, so callers always
            // receive a child.
            var curImgVM = imageVMs.SingleOrDefault(item => item.IsCurrent);
            if (curImgVM == null)
            {
                curImgVM = ImageVMs[0];
            }
            return curImgVM;
        }

        public List<ImageViewBaseViewModel> GetShowedImageViewBaseViewModels()
        {
            // Example: SelectedIndex 1 yields children 1 and 2, while 2 or any larger or negative
            // value yields all four.
            if (selectedIndex == 0)
            {
                return new List<ImageViewBaseViewModel>() { ImageVMs[0] };
            }

            if (selectedIndex == 1)
            {
                return new List<ImageViewBaseViewModel>() { ImageVMs[0], ImageVMs[1] };
            }

            return ImageVMs.ToList();
        }

        /// <summary>
        /// Update current image of all image viewmodels by time
        /// </summary>
        private void UpdateImageT(int time)
        {
            // Applies to all four children, including hidden ones, unlike
            // MainWindowCursor_ChangeTime, which touches only the displayed ones.
            foreach (var imageVM in ImageVMs)
            {
                imageVM.T_Current = time;
            }
        }

        public void UpdateRegionViewModel()
        {
            foreach (var imageVM in ImageVMs)
            {
                imageVM.SetRegionViewModel();
            }
        }

        internal void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider obj)
        {
            // Any analysis view-setting change rebuilds the region view models of all four
            // children.
            UpdateRegionViewModel();
        }

        internal void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeCommon, bool changeRegion, int chNumber)
        {
            foreach (var imageVM in ImageVMs)
            {
                // The change flags and channel number are passed unchanged to every child,
                // displayed or not.
                imageVM.ViewSetting_UpdateViewSettingParameter(obj, changeCh, changeCommon, changeRegion, chNumber);
            }
        }

        public void JumpFromCellChart(List<JumpInfoItem> jumpInfos)
        {
            // Single-cell means exactly one jump item holding exactly one object ID. For example,
            // one item with IDs {17} qualifies, but one item with two IDs, or two items, goes to
            // the per-child branch.
            bool isSingleCell = jumpInfos != null && jumpInfos.Count == 1 && jumpInfos.First().ObjectIDs.Count == 1;

            if (jumpInfos == null || (jumpInfos != null & jumpInfos.Count == 0))
            {
                // 取消chart跳转
                foreach (var imgVM in ImageVMs)
                {
                    imgVM.RegionControlViewModel.ResetHighlight();
                }
            }
            else if (isSingleCell)
            {
                var jumpInfo = jumpInfos.First();
                var allShowImageVMs = GetShowedImageViewBaseViewModels();
                // Only displayed children can match. A jump item Z of 0 matches any Z, while time,
                // well and field must all be equal.
                var correspondedImageVMs = allShowImageVMs.Where(vm =>
                                                                 vm.T_Current == jumpInfo.T
                                                                  && vm.SelectedWellID == jumpInfo.WellID
                                                                  && vm.F_Current == jumpInfo.F
                                                                  && (jumpInfo.Z == 0 || vm.Z_Current == jumpInfo.Z));
                // JumpSingleCell decides which displayed children get the highlight and are
                // scrolled to it.
                JumpSingleCell(jumpInfo, allShowImageVMs, correspondedImageVMs);
            }
            else
            {
                foreach (var imgVM in ImageVMs)
                {
                    // In the multi-item branch every child, hidden or not, looks for the one item
                    // matching its own time, field, well and Z.
                    var matchedJumpInfo = jumpInfos.SingleOrDefault(jumpInfo =>
                                                             imgVM.F_Current == jumpInfo.F
                                                              && imgVM.T_Current == jumpInfo.T
                                                              && imgVM.SelectedWellID == jumpInfo.WellID
                                                              && (jumpInfo.Z == 0 || imgVM.Z_Current == jumpInfo.Z));
                    if (matchedJumpInfo != null)
                    {
                        imgVM.JumpFromChart(matchedJumpInfo);
                    }
                    else
                    {
                        //no right time, set highlight null
                        var clonedItem = jumpInfos.First().Clone() as JumpInfoItem;
                        clonedItem.ObjectIDs.Clear();
                        clonedItem.ObjectIDs.Clear();
                        // A child with no matching item is handed a clone of the first item whose
                        // object ID list has been emptied.
                        imgVM.JumpFromChart(clonedItem);
                    }
                }
            }
        }

        public void JumpFromTrackingChart(List<JumpInfoItem> jumpInfos)
        {
            HashSet<long> trackIDs = new HashSet<long>();
            // Collects distinct track IDs across all items. A null list gives an empty set, so
            // isSingleTracking is false.
            foreach (var item in jumpInfos ?? new List<JumpInfoItem>())
            {
                foreach (var trackID in item.TrackIDs)
                {
                    trackIDs.Add(trackID);
                }
            }

            // Counts distinct tracks, not items. For example, three items that all carry TrackIDs
            // {8} count as a single tracking.
            bool isSingleTracking = (trackIDs.Count == 1);

            if (jumpInfos == null || (jumpInfos != null & jumpInfos.Count == 0))
            {
                // 取消chart跳转
                foreach (var imgVM in ImageVMs)
                {
                    imgVM.RegionControlViewModel.ResetHighlight();
                }
            }
            else if (isSingleTracking)
            {
                var jumpInfo = jumpInfos.First();
                // Loads every object row of that track from the feature database and gathers the
                // time points at which the track exists.
                var trackData = ChartViewModelBase.featureDBChartManager.GetObjectDataInTrackingNumber(jumpInfo.SourceName, jumpInfos.First().TrackIDs.First());
                HashSet<int> times = new HashSet<int>();
                foreach (var item in trackData)
                {
                    times.Add((int)item.DataDic[ObjectData.GetTimePointColumnName()]);
                }

                var allShowImageVMs = GetShowedImageViewBaseViewModels();
                // A displayed child matches when its current time is any time of the track, rather
                // than only the jump item's own T.
                var correspondedImageVMs = allShowImageVMs.Where(vm => times.Contains(vm.T_Current)
                                                                  && vm.SelectedWellID == jumpInfo.WellID
                                                                  && vm.F_Current == jumpInfo.F
                                                                  && (jumpInfo.Z == 0 || vm.Z_Current == jumpInfo.Z));

                JumpSingleCell(jumpInfo, allShowImageVMs, correspondedImageVMs);
            }
            else
            {
                foreach (var imgVM in ImageVMs)
                {
                    // Time is not filtered here, so among items matching the child's field, well
                    // and Z, the earliest T wins. For example, items at T 5, 2 and 9 give the T 2
                    // item.
                    var validjumpInfos = jumpInfos.Where(jumpInfo => imgVM.F_Current == jumpInfo.F
                                                          && imgVM.SelectedWellID == jumpInfo.WellID
                                                          && (jumpInfo.Z == 0 || imgVM.Z_Current == jumpInfo.Z));
                    var orderedjumpInfos = validjumpInfos.OrderBy(item => item.T);
                    if (orderedjumpInfos != null && orderedjumpInfos.Count() > 0)
                    {
                        imgVM.JumpFromChart(orderedjumpInfos.First());
                    }
                    else
                    {
                        //no right time, set highlight null
                        var clonedItem = jumpInfos.First().Clone() as JumpInfoItem;
                        clonedItem.ObjectIDs.Clear();
                        clonedItem.ObjectIDs.Clear();
                        imgVM.JumpFromChart(clonedItem);
                    }
                }

            }
        }

        private static void JumpSingleCell(JumpInfoItem jumpInfo, List<ImageViewBaseViewModel> showedImageVMs, IEnumerable<ImageViewBaseViewModel> coorespondedImageVMs)
        {
            // Count() enumerates the deferred Where query from the caller, so the match is
            // evaluated against the children's current state at this point.
            if (coorespondedImageVMs == null || coorespondedImageVMs.Count() == 0)
            {
                //no image is correponding to the jumpInfo
                //move the highlight cell to center of current image view
                var curVM = showedImageVMs.SingleOrDefault(item => item.IsCurrent);
                foreach (var imageVM in showedImageVMs)
                {
                    if (curVM != null && imageVM == curVM)
                    {
                        // The forced image update comes before JumpFromChart so that the highlight
                        // and its rectangle are computed on the image for the jump's time, field,
                        // well and Z.
                        curVM.UpdateImageForcedForJumpFromChart(jumpInfo.T, jumpInfo.F, jumpInfo.WellID, jumpInfo.Z);
                        curVM.JumpFromChart(jumpInfo);
                        var rect = curVM.GetRectOfHighlightedRegion();
                        curVM.MoveToSingleRegion(rect);
                    }
                    else
                    {
                        var clonedItem = jumpInfo.Clone() as JumpInfoItem;
                        clonedItem.ObjectIDs.Clear();
                        clonedItem.ObjectIDs.Clear();
                        imageVM.JumpFromChart(clonedItem);
                    }
                }
            }
            else
            {
                foreach (var imageVM in showedImageVMs)
                {
                    // When at least one displayed child corresponds, every displayed child, not
                    // only the matching ones, receives the jump and scrolls to its highlighted
                    // rectangle.
                    imageVM.JumpFromChart(jumpInfo);
                    var rect = imageVM.GetRectOfHighlightedRegion();
                    imageVM.MoveToSingleRegion(rect);
                }
            }
        }

        /// <summary>
        /// 向报告输出图像
        /// </summary>
        ICommand reportSnapShotCommand;
        public ICommand ReportSnapShotCommand {
            get {
                // Created lazily on first access and reused afterwards.
                if (reportSnapShotCommand == null)
                {
                    reportSnapShotCommand = new RelayCommand(() =>
                    {
                        // The status in effect before the export is saved, Reporting is set during
                        // it, and the saved value is restored afterwards, so the CanExecute idle
                        // check fails while a snapshot runs.
                        var tmpStatus = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.Reporting;
                        // GetImage is passed as the capture callback together with the shared
                        // export setting. The report folder is refreshed only when the first
                        // result is true and the save target is User.
                        var tuple = ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
                        if (tuple.Item1 && tuple.Item2 == ExportSettingViewModel.ESaveTargetType.User)
                        {
                            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                        }

                        StatusProvider.Status = tmpStatus;

                    }, () => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null);
                }
                return reportSnapShotCommand;
            }
        }

        /// <summary>
        /// Must be assigned before GetImage runs. It supplies the element to render and an optional
        /// crop rectangle.
        /// </summary>
        Func<Tuple<FrameworkElement, Int32Rect>> getFrameworkElement;

        public Func<Tuple<FrameworkElement, Int32Rect>> GetFrameworkElement {
            get { return getFrameworkElement; }
            set { getFrameworkElement = value; }
        }

        /// <summary>
        /// Shared by the snapshot and movie exports. GetImage overwrites its width and height on
        /// each capture, and the movie export stores its time points here.
        /// </summary>
        ImageExportSetting imageExportSetting = new ImageExportSetting();

        private ImageExportSettingViewModel ImageExportSettingVM = new ExportSettingViewModel();

        private BitmapSource GetImage()
        {
            // Switches to Snap for the capture and restores the entry value afterwards. When
            // called from the report commands, that entry value is Reporting.
            var tmpStatus = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Snap;
            UIThreadUtil.DoEvents();
            BitmapSource bitmapSource = null;
            var tuple = GetFrameworkElement();
            var frameworkElement = tuple.Item1;
            var cropRect = tuple.Item2;
            // The render size comes from the element's actual layout size truncated to whole
            // pixels, so 640.7 by 480.2 becomes 640 by 480.
            imageExportSetting.ImageWidth = (int)frameworkElement.ActualWidth;
            imageExportSetting.ImageHeight = (int)frameworkElement.ActualHeight;

            RenderTargetBitmap rtb = new RenderTargetBitmap(imageExportSetting.ImageWidth, imageExportSetting.ImageHeight, imageExportSetting.DpiX, imageExportSetting.DpiY, imageExportSetting.Format);
            rtb.Render(frameworkElement);
            // Crops only for a non-empty rectangle with positive width and height. A zero-size
            // rectangle returns the full rendered bitmap.
            if (!cropRect.IsEmpty && cropRect.Width > 0 && cropRect.Height > 0)
                bitmapSource = new CroppedBitmap(rtb, cropRect);
            else
                bitmapSource = rtb;
            StatusProvider.Status = tmpStatus;
            return bitmapSource;
        }

        /// <summary>
        /// 向报告输出动态图像
        /// </summary>
        ICommand reportMovieCommand;
        public ICommand ReportMovieCommand {
            get {
                if (reportMovieCommand == null)
                {
                    reportMovieCommand = new RelayCommand(() =>
                    {
                        // Update is passed as the per-frame callback, so the movie export can
                        // change the time of all four children.
                        ExecuteReportMovieCommand(Update);
                    }, () => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null);

                }
                return reportMovieCommand;
            }
        }

        public void ExecuteReportMovieCommand(Action<int> update)
        {
            var tmpStatus = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Reporting;
            // Builds the analysed time points of the protocol's analysis range, limited to the
            // measurement block's TMin and TMax.
            var analysisedTimePoints = WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(WindowItemProvider.ViewMeasurement.MeasurementBlock.TMin, WindowItemProvider.ViewMeasurement.MeasurementBlock.TMax);

            //for ellipsed movie
            imageExportSetting.AnalysisedTimePoints = analysisedTimePoints.ToList();

            // The movie export is given the main window cursor's current time.
            int time = WindowItemProvider.MainWindowCursor.T;
            var tuple = ImageExportSettingVM.Execute_Movie(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports, update, time);
            // As with snapshots, the report folder is refreshed only when the result is true and
            // the save target is User. The status saved at entry is restored after the export.
            if (tuple.Item1 && tuple.Item2 == ExportSettingViewModel.ESaveTargetType.User)
            {
                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
            }
            StatusProvider.Status = tmpStatus;
        }

        /// <summary>
        /// Update image viewmodel with time
        /// </summary>
        /// <param name="time"></param>
        public void Update(int time)
        {
            // Sets the time on all four children, not only the displayed ones.
            UpdateImageT(time);
        }

        public void Dispose()
        {
            // Removes the two subscriptions added in the constructor before disposing each child.
            // The InitializeIsCurrent delegate assignment is left in place.
            foreach (var imgVM in ImageVMs)
            {
                imgVM.JumpInfoItems_Changed -= JumpInfoItemsChanged;
                imgVM.ImageScale_Changed -= ImageScale_Changed;
                imgVM.Dispose();
            }
        }

        /// <summary>
        /// Set the margin for control bar closing
        /// </summary>
        public void BarClosing()
        {
            // A top margin of minus 30 pulls the content up by 30 device-independent units.
            Margin = new Thickness(0, -30, 0, 0);
            foreach (var imgVM in ImageVMs)
            {
                imgVM.ScrollBarVisibility = ScrollBarVisibility.Hidden;
                imgVM.ImageLocationControlVisibility = Visibility.Collapsed;
            }

            // Writes the backing field rather than the property, so the IsHideBar setter's child
            // loop does not run again, while a change notification is still raised.
            isHideBar = true;
            RaisePropertyChanged("IsHideBar");
        }

        /// <summary>
        /// Set the margin for control bar opening
        /// </summary>
        public void BarOpening()
        {
            Margin = new Thickness(0, 0, 0, 0);
            foreach (var imgVM in ImageVMs)
            {
                imgVM.ScrollBarVisibility = ScrollBarVisibility.Auto;
                imgVM.ImageLocationControlVisibility = Visibility.Visible;
            }
            isHideBar = false;
            RaisePropertyChanged("IsHideBar");
        }

        private Thickness margin = new Thickness(0, 0, 0, 0);

        public Thickness Margin {
            get {
                return margin;
            }
            set {
                margin = value;
                RaisePropertyChanged("Margin");
            }
        }

        private bool isHideBar;

        public bool IsHideBar {
            get {
                return isHideBar;
            }
            set {
                isHideBar = value;
                // Updates only the children's scroll bars and location controls. Margin changes
                // only through BarClosing and BarOpening.
                foreach (var imgVM in ImageVMs)
                {
                    imgVM.ScrollBarVisibility = this.isHideBar ? ScrollBarVisibility.Hidden : ScrollBarVisibility.Auto;
                    imgVM.ImageLocationControlVisibility = this.isHideBar ? Visibility.Collapsed : Visibility.Visible;
                }

                RaisePropertyChanged("IsHideBar");
            }
        }

        private bool isHideProperty;

        public bool IsHideProperty {
            get {
                return isHideProperty;
            }
            set {
                isHideProperty = value;

                foreach (var imgVM in ImageVMs)
                {
                    // Each child hides or shows its property control as a group with the others.
                    imgVM.ImageViewPropertyControlVisibility = this.isHideProperty ? Visibility.Collapsed : Visibility.Visible;
                }

                RaisePropertyChanged("IsHideProperty");

            }
        }

        private bool isControlEnable;

        public bool IsControlEnable {
            get {
                return isControlEnable;
            }
            set {
                isControlEnable = value;
                RaisePropertyChanged("IsControlEnable");
            }
        }

        private bool showViewSetting;

        public bool ShowViewSetting {
            get { return showViewSetting; }
            set {
                showViewSetting = value;
                RaisePropertyChanged("ShowViewSetting");
                // MainPanelGridColumnSpanOfImageViewer has no setter, so this setter raises its
                // notification for it.
                RaisePropertyChanged("MainPanelGridColumnSpanOfImageViewer");
            }
        }

        public int MainPanelGridColumnSpanOfImageViewer {
            get {
                // The image viewer spans 1 column while the view setting panel is shown and 2
                // columns otherwise.
                return showViewSetting ? 1 : 2;
            }
        }

        public ICommand RecognizeCommand {
            get {
                // Both commands are looked up on the window item provider on every access and are
                // not cached here.
                return WindowItemProvider.ViewCommands.RecognizeCommand;
            }
        }

        public ICommand SaveViewSettingCommand {
            get {
                return WindowItemProvider.ViewCommands.SaveViewSettingCommand;
            }
        }

        /// <summary>
        /// Get the list of the wells displayed
        /// </summary>
        /// <returns>wells</returns>
        public HashSet<MeasurementWell> GetShowWellList()
        {
            // Wells are de-duplicated by MeasurementWell's equality, so two displayed children on
            // the same well give one entry.
            HashSet<MeasurementWell> wells = new HashSet<MeasurementWell>();
            foreach (var imgI in GetShowedImageViewBaseViewModels())
            {
                wells.Add(imgI.SelectWell);
            }
            return wells;
        }

        public void MainWindowCursor_ChangeTime(int time)
        {
            // Only displayed children follow cursor changes. Hidden children keep their previous
            // time, Z, field or well.
            foreach (var imageVM in GetShowedImageViewBaseViewModels())
            {
                imageVM.T_Current = time;
            }
        }

        public void MainWindowCursor_ChangeZ(int z)
        {
            foreach (var imageVM in GetShowedImageViewBaseViewModels())
            {
                imageVM.Z_Current = z;
            }
        }

        public void MainWindowCursor_ChangeField(int field)
        {
            foreach (var imageVM in GetShowedImageViewBaseViewModels())
            {
                imageVM.F_Current = field;
            }
        }

        public void MainWindowCursor_ChangeWell(int wellID)
        {
            foreach (var imageVM in GetShowedImageViewBaseViewModels())
            {
                imageVM.SelectedWellID = wellID;
            }
        }

        public void JumpFromThumbnailImageView(int? label, int wellCol, int wellRow, int t, int f, int z)
        {
            ImageViewBaseViewModel targetImageWindow = null;
            // A null label targets the current child, or child 1 if none is current. Otherwise the
            // one-based label picks the child, so label 2 gives ImageVMs[1].
            if (label == null)
            {
                targetImageWindow = GetCurrentImageViewBaseViewModel();
            }
            else
            {
                targetImageWindow = ImageVMs[label.Value - 1];
            }
            // Enumerable.Single throws when no well, or more than one, matches the given row and
            // column in the target child's container wells.
            int wellID = targetImageWindow.ContainerInfo.Item2.Single(w => w.Well.Row == wellRow && w.Well.Column == wellCol).WellID;
            // The forced update moves only the target child to the given time, field, well and Z.
            // The other children are left unchanged.
            targetImageWindow.UpdateImageForcedForJumpFromChart(t, f, wellID, z);
        }
    }
}
