/*
 * Coordinates four preview viewers that can be laid out on Single, Double, Quad or BeforeAfter
 * pages, loading images only into the viewers the current page shows and clearing the rest. The
 * viewers are created lazily and share one ScalingInfo: its ScaleChanged event drives each
 * viewer's scale bar, and ImageScale_Changed copies a zoom step made in one viewer to the others.
 * A caller sets MultiImageViewModel and the callback members, then calls InitIndexRanges, which
 * fills the viewers' well/T/F/Z indexes and enables the preview. After that, selecting an
 * object-detect setting or a page redraws the original images. GetJobAnalysisOneFields numbers the
 * visible viewers as jobs, and UpdateProcessedImage sends each job's result back to the viewer
 * with that number.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.DataRepository.MetaData;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.RegionControl.ViewModel;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AdvancedPreviewPaneViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Invoked with no null check when a non-null setting is selected, so it has to be assigned
        /// before the first such selection.
        /// </summary>
        public Action ObjectDetectSettingViewChange;
        private MultiImageViewModel multiImageViewModel;
        private ObjectDetectSettingViewModel selectedObjectDetectSettingViewModel;
        private bool isPreviewEnabled;
        private int selectedPageIndex;
        private EPreviewPage previewPage;
        private AdvancedViewerViewModel advancedViewerViewmodel1;
        private AdvancedViewerViewModel advancedViewerViewmodel2;
        private AdvancedViewerViewModel advancedViewerViewmodel3;
        private AdvancedViewerViewModel advancedViewerViewmodel4;

        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;
        private Action setChannelViewSetting;
        /// <summary>
        /// Each viewer receives this instance when it is created, and the constructor subscribes
        /// the viewers to its ScaleChanged, so both links stay with the instance that existed at
        /// that point.
        /// </summary>
        private ScalingInfo sharingScalingInfo = new ScalingInfo();

        //Feature filter
        private Func<bool> featureFilterHistogramViewModelIsShow;

        private ICommand showOriginalImageCommand;

        public AdvancedPreviewPaneViewModel(List<ChannelImagePresentationParamViewModel> channelImagePresentationParams)
        {
            // Assigned first because the property reads below create all four viewers, and each
            // viewer's initializer copies ChannelImagePresentationParams at that moment.
            ChannelImagePresentationParams = channelImagePresentationParams;
            SharingScalingInfo.ScaleChanged += AdvancedViewerViewModel1.UpdateScaleBarAction;
            SharingScalingInfo.ScaleChanged += AdvancedViewerViewModel2.UpdateScaleBarAction;
            SharingScalingInfo.ScaleChanged += AdvancedViewerViewModel3.UpdateScaleBarAction;
            SharingScalingInfo.ScaleChanged += AdvancedViewerViewModel4.UpdateScaleBarAction;
        }

        /// <summary>
        /// Needs MultiImageViewModel to be set, because the current image view is read from it.
        /// Viewer 1 always receives fresh indexes. Viewers 2–4 receive them only when
        /// measurementSettingUpdated is true; otherwise they keep their earlier well/T/F/Z.
        /// </summary>
        public void InitIndexRanges(bool measurementSettingUpdated)
        {
            SelectedPageIndex = 0;

            var imageViewer = imageViewerViewModel;
            var sampleContainer = imageViewer.WindowItemProvider.ViewMeasurement.Source.SampleContainer;
            var measurementBlock = imageViewer.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            var analysisRangeSetting = imageViewer.WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting;
            var ztargetSetting = imageViewer.WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget;

            foreach (var adv in AdvancedViewerViewModels)
            {
                if (adv == AdvancedViewerViewModel1 || measurementSettingUpdated)
                {
                    adv.SetIndexParams(
                        sampleContainer: sampleContainer,
                        block: measurementBlock,
                        rangeSetting: analysisRangeSetting,
                        well: imageViewer.SelectWell,
                        t: imageViewer.T_Current,
                        f: imageViewer.F_Current,
                        z: imageViewer.Z_Current,
                        zTarget: ztargetSetting);
                }
                // Removed first so that a repeated call leaves one subscription, which Dispose removes.
                adv.ImageScale_Changed -= ImageScale_Changed;
                adv.ImageScale_Changed += ImageScale_Changed;

                // Field map and Z selector are rebuilt for every viewer on every call, whatever
                // the flag is.
                adv.InitializeFieldMapViewModel(imageViewer.WindowItemProvider.ViewMeasurement);
                adv.InitializeZIndexSelecterViewModel(imageViewer.WindowItemProvider.ViewMeasurement);
            }
            // Until this runs, ShowOriginalImage and UpdateImageByContrastChange return without
            // work, and ShowOriginalImageCommand cannot execute.
            IsPreviewEnabled = true;
        }

        public MultiImageViewModel MultiImageViewModel
        {
            get { return multiImageViewModel; }
            set
            {
                multiImageViewModel = value;
            }
        }

        /// <summary>
        /// Resolved again on each access, so the CreateRegionViewModel lambdas given to the viewers
        /// use whichever image view is current when they run, not the one present when they were
        /// created.
        /// </summary>
        private ImageViewBaseViewModel imageViewerViewModel
        {
            get
            {
                return this.MultiImageViewModel.GetCurrentImageViewBaseViewModel();
            }
        }

        public ObjectDetectSettingViewModel SelectedObjectDetectSettingViewModel
        {
            get
            {
                return selectedObjectDetectSettingViewModel;
            }
            set
            {
                // Assigning null stores null but skips the clearing and redrawing, the change
                // callback and the property-changed notification.
                if (selectedObjectDetectSettingViewModel != value)
                {
                    selectedObjectDetectSettingViewModel = value;
                    if (selectedObjectDetectSettingViewModel != null)
                    {
                        // Clearing first resets the shared min/max and all four viewers, so
                        // viewers hidden on the current page are left empty when ShowOriginalImage
                        // redraws only the visible ones.
                        ClearImages();
                        ShowOriginalImage(selectedObjectDetectSettingViewModel);
                        ObjectDetectSettingViewChange();
                        RaisePropertyChanged("SelectedObjectDetectSettingViewModel");
                    }
                }
            }
        }

        public bool IsPreviewEnabled
        {
            get { return isPreviewEnabled; }
            set
            {
                isPreviewEnabled = value;
                RaisePropertyChanged("IsPreviewEnabled");
            }
        }

        public int SelectedPageIndex
        {
            get { return selectedPageIndex; }
            set
            {
                selectedPageIndex = value;
                RaisePropertyChanged("SelectedPageIndex");
            }
        }

        /// <summary>
        /// Write-only, meant to receive the selected tab. The tab's Tag is unboxed to EPreviewPage,
        /// so every tab has to carry an EPreviewPage value.
        /// </summary>
        public TabItem SelectedPageItem
        {
            set
            {
                if (value != null)
                {
                    PreviewPage = (EPreviewPage)value.Tag;
                }
            }
        }

        /// <summary>
        /// Image-cursor changes are switched off in every viewer for the whole switch and switched
        /// back on only after the UIThreadUtil.DoEvents call.
        /// </summary>
        public EPreviewPage PreviewPage
        {
            get { return previewPage; }
            set
            {
                foreach (var ovm in AdvancedViewerViewModels)
                {
                    ovm.CanChangeImageCursor = false;
                }
                var prev = previewPage;
                previewPage = value;
                RaisePropertyChanged("PreviewPage");
                // Images are reloaded only when the number of visible viewers grows, because
                // viewers hidden on the old page were cleared. For example, Single to Quad
                // reloads, while Quad to Double, or Double to Double, keeps the images already
                // shown.
                if (((prev == EPreviewPage.Single || prev == EPreviewPage.BeforeAfter) && previewPage == EPreviewPage.Double) ||
                        ((prev == EPreviewPage.Single || prev == EPreviewPage.BeforeAfter) && previewPage == EPreviewPage.Quad) ||
                         (prev == EPreviewPage.Double && previewPage == EPreviewPage.Quad))
                {
                    // The reload is skipped while this callback returns true.
                    if (!FeatureFilterHistogramViewModelIsShow())
                    {
                        ShowOriginalImage(selectedObjectDetectSettingViewModel);
                    }
                }

                UIThreadUtil.DoEvents();

                foreach (var ovm in AdvancedViewerViewModels)
                {
                    ovm.CanChangeImageCursor = true;
                }
            }
        }

        /// <summary>
        /// Created on first access. Only this viewer has IsMaster set to true; viewers 2–4 are
        /// built the same way with IsMaster false. Its ShowOriginalImage lambda clears every viewer
        /// and the shared min/max before redrawing, in the same way as selecting a setting. The
        /// third lambda argument is ignored.
        /// </summary>
        public AdvancedViewerViewModel AdvancedViewerViewModel1
        {
            get
            {
                return advancedViewerViewmodel1 ??
                    (advancedViewerViewmodel1 = new AdvancedViewerViewModel
                    {
                        SharingScalingInfo = SharingScalingInfo,
                        IsMaster = true,
                        CreateRegionViewModel = (list, target, type) => imageViewerViewModel.CreateRegionViewModelList(list, target),
                        ShowOriginalImage = () =>
                        {
                            ClearImages();
                            ShowOriginalImage(SelectedObjectDetectSettingViewModel);
                        },
                        ChannelImagePresentationParams = ChannelImagePresentationParams
                    });
            }
        }

        public AdvancedViewerViewModel AdvancedViewerViewModel2
        {
            get
            {
                return advancedViewerViewmodel2 ??
                    (advancedViewerViewmodel2 = new AdvancedViewerViewModel
                    {
                        SharingScalingInfo = SharingScalingInfo,
                        IsMaster = false,
                        CreateRegionViewModel = (list, target, type) => imageViewerViewModel.CreateRegionViewModelList(list, target),
                        ShowOriginalImage = () =>
                        {
                            ClearImages();
                            ShowOriginalImage(SelectedObjectDetectSettingViewModel);
                        },
                        ChannelImagePresentationParams = ChannelImagePresentationParams
                    });
            }
        }

        public AdvancedViewerViewModel AdvancedViewerViewModel3
        {
            get
            {
                return advancedViewerViewmodel3 ??
                    (advancedViewerViewmodel3 = new AdvancedViewerViewModel
                    {
                        SharingScalingInfo = SharingScalingInfo,
                        IsMaster = false,
                        CreateRegionViewModel = (list, target, type) => imageViewerViewModel.CreateRegionViewModelList(list, target),
                        ShowOriginalImage = () =>
                        {
                            ClearImages();
                            ShowOriginalImage(SelectedObjectDetectSettingViewModel);
                        },
                        ChannelImagePresentationParams = ChannelImagePresentationParams
                    });
            }
        }

        public AdvancedViewerViewModel AdvancedViewerViewModel4
        {
            get
            {
                return advancedViewerViewmodel4 ??
                    (advancedViewerViewmodel4 = new AdvancedViewerViewModel
                    {
                        SharingScalingInfo = SharingScalingInfo,
                        IsMaster = false,
                        CreateRegionViewModel = (list, target, type) => imageViewerViewModel.CreateRegionViewModelList(list, target),
                        ShowOriginalImage = () =>
                        {
                            ClearImages();
                            ShowOriginalImage(SelectedObjectDetectSettingViewModel);
                        },
                        ChannelImagePresentationParams = ChannelImagePresentationParams
                    });
            }
        }

        /// <summary>
        /// The order 1 to 4 defines job numbers and the indexing in UpdateProcessedImage.
        /// Enumerating it creates any viewer not yet built.
        /// </summary>
        public IEnumerable<AdvancedViewerViewModel> AdvancedViewerViewModels
        {
            get
            {
                yield return AdvancedViewerViewModel1;
                yield return AdvancedViewerViewModel2;
                yield return AdvancedViewerViewModel3;
                yield return AdvancedViewerViewModel4;
            }
        }

        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get
            {
                return channelImagePresentationParams;
            }
            set
            {
                channelImagePresentationParams = value;
            }
        }

        public Action SetChannelViewSetting
        {
            get { return setChannelViewSetting; }
            set { setChannelViewSetting = value; }
        }

        public Func<bool> FeatureFilterHistogramViewModelIsShow
        {
            get { return featureFilterHistogramViewModelIsShow; }
            set { featureFilterHistogramViewModelIsShow = value; }
        }

        /// <summary>
        /// The caller's list is emptied and then gets exactly four tuples, one per viewer in order
        /// 1 to 4, whatever the page. The tab index is 0 for Single and BeforeAfter, 1 for Double,
        /// and 2 for Quad or any other value.
        /// </summary>
        public void GetParameterForMLFilterWidow(out int tabIndex, List<Tuple<int, int, int, int, int>> indexTuples)
        {
            indexTuples.Clear();

            //TabIndex
            if (PreviewPage== EPreviewPage.Single || PreviewPage== EPreviewPage.BeforeAfter)
            {
                tabIndex = 0;
            }else if(PreviewPage== EPreviewPage.Double)
            {
                tabIndex = 1;
            }
            else
            {
                tabIndex = 2;
            }
            indexTuples.Add(AdvancedViewerViewModel1.GetIndex());
            indexTuples.Add(AdvancedViewerViewModel2.GetIndex());
            indexTuples.Add(AdvancedViewerViewModel3.GetIndex());
            indexTuples.Add(AdvancedViewerViewModel4.GetIndex());
           
        }

        public void UpdateFeatureFilterImage(MinMax<decimal> range)
        {
            // The range goes to all four viewers, including those hidden on the current page.
            AdvancedViewerViewModel1.UpdateFeatureFilterImage(range);
            AdvancedViewerViewModel2.UpdateFeatureFilterImage(range);
            AdvancedViewerViewModel3.UpdateFeatureFilterImage(range);
            AdvancedViewerViewModel4.UpdateFeatureFilterImage(range);
        }


        /// <summary>
        /// Handler for a zoom in one viewer. The sender must be an AdvancedViewerViewModel, or the
        /// cast throws. Every other viewer is moved by the difference in scale keys. The shared
        /// ScaleXY is then set, and every viewer's scale bar is updated, including the sender's.
        /// </summary>
        private void ImageScale_Changed(ViewerBaseViewModel arg1, double arg2, int arg3, int arg4)
        {
            var orgVm = (AdvancedViewerViewModel)arg1;
            foreach (var ovm in AdvancedViewerViewModels)
            {
                if (ovm != orgVm)
                {
                    // For example, if the sender's ScaleKey is 5 and this viewer's is 3,
                    // SetScaleKey receives 2.
                    ovm.SetScaleKey(orgVm.ScaleKey - ovm.ScaleKey, true);
                }
                // Set inside the loop, so a single zoom raises ScaleChanged four times, and each
                // raise runs every viewer's UpdateScaleBarAction.
                orgVm.SharingScalingInfo.ScaleXY = arg2;
                ovm.UpdateScaleBar(arg3, arg4, arg2);
            }
        }

        public ScalingInfo SharingScalingInfo
        {
            get { return sharingScalingInfo; }
            set { sharingScalingInfo = value; }
        }

        /// <summary>
        /// Created on first use. It can execute only while IsPreviewEnabled is true, and its
        /// parameter is the setting to show. Unlike the property setter, it does not clear the
        /// images first.
        /// </summary>
        public ICommand ShowOriginalImageCommand
        {
            get
            {
                return showOriginalImageCommand ??
                       (showOriginalImageCommand = new RelayCommand<ObjectDetectSettingViewModel>(ShowOriginalImage, ovm=>IsPreviewEnabled));
            }
        }

        /// <summary>
        /// When preview is enabled, SetChannelViewSetting must be set; a null ovm shows nothing.
        /// Viewers that are not visible on the page are cleared.
        /// </summary>
        private void ShowOriginalImage(ObjectDetectSettingViewModel ovm)
        {
            if (!IsPreviewEnabled || ovm == null) return;
            // Runs before any viewer is updated, so each UpdateOriginalImageByChannel call below
            // happens after it.
            SetChannelViewSetting();
            // BeforeAfter loads only viewer 1, the same as Single. A value outside the four cases
            // leaves every viewer untouched.
            switch (PreviewPage)
            {
                case EPreviewPage.Single:
                    AdvancedViewerViewModel1.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel2.ClearImages(true);
                    AdvancedViewerViewModel3.ClearImages(true);
                    AdvancedViewerViewModel4.ClearImages(true);
                    break;
                case EPreviewPage.Double:
                    AdvancedViewerViewModel1.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel2.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel3.ClearImages(true);
                    AdvancedViewerViewModel4.ClearImages(true);
                    break;
                case EPreviewPage.Quad:
                    AdvancedViewerViewModel1.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel2.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel3.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel4.UpdateOriginalImageByChannel(ovm.Channel);
                    break;
                case EPreviewPage.BeforeAfter:
                    AdvancedViewerViewModel1.UpdateOriginalImageByChannel(ovm.Channel);
                    AdvancedViewerViewModel2.ClearImages(true);
                    AdvancedViewerViewModel3.ClearImages(true);
                    AdvancedViewerViewModel4.ClearImages(true);
                    break;
                default:
                    break;
            }

            // Image size is always taken from viewer 1 after loading, and ScalingInfo.minScale is
            // chosen from it.
            SharingScalingInfo.ImageWidth = AdvancedViewerViewModel1.ImageWidth;
            SharingScalingInfo.ImageHeight = AdvancedViewerViewModel1.ImageHeight;
        }

        /// <summary>
        /// As an iterator it runs only when enumerated, so the ObjectName assignments happen when
        /// enumeration starts, not when the method is called. Job numbers match viewer positions,
        /// which UpdateProcessedImage relies on. A page value outside the four cases yields one
        /// null.
        /// </summary>
        public IEnumerable<JobAnalysisOneField> GetJobAnalysisOneFields(
            string objName)
        {
            // Each job copies the viewer's current T and field index and the ID of its selected
            // well, so SelectWell must be non-null for every viewer on the page.
            Func<int, AdvancedViewerViewModel, JobAnalysisOneField> gen = (n, vm) => new JobAnalysisOneField
            {
                JobNumber = n,
                objName = objName,
                TIndex = vm.TIndex,
                WellNumber = vm.SelectWell.WellID,
                FieldIndex = vm.FIndex,
            };
            // The name is set on all four viewers, even those not on the current page.
            AdvancedViewerViewModel1.ObjectName = objName;
            AdvancedViewerViewModel2.ObjectName = objName;
            AdvancedViewerViewModel3.ObjectName = objName;
            AdvancedViewerViewModel4.ObjectName = objName;

            switch (PreviewPage)
            {
                case EPreviewPage.Single:
                    yield return gen(1, AdvancedViewerViewModel1);
                    break;
                case EPreviewPage.Double:
                    yield return gen(1, AdvancedViewerViewModel1);
                    yield return gen(2, AdvancedViewerViewModel2);
                    break;
                case EPreviewPage.Quad:
                    yield return gen(1, AdvancedViewerViewModel1);
                    yield return gen(2, AdvancedViewerViewModel2);
                    yield return gen(3, AdvancedViewerViewModel3);
                    yield return gen(4, AdvancedViewerViewModel4);
                    break;
                case EPreviewPage.BeforeAfter:
                    yield return gen(1, AdvancedViewerViewModel1);
                    break;
                default:
                    yield return null;
                    break;
            }
        }

        /// <summary>
        /// jobNo is 1-based: 2 selects advs[1], which is viewer 2. Only 1 to 4 are in range; any
        /// other number throws IndexOutOfRangeException.
        /// </summary>
        public void UpdateProcessedImage(int jobNo, MethodPreviewCallbackInfo inf)
        {
            var advs = AdvancedViewerViewModels.ToArray();
            advs[jobNo - 1].UpdateProcessedImage(inf);
        }

        public void ClearImages()
        {
            // Both shared min/max values are reset to null before each viewer is cleared.
            SharingScalingInfo.OriginalMinMax = null;
            SharingScalingInfo.FloatMinMax = null;
            foreach (AdvancedViewerViewModel ovm in AdvancedViewerViewModels)
            {
                ovm.ClearImages(true);
            }
        }

        /// <summary>
        /// Uses the same page-to-viewer mapping as ShowOriginalImage, so only visible viewers are
        /// refreshed, and it does nothing while the preview is disabled.
        /// </summary>
        public void UpdateImageByContrastChange()
        {
            if (!IsPreviewEnabled) return;
            switch (PreviewPage)
            {
                case EPreviewPage.Single:
                    AdvancedViewerViewModel1.UpdateImageByContrastChange(false);
                    break;
                case EPreviewPage.Double:
                    AdvancedViewerViewModel1.UpdateImageByContrastChange(false);
                    AdvancedViewerViewModel2.UpdateImageByContrastChange(false);
                    break;
                case EPreviewPage.Quad:
                    AdvancedViewerViewModel1.UpdateImageByContrastChange(false);
                    AdvancedViewerViewModel2.UpdateImageByContrastChange(false);
                    AdvancedViewerViewModel3.UpdateImageByContrastChange(false);
                    AdvancedViewerViewModel4.UpdateImageByContrastChange(false);
                    break;
                case EPreviewPage.BeforeAfter:
                    AdvancedViewerViewModel1.UpdateImageByContrastChange(false);
                    break;
                default:
                    break;
            }
        }


        private bool disposedValue;
        /// <summary>
        /// The ScaleChanged handlers are removed only on the first call with disposing true. The
        /// ImageScale_Changed removal sits outside that guard and runs on every call; removing a
        /// handler that is not attached has no effect.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.SharingScalingInfo.ScaleChanged -= this.AdvancedViewerViewModel1.UpdateScaleBarAction;
                    this.SharingScalingInfo.ScaleChanged -= this.AdvancedViewerViewModel2.UpdateScaleBarAction;
                    this.SharingScalingInfo.ScaleChanged -= this.AdvancedViewerViewModel3.UpdateScaleBarAction;
                    this.SharingScalingInfo.ScaleChanged -= this.AdvancedViewerViewModel4.UpdateScaleBarAction;
                }

                disposedValue = true;
            }
            foreach (var ovm in this.AdvancedViewerViewModels)
            {
                ovm.ImageScale_Changed -= ImageScale_Changed;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
    /// <summary>
    /// Zoom and image state shared by all four viewers: current scale, zoom limits, image size, the
    /// min/max pairs and a scale-change event.
    /// </summary>
    public class ScalingInfo : ViewModelBase
    {
        /// <summary>
        /// Every new instance starts at half scale.
        /// </summary>
        private double scaleXY = 0.5;//initial scale

        private double scalingRatio;
        private int imageWidth;
        private int imageHeight;
        private Tuple<int, int> originalMinMax = null;
        private Tuple<float, float> floatMinMax = null;
        /// <summary>
        /// return scale based on X/Y(no unit)
        /// </summary>
        public double ScaleXY
        {
            get { return scaleXY; }

            // Raises the notification and ScaleChanged on every assignment, even when the value is
            // unchanged.
            set
            {
                scaleXY = value;
                RaisePropertyChanged("ScaleXY");
                ScaleChanged();
            }
        }

        /// <summary>
        /// Returns 0.01 only when both sides are at least 5000 pixels, for example 6000×6000. An
        /// image of 6000×4000 gets 0.1.
        /// </summary>
        public double minScale
        {
            get
            {
                if (imageWidth >= 5000 && imageHeight >= 5000)
                {
                    return 0.01;
                }
                else
                {
                    return 0.1;
                }
            }
        }

        /// <summary>
        /// The upper zoom limit is fixed, whatever the image size.
        /// </summary>
        public double maxScale => 32.0;

        public double ScalingRatio
        {
            get { return scalingRatio; }

            set
            {
                scalingRatio = value;
                RaisePropertyChanged("ScalingRatio");
            }
        }

        public int ImageWidth { get => imageWidth; set => imageWidth = value; }
        public int ImageHeight { get => imageHeight; set => imageHeight = value; }

        /// <summary>
        /// Null until set. ClearImages in the pane resets both pairs to null.
        /// </summary>
        public Tuple<int, int> OriginalMinMax { get => originalMinMax; set => originalMinMax = value; }

        public Tuple<float, float> FloatMinMax { get => floatMinMax; set => floatMinMax = value; }

        /// <summary>
        /// Starts with an empty handler, so the unconditional ScaleChanged() call in the ScaleXY
        /// setter works even when no viewer is subscribed.
        /// </summary>
        public event Action ScaleChanged = () => { };
    }

    /// <summary>
    /// One job per visible viewer. JobNumber is the viewer's 1-based position, and
    /// UpdateProcessedImage uses it to route the result back.
    /// </summary>
    public class JobAnalysisOneField
    {
        public int JobNumber { get; set; }
        public int TIndex { get; set; }
        public int WellNumber { get; set; }
        public int FieldIndex { get; set; }

        public string objName { get; set; }
    }
}
