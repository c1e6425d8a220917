/*
 * Exports movies from the selected wells, fields, time points and z-slices of the viewed
 * measurement. Region overlays, scale bar, time stamp and z label are optionally drawn into each
 * frame. Output clones the channel settings, optionally applies z-projection to the clone, then
 * runs ProgressWork under a modal progress window. ProgressWork hands off to ProgressWorkTimepoint
 * (one movie per well, field and z, frames over time) or ProgressWorkZ (one movie per well, field
 * and time, frames over z). Both call OutputMovie for each frame, which composes the picture on
 * the UI thread in one shared Grid and image control, created in Output and disposed after the
 * dialog closes, and passes the rendered bitmap to the current movie writer.
 */
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFData.MetaData;
using System.Windows.Media.Imaging;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ReportMultiMovieViewModel
    /// </summary>
    public class ReportMultiMovieViewModel : ReportMultiItemViewModel
    {
        #region****************************** MemberVariable ***********************************
        /// <summary>
        /// 表示するprojectionList
        /// </summary>
        private List<ProjectionType> projectionList = new List<ProjectionType>() { ProjectionType.MaxIP, ProjectionType.AveIP, ProjectionType.MinIP };

        /// <summary>
        /// Colony Finderで選択する投影法
        /// </summary>
        private ProjectionType selectedProjectionCF = ProjectionType.MaxIP;

        /// <summary>
        /// Blight Finderで選択する投影法
        /// </summary>
        private ProjectionType selectedProjectionBF = ProjectionType.AveIP;

        /// <summary>
        /// Envelope Finderで選択する投影法
        /// </summary>
        private ProjectionType selectedProjectionEF = ProjectionType.AveIP;

        /// <summary>
        /// 出力時のファイルフォーマット
        /// </summary>
        private MovieFileFormat movieSavingFormat = MovieFileFormat.WMV;

        /// <summary>
        /// Chosen through MovieSavingPriority; ProgressWork casts the first dialog argument to this
        /// type and runs ProgressWorkTimepoint for Timepoint and ProgressWorkZ for any other value.
        /// </summary>
        private MovieFilePriority movieSavingPriority = MovieFilePriority.Timepoint;

        /// <summary>
        /// フレームレート(1秒当たりのフレーム数）
        /// </summary>
        private decimal frameRate_fps = 7;
        #endregion

        #region***************************** Properties ***************************************
        /// <summary>
        /// ProjectionするかどうかのフラグのGetter Setter
        /// </summary>
        private bool isProjection;
        /// <summary>
        /// Read through isProjection during export: when true, Output applies SetProjection to the
        /// cloned channels, ProgressWorkTimepoint drops the _Z suffix from file names, progress
        /// counts advance per field instead of per movie, and CreateImageViewControl draws no
        /// regions.
        /// </summary>
        public bool IsProjection
        {
            get
            {
                return this.isProjection;
            }
            set
            {
                this.isProjection = value;
                RaisePropertyChanged("IsProjection");
            }
        }

        /// <summary>
        /// 投影法のリストのGetter Setter
        /// </summary>
        public List<ProjectionType> ProjectionList
        {
            get
            {
                return projectionList;
            }
            set
            {
                projectionList = value;
                RaisePropertyChanged("ProjectionList");
            }
        }

        /// <summary>
        /// Colony Finderで選択する投影法のGetter Setter
        /// </summary>
        public ProjectionType SelectedProjectionCF
        {
            get
            {
                return selectedProjectionCF;
            }
            set
            {
                selectedProjectionCF = value;
                RaisePropertyChanged("SelectedProjectionCF");
            }
        }

        /// <summary>
        /// Blight Finderで選択する投影法のGetter Setter
        /// </summary>
        public ProjectionType SelectedProjectionBF
        {
            get
            {
                return selectedProjectionBF;
            }
            set
            {
                selectedProjectionBF = value;
                RaisePropertyChanged("SelectedProjectionBF");
            }
        }

        /// <summary>
        /// Envelope Finderで選択する投影法のGetter Setter
        /// </summary>
        public ProjectionType SelectedProjectionEF
        {
            get
            {
                return selectedProjectionEF;
            }
            set
            {
                selectedProjectionEF = value;
                RaisePropertyChanged("SelectedProjectionEF");
            }
        }


        /// <summary>
        /// 出力時のファイルフォーマットのGetter Setter
        /// </summary>
        public MovieFileFormat MovieSavingFormat
        {
            get
            {
                return movieSavingFormat;
            }
            set
            {
                movieSavingFormat = value;
                RaisePropertyChanged("MovieSavingFormat");
            }
        }

        /// <summary>
        /// 出力時の優先順位
        /// </summary>
        public MovieFilePriority MovieSavingPriority
        {
            get
            {
                return movieSavingPriority;
            }
            set
            {
                movieSavingPriority = value;
                RaisePropertyChanged("MovieSavingPriority");
            }
        }

        /// <summary>
        /// フレームレート
        /// </summary>
        public decimal FrameRate_fps
        {
            get
            {
                return frameRate_fps;
            }
            // The value is copied into ImageExportSetting.FrameRate_fps when ProgressWork starts,
            // so a change made while an export runs does not reach the movies being written.
            set
            {
                frameRate_fps = value;
            }
        }
        #endregion

        #region****************************** Public Methods ********************************
        /// <summary>
        /// Outputボタンが押されたときの処理(画像出力の処理)
        /// </summary>
        public override void Output()
        {
            //ここでStatusをReportに変える。
            SoftwareStatus preStatus = StatusProvider.Status;
            // Report status holds for the whole export; preStatus is written back only after the
            // dialog has closed and the report folder has been refreshed.
            StatusProvider.Status = SoftwareStatus.Report;

            // Owned by the main window; the same instance is also passed to ProgressWork as an
            // argument, so the worker can poll it for cancellation and update its progress text.
            WaitProgressWindow progress = new WaitProgressWindow(true, false)
            {
                Owner = Application.Current.MainWindow, 
                Title = "Output Movie",
                Message = "Output now. Please wait.", 
                Width = 250
            };

            // These three objects are created here on the UI thread and reused for every frame of
            // every movie; OutputMovie only touches them inside Dispatcher.Invoke.
            Grid grid = new Grid();
            ImageViewControlWithRegion imageViewControlWithRegion = new ImageViewControlWithRegion();
            imageViewControlWithRegion.regionViewControl.ForceUpdateControl = true;
            RegionControlViewModel regionControlViewModel = new RegionControlViewModel();
            // SetProjection and every frame read this clone rather than
            // Protocol.Source.ChannelSetting, so the projection choices made for the export are
            // written to the object Clone returns.
            ChannelSetting ch = ( ChannelSetting) WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.Clone();
            if (isProjection)
            {
                SetProjection(ch);
            }

            // ProgressWork reads these arguments by position: [0] priority, [1] window, [2] grid,
            // [3] image control, [4] region view model, [5] channel setting, so reordering them
            // here breaks its casts. ProgressWork returns null on success or cancel and an
            // exception message otherwise, and a non-null result is shown as an error.
            var res1 = progress.ShowDialog(ProgressWork, movieSavingPriority, progress, grid, imageViewControlWithRegion, regionControlViewModel, ch);
            
            if (res1 != null)
            {
                MessageBox.Show(this.GetTargetWindow(), res1.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Disposed only after the dialog has closed, when no more frames can be rendered with
            // them.
            imageViewControlWithRegion.Dispose();
            regionControlViewModel.Dispose();

            //for the newly created imgx and imgz folder to be visible in the analysis tree
            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();

            //ここでStatusを元に戻す
            StatusProvider.Status = preStatus;
        }
        #endregion

        #region***************************** Private Methods *******************************

        /// <summary>
        /// Gives every channel of the clone a z range made from the lowest and highest selected z
        /// value only, e.g. a selection {2, 5, 3} becomes Min 2 and Max 5. LINQ Min and Max throw
        /// on an empty selection.
        /// </summary>
        private void SetProjection(ChannelSetting ch)
        {
            MinMax<int> range = new MinMax<int>()
            {
                Min = this.RangeZViewModel.SelectedValueList.Min(),
                Max = this.RangeZViewModel.SelectedValueList.Max()
            };

            AnalysisZStack zstack = new AnalysisZStack()
            {
                ZStackRange = range
            };

            ch.ForEach(item => 
            {
                // Single throws unless exactly one measured channel has an Index equal to the
                // item's ReferenceChannel.
                Channel curCh = WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList.Single(channel => channel.Index == item.ReferenceChannel);
                ProjectionType projType;
                // The projection type follows the optical method of the referenced measured
                // channel: BrightField uses SelectedProjectionCF (MaxIP by default), PhaseContrast
                // uses SelectedProjectionBF and EpiFluorescence uses SelectedProjectionEF (both
                // AveIP by default); any other method falls back to MaxIP.
                if (curCh.OpticalMethod.Equals(OpticalMethodType.BrightField))
                {
                    projType = selectedProjectionCF;
                }
                else if (curCh.OpticalMethod.Equals(OpticalMethodType.PhaseContrast))
                {
                    projType = selectedProjectionBF;
                }
                else if (curCh.OpticalMethod.Equals(OpticalMethodType.EpiFluorescence))
                {
                    projType = selectedProjectionEF;
                }
                else
                {
                    projType = ProjectionType.MaxIP;
                }

                item.ZProjection = projType;
                // The same zstack instance is assigned to every channel item, so all channels
                // share one range object.
                item.AnalysisZStack = zstack;
            });
        }

        /// <summary>
        /// Well name from WellNameConvertor with "_" as separator, then the field as four
        /// zero-padded digits, e.g. field 3 gives the suffix "_F0003"; callers append _Z or _T and
        /// the extension.
        /// </summary>
        private string createFileName(PointInt well, int field)
        {
            return WellNameConvertor.ColRowToWellName(well.X, well.Y, ContainerViewModel.WellCaptionMode, "_") + "_F" + field.ToString("0000");
        }

        /// <summary>
        /// Outputを押したときの、進捗のProgressBarの表示を実行し、OutputMovieのメソッドを呼び出す。
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private object ProgressWork(object[] param)
        {
            object res = null;
            try
            {
                // The folder is joined to each file name by plain string concatenation in the
                // workers.
                string outputFolder = GetOutputFolder();
                // Any format other than MP4 is written as WMV, and the same rule sets FileFormat
                // below.
                string extension = (MovieSavingFormat == MovieFileFormat.MP4 ? ".mp4" : ".wmv");

                AnalysisViewSetting viewSetting = WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
                RegionDB regionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;

                // The first measured channel supplies the view image size and is passed on as
                // metaCh to the overlay controls.
                Channel metaCh = WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList.First();
                var ch = WindowItemProvider.EditProtocol.Source.ChannelSetting;
                MeasurementBlock mb = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                int minBinning = MeasurementDataProvider.GetMinimumBinning(mb);
                // pixelSize is handed on as scale_um for the scale bar; it is computed from the
                // EditProtocol channel settings, not from the clone in param[5].
                double pixelSize = MeasurementDataProvider.GetPixelSize(mb, WindowItemProvider.EditProtocol.Source.ChannelSetting);

                int width = ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Width;
                int height = ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Height;
                // maxSize is the longer side of the first channel's view image, e.g. 2048 x 1536
                // gives 2048; it is passed to every overlay control creator.
                int maxSize = width > height ? width : height;

                // One settings object is shared by all movies: each movie overwrites FileName
                // before its writer is created, and OutputMovie writes the frame size into it.
                // TimeList.Min and Max throw on an empty list, which the catch below turns into a
                // message.
                ImageExportSetting imageExportSetting = new ImageExportSetting()
                {
                    AnalysisedTimePoints = this.TimeList.ToList(),
                    StartTimePoint = TimeList.Min(),
                    EndTimePoint = TimeList.Max(),
                    FrameRate_fps = this.frameRate_fps,
                    FileFormat = this.MovieSavingFormat == MovieFileFormat.MP4 ? MovieFileFormat.MP4 : MovieFileFormat.WMV
                };

                // param[0] is the priority boxed by Output; the other indices follow the order of
                // the ShowDialog arguments there.
                if (((MovieFilePriority)param[0]) == MovieFilePriority.Timepoint)
                {
                    res = ProgressWorkTimepoint(
                        param[1] as WaitProgressWindow,
                        param[2] as Grid,
                        param[3] as ImageViewControlWithRegion,
                        param[4] as RegionControlViewModel,
                        param[5] as ChannelSetting,
                        outputFolder,
                        extension,
                        viewSetting,
                        regionDB,
                        metaCh,
                        minBinning,
                        pixelSize,
                        imageExportSetting,
                        maxSize);

                }
                else
                {
                    res = ProgressWorkZ(
                        param[1] as WaitProgressWindow,
                        param[2] as Grid,
                        param[3] as ImageViewControlWithRegion,
                        param[4] as RegionControlViewModel,
                        param[5] as ChannelSetting,
                        outputFolder,
                        extension,
                        viewSetting,
                        regionDB,
                        metaCh,
                        minBinning,
                        pixelSize,
                        imageExportSetting,
                        maxSize);
                }
            }
            catch (Exception e)
            {
                // An exception from the setup above ends the export, and its message becomes the
                // result that Output shows.
                res = e.Message;
            }
            return res;
        }

        /// <summary>
        /// Report単位のProgressBarの表示を実行し、OutputMovieのメソッドを呼び出す。
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private object ProgressWorkTimepoint(
            WaitProgressWindow progressWindow,
            Grid grid,
            ImageViewControlWithRegion imageViewControlWithRegion,
            RegionControlViewModel regionControlViewModel,
            ChannelSetting ch,
            string outputFolder,
            string extension,
            AnalysisViewSetting viewSetting,
            RegionDB regionDB,
            Channel metaCh,
            int minBinning,
            double scale_um,
            ImageExportSetting imageExportSetting,
            int maxSize)
        {
            RenderTargetBitmap renderTargetBitmap = null;

            // The progress total counts movies: for example 4 well-field pairs and 3 z-slices give
            // 12 without projection, and only 4 with projection, where count advances once per
            // field.
            int totalWFZ = this.WellFieldCount * (isProjection ? 1 : ZStackList.Count);
            int count = 1;
            try
            {
                foreach (PointInt well in WellList)
                {
                    foreach (var field in GetFieldList(well))
                    {
                        // Without projection each z becomes its own movie whose frames run over
                        // TimeList; with projection the z loop still runs, but the file name gets
                        // no _Z suffix.
                        foreach (var z in ZStackList)
                        {
                            // Checked before each movie, so a cancel never opens a new writer;
                            // returning null makes Output show no error.
                            if (progressWindow.GetBackgroundWorkerCancellationPending())
                            {
                                return null;
                            }

                            // Without projection, field 3 and z 7 give a name ending in
                            // "_F0003_Z0007".
                            string fileName = createFileName(well, field) + ((isProjection) ? "" : "_Z" + z.ToString("0000"));
                            imageExportSetting.FileName = outputFolder + fileName + extension;

                            IMovieWriter movieWriter = null;
                            // Writer creation, every AddMovieFrame call and Dispose all go through
                            // the UI dispatcher, so the writer is used only on that thread; Invoke
                            // is synchronous, so movieWriter is set before the time loop starts.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                movieWriter = MovieWriterMF.CreateMovieWriter(imageExportSetting);
                            }));

                            foreach (var time in TimeList)
                            {
                                // The minimum time span is looked up for each frame and passed on
                                // for the time stamp overlay.
                                TimeSpan TimeSpan = MeasurementDataProvider.GetMinTimeSpan(WindowItemProvider.ViewMeasurement.MeasurementBlock, ch, well.X, well.Y, field, time);
                                // Lowest channel Number in the clone; OutputMovie uses it as the
                                // imageDic key when it takes the time stamp from image info.
                                int minCh = ch.Min(item => item.Number);
                                // Every frame of this movie is reported with the same count, so
                                // the progress bar moves once per movie, not once per frame.
                                OutputMovie(
                                    progressWindow,
                                    grid,
                                    imageViewControlWithRegion,
                                    regionControlViewModel,
                                    ch,
                                    viewSetting,
                                    regionDB,
                                    metaCh,
                                    minBinning,
                                    scale_um,
                                    imageExportSetting,
                                    count,
                                    totalWFZ,
                                    well,
                                    field,
                                    time,
                                    z,
                                    minCh,
                                    TimeSpan,
                                    renderTargetBitmap,
                                    movieWriter,
                                    maxSize);
                            }

                            // The writer is disposed after the last time point, also when a cancel
                            // made OutputMovie skip frames; the cancellation check before the next
                            // movie then ends the export.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                movieWriter.Dispose();
                            }));

                            // Without projection count advances per z movie; with projection it
                            // advances once per field below, in step with the total computed
                            // above.
                            if (!isProjection)
                            {
                                count++;
                            }
                        }
                        if (isProjection)
                        {
                            count++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors inside the loops return their message directly, and ProgressWork passes
                // it on unchanged.
                return e.Message;
            }
            return null;
        }

        /// <summary>
        /// Movie単位のProgressBarの表示を実行し、OutputMovieのメソッドを呼び出す。
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private object ProgressWorkZ(
            WaitProgressWindow progressWindow,
            Grid grid,
            ImageViewControlWithRegion imageViewControlWithRegion,
            RegionControlViewModel regionControlViewModel,
            ChannelSetting ch,
            string outputFolder,
            string extension,
            AnalysisViewSetting viewSetting,
            RegionDB regionDB,
            Channel metaCh,
            int minBinning,
            double scale_um,
            ImageExportSetting imageExportSetting,
            int maxSize)
        {
            RenderTargetBitmap renderTargetBitmap = null;

            // The total is well-field pairs times time points, e.g. 4 x 5 = 20, one per movie;
            // count follows the same per-movie or per-field rule as in ProgressWorkTimepoint.
            int totalWFZ = this.WellFieldCount * TimeList.Count;
            int count = 1;
            try
            {
                foreach (PointInt well in WellList)
                {
                    foreach (var field in GetFieldList(well))
                    {
                        foreach (var time in TimeList)
                        {
                            if (progressWindow.GetBackgroundWorkerCancellationPending())
                            {
                                return null;
                            }

                            // Each movie here covers one time point, so the name carries a _T
                            // suffix, e.g. time 5 gives "_T0005", and its frames are the z-slices
                            // in ZStackList order.
                            string fileName = createFileName(well, field) + "_T" + time.ToString("0000");
                            imageExportSetting.FileName = outputFolder + fileName + extension;

                            IMovieWriter movieWriter = null;
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                movieWriter = MovieWriterMF.CreateMovieWriter(imageExportSetting);
                            }));

                            // Time span and minCh are the same for every z frame of this movie, so
                            // they are computed once before the z loop.
                            TimeSpan TimeSpan = MeasurementDataProvider.GetMinTimeSpan(WindowItemProvider.ViewMeasurement.MeasurementBlock, ch, well.X, well.Y, field, time);
                            int minCh = ch.Min(item => item.Number);

                            // Once OutputMovie returns false, the rest of this movie's z-slices
                            // are skipped. False means cancel or a frame that could not be built.
                            // The loops over wells, fields and times go on unless the export was cancelled.
                            bool res = true;
                            foreach (var z in ZStackList)
                            {
                                if (!res)
                                {
                                    break;
                                }

                                res = OutputMovie(
                                    progressWindow,
                                    grid,
                                    imageViewControlWithRegion,
                                    regionControlViewModel,
                                    ch,
                                    viewSetting,
                                    regionDB,
                                    metaCh,
                                    minBinning,
                                    scale_um,
                                    imageExportSetting,
                                    count,
                                    totalWFZ,
                                    well,
                                    field,
                                    time,
                                    z,
                                    minCh,
                                    TimeSpan,
                                    renderTargetBitmap,
                                    movieWriter,
                                    maxSize);
                            }

                            // Disposed after the z loop, whether that loop ran to the end or
                            // stopped early on false.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                movieWriter.Dispose();
                            }));

                            if (!isProjection)
                            {
                                count++;
                            }
                        }
                        if (isProjection)
                        {
                            count++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return null;
        }
        /// <summary>
        /// 出力する元となるImageViewControlWithRegionの作成
        /// </summary>)
        /// <param name="imageViewControlWithRegion"></param>
        /// <param name="regionControlViewModel"></param>
        /// <param name="regionDB"></param>
        /// <param name="viewSetting"></param>
        /// <param name="outputImage"></param>
        /// <param name="well"></param>
        /// <param name="field"></param>
        /// <param name="time"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        private ImageViewControlWithRegion CreateImageViewControl(
            ImageViewControlWithRegion imageViewControlWithRegion,
            RegionControlViewModel regionControlViewModel,
            RegionDB regionDB,
            AnalysisViewSetting viewSetting,
            BitmapSource outputImage,
            PointInt well,
            int field,
            int time,
            int z)
        {
            // The one shared control is reconfigured for each frame and returned as the same
            // instance; the Grid in OutputMovie holds it as a child until the next frame clears
            // the Grid.
            imageViewControlWithRegion.ImageSource = outputImage;
            // Scale is the same factor OutputMovie uses to size the Grid, so image and Grid have
            // the same size.
            imageViewControlWithRegion.ImageScale = Scale;

            // Regions are drawn only for unprojected frames when a region database exists.
            if (!isProjection && regionDB != null)
            {
                RegionSourceViewModel regionSourceViewModel = new RegionSourceViewModel();
                regionSourceViewModel.Column = well.X;
                regionSourceViewModel.Row = well.Y;
                regionSourceViewModel.TimePoint = time;
                regionSourceViewModel.ZIndex = z;
                // All four region lookups use the same well, field, time and z as the image, so
                // the overlay matches the frame.
                regionSourceViewModel.YRegionsDic = regionDB.GetYRegions(well.X, well.Y, field, time, z);
                regionSourceViewModel.LinkTreesDic = regionDB.GetLinkTrees(well.X, well.Y, field, time, z);
                regionSourceViewModel.GateTreeDic = regionDB.GetGateTreeDic(well.X, well.Y, field, time, z);
                regionSourceViewModel.TrackingObjectsDic = regionDB.GetTrackingObjectsDic(well.X, well.Y, field, time, z);
                // UpdateRegionSource receives the unscaled image width and height cast to int; the
                // scale and size values it produces are then copied onto the control.
                regionControlViewModel.UpdateRegionSource(regionSourceViewModel, viewSetting, (int)outputImage.Width, (int)outputImage.Height, z, time);
                imageViewControlWithRegion.RegionScaleWidth = (int)regionControlViewModel.WidthScale;
                imageViewControlWithRegion.RegionScaleHeight = (int)regionControlViewModel.HeightScale;
                imageViewControlWithRegion.RegionWidth = regionControlViewModel.Width;
                imageViewControlWithRegion.RegionHeight = regionControlViewModel.Height;
                imageViewControlWithRegion.Regions = regionControlViewModel.Regions;
                imageViewControlWithRegion.ShowObjectID = regionControlViewModel.ShowObjectID;
                imageViewControlWithRegion.ShowHighlightObjectID = regionControlViewModel.ShowHighlightObjectID;
            }
            return imageViewControlWithRegion;
        }


        /// <summary>
        /// 実際に出力する処理を書いているメソッド
        /// </summary>>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool OutputMovie(
            WaitProgressWindow progressWindow,
            Grid grid,
            ImageViewControlWithRegion imageViewControlWithRegion,
            RegionControlViewModel regionControlViewModel,
            ChannelSetting ch,
            AnalysisViewSetting viewSetting,
            RegionDB regionDB,
            Channel metaCh,
            int minBinning,
            double scale_um,
            ImageExportSetting imageExportSetting,
            int count,
            int totalWFZ,
            PointInt well,
            int field,
            int time,
            int z,
            int minCh,
            TimeSpan? TimeSpan,
            RenderTargetBitmap renderTargetBitmap,
            IMovieWriter movieWriter,
            int maxSize)
        {
            // On cancel the frame is skipped and false is returned. ProgressWorkZ stops the
            // current movie on false, and ProgressWorkTimepoint goes on; on cancel both stop before the next movie.
            if (progressWindow.GetBackgroundWorkerCancellationPending())
            {
                return false;
            }

            // Progress is updated before the image is loaded, so the number shown is that of the
            // movie currently being written.
            SetProgressCount(progressWindow, totalWFZ, count);
        
            // One ImageData per channel of the clone, keyed by channel Number, which the minCh
            // lookup below relies on; GetRBGImage builds the frame bitmap from them, and null
            // means no bitmap could be built.
            Dictionary<int, ImageData> imageDic = WindowItemProvider.ViewMeasurement.GetImageDic(well.X, well.Y, field, time, z, ch);
            BitmapSource outputImage = GetRBGImage(imageDic);

            if (outputImage == null)
            {
                // Uses "." as separator, unlike the "_" in file names; the failure is logged with
                // field, time and z, and the frame is left out.
                string w = WellNameConvertor.ColRowToWellName(well.X, well.Y, ContainerViewModel.WellCaptionMode, ".");
                OperationLog log = (OperationLog)AlarmInfoDictionary.GetLogObject(
                    LogDefineEnum.CreateImage_Failure, null);
                log.Information += " " + w + " Field:" + field + " Time:" + time + " Z:" + z;
                Logger.Write(this, log);
                count++;
                return false;
            }

            //ImageDataのメモリの解放
            foreach (var item in imageDic)
            {
                // The per-channel image buffers are released once the bitmap exists; afterwards
                // only Info is read from imageDic, for the time stamp.
                item.Value.Data.Dispose();
            }

            // WPF elements and the writer are used only on the UI thread; Invoke blocks this
            // worker until the frame has been added, so frames reach the writer in loop order.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //Grid, StackPanelの初期化
                grid.Children.Clear();

                // The Grid is emptied first because it is reused for every frame; its size is the
                // image size times Scale, e.g. 1024 x 768 at Scale 0.5 gives 512 x 384, which is
                // also the movie frame size.
                double outputImageWidth = outputImage.Width * Scale;
                double outputImageHeight = outputImage.Height * Scale;
                grid.Width = outputImageWidth;
                grid.Height = outputImageHeight;
                ImageViewControlWithRegion outputImageViewControlWithRegion = CreateImageViewControl(imageViewControlWithRegion, regionControlViewModel, regionDB, viewSetting, outputImage, well, field, time, z);
                grid.Children.Add(outputImageViewControlWithRegion);

                // Four stack panels pinned to the corners of the Grid; each overlay helper below
                // receives all four.
                StackPanel topLeftStackPanel = new StackPanel();
                StackPanel topRightStackPanel = new StackPanel();
                StackPanel bottomLeftStackPanel = new StackPanel();
                StackPanel bottomRightStackPanel = new StackPanel();

                topLeftStackPanel.Orientation = Orientation.Vertical;
                topLeftStackPanel.HorizontalAlignment = HorizontalAlignment.Left;   //左寄せに
                topLeftStackPanel.VerticalAlignment = VerticalAlignment.Top;        //上寄せに
                topRightStackPanel.Orientation = Orientation.Vertical;
                topRightStackPanel.HorizontalAlignment = HorizontalAlignment.Right; //右寄せに
                topRightStackPanel.VerticalAlignment = VerticalAlignment.Top;       //上寄せに
                bottomLeftStackPanel.Orientation = Orientation.Vertical;
                bottomLeftStackPanel.HorizontalAlignment = HorizontalAlignment.Left; //左寄せに
                bottomLeftStackPanel.VerticalAlignment = VerticalAlignment.Bottom;   //下寄せに
                bottomRightStackPanel.Orientation = Orientation.Vertical;
                bottomRightStackPanel.HorizontalAlignment = HorizontalAlignment.Right; //右寄せに
                bottomRightStackPanel.VerticalAlignment = VerticalAlignment.Bottom;   //下寄せに

                //各Overlayの作成及び出力
                if (IsScalebar)
                {
                    var control = CreateScaleBarControl(metaCh, minBinning, scale_um, maxSize);
                    OutputScaleBar(control, topLeftStackPanel, topRightStackPanel, bottomLeftStackPanel, bottomRightStackPanel);
                }

                if (IsTimestamp)
                {
                    // A null TimeSpan argument falls back to the time span stored with the
                    // lowest-numbered channel's image; when both are null no time stamp is drawn.
                    TimeSpan? drawTimeSpan = TimeSpan != null ? TimeSpan : imageDic[minCh].Info.TimeSpan;
                    if (drawTimeSpan != null)
                    {
                        var control = CreateTimeStampControl(drawTimeSpan.Value, metaCh, maxSize);
                        OutputTimestamp(control, topLeftStackPanel, topRightStackPanel, bottomLeftStackPanel, bottomRightStackPanel);
                    }
                }

                if (IsZInclude)
                {
                    // The z overlay gets both the slice index and its position from the
                    // measurement data.
                    double z_position = MeasurementDataProvider.GetZPosition(
                        WindowItemProvider.ViewMeasurement.MeasurementBlock, ch, well.X, well.Y, field, time, z);
                    var control = CreateTextBoxControl(z, z_position, metaCh, maxSize);
                    OutputZ(control, topLeftStackPanel, topRightStackPanel, bottomLeftStackPanel, bottomRightStackPanel);
                }

                //Gridに描画されたものを追加し、連番画像を生成する
                grid.Children.Add(topLeftStackPanel);
                grid.Children.Add(topRightStackPanel);
                grid.Children.Add(bottomLeftStackPanel);
                grid.Children.Add(bottomRightStackPanel);

                // The Grid is not shown in any window, so layout is run explicitly here before
                // rendering.
                grid.Arrange(new Rect(0, 0, outputImageWidth, outputImageHeight));
                grid.UpdateLayout();

                // At 96 DPI one device-independent unit is one pixel, so the bitmap has the Grid's
                // size; the cast truncates fractional sizes, e.g. 512.5 becomes 512.
                renderTargetBitmap = new RenderTargetBitmap(
                     (int)outputImageWidth,
                     (int)outputImageHeight,
                     96,
                     96,
                     System.Windows.Media.PixelFormats.Pbgra32);
          
                renderTargetBitmap.Render(grid);
                // Freezing makes the bitmap read-only before it is wrapped in a BitmapFrame for
                // the writer.
                renderTargetBitmap.Freeze();

                // The actual frame size is recorded on the shared export settings after each
                // frame.
                imageExportSetting.ImageWidth = (int)outputImageWidth;
                imageExportSetting.ImageHeight = (int)outputImageHeight;
                 
                movieWriter.AddMovieFrame(BitmapFrame.Create(renderTargetBitmap));
            }));
            return true;
        }

        /// <summary>
        /// 進捗のProgressBarの表示を行います。
        /// </summary>
        /// <param name="totalWFZ">出力するWelland出力するField数</param>
        /// <param name="count">Outputの開始を0として、Outputが終わった数を計算した値</param>
        private void SetProgressCount(WaitProgressWindow progressWindow, int totalWFZ, int count)
        {
            // Switches the dialog from an indeterminate to a determinate bar and shows the count
            // as text, e.g. count 3 of 12 gives "Output now." followed by "3/12" on a new line.
            progressWindow.ProgressValue = count;
            progressWindow.ProgressMaximum = totalWFZ;
            progressWindow.ProgressValuechanged = true;
            progressWindow.Message = "Output now." + "\n" + count + "/" + totalWFZ;
            progressWindow.DefiniteProgress = true;
            progressWindow.IndeterminateProgress = false;
        }
        #endregion
    }
}
