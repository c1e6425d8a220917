/*
 * Loads the XML metadata files of one measurement folder into model objects and then makes them
 * agree with each other. Open checks that the directory exists and reads the imaging result,
 * measurement protocol and equipment configuration first. It then reads the attachment and sample
 * container, whose relative paths come from the protocol. The files those steps read throw
 * FileNotFoundException when absent, while the description, view setting, output info, calibration
 * list and OME header may be missing and yield null or an empty object. After reading, view
 * settings and output image info are copied into the protocol and imaging result, and a camera
 * accessor is built for each protocol channel. UpdateFileInfos is a separate later step that fills
 * stitched pixel sizes and adds channel entries for enabled channels the imaging result lacks.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.Models;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.PFData.MetaData.CQ1
{
    /// <summary>
    /// Holds the loaded models for one folder; the public setters let callers replace any model,
    /// and the later update steps act on whatever is set at that time.
    /// </summary>
    internal class CQ1DataFiles
    {
        /// <summary>
        /// Each name list is passed with the folder to MetaDataManager.GetFile, and a null result
        /// from it is treated as the file being absent.
        /// </summary>
        public static List<string> Imaging_Result_Names = new List<string> { "ImagingResult.xml" };
        public static List<string> Protocol_Names = new List<string> { "MeasurementProtocol.xml" };
        public static List<string> Equipment_Configuration_Names = new List<string> { "EquipmentConfiguration.xml" };
        public static List<string> Image_View_Setting_Names = new List<string> { "ImageViewSetting.xml" };
        public static List<string> Output_Image_Info_Names = new List<string> { "OutputImageInfo.xml" };
        public static List<string> Measurement_Description_Names = new List<string> { "MeasurementDescription.xml" };
        /// <summary>
        /// Subfolder of the measurement folder that holds the objective lens calibration list read
        /// at the end of Open.
        /// </summary>
        public static string Measurement_Calibration_Folder = "Calibration";
        public static string Objective_Lens_Calibration_List_Name = "ObjectiveLensCalibrationList.xml";
        public static string Measurement_Result_OME_Name = "MeasurementResult.ome.tif";
        public static string Measurement_Log_Folder = "Log";
        public static string Measurement_Log_File_Prefix = "MeasurementLog_";
        public static string Measurement_Log_Eixt_Message = "Recording Exit";

        /// <summary>
        /// Kept private because it is only used during Open to push per-channel view settings into
        /// the protocol; null when its file is missing.
        /// </summary>
        private ImageViewSetting imageViewSetting;

        /// <summary>
        /// Null when its file is missing, which makes UpdateFromOutputImageInfo and
        /// CheckAndChangeAnalysisZTarget do nothing.
        /// </summary>
        private OutputImageInfo outputImageInfo;

        private string folder;
        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        private ImagingResult imagingResult;
        public ImagingResult ImagingResult
        {
            get { return imagingResult; }
            set { imagingResult = value; }
        }

        private MeasurementProtocol measurementProtocol;
        public MeasurementProtocol MeasurementProtocol
        {
            get { return measurementProtocol; }
            set { measurementProtocol = value; }
        }

        private EquipmentConfiguration equipmentConfiguration;
        public EquipmentConfiguration EquipmentConfiguration
        {
            get { return equipmentConfiguration; }
            set { equipmentConfiguration = value; }
        }

        private MeasurementDescription measurementDescription;
        public MeasurementDescription MeasurementDescription
        {
            get { return measurementDescription; }
            set { measurementDescription = value; }
        }

        private Attachment attachment;
        public Attachment Attachment
        {
            get { return attachment; }
            set { attachment = value; }
        }

        private AdditionalAttachment additionalAttachment;
        public AdditionalAttachment AdditionalAttachment
        {
            get { return additionalAttachment; }
            set { additionalAttachment = value; }
        }

        private Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer sampleContainer;
        public Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer SampleContainer
        {
            get { return sampleContainer; }
            set { sampleContainer = value; }
        }

        private ObjectiveLensCalibrationList objectiveLensCalibrationList;
        public ObjectiveLensCalibrationList ObjectiveLensCalibrationList
        {
            get { return objectiveLensCalibrationList; }
            set { objectiveLensCalibrationList = value; }
        }

        private CQ1OMEHeader omeHeader;
        public CQ1OMEHeader OMEHeader
        {
            get { return omeHeader; }
            set { omeHeader = value; }
        }

        /// <summary>
        /// True only when the five models checked below are set; the description, additional
        /// attachment, calibration list and OME header are not part of the check.
        /// </summary>
        public bool ExistsAllFile()
        {
            return ImagingResult != null &&
                   MeasurementProtocol != null &&
                   EquipmentConfiguration != null &&
                   Attachment != null &&
                   this.SampleContainer != null;
        }

        /// <summary>
        /// Folder is assigned before anything else because UpdateCameraParameter copies the folder
        /// field into the camera parameters. If a read throws partway through, the properties
        /// assigned before it keep their new values and later ones keep their old ones.
        /// </summary>
        public void Open(string path)
        {
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("Convert error directory not found:" + path);
            Folder = path;
            ImagingResult = ReadImagingResult(path);
            MeasurementProtocol = ReadMeasurementProtocol(path);
            EquipmentConfiguration = ReadEquipmentConfiguration(path);
            MeasurementDescription = ReadMeasurementDescription(path);
            imageViewSetting = ReadImageViewSetting(path);
            outputImageInfo = ReadOutputImageInfo(path);
            // The protocol must already be loaded because the attachment, additional attachment
            // and container file names come from its MeasurementTarget and are combined with the
            // folder path.
            Attachment = ReadAttachment(path, MeasurementProtocol.MeasurementTarget.AttachmentPath.Value);
            // The additional attachment is optional; when the protocol names none, the property
            // keeps whatever value it already had, which is null on a new instance.
            if (MeasurementProtocol.MeasurementTarget.AdditionalAttachmentPath != null)
                AdditionalAttachment = ReadAdditionalAttachment(path, MeasurementProtocol.MeasurementTarget.AdditionalAttachmentPath.Value);
            this.SampleContainer = ReadSampleContainer(path, MeasurementProtocol.MeasurementTarget.ContainerPath.Value);
            ObjectiveLensCalibrationList = ReadObjectiveLensCalibrationList(Path.Combine(path, Measurement_Calibration_Folder), Objective_Lens_Calibration_List_Name);
            OMEHeader = ReadOMEHeader(path, Measurement_Result_OME_Name);
            // The update steps run only after every file is read, since they cross-reference the
            // protocol, imaging result and equipment configuration.
            UpdateFromImageViewSetting();
            UpdateFromOutputImageInfo();
            UpdateCameraParameter();
        }

        /// <summary>
        /// Call after Open. Pixel sizes are filled first, so the channel entries cloned in the
        /// second step already carry the filled width and height.
        /// </summary>
        public void UpdateFileInfos()
        {
            UpdateChannelInfoListFromImagingResult();
            UpdateAndCheckImagingResult();
        }

        private void UpdateChannelInfoListFromImagingResult()
        {
            StitchParameter stitch = ImagingResult.CameraApertureResults.StitchParameter;
            foreach (ChannelInfo channel in ImagingResult.ChannelInfoList)
            {
                // A channel is filled only when stitching and stitched-image writing are both on
                // and both pixel dimensions are 0. For example, a channel with 0 × 0 pixels takes
                // its width and height from StitchROIWidth and StitchROIHeight.
                if (stitch.IsStitchEnabled && stitch.IsWritingStitchedImageEnabled
                    && channel.PixelWidth == 0 && channel.PixelHeight == 0)
                {
                    channel.PixelWidth = channel.StitchROIWidth.Value;
                    channel.PixelHeight = channel.StitchROIHeight.Value;
                }
            }
        }
        /// <summary>
        /// The first channel info and the first calibration info serve as templates, and an empty
        /// list in either throws FileFormatException. For each enabled protocol channel number with
        /// no entry, a clone of the template is added with that number. If channels 1, 2 and 3 are
        /// enabled and only channel 1 exists, clones for 2 and 3 are appended.
        /// </summary>
        private void UpdateAndCheckImagingResult()
        {
            ChannelInfo channelInfo = ImagingResult.ChannelInfoList.FirstOrDefault();
            ChannelCalibrationInfo channelCalibrationInfo = ImagingResult.CalibrationInfoList.FirstOrDefault();
            if (channelInfo == null || channelCalibrationInfo == null)
            {
                throw new FileFormatException("The channels of Protocol and ImagingResult is different");
            }
            foreach (Welbetor.LS.ICM.Models.ModelData.Schema.Channel ch in measurementProtocol.ImagingProtocol.EnabledChannels)
            {
                if (ImagingResult.ChannelInfoList.Where(item => item.Ch == ch.Number).Count() == 0)
                {
                    ChannelInfo cp = channelInfo.Clone() as ChannelInfo;
                    cp.Ch = ch.Number;
                    ImagingResult.ChannelInfoList.Add(cp);
                }

                if (ImagingResult.CalibrationInfoList.Where(item => item.Ch == ch.Number).Count() == 0)
                {
                    ChannelCalibrationInfo cpc = channelCalibrationInfo.Clone() as ChannelCalibrationInfo;
                    cpc.Ch = ch.Number;
                    ImagingResult.CalibrationInfoList.Add(cpc);
                }
            }
        }

        /// <summary>
        /// Pairs protocol channels with view settings by channel number and casts each match to
        /// ViewSetting. Channels without a matching setting keep their current one. If several
        /// settings share a number, the one later in the list is assigned last and stays.
        /// </summary>
        private void UpdateFromImageViewSetting()
        {
            if (imageViewSetting == null)
                return;
            foreach (var e in from ch in MeasurementProtocol.ImagingProtocol.ChannelList
                              from setting in imageViewSetting.ChannelViewSettingList
                              where ch.Number == setting.Ch
                              select new { ch, setting })
                e.ch.ViewSetting = (ViewSetting)e.setting;
        }

        /// <summary>
        /// The same ImageFileInfo from the output info is given to both the protocol and the
        /// imaging result, and then the analysis Z target is checked against it.
        /// </summary>
        private void UpdateFromOutputImageInfo()
        {
            if (outputImageInfo == null)
                return;
            MeasurementProtocol.ImagingProtocol.ImageFileInfo = outputImageInfo.ImageFileInfo;
            ImagingResult.ImageFileInfo = outputImageInfo.ImageFileInfo;
            CheckAndChangeAnalysisZTarget();
        }

        private void CheckAndChangeAnalysisZTarget()
        {
            // A protocol saved without its analysis section (AnalysisOnTheFlyEnabled off) has no
            // analysis Z target to check.
            if (outputImageInfo == null || MeasurementProtocol.AnalysisProtocol == null)
                return;
            SaveImageFileInfo imageFileInfo = outputImageInfo.ImageFileInfo;
            ZTargetType zTargetType = MeasurementProtocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget;
            // If the image kind the current Z target needs was written, the target stays as it is.
            // AllData and CenterOne both need slices, MIP needs MIP images and Sum needs SUM
            // images; any other target falls through to be replaced.
            if (zTargetType == ZTargetType.AllData || zTargetType == ZTargetType.CenterOne)
            {
                if (imageFileInfo.ExistsSlice)
                    return;
            }
            else if (zTargetType == ZTargetType.MIP)
            {
                if (imageFileInfo.ExistsMIP)
                    return;
            }
            else if (zTargetType == ZTargetType.Sum)
            {
                if (imageFileInfo.ExistsSUM)
                    return;
            }
            // The replacement prefers slices, then MIP, then Sum. If none exists, it stays
            // AllData. For example, a MIP target with no MIP images but with slices becomes
            // AllData, and with only SUM images it becomes Sum.
            ZTargetType newType = ZTargetType.AllData;
            if (!imageFileInfo.ExistsSlice)
            {
                if (imageFileInfo.ExistsMIP)
                    newType = ZTargetType.MIP;
                else if (imageFileInfo.ExistsSUM)
                    newType = ZTargetType.Sum;
            }
            MeasurementProtocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget = newType;
        }

        /// <summary>
        /// In the first pass every camera port's data folder, and its CameraLink folder when
        /// present, is pointed at this measurement folder.
        /// </summary>
        private void UpdateCameraParameter()
        {
            foreach (var port in EquipmentConfiguration.CameraPortInfos)
            {
                var para = port.CameraParameter;
                para.Camera.DataForlder = folder;
                if (para.Grabber != null)
                    if (para.Grabber.CameraLink != null)
                        para.Grabber.CameraLink.DataForlder = folder;
            }

            // Caches loaded camera parameters by ini file path, so channels sharing a camera load
            // the file only once.
            var cams = new Dictionary<string, CameraBaseParameter>();
            foreach (Welbetor.LS.ICM.Models.ModelData.Schema.Channel ch in MeasurementProtocol.ImagingProtocol.ChannelList)
            {
                // Single throws when no aperture result or port matches the channel's camera, or
                // when more than one does.
                var aperture = ImagingResult.CameraApertureResults.Single(e => e.CameraNumber == ch.CameraSetting.Number);
                var port = EquipmentConfiguration.CameraPortInfos.Single(e => e.SimpleCameraParameterKey == ch.CameraSetting.SimpleCameraParameterKey);
                CameraBaseParameter cameraParameter = null;
                if (cams.ContainsKey(port.CameraParameter.Camera.CamIniFile))
                {
                    cameraParameter = cams[port.CameraParameter.Camera.CamIniFile];
                }
                else if (File.Exists(port.CameraParameter.Camera.CamIniFile))
                {
                    cameraParameter = CameraBaseParameter.Load(port.CameraParameter.Camera.CamIniFile);
                    cams.Add(port.CameraParameter.Camera.CamIniFile, cameraParameter);
                }
                // A camera loaded from its ini file supplies the specification and property, and
                // the aperture result supplies the effective pixel counts.
                if (cameraParameter != null)
                {
                    ch.CameraSetting.Camera = new CameraAccessor(cameraParameter.CameraBaseSpecification,
                                                                cameraParameter.CameraBaseProperty,
                                                                    aperture.ApertureHorizontalPixels,
                                                                 aperture.ApertureVerticalPixels);
                }
                else
                {
                    // With no ini file on disk, the accessor is derived from the imaging result
                    // instead. That uses the channel's own info, or the first info when none
                    // matches; SingleOrDefault throws if several share the number.
                    var info = ImagingResult.ChannelInfoList.SingleOrDefault(e => e.Ch == ch.Number);
                    if (info == null)
                        info = ImagingResult.ChannelInfoList.First();
                    var magnification = MeasurementProtocol.ImagingProtocol.ObjectiveList[ch.ObjectiveIndex].Magnification;
                    // The cell size is the pixel size divided by binning and multiplied by the
                    // objective magnification. For example, 0.65 / 2 × 20 = 6.5 µm.
                    ch.CameraSetting.Camera = new CameraAccessor
                    {
                        EffectiveHorizontalPixels_pixel = aperture.ApertureHorizontalPixels,
                        EffectiveVerticalPixels_pixel = aperture.ApertureVerticalPixels,
                        HorizonalCellSize_um = info.HorizontalPixelSize / ch.CameraSetting.Binning * magnification,
                        VerticalCellSize_um = info.VerticalPixelSize / ch.CameraSetting.Binning * magnification
                    };
                }
            }
        }

        /// <summary>
        /// A missing imaging result throws, because Open and the update steps cannot proceed
        /// without it.
        /// </summary>
        public ImagingResult ReadImagingResult(string path)
        {
            var file = MetaDataManager.GetFile(path, Imaging_Result_Names);
            if (file == null)
                throw new FileNotFoundException("Imaging result isn't found");
            return ImagingResult.Load(file.FullName);
        }

        public MeasurementProtocol ReadMeasurementProtocol(string path)
        {
            var file = MetaDataManager.GetFile(path, Protocol_Names);
            if (file == null)
                throw new FileNotFoundException("Measurement protocol isn't found");
            return MeasurementProtocol.Load(file.FullName, ProtocolUpdater.Execution);
        }

        public EquipmentConfiguration ReadEquipmentConfiguration(string path)
        {
            var file = MetaDataManager.GetFile(path, Equipment_Configuration_Names);
            if (file == null)
                throw new FileNotFoundException("Equipment configuration isn't found");
            return EquipmentConfiguration.Load(file.FullName);
        }

        /// <summary>
        /// fileName comes from the protocol and is combined with the folder path; a missing file
        /// throws.
        /// </summary>
        public Attachment ReadAttachment(string path,string fileName)
        {
            var file = new FileInfo(Path.Combine(path, fileName));
            if (!file.Exists)
                throw new FileNotFoundException("Attachment isn't  found");
            return Attachment.Load(file.FullName);
        }

        public Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer ReadSampleContainer(string path,string fileName)
        {
            var file = new FileInfo(Path.Combine(path, fileName));
            if (!file.Exists)
                throw new FileNotFoundException("Sample container isn't found");
            var container = Welbetor.LS.ICM.Models.ModelData.Schema.SampleContainer.Load(file.FullName);
            // TargetFolder is reset to None after every load, whatever value the file held.
            container.TargetFolder = ETargetFolder.None;
            return container;
        }

        /// <summary>
        /// Returns null when the file is absent, so UpdateFromImageViewSetting skips its work.
        /// </summary>
        public ImageViewSetting ReadImageViewSetting(string path)
        {
            var file = MetaDataManager.GetFile(path, Image_View_Setting_Names);
            if (file == null)
                return null;
            return ImageViewSetting.Load(file.FullName);
        }

        public OutputImageInfo ReadOutputImageInfo(string path)
        {
            var file = MetaDataManager.GetFile(path, Output_Image_Info_Names);
            if (file == null)
                return null;
            return OutputImageInfo.Load(file.FullName);
        }

        public MeasurementDescription ReadMeasurementDescription(string path)
        {
            var file = MetaDataManager.GetFile(path, Measurement_Description_Names);
            if (file == null)
                return null;
            return MeasurementDescription.Load(file.FullName);
        }

        public AdditionalAttachment ReadAdditionalAttachment(string path,string fileName)
        {
            var file = new FileInfo(Path.Combine(path, fileName));
            if (!file.Exists)
                throw new FileNotFoundException("Additional attachment isn't found");
            return AdditionalAttachment.Load(file.FullName);
        }

        /// <summary>
        /// A missing file yields an empty list rather than null, so readers of
        /// ObjectiveLensCalibrationList need no null check.
        /// </summary>
        public ObjectiveLensCalibrationList ReadObjectiveLensCalibrationList(string path,string fileName)
        {
            var file = new FileInfo(Path.Combine(path, fileName));
            if (!file.Exists)
                return new ObjectiveLensCalibrationList();
            return ObjectiveLensCalibrationList.Load(file.FullName);
        }

        /// <summary>
        /// Both a missing file and any exception during loading give an empty header, so a broken
        /// OME file never stops Open.
        /// </summary>
        public CQ1OMEHeader ReadOMEHeader(string path,string fileName)
        {
            var file = new FileInfo(Path.Combine(path, fileName));
            if (!file.Exists)
                return new CQ1OMEHeader();
            try
            {
                return CQ1OMEHeader.Load(file.FullName);
            }
            catch
            {
                return new CQ1OMEHeader();
            }
        }
    }
}
