/*
 * Exports report images for every selected well, field, time point and Z position, in the form
 * chosen by ReportImageSavingFormat: JPG or PNG composites with region overlays and text
 * annotations, 16-bit grayscale TIFFs for each checked channel, or 8-bit palette PNGs for each
 * link entry in OutputLinkInfoList. Output records the current software status and switches it to
 * Reporting. It builds a progress window plus one grid, viewer and region view model that are
 * reused for every frame, then runs ProgressWork inside the progress dialog. ProgressWork hands
 * off to one of the three worker methods, and any step that touches WPF objects is sent to the UI
 * dispatcher with Dispatcher.Invoke. Each worker returns null when it finishes, or the exception
 * message when one is thrown. Output then shows that message, disposes the shared controls,
 * refreshes the report folder and restores the saved status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows

{
    /// <summary>
    /// Making report(multi photo) view model.
    /// </summary>
    public class ReportMultiSnapViewModel : ReportMultiItemViewModel
    {
        #region [private field]

        /// <summary>
        /// image saving format
        /// </summary>
        private EReportImageSavingFormat imageSavingFormat;

        /// <summary>
        /// scalebar visibility
        /// </summary>
        private Visibility scalebarVisibility;

        /// <summary>
        /// channel visibility
        /// </summary>
        private Visibility channelVisibility = Visibility.Collapsed;

        /// <summary>
        /// region setting visibility
        /// </summary>
        private Visibility regionSettingVisibility = Visibility.Collapsed;

        #endregion [private field]

        /// <summary>
        /// RGB Image or Raw-Data
        /// </summary>
        public EReportImageSavingFormat ReportImageSavingFormat
        {
            get
            {
                return this.imageSavingFormat;
            }

            set
            {
                // The three visibilities below are recomputed on every assignment, so the panels
                // in the settings view follow the chosen format without any further calls.
                this.imageSavingFormat = value;
                this.RaisePropertyChanged("ReportImageSavingFormat");
                // The channel picker is shown only for RAW, because only the raw export writes one
                // file per checked channel.
                this.ChannelVisibility = this.ReportImageSavingFormat == EReportImageSavingFormat.RAW ? Visibility.Visible : Visibility.Collapsed;
                // The region settings are shown only for Region, the format that writes link-tree
                // masks.
                this.RegionSettingVisibility = this.ReportImageSavingFormat == EReportImageSavingFormat.Region ? Visibility.Visible : Visibility.Collapsed;
                // The scale bar option is left for the rendered formats only. For example, JPG
                // gives Channel Collapsed, Region Collapsed and Scalebar Visible, while RAW gives
                // Channel Visible and both others Collapsed.
                this.ScalebarVisibility = this.ReportImageSavingFormat != EReportImageSavingFormat.RAW && this.ReportImageSavingFormat != EReportImageSavingFormat.Region ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// scalebar visibility
        /// </summary>
        public Visibility ScalebarVisibility
        {
            get
            {
                return this.scalebarVisibility;
            }

            set
            {
                this.scalebarVisibility = value;
                this.RaisePropertyChanged("ScalebarVisibility");
            }
        }

        /// <summary>
        /// channnel visibility
        /// </summary>
        public Visibility ChannelVisibility
        {
            get
            {
                return this.channelVisibility;
            }

            set
            {
                this.channelVisibility = value;
                this.RaisePropertyChanged("ChannelVisibility");
            }
        }

        /// <summary>
        /// region setting control visibility
        /// </summary>
        public Visibility RegionSettingVisibility
        {
            get
            {
                return this.regionSettingVisibility;
            }

            set
            {
                this.regionSettingVisibility = value;
                this.RaisePropertyChanged("RegionSettingVisibility");
            }
        }

        /// <summary>
        /// make pictures
        /// </summary>
        public override void Output()
        {
            // The previous status is kept so that it can be put back once the dialog closes,
            // whatever the outcome.
            SoftwareStatus status = this.StatusProvider.Status;
            this.StatusProvider.Status = SoftwareStatus.Reporting;
            // The progress window owns the dialog loop, and the worker polls it for cancellation
            // and progress updates.
            WaitProgressWindow progressWindow = new WaitProgressWindow(true, false)
            {
                Owner = Application.Current.MainWindow,
                Title = "Output Picture",
                Message = "Output now. Please wait.",
                Width = 250
            };

            var viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            var regionDB = this.WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;

            // The grid and viewer are never placed in a window. They serve only as an off-screen
            // visual tree that the snapshot export lays out and renders once per frame.
            Grid grid = new Grid();
            ImageViewControlWithRegion viewer = new ImageViewControlWithRegion();

            viewer.regionViewControl.ForceUpdateControl = true;
            RegionControlViewModel regionControlViewModel = new RegionControlViewModel();

            // makeing START
            object result = progressWindow.ShowDialog(this.ProgressWork, new object[] { progressWindow, grid, viewer, regionControlViewModel });

            // The worker methods return null on success or an exception message string on failure,
            // so a non-null result means the export stopped early. Files written before the
            // failure stay on disk.
            if (result != null)
            {
                MessageBox.Show(ViewModelBase.GetTargetWindow(this), result.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
            // The viewer and region view model are shared by every frame of the run, so they are
            // disposed only after the whole dialog has finished.
            viewer?.Dispose();
            regionControlViewModel?.Dispose();

            // This runs after every output, whether it succeeded, failed or was cancelled, so any
            // files written so far are picked up.
            this.WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
            this.StatusProvider.Status = status;
        }

        /// <summary>
        /// Creat file name
        /// </summary>
        /// <param name="well">well point</param>
        /// <param name="field">field number</param>
        /// <param name="time">time number</param>
        /// <param name="z">z number</param>
        /// <returns>file name</returns>
        private string createFileName(PointInt well, int field, int time, int z)
        {
            // The well name is built with "_" as its separator here, while the failure logs build
            // it with ".".
            string wellCaption = WellNameConvertor.ColRowToWellName(well.X, well.Y, this.ContainerViewModel.WellCaptionMode, "_");
            // Each number is padded to at least four digits. For example, field 3, time 12 and z 0
            // give the caption followed by "_F0003_T0012_Z0000". A value such as 12345 is written
            // in full.
            return wellCaption + "_F" + field.ToString("0000") + "_T" + time.ToString("0000") + "_Z" + z.ToString("0000");
        }

        #region ProgressWork

        /// <summary>
        /// task controller
        /// </summary>
        /// <param name="param">parameter</param>
        /// <returns>result</returns>
        private object ProgressWork(object[] param)
        {
            // The param array must keep the order built in Output: progress window, grid, viewer,
            // region view model. The "as" casts yield null if an element has a different type. Any
            // format other than JPG, PNG or RAW goes to the region export.
            if (this.ReportImageSavingFormat == EReportImageSavingFormat.JPG ||
                this.ReportImageSavingFormat == EReportImageSavingFormat.PNG)
            {
                return this.ProgressWorkSnapShot(
                    param[0] as WaitProgressWindow,
                    param[1] as Grid,
                    param[2] as ImageViewControlWithRegion,
                    param[3] as RegionControlViewModel);
            }
            else if (this.ReportImageSavingFormat == EReportImageSavingFormat.RAW)
            {
                return this.ProgressWorkRowData(param[0] as WaitProgressWindow);
            }
            else
            {
                return this.ProgressRegionData(param[0] as WaitProgressWindow);
            }
        }
        #endregion [ProgressWork]

        #region SnapShot

        /// <summary>
        /// work for snap shot
        /// </summary>
        /// <param name="progressWindow">progress window</param>
        /// <param name="grid">grid</param>
        /// <param name="imageViewControlWithRegion">control with region</param>
        /// <param name="regionControlViewModel">region view model</param>
        /// <returns>result</returns>
        private object ProgressWorkSnapShot(WaitProgressWindow progressWindow, Grid grid, ImageViewControlWithRegion imageViewControlWithRegion, RegionControlViewModel regionControlViewModel)
        {
            try
            {
                // For snapshots the folder and file name are joined by plain string concatenation
                // at the save step. The raw and region exports use Path.Combine instead.
                string path = this.GetOutputFolder();
                // EReportImageSavingFormat is mapped onto the encoder format used by
                // BitmapEncoderUtil, and anything other than JPG becomes PNG.
                EImageSavingFormat imageSavingFormat = this.ReportImageSavingFormat == EReportImageSavingFormat.JPG ? EImageSavingFormat.JPG : EImageSavingFormat.PNG;
                string extension = imageSavingFormat == EImageSavingFormat.JPG ? ".jpg" : ".png";
                // The number of progress steps is one per rendered frame. For example, 10
                // well-field pairs with 3 time points and 5 Z slices give 150 steps.
                int total = this.WellFieldCount * this.TimeList.Count * this.ZStackList.Count;

                AnalysisViewSetting viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
                ChannelSetting ch = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
                RegionDB regionDB = this.WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;
                PFData.MetaData.MeasurementBlock measurementBlock = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // The first channel of the measurement block supplies the image size used for the
                // annotation controls. If the list is empty, First throws, and the catch below
                // turns that into the returned message.
                var metaCh = this.WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList.First();

                // minBinning
                var minBinniong = MeasurementDataProvider.GetMinimumBinning(measurementBlock);

                // readResult pixelSize
                double pxSize = MeasurementDataProvider.GetPixelSize(measurementBlock, this.WindowItemProvider.EditProtocol.Source.ChannelSetting);

                // last image
                int width = this.ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Width;
                int height = this.ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Height;
                // The longer side of the image is passed to the scale bar, timestamp and Z text
                // factories. For example, 2048 by 1536 gives 2048.
                int maxSize = width > height ? width : height;

                // The bitmap is declared outside the loop so that the dispatcher lambda can assign
                // it and the save step after the Invoke call can read it.
                RenderTargetBitmap renderTargetBitmap = null;
                // The counter starts at 1 and moves forward for every frame, including frames
                // skipped because their image failed. This keeps the progress position in step
                // with the loop.
                int count = 1;

                // XY Order
                foreach (PointInt well in this.WellList)
                {
                    // Field Order
                    foreach (int field in this.GetFieldList(well))
                    {
                        // Time Order
                        foreach (int time in this.TimeList)
                        {
                            // minimum time span
                            TimeSpan? min = MeasurementDataProvider.GetMinTimeSpan(this.WindowItemProvider.ViewMeasurement.MeasurementBlock, ch, well.X, well.Y, field, time);
                            // The lowest channel number in the setting is the fallback source for
                            // the timestamp when no minimum time span is found.
                            var minCh = ch.Min(item => item.Number);

                            // Z Stack Order
                            foreach (int z in this.ZStackList)
                            {
                                // The break leaves only the Z loop. The outer loops keep going,
                                // but each later time point hits the pending flag at its first Z
                                // and writes nothing more.
                                if (progressWindow.GetBackgroundWorkerCancellationPending())
                                {
                                    break;
                                }

                                // Progress is reported before the image is read, so a frame that
                                // then fails still shows as reached.
                                this.SetProgressCount(progressWindow, total, count);

                                Dictionary<int, ImageData> imageDic = this.WindowItemProvider.ViewMeasurement.GetImageDic(well.X, well.Y, field, time, z, ch);

                                // read first
                                BitmapSource outputImage = this.GetRBGImage(imageDic);

                                // When no RGB image can be built, the frame is logged with its
                                // well, field, time and Z, and then skipped, so one bad frame does
                                // not stop the export.
                                if (outputImage == null)
                                {
                                    string wellName = WellNameConvertor.ColRowToWellName(well.X, well.Y, this.ContainerViewModel.WellCaptionMode, ".");
                                    ILogObject log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CreateImage_Failure, null);
                                    ((OperationLog)log).Information += " " + wellName + " Field:" + field + " Time:" + time + " Z:" + z;
                                    Logger.Write(this, log);

                                    count++;
                                    continue;
                                }

                                // The per-channel image data is released once it has been merged
                                // into outputImage, before the UI-thread rendering starts.
                                MeasurementDataProvider.DisposeImageDic(imageDic);

                                // UI Thread Process
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The same viewer control is added back every frame, so the
                                    // grid is cleared first; a WPF element can have only one
                                    // parent at a time.
                                    grid.Children.Clear();

                                    // The output size is the image size times Scale. For example,
                                    // a 2048 by 2048 image at Scale 0.5 renders at 1024 by 1024.
                                    double gridwidth = outputImage.Width * this.Scale;
                                    double gridheight = outputImage.Height * this.Scale;

                                    grid.Width = gridwidth;
                                    grid.Height = gridheight;
                                    imageViewControlWithRegion.ImageSource = outputImage;
                                    imageViewControlWithRegion.ImageScale = this.Scale;

                                    // Regions are drawn only when the analysis data holds a region
                                    // database. Otherwise the viewer shows the plain image.
                                    if (regionDB != null)
                                    {
                                        // A new region source is filled with the regions, link
                                        // trees, gate trees and tracking objects stored for this
                                        // exact well, field, time and Z.
                                        RegionSourceViewModel regionSource = new RegionSourceViewModel();

                                        regionSource.Column = well.X;
                                        regionSource.Row = well.Y;
                                        regionSource.TimePoint = time;
                                        regionSource.ZIndex = z;

                                        regionSource.YRegionsDic = regionDB.GetYRegions(well.X, well.Y, field, time, z);
                                        regionSource.LinkTreesDic = regionDB.GetLinkTrees(well.X, well.Y, field, time, z);
                                        regionSource.GateTreeDic = regionDB.GetGateTreeDic(well.X, well.Y, field, time, z);
                                        regionSource.TrackingObjectsDic = regionDB.GetTrackingObjectsDic(well.X, well.Y, field, time, z);

                                        // The shared region view model works out the region scale
                                        // and size for this image's pixel dimensions, and its
                                        // results are copied onto the viewer below.
                                        regionControlViewModel.UpdateRegionSource(regionSource, viewSetting, (int)outputImage.Width, (int)outputImage.Height, z, time);

                                        // The region scales are truncated to whole numbers by the
                                        // int cast.
                                        imageViewControlWithRegion.RegionScaleWidth = (int)regionControlViewModel.WidthScale;
                                        imageViewControlWithRegion.RegionScaleHeight = (int)regionControlViewModel.HeightScale;
                                        imageViewControlWithRegion.RegionWidth = regionControlViewModel.Width;
                                        imageViewControlWithRegion.RegionHeight = regionControlViewModel.Height;
                                        imageViewControlWithRegion.Regions = regionControlViewModel.Regions;

                                        imageViewControlWithRegion.ShowObjectID = regionControlViewModel.ShowObjectID;
                                        imageViewControlWithRegion.ShowHighlightObjectID = regionControlViewModel.ShowHighlightObjectID;
                                    }

                                    grid.Children.Add(imageViewControlWithRegion);

                                    // There is one vertical stack panel for each corner of the
                                    // image. Each Output helper receives all four, so its control
                                    // can be placed in the corner the settings choose.
                                    StackPanel lt = new StackPanel();
                                    StackPanel rt = new StackPanel();
                                    StackPanel lb = new StackPanel();
                                    StackPanel rb = new StackPanel();

                                    lt.Orientation = Orientation.Vertical;
                                    lt.HorizontalAlignment = HorizontalAlignment.Left;
                                    lt.VerticalAlignment = VerticalAlignment.Top;

                                    rt.Orientation = Orientation.Vertical;
                                    rt.HorizontalAlignment = HorizontalAlignment.Right;
                                    rt.VerticalAlignment = VerticalAlignment.Top;

                                    lb.Orientation = Orientation.Vertical;
                                    lb.HorizontalAlignment = HorizontalAlignment.Left;
                                    lb.VerticalAlignment = VerticalAlignment.Bottom;

                                    rb.Orientation = Orientation.Vertical;
                                    rb.HorizontalAlignment = HorizontalAlignment.Right;
                                    rb.VerticalAlignment = VerticalAlignment.Bottom;

                                    // The scale bar is sized from the minimum binning and the
                                    // pixel size read before the loops, together with the longer
                                    // image side.
                                    if (this.IsScalebar)
                                    {
                                        ScaleBarControlView scalebarcontrol = this.CreateScaleBarControl(metaCh, minBinniong, pxSize, maxSize);
                                        this.OutputScaleBar(scalebarcontrol, lt, rt, lb, rb);
                                    }

                                    // Timestamp Control
                                    if (this.IsTimestamp)
                                    {
                                        // The minimum time span across the channels is preferred.
                                        // If it is null, the time span stored with the
                                        // lowest-numbered channel's image is used, and when
                                        // neither exists no timestamp is drawn.
                                        var time_span = min.HasValue ? min.Value : imageDic[minCh].Info.TimeSpan;
                                        if (time_span.HasValue)
                                        {
                                            TimeStampControlView timestampControl = this.CreateTimeStampControl(time_span.Value, metaCh, maxSize);
                                            this.OutputTimestamp(timestampControl, lt, rt, lb, rb);
                                        }
                                    }

                                    if (this.IsZInclude)
                                    {
                                        // The physical Z position is looked up for this frame and
                                        // shown next to the Z index.
                                        double zposition = MeasurementDataProvider.GetZPosition(this.WindowItemProvider.ViewMeasurement.MeasurementBlock, ch, well.X, well.Y, field, time, z);

                                        ViewerTextBoxControlView textBoxControl = this.CreateTextBoxControl(z, zposition, metaCh, maxSize);
                                        this.OutputZ(textBoxControl, lt, rt, lb, rb);
                                    }

                                    grid.Children.Add(lt);
                                    grid.Children.Add(rt);
                                    grid.Children.Add(lb);
                                    grid.Children.Add(rb);

                                    // The grid is not hosted in a window, so nothing lays it out
                                    // on its own. Arrange and UpdateLayout must run before Render,
                                    // or the bitmap would capture an unarranged tree.
                                    grid.Arrange(new Rect(0, 0, gridwidth, gridheight));
                                    grid.UpdateLayout();

                                    // At 96 DPI one device-independent unit equals one pixel, so
                                    // the bitmap matches the grid size. The int casts truncate
                                    // fractional sizes, so 1024.6 becomes 1024.
                                    renderTargetBitmap = new RenderTargetBitmap((int)gridwidth, (int)gridheight, 96, 96, PixelFormats.Pbgra32);
                                    renderTargetBitmap.Render(grid);
                                    // Freezing the bitmap lets it be used outside this dispatcher
                                    // call, where the encoder frame is created and the file is
                                    // saved.
                                    renderTargetBitmap.Freeze();
                                });

                                // File I/O
                                string fileName = this.createFileName(well, field, time, z);

                                // A new encoder is needed for each file because a BitmapEncoder
                                // can only be saved once.
                                BitmapEncoder encoder = BitmapEncoderUtil.GetBitmapEncoder(imageSavingFormat);
                                encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                                using (var fileStream = File.Create(path + fileName + extension))
                                {
                                    encoder.Save(fileStream);
                                }

                                count++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole snapshot export, and its message becomes the dialog
                // result.
                return ex.Message;
            }

            return null;
        }
        #endregion [SnapShot]

        #region Raw-Data

        /// <summary>
        /// work for raw data
        /// </summary>
        /// <param name="progressWindow">progress window</param>
        /// <returns>result</returns>
        private object ProgressWorkRowData(WaitProgressWindow progressWindow)
        {
            // The raw export writes one uncompressed 16-bit TIFF for each frame and checked
            // channel.
            string path = this.GetOutputFolder();
            string extension = ".tif";

            // Only channels checked in the settings are written. The step count grows with their
            // number, so 150 frames with 2 checked channels give 300 steps.
            var channelIndexList = this.ChannelSettingItems.Where(item => item.IsChecked).Select(item => item.Number).ToList();
            int total = this.WellFieldCount * this.TimeList.Count * this.ZStackList.Count * channelIndexList.Count();

            // One writable bitmap is reused for all files and is rebuilt only when an image has a
            // different size.
            WriteableBitmap writabelBitmap = null;

            var viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            int count = 1;

            try
            {
                // XY Order
                foreach (var well in this.WellList)
                {
                    // Field Order
                    foreach (int field in this.GetFieldList(well))
                    {
                        // Time Order
                        foreach (int time in this.TimeList)
                        {
                            // Z Stack Order
                            foreach (int z in this.ZStackList)
                            {
                                // The images for all channels at this position are fetched once
                                // and then shared by the channel loop below.
                                Dictionary<int, ImageData> imageDic = this.WindowItemProvider.ViewMeasurement.GetImageDic(well.X, well.Y, field, time, z);

                                foreach (var channelIndex in channelIndexList)
                                {
                                    // The break leaves only the channel loop. Later Z positions
                                    // still fetch and release their images, but they stop before
                                    // writing anything.
                                    if (progressWindow.GetBackgroundWorkerCancellationPending())
                                    {
                                        break;
                                    }

                                    this.SetProgressCount(progressWindow, total, count);

                                    // A position with no images, or without this channel, is
                                    // logged and counted as a done step. Then the next channel is
                                    // tried.
                                    if (imageDic == null || imageDic.Keys.Count == 0 || !imageDic.ContainsKey(channelIndex))
                                    {
                                        string wellName = WellNameConvertor.ColRowToWellName(well.X, well.Y, this.ContainerViewModel.WellCaptionMode, ".");
                                        ILogObject log = AlarmInfoDictionary.GetLogObject(LogDefineEnum.CreateImage_Failure, null);
                                        ((OperationLog)log).Information += " " + wellName + " Field:" + field + " Time:" + time + " Z:" + z;
                                        Logger.Write(this, log);

                                        count++;
                                        continue;
                                    }

                                    ImageData img = imageDic[channelIndex];

                                    // The channel is added as a two-digit suffix, so channel 3
                                    // gives a name ending in "_Z0000_C03".
                                    string fileName = this.createFileName(well, field, time, z) + "_C" + channelIndex.ToString("00");

                                    int dststride = 0;
                                    // The bitmap is created, or reused, and locked on the
                                    // dispatcher, and its back buffer pointer and stride are
                                    // captured there. The pixel copy then runs outside the
                                    // dispatcher, and the bitmap stays locked until the second
                                    // Invoke call unlocks and saves it.
                                    unsafe
                                    {
                                        byte* dstptr = null;

                                        // UI Thead Write Take Memory Pointer
                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            // WriteableBitmap creation.
                                            if (writabelBitmap == null ||
                                                writabelBitmap.PixelWidth != img.Data.Width ||
                                                writabelBitmap.PixelHeight != img.Data.Height)
                                            {
                                                // Gray16 keeps the 16-bit sample values unchanged in
                                                // the saved TIFF.
                                                writabelBitmap = new WriteableBitmap(img.Data.Width, img.Data.Height, 96, 96, PixelFormats.Gray16, null);
                                            }

                                            writabelBitmap.Lock();
                                            dststride = writabelBitmap.BackBufferStride;
                                            dstptr = (byte*)writabelBitmap.BackBuffer.ToPointer();
                                        });

                                        // Copy
                                        int width = img.Data.Width;
                                        int height = img.Data.Height;
                                        int srcstride = img.Data.Stride;
                                        var srcbyte = (byte*)img.Data.ImageData.ToPointer();

                                        // Each source pixel is read as a 16-bit value and copied
                                        // one row at a time. The source and destination pointers
                                        // advance by their own strides, because a stride can be
                                        // longer than width times 2 bytes.
                                        for (int y = 0; y < height; y++)
                                        {
                                            ushort* srcptr = (ushort*)srcbyte;
                                            ushort* dstptrUShort = (ushort*)dstptr;

                                            for (int i = 0; i < width; i++)
                                            {
                                                dstptrUShort[i] = srcptr[i];
                                            }

                                            srcbyte += srcstride;
                                            dstptr += dststride;
                                        }
                                    }

                                    // WriteableBitmap is not frozen and belongs to the UI thread,
                                    // so marking it dirty, unlocking it and encoding it all happen
                                    // on the dispatcher.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // UI Thread File Write
                                        writabelBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, writabelBitmap.PixelWidth, writabelBitmap.PixelHeight));
                                        writabelBitmap.Unlock();

                                        // The file is created fresh each time, so an existing file
                                        // with the same name is overwritten.
                                        using (var fileStream = new FileStream(Path.Combine(path, fileName + extension), FileMode.Create))
                                        {
                                            var encode = new TiffBitmapEncoder
                                            {
                                                Compression = TiffCompressOption.None,
                                                Frames = { BitmapFrame.Create(writabelBitmap) }
                                            };

                                            encode.Save(fileStream);
                                        }
                                    });

                                    count++;
                                }

                                // Every channel's image data is released after all checked
                                // channels at this position have been written, including channels
                                // that were not exported.
                                if (imageDic != null)
                                {
                                    foreach (var item in imageDic)
                                    {
                                        item.Value.Data.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole raw export, and its message is returned to Output.
                return ex.Message;
            }

            return null;
        }
        #endregion [ProcessWorkRowData]

        #region Region-Data

        /// <summary>
        /// work for Region Data
        /// </summary>
        /// <param name="progressWindow">progress window</param>
        /// <returns>result</returns>
        private object ProgressRegionData(WaitProgressWindow progressWindow)
        {
            // The region export writes one palette PNG for each frame and each link entry in
            // OutputLinkInfoList.
            string path = this.GetOutputFolder();

            string extension = ".png";

            var channelIndexList = this.ChannelSettingItems.Where(item => item.IsChecked).Select(item => item.Number).ToList();

            // The step count uses the number of link entries, not the checked channels. Positions
            // with no regions are skipped without moving the counter forward.
            int total = this.WellFieldCount * this.TimeList.Count * this.ZStackList.Count * this.OutputLinkInfoList.Count;

            WriteableBitmap writabelBitmap = null;

            // WriteableBitmapCreation
            BitmapPalette colorPalette = VOCColorUtil.GetBitmapPalette();

            RegionDB regionDB = this.WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;

            int count = 1;

            try
            {
                // XY Order
                foreach (var well in this.WellList)
                {
                    // Field Order
                    foreach (int field in this.GetFieldList(well))
                    {
                        // Time Order
                        foreach (int time in this.TimeList)
                        {
                            // Z Stack Order
                            foreach (int z in this.ZStackList)
                            {
                                // The region and link tree dictionaries are read once per
                                // position. The first region object there supplies the mask size.
                                Dictionary<string, YRegions> yRegionsDictionary = regionDB.GetYRegions(well.X, well.Y, field, time, z);
                                Dictionary<string, LinkTrees> linkTreesDictionary = regionDB.GetLinkTrees(well.X, well.Y, field, time, z);
                                // A position without any region is skipped entirely, so no file is
                                // written for it.
                                YRegions tempRegion = yRegionsDictionary.Values.FirstOrDefault();

                                // skip when there is no region
                                if (tempRegion == null)
                                {
                                    continue;
                                }

                                foreach (var linkItem in this.OutputLinkInfoList)
                                {
                                    if (progressWindow.GetBackgroundWorkerCancellationPending())
                                    {
                                        break;
                                    }

                                    int dststride = 0;
                                    IntPtr dstptr = IntPtr.Zero;

                                    // UI Thead Write Take Memory Pointer
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // Here progress is updated inside the dispatcher call,
                                        // while the same lock-and-pointer pattern as the raw
                                        // export is set up.
                                        this.SetProgressCount(progressWindow, total, count);

                                        // WriteableBitmap creation.
                                        if (writabelBitmap == null ||
                                        writabelBitmap.PixelWidth != tempRegion.Width ||
                                        writabelBitmap.PixelHeight != tempRegion.Height)
                                        {
                                            writabelBitmap = new WriteableBitmap(tempRegion.Width, tempRegion.Height, 96, 96, PixelFormats.Indexed8, colorPalette);
                                        }

                                        writabelBitmap.Lock();
                                        dststride = writabelBitmap.BackBufferStride;
                                        dstptr = writabelBitmap.BackBuffer;
                                    });

                                    // The link trees are looked up by the link item's name. If a
                                    // name is missing, the KeyNotFoundException ends the whole
                                    // export through the catch below.
                                    LinkTrees linkTrees = linkTreesDictionary[linkItem.Item1.Name];

                                    bool isViewLowerLinkNodeLevel;
                                    int viewLinkNodeLevel;
                                    byte overrap;

                                    // GetRegionViewInfo turns the selected link item into the node
                                    // list and drawing options that ToBinaryPointer needs,
                                    // returned through the out parameters.
                                    var viewLinkInfoList = GetRegionViewInfo(linkItem, linkTrees, out isViewLowerLinkNodeLevel, out viewLinkNodeLevel, out overrap);

                                    // The mask bytes are written straight into the locked back
                                    // buffer, using the bitmap's stride as the row pitch.
                                    linkTrees.ToBinaryPointer(viewLinkInfoList, dstptr, tempRegion.Width, tempRegion.Height, dststride, yRegionsDictionary.Values, z, isViewLowerLinkNodeLevel, viewLinkNodeLevel, overrap);

                                    // Image save
                                    string fileName = this.createFileName(well, field, time, z) + "_" + linkItem.Item1.Caption;

                                    // The file name ends with the link item's Caption, and the PNG
                                    // is encoded on the dispatcher after the bitmap is unlocked.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        writabelBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, writabelBitmap.PixelWidth, writabelBitmap.PixelHeight));
                                        writabelBitmap.Unlock();

                                        BitmapEncoder encoder;

                                        encoder = new PngBitmapEncoder();

                                        encoder.Frames.Add(BitmapFrame.Create(writabelBitmap));
                                        using (var fileStream = new FileStream(Path.Combine(path, fileName + extension), FileMode.Create))
                                        {
                                            encoder.Save(fileStream);
                                        }
                                    });

                                    count++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole region export, and its message is returned to
                // Output.
                return ex.Message;
            }

            return null;
        }
        #endregion [ProcessWorkRegion]
    }
}
