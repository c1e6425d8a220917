/*
 * Writes a finished measurement's result metadata to disk: ImagingResult XML, AnalysisResult XML
 * and OME metadata files. SaveImagingResult reloads any ImagingResult already in the output
 * folder, or creates a new one, and fills in the result status, image dimensions, channel and
 * calibration entries, camera aperture entries, analysis path and map parameter. It then saves the
 * file and, for an exit process, writes the OME files and deletes the image index file.
 * GetMeasurementResult builds the MeasurementResult that both OME paths share; they reuse that one
 * object for the slice, MIP and SUM files by switching its mip and sum flags between writes.
 * GetDimensionInfo and CheckSubItemDimensions compute 1-based ranges that sub-items can only
 * widen, and UpdateImagingResult later rewrites the last time point of a saved file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;
using ChannelInfo = Welbetor.LS.ICM.Models.ModelData.Schema.ChannelInfo;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Holds no fields, so calls share no state; every input arrives as a parameter, except that
    /// GetMeasurementResult reads product ID and serial number from AppModel.CurrentInstance.
    /// </summary>
    public class MeasurementResultMaker
    {
        //ImagingResult.xml、AnalysisResult.xml、MeasurementProtocol.xmlを出力する
        public Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult SaveImagingResult(
                                                string outputFolderPath,
                                                string plateID,
                                                bool isExitProcess,
                                                Measurement measurement,
                                                EquipmentProvider equipmentProvider,
                                                SettingProvider setting,
                                                Dictionary<int, string> darkPathResult,
                                                Dictionary<int, string> shadingPathResult,
                                                ImageAcquisition imageAcquisition)
        {
            Welbetor.LS.ICM.Models.ModelData.Schema.EquipmentConfiguration e = equipmentProvider.Config;
            ImagingProtocolProvider mes = measurement.Protocol.Imaging;
            ProtocolProvider pro = measurement.Protocol;
            MeasurementContext con = measurement.MeasurementContext;
            // The same path is both the file that may be reloaded and the save target. When it
            // exists, its FileInformation (creation user and time) survives, and only Description
            // and the sections assigned below are replaced.
            string oriPath = Path.Combine(outputFolderPath, Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult.XMLFILENAME);
            ImagingResult imaging = null;
            try
            {
                // A missing file skips loading, and a load that throws is only logged; in both
                // cases imaging stays null and the block below builds a fresh document.
                if(File.Exists(oriPath))
                    imaging = Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult.Load(oriPath);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException()
                {
                    Information = "ImagingResult Load Error.",
                    InnerException = ex,
                });
            }

            if(imaging == null)
            {
                // A new document is stamped with structure and file version 2.0, the current user
                // name and the local time; a reloaded document keeps its own stamps.
                imaging = new Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult()
                {
                    StructVersion = "2.0",
                    FileInformation = new FileInformation()
                    {
                        Version = "2.0",
                        Name = Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult.XMLFILENAME,
                        CreateUser = Environment.UserName,
                        CreateTime = DateTime.Now
                    }
                };
            };
            // Description is refreshed on every call, including when the file was reloaded.
            imaging.FileInformation.Description = measurement.CurerntDescription;


            // ResultInfo is rebuilt on each call, so the result of an earlier save is never
            // carried over; ProtocolPath is always the fixed relative name.
            Welbetor.LS.ICM.Models.ModelData.Schema.ResultInfo ri = new Welbetor.LS.ICM.Models.ModelData.Schema.ResultInfo()
            {
                BeginTime = con.MeasurementStartedTime,
                EndTime = con.MeasurementEndTime,
                Software = VersionInfoCollecter.AssemblyProductRaw,
                SoftwareVersion = VersionInfoCollecter.GetAssemblyFileVersion("R"),
                PlateID = plateID,
                ProtocolPath = new ValueData<string>() { Value = "MeasurementProtocol.xml" },
            };
            //計測品質で判定
            if (isExitProcess)
            {
                // The flags are tested in order: a context marked both completed and
                // exception-exited reports Completed, because the first test wins.
                if (con.HasCompleted.Value)
                {
                    ri.Result = Welbetor.LS.ICM.Models.ModelData.Schema.EMeasurementResult.Completed;
                }
                else if (con.HasExceptionExit.Value)
                {
                    ri.Result = Welbetor.LS.ICM.Models.ModelData.Schema.EMeasurementResult.UnexpectedAbort;
                }
                else
                {
                    // Reached only when the exit was neither completed nor an exception exit: a
                    // forced recording exit is reported as Stopped, any other stop as Aborted.
                    ri.Result = con.HasForcedRecordingExit.Value ? Welbetor.LS.ICM.Models.ModelData.Schema.EMeasurementResult.Stopped : Welbetor.LS.ICM.Models.ModelData.Schema.EMeasurementResult.Aborted;        //中止
                }
            }
            else
            {
                // When the call is not an exit process, the result is always UnexpectedAbort, whatever the
                // context flags say.
                ri.Result = Welbetor.LS.ICM.Models.ModelData.Schema.EMeasurementResult.UnexpectedAbort;
            }
            imaging.ResultInfo = ri;
            // ImageDataInfo is always replaced rather than merged with a reloaded one.
            imaging.ImageDataInfo = new ImageDataInfo();
            imaging.ImageDataInfo.FolderDividingMethod = setting.User.OtherUserParameters.FolderDividingMethod;
            // Uses the same dimension logic as GetMeasurementResult, so the XML and the OME
            // metadata agree on Z, C, F, A, W and channel-label ranges.
            imaging.ImageDataInfo.DimensionsInfo = GetDimensionInfo(mes, con);
            // Null unless geometric correction, a trimming limit and non-stitched output all
            // apply; see GetEnableArea.
            imaging.ImageDataInfo.EnableArea = GetEnableArea(mes.Source, setting);
            //R6000も、撮影の最終TimePointを記録しておく。
            imaging.ImageDataInfo.TotalTimePoint = con.TotalTimePoint.HasValue ? con.TotalTimePoint.Value : 1;
            // An unset LastTimePoint is recorded as 1, the same default GetDimensionInfo uses for
            // the T range.
            imaging.ImageDataInfo.LastTimePoint = con.LastTimePoint.HasValue ? con.LastTimePoint.Value : 1;
            imaging.ImageDataInfo.IsFlatFieldCalibration = mes.Protocol.FlatFieldCorrectSetting.DoCorrection;
            // Geometric calibration is recorded only together with flat-field correction:
            // DoGeometricCorrection true with DoCorrection false stores false.
            imaging.ImageDataInfo.IsGeometricCalibration = (mes.Protocol.FlatFieldCorrectSetting.DoCorrection && mes.Protocol.FlatFieldCorrectSetting.DoGeometricCorrection);
            // Stores a clone of the user compression parameter rather than the settings instance
            // itself.
            imaging.ImageDataInfo.ImageCompressParameter = setting.User.ImageCompressParameter.Clone() as ImageCompressParameter;
            imaging.ImageFileInfo = pro.Imaging.Protocol.GetImageFileInfoForOutput();
            //計測機情報
            MachineInfo machineInfo = new MachineInfo()
            {
                SerialNumber = con.SerialNumber,
                ProductID = con.ProductID,
                FirmwareVersion = con.FirmwareVersion,
                AutoFocusRevision = con.AutoFocusRevision
            };
            imaging.MachineInfo = machineInfo;

            // Replaces both channel lists completely, so a reloaded file never keeps channels from
            // an earlier run.
            SetChannelInfo(measurement, equipmentProvider, darkPathResult, shadingPathResult, imageAcquisition, mes, imaging);

            //カメラ開口部情報
            SetCameraApertureResults(mes, imaging);

            //解析結果ファイルのパスをセット
            imaging.AnalysisPath = new ValueData<string>() { Name = pro.MeasurementProtocol.ProtocolInformation?.Name, Value = measurement.RecordingItems.AnalysisRelativePath };

            //MapParameter設定
            imaging.MapParameter = (Welbetor.LS.ICM.Models.ModelData.Schema.MapParameter)setting.System.MapParameter.Clone();
            // The margin is written onto the clone taken from system settings, so the system
            // MapParameter object is not changed by this assignment.
            imaging.MapParameter.MapMargin = con.MapMarginRange_mm;

            //ImagingResult.xmlの保存
            imaging.Save(oriPath);

            //OMEXMLidの作成
            if (isExitProcess)
            {//取得成功した計測データだけOMEXMLを作る
                // Runs after the XML save and only for an exit process; SaveOMETIFF also deletes
                // the image index file as its last step.
                SaveOMETIFF(outputFolderPath, isExitProcess, measurement, equipmentProvider, setting, imaging);
            }
            // Returns the same instance that was just saved, so callers see exactly what is on
            // disk.
            return imaging;
        }


        /// <summary>
        /// Adds one ChannelInfo and one ChannelCalibrationInfo per enabled channel, in the same
        /// order, so both lists have equal length. Each channel's ObjectiveIndex must be valid in
        /// ObjectiveList, and SourceImageInfoDic is indexed by every enabled channel number.
        /// </summary>
        private static void SetChannelInfo(Measurement measurement, EquipmentProvider equipmentProvider, Dictionary<int, string> darkPathResult, Dictionary<int, string> shadingPathResult, ImageAcquisition imageAcquisition, ImagingProtocolProvider mes, ImagingResult imaging)
        {
            imaging.ChannelInfoList = new List<ChannelInfo>();
            imaging.CalibrationInfoList = new List<ChannelCalibrationInfo>();
            foreach (var x in mes.Protocol.EnabledChannels)
            {
                var obj = mes.Protocol.ObjectiveList[x.ObjectiveIndex];
                var im = new Welbetor.LS.ICM.ImageLib.Images.ImageDescription();
                // Merge fills the description from the channel, and UpdateROIFromROIView then sets
                // the RoiRect values read below; without that second call the ROI fields would not
                // reflect the view.
                imageAcquisition.Stitcher.Merge(im, x, true);
                im.UpdateROIFromROIView();
                // Integer division truncates: 2048 effective pixels at binning 2 give 1024, and
                // 2000 at binning 3 give 666.
                int subFieldWidth = x.CameraSetting.Camera.DeviceEffectiveHorizontalPixels_pixel / x.CameraSetting.Binning;
                int subFieldHeight = x.CameraSetting.Camera.DeviceEffectiveVerticalPixels_pixel / x.CameraSetting.Binning;
                // The stitched ROI size is used only when the ROI is enabled and stitching is both
                // enabled and written out; otherwise PixelWidth and PixelHeight are one sub-field.
                // StitchROIWidth and StitchROIHeight below follow the ROI flag alone.
                bool enabledStitchThisCh = im.IsRoiEnabled && mes.Protocol.Wells.StitchParameter.IsStitchEnabled && mes.Protocol.Wells.StitchParameter.IsWritingStitchedImageEnabled;
                int Width = enabledStitchThisCh ? im.RoiRectWidth : subFieldWidth;
                int Height = enabledStitchThisCh ? im.RoiRectHeight : subFieldHeight;

                // Pixel size is cell size times binning over magnification, for example 6.5 µm × 2
                // / 20 = 0.65 µm. It uses the provider's SelectedObjectiveLens, while the
                // calibration entry below uses the channel's own objective.
                ChannelInfo ch = new ChannelInfo()
                {
                    Ch = x.Number,
                    FilterWheelIndex = x.Emission.Target.FilterWheelIndex,
                    FilterWheelPosition = x.Emission.Target.FilterWheelPosition,
                    CameraNumber = x.CameraSetting.Number,
                    HorizontalPixelSize = x.CameraSetting.Camera.HorizonalCellSize_um * x.CameraSetting.Binning / mes.SelectedObjectiveLens.Magnification,//CMOSのみ考慮して,全部の画素.
                    VerticalPixelSize = x.CameraSetting.Camera.VerticalCellSize_um * x.CameraSetting.Binning / mes.SelectedObjectiveLens.Magnification,
                    PixelWidth = Width,
                    PixelHeight = Height,
                    StitchROITopLeftX = im.RoiRectX,
                    StitchROITopLeftY = im.RoiRectY,
                    StitchROIWidth = im.IsRoiEnabled ? im.RoiRectWidth : subFieldWidth,
                    StitchROIHeight = im.IsRoiEnabled ? im.RoiRectHeight : subFieldHeight,
                };
                imaging.ChannelInfoList.Add(ch);
                string dpath = "";
                // A dark path is recorded only when the dictionary exists, has this channel, the
                // entry is non-null and the file is on disk. Otherwise the entry stays an empty
                // string.
                if (darkPathResult != null && darkPathResult.ContainsKey(x.Number) && darkPathResult[x.Number] != null && System.IO.File.Exists(darkPathResult[x.Number]))
                {
                    // Only the file name is kept, under a relative Calibration folder: a source
                    // file dark_ch1.tif is stored as Calibration plus separator plus dark_ch1.tif.
                    dpath = Path.Combine("Calibration", Path.GetFileName(darkPathResult[x.Number]));
                }
                string spath = "";
                // Same rules as the dark path: present, non-null and existing on disk, or else
                // empty.
                if (shadingPathResult != null && shadingPathResult.ContainsKey(x.Number) && shadingPathResult[x.Number] != null && System.IO.File.Exists(shadingPathResult[x.Number]))
                {
                    spath = Path.Combine("Calibration", Path.GetFileName(shadingPathResult[x.Number]));
                }
                // The magnification ratio coefficient is looked up by both the objective ID and
                // its product name.
                ChannelCalibrationInfo c = new ChannelCalibrationInfo()
                {
                    Ch = x.Number,
                    CameraPrameterKey = x.CameraSetting.Key,
                    ObjectLensName = obj.ProductInformation.Name,
                    MagnificationCalibrateRatio = equipmentProvider.ObjectiveLensCalibrationList.GetMagnificationRatio(obj.ID, obj.ProductInformation.Name).Coefficient,
                    DarkPath = dpath,
                    ShadingPath = spath,
                    BaseIntensityOffset = measurement.SourceImageInfoDic[x.Number].BaseIntensityImageOffset,
                };
                imaging.CalibrationInfoList.Add(c);
            }
        }

        /// <summary>
        /// Writes one aperture entry per distinct camera number among enabled channels, taking the
        /// CameraSetting of the first channel in each group. Channels 1 and 2 on camera 1 and
        /// channel 3 on camera 2 give two entries.
        /// </summary>
        private static void SetCameraApertureResults(ImagingProtocolProvider mes, ImagingResult imaging)
        { 
            imaging.CameraApertureResults = new CameraApertureResults();
            imaging.CameraApertureResults.StitchParameter = mes.Protocol.Wells.StitchParameter;
            var cams = mes.Protocol.EnabledChannels.GroupBy(ch => ch.CameraSetting.Number).Select(grouping => new { grouping.First().CameraSetting });
            foreach (var cam in cams)
            {
                CameraSetting setting = cam.CameraSetting;
                Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraAccessor camAcc = setting.Camera;
                CameraApertureResult apRes = new CameraApertureResult()
                {
                    CameraNumber = setting.Number,
                    ApertureHorizontalPixels = camAcc.EffectiveHorizontalPixels_pixel,
                    ApertureVerticalPixels = camAcc.EffectiveVerticalPixels_pixel,

                    //こちらのPixelは実機が処理できるPixelサイズデータ、つまり、カメラの持っている本当の切り出し前の有効画素数
                    HorizontalPixels = camAcc.DeviceEffectiveHorizontalPixels_pixel,
                    VerticalPixels = camAcc.DeviceEffectiveVerticalPixels_pixel,
                };
                imaging.CameraApertureResults.Add(apRes);
            }
        }

        /// <summary>
        /// Builds the MeasurementResult with no focus status, so IsAFAvailable and IsSFAvailable
        /// keep their defaults. The slice file is written before the mip and sum flags are touched,
        /// and each output gets its own UUID source.
        /// </summary>
        private void SaveOMETIFF(string outputFolderPath, bool isExitProcess, Measurement measurement,EquipmentProvider equipmentProvider,SettingProvider setting, ImagingResult imagingResult)
        {
            OMEMeasurementResultMaker omeMaker = new OMEMeasurementResultMaker(equipmentProvider.Config, setting.System.OMEOptions);
            MeasurementResult measurementResult = GetMeasurementResult(isExitProcess, setting, equipmentProvider, measurement, null);
            SaveImageFileInfo imageFileInfo = measurement.Protocol.Imaging.Protocol.ImageFileInfo;
            // Which files are written follows the protocol's ImageFileInfo flags, unlike
            // MakeOMEFromCustomExport, where the caller passes them.
            if(imageFileInfo.ExistsSlice)
            {
                //OME-XML Slice
                FileInfo fileinfoSlice = omeMaker.GetSavingFileinfo(outputFolderPath, imagingResult.ResultInfo.PlateID, ".ome", "");
                omeMaker.SaveOMEMeasurementResultFile(outputFolderPath, fileinfoSlice, OMEHelper.MakeOMEUUID(measurement.MeasurementUUID), measurementResult, imagingResult);
            }
            // Projections depend on the main protocol's slice count only; with a single slice,
            // ExistsMIP and ExistsSUM are not consulted.
            if(measurement.Protocol.MeasurementProtocol.ImagingProtocol.ZSetting.Slices > 1)
            {
                //OME-XML Projection MIP_
                if (imageFileInfo.ExistsMIP)
                {
                    // The MIP name uses the MIP.ome suffix with an underscore separator, where the
                    // slice file uses .ome with none.
                    FileInfo fileinfoMIP = omeMaker.GetSavingFileinfo(outputFolderPath, imagingResult.ResultInfo.PlateID, "MIP.ome", "_");
                    // The shared MeasurementResult is switched to MIP before writing; the SUM
                    // branch below switches it back, so each write sees exactly one flag set.
                    measurementResult.mip = true;
                    measurementResult.sum = false;
                    omeMaker.SaveOMEMeasurementResultFile(outputFolderPath, fileinfoMIP, OMEHelper.MakeOMEUUID(measurement.MeasurementUUID_OmeMip), measurementResult, imagingResult);
                }
                //OME-XML Projection SUM_
                if (imageFileInfo.ExistsSUM)
                {
                    FileInfo fileinfoSUM = omeMaker.GetSavingFileinfo(outputFolderPath, imagingResult.ResultInfo.PlateID, "Sum.ome", "_");
                    measurementResult.sum = true;
                    measurementResult.mip = false;
                    omeMaker.SaveOMEMeasurementResultFile(outputFolderPath, fileinfoSUM, OMEHelper.MakeOMEUUID(measurement.MeasurementUUID_OmeSum), measurementResult, imagingResult);
                }
            }

            //ImageIndex.xmlの削除
            DeleteImageIndex(outputFolderPath);
        }

        /// <summary>
        /// Follows the same write sequence as SaveOMETIFF, but the caller chooses the outputs. The
        /// MeasurementResult is always built as completed, and isMIP and isSUM have no effect when
        /// the protocol has one Z slice. imagingResult must carry a ResultInfo, whose PlateID names
        /// the files.
        /// </summary>
        public void MakeOMEFromCustomExport(string outputFolderPath, Measurement measurement, EquipmentProvider equipmentProvider, SettingProvider setting, ImagingResult imagingResult , bool isSlice, bool isMIP, bool isSUM)
        {
            OMEMeasurementResultMaker omeMaker = new OMEMeasurementResultMaker(equipmentProvider.Config, setting.System.OMEOptions);
            MeasurementResult measurementResult = GetMeasurementResult(true, setting, equipmentProvider, measurement, null);
            if (isSlice)
            {
                //OME-XML Slice
                FileInfo fileinfoSlice = omeMaker.GetSavingFileinfo(outputFolderPath, imagingResult.ResultInfo.PlateID, ".ome", "");
                omeMaker.SaveOMEMeasurementResultFile(outputFolderPath, fileinfoSlice, OMEHelper.MakeOMEUUID(measurement.MeasurementUUID), measurementResult, imagingResult);
            }
            if (measurement.Protocol.MeasurementProtocol.ImagingProtocol.ZSetting.Slices > 1)
            {
                //OME-XML Projection MIP_
                if (isMIP)
                {
                    FileInfo fileinfoMIP = omeMaker.GetSavingFileinfo(outputFolderPath, imagingResult.ResultInfo.PlateID, "MIP.ome", "_");
                    measurementResult.mip = true;
                    measurementResult.sum = false;
                    omeMaker.SaveOMEMeasurementResultFile(outputFolderPath, fileinfoMIP, OMEHelper.MakeOMEUUID(measurement.MeasurementUUID_OmeMip), measurementResult, imagingResult);
                }
                //OME-XML Projection SUM_
                if (isSUM)
                {
                    FileInfo fileinfoSUM = omeMaker.GetSavingFileinfo(outputFolderPath, imagingResult.ResultInfo.PlateID, "Sum.ome", "_");
                    // Both flags are set explicitly, so the SUM file is correct whether or not the
                    // MIP branch ran first.
                    measurementResult.mip = false;
                    measurementResult.sum = true;
                    omeMaker.SaveOMEMeasurementResultFile(outputFolderPath, fileinfoSUM, OMEHelper.MakeOMEUUID(measurement.MeasurementUUID_OmeSum), measurementResult, imagingResult);
                }
            }

            //ImageIndex.xmlの削除
            DeleteImageIndex(outputFolderPath);
        }

        /// <summary>
        /// Removes the ImageDatabase file from the given folder when present; both OME paths call
        /// it after their files are written.
        /// </summary>
        public void DeleteImageIndex(string imageIndexFolder)
        {
            string ii = System.IO.Path.Combine(imageIndexFolder, Welbetor.LS.ICM.ImageLib.Images.ImageDatabase.FILE_NAME);
            if (System.IO.File.Exists(ii))
            {
                FileUtil.DeleteFile(ii, 3, true);
            }
        }


        /// <summary>
        /// タイムキャンセル時にimageResultに記入したTPを、計測終了時にもう一度上書きする
        /// </summary>
        /// <param name="path"></param>
        /// <param name="time"></param>
        public static void UpdateImagingResult(string path, int time)
        {
            //こだわって、ImagingResult.xmlはここで書いておく。
            //どうも計測に入る前はここを通らずに、ここを通らずに完了しそう
            try
            {
                // Load, edit and save happen on the same path. LastTimePoint and the T range
                // maximum get the same value, so time 5 gives a T maximum of 5 next to
                // LastTimePoint 5.
                ImagingResult imagingResult = Welbetor.LS.ICM.Models.ModelData.Schema.ImagingResult.Load(path);
                imagingResult.ImageDataInfo.LastTimePoint = time;
                imagingResult.ImageDataInfo.DimensionsInfo.T.Max = time;
                imagingResult.Save(path);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a missing ImageDataInfo, is logged and
                // swallowed, leaving the file as it was.
                Provider.Current.WriteLog(new HandledException()
                {
                    Information = "Failed in update of ImagingResult.",
                    InnerException = ex,
                });
            }
        }

        /// <summary>
        /// AnalysisResult.xml
        /// </summary>
        public void SaveAnalysisResult(string outputFolderPath, bool isExitProcess, Measurement measurement, SettingProvider setting, bool isSameAnalysis)
        {
            MeasurementContext con = measurement.MeasurementContext;
            // Unlike the imaging result, the analysis result is always built new and overwrites
            // any existing file, so its creation stamp is that of the latest call.
            Welbetor.LS.ICM.Models.ModelData.Schema.AnalysisResult analysis = new Welbetor.LS.ICM.Models.ModelData.Schema.AnalysisResult()
            {
                StructVersion = "1.0"
            };
            analysis.FileInformation = new FileInformation()
            {
                Version = "1.0",
                Name = Welbetor.LS.ICM.Models.ModelData.Schema.AnalysisResult.XMLFILENAME,
                CreateTime = DateTime.Now,
                CreateUser = Environment.UserName,
                Description = measurement.CurerntDescription
            };
            // The folder dividing method comes from the recording items' path creator, whereas the
            // imaging result takes it from user settings.
            analysis.FolderDividingMethod = measurement.RecordingItems.RegionPathCreator.FolderDividingMethod;
            analysis.IsSameAnalysis = isSameAnalysis;
            // The analysis start and end times are read through .Value, so the context is expected
            // to hold both before this is called. PlateID is left null in this file.
            ResultInfo info = new ResultInfo()
            {
                BeginTime = con.AnalysisStartedTime.Value,
                EndTime = con.AnalysisEndTime.Value,
                Software = VersionInfoCollecter.AssemblyProductRaw,
                SoftwareVersion = VersionInfoCollecter.GetAssemblyFileVersion("R"),
                ProtocolPath = new ValueData<string>() { Value = "MeasurementProtocol.xml" },
                PlateID = null,
            };
            //計測品質で判定
            if (isExitProcess)
            {
                // For an exit process the stored analysis result is copied as is; any other call
                // records UnexpectedAbort.
                info.Result = con.AnalysisResult.Value;
            }
            else
            {
                info.Result = Welbetor.LS.ICM.Models.ModelData.Schema.EMeasurementResult.UnexpectedAbort;
            }
            analysis.ResultInfo = info;
            string path = Path.Combine(outputFolderPath, Welbetor.LS.ICM.Models.ModelData.Schema.AnalysisResult.XMLFILENAME);
            analysis.Save(path);
        }




        /// <summary>
        /// ID付き計測結果情報を取得する
        /// </summary>
        public MeasurementResult GetMeasurementResult(bool measurementCompleted, SettingProvider setting, EquipmentProvider equipmentProvider, Measurement mea, IFocusStatus zrv)
        {
            // Combines protocol, context, settings and equipment data. Product ID and serial
            // number come from the application's context view model, while ImagingResult's
            // MachineInfo takes them from MeasurementContext.
            var mmObj = mea.Protocol.Imaging;
            MeasurementContext con = mea.MeasurementContext;
            var cfg = equipmentProvider.Config;


            var mr = new MeasurementResult();
            mr.MeasurementUUID = OMEHelper.MakeOMEUUID(mea.MeasurementUUID);
            mr.ProductID = AppModel.CurrentInstance.MeasurementContextViewModel.ProductID;
            mr.SerialNumber = AppModel.CurrentInstance.MeasurementContextViewModel.SerialNumber;
            mr.SoftVersion = VersionInfoCollecter.AssemblyVersion;

            mr.FolderDividingMethod = setting.User.OtherUserParameters.FolderDividingMethod;
            mr.Dichroic = con.Dichroic;
            // Channels, objectives, Z, timelapse and focus settings are assigned from the protocol
            // as they are, while wells and sub-items are copied into new lists through ToList.
            mr.Channels = mmObj.Protocol.ChannelList;
            mr.ObjectiveLensList = mmObj.Protocol.ObjectiveList;
            mr.ZStackConditions = mmObj.Protocol.ZSetting;
            mr.TimelapsCondition = mmObj.Protocol.TimelapsSetting;
            mr.UsesSameAreaParWell = mmObj.Protocol.Wells.UsesSameSettingParWell;
            mr.SameAreaUsingWell = mmObj.Protocol.Wells.SameSetting;
            mr.Wells = mmObj.Protocol.Wells.ToList();
            mr.SpecializedSettingsBy = mmObj.Protocol.SubItemKeyMode;
            mr.SpecializedSettings = mmObj.Protocol.MeasurementSettingSubItems.ToList();
            mr.CO2Concentration_percent = mmObj.EnvironmentProtocol.CO2Concentration_percent;
            mr.CO2Gasflow_mlPerMin = mmObj.EnvironmentProtocol.CO2Gasflow_mlPerMin;
            mr.ChamberTemperature_degree = mmObj.EnvironmentProtocol.ChamberTemperature_degree;

            mr.Attachment = con.LoadedAttachment.Attachment;
            mr.SampleContainer = con.SelectedSampleContainer;
            // Item1 goes to ColumnCount and Item2 to RowCount, following the Col-then-Row order of
            // GetColRowCount for the selected container.
            Tuple<int, int> countRowColTuple = con.LoadedAttachment.GetColRowCount(con.SelectedSampleContainer);
            mr.ColumnCount = countRowColTuple.Item1;
            mr.RowCount = countRowColTuple.Item2;

            mr.BeginTime = con.MeasurementStartedTime;
            mr.EndTime = con.MeasurementEndTime;
            // Only HasCompleted gives Finished; every other ending, stopped or aborted alike, is
            // recorded as Failed.
            mr.RecordingStatus = con.HasCompleted.Value ? ERecordingStatus.Finished : ERecordingStatus.Failed;
            mr.DimensionsInfo = GetDimensionInfo(mmObj, con);
            mr.TotalImageCount = con.TotalImageCount;

            // Stitch Parameter
            mr.StitchParameter = mmObj.Protocol.Wells.StitchParameter;

            // The per-image size comes from the first enabled channel's camera and bit depth only,
            // so at least one channel must be enabled, or First throws.
            int imageSizePerSheet_Byte = EstimateIndexCalculater.GetImageFileSize_byte(mmObj.Protocol.EnabledChannels.First().CameraSetting, mr.StitchParameter.IsWritingStitchedImageEnabled,
                                                                                          mmObj.Protocol.EnabledChannels.First().ViewSetting.BitDepth);
            // Computed in double to avoid integer overflow, in decimal megabytes: 8,388,608 bytes
            // × 100 images / 1,000,000 = 838.8608 MB.
            mr.TotalFileSize_MB = (double)imageSizePerSheet_Byte * (double)mr.TotalImageCount / 1000000.0;

            // The operator is the Windows user running the software at save time, not necessarily
            // the one who started the measurement.
            var op = new DescriptionItem() { Tag = "Operator", Content = System.Environment.UserName };
            var des = new DescriptionItem() { Tag = "Description", Content = mea.CurerntDescription };
            mr.Descriptions = new List<DescriptionItem>() { op, des };

            // With a pinhole disk selector unit the protocol's chosen disk is used; otherwise the
            // first configured disk is assumed.
            mr.PinholeDisk = equipmentProvider.OptionUnits.IsPinholeDiskSelecterUnit ? mmObj.Protocol.PinholeDiskSetting.PinholeDisk : cfg.PinholeDisks.First();
            mr.PinholeDiskSpeed_rpm = mmObj.Protocol.PinholeDiskSetting.Speed;

            //シャッター管理するかどうか
            mr.DoShutterManagement = mmObj.Protocol.ChannelList.DoShutterManagement;

            //FlatFieldを取ったかどうかのオプション格納
            mr.FlatFieldCorrectSetting = mmObj.Protocol.FlatFieldCorrectSetting;

            //そのMPで測定可能なAF,SFが決まった時点で、それをメタデータにとる
            if (zrv != null)
            {
                // Set only when a focus status is passed; the OME paths pass null, so these keep
                // their defaults there.
                mr.IsAFAvailable = zrv.IsAfAbailable;
                mr.IsSFAvailable = zrv.IsSfAbailable;
            }

            mr.FocusCondition = mmObj.Protocol.FocusSetting;
            //カメラの撮影条件
            CameraSetting cs = mmObj.Protocol.EnabledChannels.First().CameraSetting;
            // The camera recorded is that of the first enabled channel, even when other channels
            // use different cameras.
            mr.Camera = cs.CameraConnectionInfo;
            return mr;
        }



        /// <summary>
        /// ImagingResult.xmlを作成するときに呼ぶ
        /// </summary>
        private DimensionsInfo GetDimensionInfo(ImagingProtocolProvider mes, MeasurementContext con)
        {
            // Starts from the main protocol and lets sub-items widen the result. C counts enabled
            // channels, while ChLabel spans their numbers: channels 2, 3 and 5 give C 1..3 and
            // ChLabel 2..5. Max and Min throw when no channel is enabled.
            int zMax = mes.Protocol.ZSetting.Slices;
            int cLMax = mes.Protocol.EnabledChannels.Max(ch => ch.Number);
            int cLMin = mes.Protocol.EnabledChannels.Min(ch => ch.Number);
            int cMax = mes.Protocol.EnabledChannels.Count;
            CheckSubItemDimensions(mes.Protocol.MeasurementSettingSubItems, ref zMax, ref cLMax, ref cLMin, ref cMax);

            int fMax;
            int aMax;
            // With a shared setting, F is the total field count across its areas: areas with 4 and
            // 9 fields give F 13 and A 2.
            if (mes.Protocol.Wells.UsesSameSettingParWell)//ウェルで同じAreaを使う
            {
                fMax = mes.Protocol.Wells.SameSetting.Areas.Sum(a => a.Fields.Count);
                aMax = mes.Protocol.Wells.SameSetting.Areas.Count;
            }
            else//ウェルで別々
            {
                // With per-well settings, F and A are the largest per-well totals, taken over all
                // wells whether enabled or not; Max throws if there are no wells.
                fMax = mes.Protocol.Wells.Max(w => w.Areas.Sum(a => a.Fields.Count));
                aMax = mes.Protocol.Wells.Max(w => w.Areas.Count);
            }

            // W counts only enabled wells.
            int wMax = mes.Protocol.Wells.Count(w => w.IsEnabled);

            // Timeは計測中に初期化するので、接続状態かどうか。。接続状態の場合は1で初期化する。Timeはここでは吸わない。
            int maxTime = con.LastTimePoint == null ? 1 : con.LastTimePoint.Value;
            // T runs from 1 to the last time point, or 1..1 while LastTimePoint is still null;
            // UpdateImagingResult later rewrites this maximum.
            DimensionsInfo info = new DimensionsInfo()
            {
                Z = new MinMax<int>() { Min = 1, Max = zMax },
                T = new MinMax<int>() { Min = 1, Max = maxTime },
                C = new MinMax<int>() { Min = 1, Max = cMax },
                F = new MinMax<int>() { Min = 1, Max = fMax },
                A = new MinMax<int>() { Min = 1, Max = aMax },
                W = new MinMax<int>() { Min = 1, Max = wMax },
                ChLabel = new MinMax<int>() { Min = cLMin, Max = cLMax }
            };
            return info;
        }

        /// <summary>
        /// Only raises zMax, cLMax and cMax and only lowers cLMin, so sub-items can widen but never
        /// shrink the main protocol's ranges; a null or empty collection leaves all four unchanged.
        /// </summary>
        private void CheckSubItemDimensions(ObservableCollection<MeasurementSettingSubItem> subItem, ref int zMax, ref int cLMax, ref int cLMin, ref int cMax) 
        {
            if (subItem == null || subItem.Count < 1) { return; }

            foreach (MeasurementSettingSubItem sub in subItem)
            {
                if (zMax < sub.ZSetting.Slices)
                {
                    zMax = sub.ZSetting.Slices;
                }
                // Where is lazy, so the enabled filter runs once for the loop and again for Count
                // below.
                var enSubChs = sub.Channels.Where(subCh => subCh.IsEnabled);
                foreach (var ch in enSubChs)
                {
                    if (cLMax < ch.Number)
                    {
                        cLMax = ch.Number;
                    }
                    if (cLMin > ch.Number)
                    {
                        cLMin = ch.Number;
                    }
                }
                // cMax takes the largest enabled-channel count of any single sub-item, not a sum:
                // a main protocol with 2 channels and sub-items with 3 and 1 give 3.
                int cVal = enSubChs.Count();
                if (cMax < cVal)
                {
                    cMax = cVal;
                }
            }
        }

        /// <summary>
        /// Returns the region of a single field that stays valid after NA-limited geometric
        /// correction. All four conditions must hold, including non-stitched output and at least
        /// one enabled channel; otherwise the result is null and no enable area is recorded.
        /// </summary>
        private Welbetor.LS.ICM.Models.ModelData.Primitive.RectangleInt GetEnableArea(Welbetor.LS.ICM.Models.ModelData.Schema.MeasurementProtocol protocol, SettingProvider setting)
        {
            ImagingProtocol ip = protocol.ImagingProtocol;
            FlatFieldCorrectSetting ffc = protocol.ImagingProtocol.FlatFieldCorrectSetting;
            bool isGeoCorrection = ffc.DoCorrection && ffc.DoGeometricCorrection;
            bool isEnableArea = setting.System.TrimmingParameterLimitOfGeometry.HasLimit();
            bool notStitchWell = !ip.Wells.StitchParameter.IsStitchEnabled || !ip.Wells.StitchParameter.IsWritingStitchedImageEnabled;
           
            if (isGeoCorrection && isEnableArea && notStitchWell && ip.EnabledChannels.Count > 0)//ここに設定してあるNaXYの最大値が有効エリア。ここから得られるROIよりも実際に出力される画像は大きい
            {
                Channel ch = ip.EnabledChannels.First();
                CameraAccessor ca = ch.CameraSetting.Camera;
                // Uses the first enabled channel's camera and its largest available binning.
                var binningMax = ca.IProperty.AvailableBinnings.Max();
                //開口サイズと比較。多い方を採用する。
                var deviceHW = ca.DeviceEffectiveHorizontalPixels_pixel;
                var deviceVW = ca.DeviceEffectiveVerticalPixels_pixel;
                // MaxNaX and MaxNaY are divided by 100 before being passed to GetEffectivePixels
                // together with the device pixel count and binning.
                int effectiveNaX = CameraAperture.GetEffectivePixels(deviceHW, binningMax, setting.System.TrimmingParameterLimitOfGeometry.MaxNaX / 100);
                int effectiveNaY = CameraAperture.GetEffectivePixels(deviceVW, binningMax, setting.System.TrimmingParameterLimitOfGeometry.MaxNaY / 100);
                var imInfo = new Welbetor.LS.ICM.ImageLib.Images.ImageDescription();
                // UpdateROIFromROIView after Merge is required so the RoiRect values returned
                // below reflect the merged description.
                StitchHelper.Merge(imInfo, ch, effectiveNaX, effectiveNaY, true); //個別もStitchも考慮せず、単純にNA制限のかかった幾何補正の出力サイズ
                imInfo.UpdateROIFromROIView();
                //一視野にしたとき実際に画像のROIがどこにあるか
                return new RectangleInt() { X = imInfo.RoiRectX, Y = imInfo.RoiRectY, Width = imInfo.RoiRectWidth, Height = imInfo.RoiRectHeight };
            }
            return null;
        }
    }
}
