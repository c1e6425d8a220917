/*
 * A WPF view model that shows one channel's single Z slice next to its Z projection (average,
 * minimum, maximum or EDF) for one well, field and time point, and gives each of the two images
 * its own manual or automatic contrast. Initialize clamps the Z range, copies the projection
 * parameter, and builds one channel setting for each SourceImageViewModel before the first render.
 * UpdateImage_Main loads pixel data into the two images, and the contrast methods then work out
 * display ranges and draw them. A reset event stops image loading while a contrast pass runs. The
 * isUpdateContrast flag keeps the contrast setters from starting a nested pass when they are
 * assigned inside one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DataProvider;
using Welbetor.LS.PFAnalysis.ImageUtility;
using System.Windows;
using CommonUtility.Common;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.Region;
using Size = System.Windows.Size;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.PFException;
using Welbetor.LS.PFControlLibrary.Log;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ProjectionParameterViewModel : AbstractProjectionParameterViewModel
    {
        public ProjectionParameterViewModel()
            : base()
        {

        }

        /// <summary>
        /// Starts with all four projection types that the selector offers.
        /// </summary>
        private List<ProjectionType> projectionList = new List<ProjectionType>(){
            ProjectionType.AveIP, ProjectionType.MinIP, ProjectionType.MaxIP, ProjectionType.EDF};
        public List<ProjectionType> ProjectionList
        {
            get { return projectionList; }
            set
            {
                projectionList = value;
                RaisePropertyChanged(() => ProjectionList);
            }
        }
        public override ProjectionType ProjectionType
        {
            get
            {
                return base.ProjectionType;
            }
            // The new type is copied onto every channel of the projection image so that its next
            // render uses it. Only the projection image is refreshed, because the source slice
            // does not depend on the projection type.
            set
            {
                base.ProjectionType = value;
                // ChSetting is still null until InitializePreviweItems has run, so setting the
                // type before Initialize only stores it.
                if (projectionImage.ChSetting != null)
                {
                    foreach (Channel ch in projectionImage.ChSetting)
                    {
                        ch.ZProjection = value;
                    }
                }
                UpdateImage(false, false, true);
            }
        }

        private SourceImageViewModel sourceImage = new SourceImageViewModel();
        public SourceImageViewModel SourceImage
        {
            get { return sourceImage; }
            set { sourceImage = value; RaisePropertyChanged(() => SourceImage); }
        }
        private bool sourceAutoContrast = true;
        public bool SourceAutoContrast
        {
            get { return sourceAutoContrast; }
            set
            {
                sourceAutoContrast = value;
                RaisePropertyChanged(() => SourceAutoContrast);
                // While auto contrast is on and the source image has data, this recomputes the
                // range and overwrites any value typed into Min or Max.
                UpdateContrastSourceImage(sourceAutoContrast, true);
            }
        }
        private int sourceContrastMin = 0;
        public int SourceContrastMin
        {
            get { return sourceContrastMin; }
            set
            {
                sourceContrastMin = value; RaisePropertyChanged(() => SourceContrastMin);
                UpdateContrastSourceImage(sourceAutoContrast, true);
            }
        }
        private int sourceContrastMax = 10000;
        public int SourceContrastMax
        {
            get { return sourceContrastMax; }
            set
            {
                sourceContrastMax = value;
                RaisePropertyChanged(() => SourceContrastMax);
                UpdateContrastSourceImage(sourceAutoContrast, true);
            }
        }

        private SourceImageViewModel projectionImage = new SourceImageViewModel();
        public SourceImageViewModel ProjectionImage
        {
            get { return projectionImage; }
            set { projectionImage = value; RaisePropertyChanged(() => ProjectionImage); }
        }
        private bool projectionAutoContrast = true;
        public bool ProjectionAutoContrast
        {
            get { return projectionAutoContrast; }
            set
            {
                projectionAutoContrast = value;
                RaisePropertyChanged(() => ProjectionAutoContrast);
                UpdateContrastProjectionImage(projectionAutoContrast);
            }
        }
        private int projectionContrastMin = 0;
        public int ProjectionContrastMin
        {
            get { return projectionContrastMin; }
            set
            {
                projectionContrastMin = value; RaisePropertyChanged(() => ProjectionContrastMin);
                UpdateContrastProjectionImage(projectionAutoContrast);
            }
        }
        private int projectionContrastMax = 10000;
        public int ProjectionContrastMax
        {
            get { return projectionContrastMax; }
            set
            {
                projectionContrastMax = value;
                RaisePropertyChanged(() => ProjectionContrastMax);
                UpdateContrastProjectionImage(projectionAutoContrast);
            }
        }

        public void Initialize(ProjectionType projectionType, IProjectionParameter parameter,
            AnalysisZStack zrange, int minZ, int maxZ, Welbetor.LS.PFData.MetaData.Channel metaCh, ChannelSetting chSetting)
        {
            // The caller's IsUpdateImage value is kept, and the flag is cleared while the setters
            // below run. It is restored afterwards so that the setup ends with at most one full
            // update.
            var isUpdateImage = IsUpdateImage;
            IsUpdateImage = false;
            ProjectionType = projectionType;
            // The parameter is cloned, so changes made in this window do not reach the caller's
            // object.
            Source = parameter.Clone() as IProjectionParameter;

            // The range is cloned and clamped to the available slices. For example, a range of
            // 0..20 with minZ 1 and maxZ 10 becomes 1..10, and the caller's range is left
            // unchanged.
            var tempZRage = zrange.Clone() as AnalysisZStack;
            if (tempZRage.ZStackRange.Min < minZ)
            {
                tempZRage.ZStackRange.Min = minZ;
            }
            if (tempZRage.ZStackRange.Max > maxZ)
            {
                tempZRage.ZStackRange.Max = maxZ;
            }
            ZRange = tempZRage;

            //初期Zインデックス
            ZIndex = minZ;

            MinZ = minZ;
            MaxZ = maxZ;

            InitializePreviweItems(metaCh, projectionType, chSetting);

            IsUpdateImage = isUpdateImage;
            if (IsUpdateImage)
            {
                // Contrast is forced to auto on this first render, so both images start from
                // ranges computed from their own data.
                UpdateImage(true, true, true, true);
            }
        }

        private void InitializePreviweItems(Welbetor.LS.PFData.MetaData.Channel metaCh, ProjectionType projectionType, ChannelSetting chSetting)
        {
            SetMeasurementBlock(chSetting);

            if (this.Block != null)
            {
                ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(WindowItemProvider.ViewMeasurement.Source.SampleContainer, this.Block.WellList);
                // If the block has no wells, SelectWell stays null.
                SelectWell = this.Block.WellList.Count > 0 ? this.Block.WellList.First() : null;
            }

            Ch = metaCh;
            //UI項目作成
            ChannelSetting fChSetting = new ChannelSetting()
            {
                ZTarget = (ZTargetEnum.ThreeD),
                FTarget = chSetting.FTarget,
                TTarget = chSetting.TTarget
            };
            fChSetting.Add(new Channel { Number = 1, ReferenceChannel = metaCh.Index });

            sourceImage.ChSetting = fChSetting;

            ChannelSetting tChSetting = new ChannelSetting()
            {
                ZTarget = (ZTargetEnum.ThreeD),
                FTarget = chSetting.FTarget,
                TTarget = chSetting.TTarget
            };
            // The projection channel carries the projection type, the clamped Z range and the
            // cloned parameter under the Z target, which are the inputs its projection render
            // reads.
            Channel tempChannel = new Channel { Number = 1, ReferenceChannel = metaCh.Index, ZProjection = projectionType, AnalysisZStack = ZRange };
            tempChannel.ProjectionParameterDic.Add(ParameterTarget.Z, Source);
            tChSetting.Add(tempChannel);

            projectionImage.ChSetting = tChSetting;

            // Field and Z selections made in these child view models call back into ChangeField
            // and ChangeZ.
            FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement,
                SelectWell, null, FIndex, FieldMapViewModel.EMode.Single, ChangeField);

            ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement,
                ZTargetEnum.ThreeD, null, ZIndex, ZIndexSelecterViewModel.EMode.Single,
                ChangeZ);
        }

        #region イメージ生成関係

        protected override void UpdateImage_Main(bool doTopImage, bool doBottomImage, bool doProjectionImage, bool forceAutoContrast = false)
        {
            // This waits until any contrast pass in progress has called Set, so pixel data is not
            // replaced while a range is being computed or drawn.
            changeContrastResetEvent.WaitOne();

            // While this is true, the mouse readout shows dashes instead of reading half-loaded
            // images.
            DoUpdatingImage = true;

            // Both the top and bottom flags must be set to reload the source slice. A non-null
            // preParameter skips the reload only when its entries 0 and 1 are both true. Entry 2
            // controls the projection in the same way.
            var doSourceImage = doTopImage && doBottomImage && (preParameter == null || !preParameter[0] || !preParameter[1]);
            // isStop is checked again before each step, so a stop request ends the remaining work
            // partway through.
            if (!isStop && doSourceImage)
            {
                sourceImage.UpdateImage(WindowItemProvider.ViewMeasurement, Block, SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex, ZIndex);
            }
            if (doProjectionImage && !isStop)
            {
                if (preParameter == null || !preParameter[2])
                {
                    projectionImage.UpdateImage(WindowItemProvider.ViewMeasurement, Block, SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex, ZIndex);
                }
            }
            if (!isStop)
            {
                var isAuto = forceAutoContrast || sourceAutoContrast;
                // The source contrast step runs even when the slice was not reloaded, but it only
                // redraws when doSourceImage is true.
                UpdateContrastSourceImage(isAuto, doSourceImage);

            }
            if (doProjectionImage && !isStop)
            {
                if (preParameter == null || !preParameter[2])
                {
                    UpdateContrastProjectionImage(forceAutoContrast || projectionAutoContrast);
                }
            }
            DoUpdatingImage = false;
        }
        /// <summary>
        /// Works out the source display range, then draws it if asked. If a nested call arrives
        /// while isUpdateContrast is false, it returns before touching the reset event.
        /// </summary>
        private void UpdateContrastSourceImage(bool isAuto, bool doSourceImage)
        {
            if (isUpdateContrast == false)
                return;
            var projectionExists = sourceImage.ViewImageSourceList != null && sourceImage.ViewImageSourceList.Count != 0;
            // Reset blocks UpdateImage_Main until Set runs at the end of this pass.
            changeContrastResetEvent.Reset();
            if (isAuto && projectionExists)
            {
                // GetAutoContrastValue returns a pair: index 0 is the minimum and index 1 is the
                // maximum.
                var contrast = GetAutoContrastValue(sourceImage);
                // Clearing the flag makes the two setters below only store their values and raise
                // change notifications, instead of starting this method again.
                isUpdateContrast = false;
                SourceContrastMin = contrast[0];
                SourceContrastMax = contrast[1];
                isUpdateContrast = true;
            }
            if (doSourceImage)
            {
                sourceImage.UpdateRBGImage(SourceContrastMin, SourceContrastMax, System.Windows.Media.Colors.White);
            }

            changeContrastResetEvent.Set();
        }
        /// <summary>
        /// Works the same way as the source version, except that the projection image is redrawn
        /// every time, with either the auto range or the manual range.
        /// </summary>
        private void UpdateContrastProjectionImage(bool isAuto)
        {
            if (isUpdateContrast == false)
                return;
            var projectionExists = projectionImage.ViewImageSourceList != null && projectionImage.ViewImageSourceList.Count != 0;
            changeContrastResetEvent.Reset();
            if (isAuto && projectionExists)
            {
                var contrast = GetAutoContrastValue(projectionImage);
                isUpdateContrast = false;
                ProjectionContrastMin = contrast[0];
                ProjectionContrastMax = contrast[1];
                isUpdateContrast = true;
            }
            projectionImage.UpdateRBGImage(ProjectionContrastMin, ProjectionContrastMax, System.Windows.Media.Colors.White);
            changeContrastResetEvent.Set();
        }
        #endregion
        public override void UpdateMouseLocationInfo(int x, int y)
        {
            // Bounds are checked against the source image when it exists, and against the
            // projection image otherwise. With a width of 512, x must be between 0 and 511.
            var image = sourceImage.ViewImage != null ? sourceImage.ViewImage : projectionImage.ViewImage;
            if(!DoUpdatingImage && image != null &&
                x > -1 && x < image.PixelWidth &&
                y > -1 && y < image.PixelHeight)
            {
                try
                {
                    LocationStr = x + ", " + y;
                    var intensitySb = new StringBuilder();
                    var val = sourceImage.GetImageValue(x, y);
                    // The "0" format rounds to a whole number. A null value means there is no
                    // pixel there and shows as ---.
                    intensitySb.Append(@"Source:" + (val.HasValue ? val.Value.ToString("0") : "---") + @", ");
                    val = projectionImage.GetImageValue(x, y);
                    intensitySb.Append(ProjectionType + @":" + (val.HasValue ? val.Value.ToString("0") : "---"));
                    IntensityStr = intensitySb.ToString(0, intensitySb.Length);
                }
                catch (Exception)
                {
                    LocationStr = "---, ---";
                    IntensityStr = "---";
                }

            }
            else
            {
                LocationStr = "---, ---";
                IntensityStr = "---";
            }
        }
        /// <summary>
        /// The field map and Z selector are brought in line with the new location first, then the
        /// images are redrawn according to the kind of change.
        /// </summary>
        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            if (type == ImageLocationControl.OperationType.Init || type == ImageLocationControl.OperationType.Well)
            {
                FieldMapViewModel.UpdateSelectWell(well, null, FIndex);
            }
            if (type == ImageLocationControl.OperationType.Field)
            {
                FieldMapViewModel.SelectField(FIndex);
            }
            if (type == ImageLocationControl.OperationType.Z)
            {
                ZIndexSelecterViewModel.SelectZ(ZIndex);
            }
            switch (type)
            {
                case ImageLocationControl.OperationType.Init:
                    // Init only syncs the selectors. The render for it comes from Initialize.
                    break;
                case ImageLocationControl.OperationType.Z:
                    // A Z change redraws only the source slice and leaves the projection image as
                    // it is.
                    UpdateImage(true, true, false);
                    break;
                default:
                    // Well, field and other changes redraw both images.
                    UpdateImage(true, true, true);
                break;
            }            
        }

        public override void Dispose_Main()
        {
            // Base cleanup runs first, then the two image view models this class created are
            // disposed.
            base.Dispose_Main();
            sourceImage.Dispose();
            projectionImage.Dispose();
        }
    }
}
