/*
 * Writes the CV8000-style metadata files for one measurement and feeds its measurement log while
 * images are written. InitializeCV8kMetadataOfMeasurementStart must run first. It fixes the output
 * folder and plate names, then builds the well plate product, the measurement setting and the log
 * creator in that order, because each step reads properties the previous one set. It then writes
 * the well plate and measurement detail files only if they are not already on disk.
 * SaveCV8kMetadataOfMeasurementEnd rewrites those two files with the final measurement state and
 * closes the log, detaching the event handlers attached at the start. Each creation step logs its
 * exception instead of throwing, so a failed file leaves its property null or at its previous
 * value and the remaining steps still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Welbetor.LS.BTS.Measurement.Data;

using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Utility.CV8kMetadataCreator;

namespace Welbetor.LS.ICM.Model.Models
{
    public class CV8kMetadataManager
    {
        /// <summary>
        /// Forwards to CV8kMetadataCreator on each read.
        /// </summary>
        public static List<string> CV8000FileExtensionList => CV8kMetadataCreator.CV8000FileExtensionList;

        /// <summary>
        /// Set by the start method. Every later save reads IsValidateXML from it, so the end method
        /// must not run before the start method.
        /// </summary>
        public CV8kMetadataCreateParameter Parameter { get; set; }
        public string OutputPath { get; set; }
        /// <summary>
        /// PlateID is the plate name built with an empty suffix and names the measurement setting
        /// file. PlateIDAndSuffix adds WPINameSuffix and names both the well plate file and the
        /// well plate itself.
        /// </summary>
        public string PlateID { get; set; }
        public string PlateIDAndSuffix { get; set; }

        /// <summary>
        /// Each file name is kept beside its object because CreateMeasurementDetail passes every
        /// name together with its object to the detail creator.
        /// </summary>
        public string MeasurementSettingFileName { get; set; }
        public MeasurementSetting MeasurementSetting { get; set; }
        public string WellPlateProductFileName { get; set; }
        public WellPlateProduct WellPlateProduct { get; set; }
        public string WellPlateFileName { get; set; }
        public WellPlate WellPlate { get; set; }
        public string MeasurementDetailFileName { get; set; }
        public MeasurementDetail MeasurementDetail { get; set; }

        /// <summary>
        /// Null when creation failed; AddMeasurementLogRecordNormal and
        /// WriteCacheMeasurementLogRecordFastTime check for that before writing.
        /// </summary>
        public MeasurementLogCreator MeasurementLogCreator { get; set; }
        /// <summary>
        /// Holds the delegate attached to AddImageIndexForImageWriterRec, so
        /// CloseMeasurementLogCreator detaches the same handler whichever timelapse mode chose it.
        /// </summary>
        private Action<ImageDescription> addMeasurementLogRecord;

        //「MeasurementSettings.xml」の出力に失敗したとき、メッセージが表示されないので、抑止する
        static public List<AlarmDefines> SuppressAlarmList = new List<AlarmDefines>()
        {
            AlarmDefines.SOFTWARE_ERROR_R_MEASSET_XML_OF_CV8K_MEASUREMENT_CREATOR,
        };
        /// <summary>
        /// Returns null when the format check passes or when its alarm is in SuppressAlarmList. A
        /// suppressed alarm is still written here as a system alarm, so callers only receive alarms
        /// that are not suppressed.
        /// </summary>
        public static AlarmDefines? CheckOutputCVFormat(SystemSetting system, UserSetting user, MeasurementProtocol protocol, int fieldOverlapX, int fieldOverlapY)
        {
            AlarmDefines? alarmDefines = CV8kMetadataCreator.CheckOutputCVFormat(system, user, protocol, fieldOverlapX, fieldOverlapY);
            if (alarmDefines.HasValue && SuppressAlarmList.Contains(alarmDefines.Value))
            {
                Provider.Current.WriteAlarm(EAlarmKind.SystemAlarm, alarmDefines.Value);
                alarmDefines = null;
            }
            return alarmDefines;
        }



        public void InitializeCV8kMetadataOfMeasurementStart(CV8kMetadataCreateParameter parameter, string measurementFolder,
            Experiment experiment, Measurement measurement, EquipmentConfiguration equip, ImagingResult imagingResult,
            SettingProvider setting, ImageAcquisition imageAcquisition)
        {
            // use CV8kMetadataCreator
            AttachmentProvider ap = measurement.MeasurementContext.LoadedAttachment;
            SampleContainer container = measurement.MeasurementContext.SelectedSampleContainer;
            MeasurementProtocol protocol = measurement.Protocol.MeasurementProtocol;

            // These four properties must be set before any Create step, since every step combines
            // OutputPath with its file name and reads Parameter.
            this.Parameter = parameter;
            this.OutputPath = GetOutputFolder(measurementFolder, parameter.OutputFolderType);
            this.PlateID = CV8kMetadataCreator.GetPlateName(measurement.PlateID, "");
            this.PlateIDAndSuffix = CV8kMetadataCreator.GetPlateName(measurement.PlateID, parameter.WPINameSuffix);

            if (Directory.Exists(OutputPath) == false)
            {
                Directory.CreateDirectory(OutputPath);
            }
            // The product must exist first: CreateMeasurementSetting and CreateWellPlate pass
            // this.WellPlateProduct to the creator, and the log creator reads the
            // MeasurementSetting built next.
            CreateWellPlateProduct(container, ap.Attachment, ap.AdditionalAttachment);
            CreateMeasurementSetting(protocol, imagingResult, equip);
            OpenMeasurementLogCreator(protocol, imageAcquisition);
            string wpiFileName;
            // The check uses the same path that CreateWellPlate saves to. When the file is kept,
            // WellPlate and WellPlateFileName are not set here, and the detail built below
            // receives whatever values this instance holds.
            if (File.Exists(GetWellPlateFileInfo(out wpiFileName)) == false)
            {   // R/S分散処理時でMasterJobが既にWPIファイルを作成済みの場合は、ここで作成しない
                CreateWellPlate(measurement);
            }
            string mdFileName;
            if (File.Exists(GeMeasurementDetailFileInfo(out mdFileName)) == false)
            {   // R/S分散処理時でMasterJobが既にMeasurementDetailファイルを作成済みの場合は、ここで作成しない
                CreateMeasurementDetail(measurement, imagingResult);
            }
        }

        /// <summary>
        /// Always rewrites the well plate and detail files, replacing what was written at start, so
        /// they carry the final description and imaging result; the log is closed last.
        /// </summary>
        public void SaveCV8kMetadataOfMeasurementEnd(Measurement measurement, ImagingResult imagingResult, ImageAcquisition imageAcquisition)
        {
            // use CV8kMetadataCreator
            CreateWellPlate(measurement);
            CreateMeasurementDetail(measurement, imagingResult);
            CloseMeasurementLogCreator(imageAcquisition);
        }

        /// <summary>
        /// Any folder type other than Image or Projection writes straight into the
        /// measurement folder.
        /// </summary>
        private String GetOutputFolder(String measurementFolder, OutputFolderType outputFolderType)
        {
            string outputFolder = measurementFolder;
            // Example: folder "M1" with Image gives "M1\Image", and with Projection gives
            // "M1\Projection".
            if (outputFolderType == OutputFolderType.Image)
            {
                outputFolder = Path.Combine(measurementFolder, "Image");
            }
            else if (outputFolderType == OutputFolderType.Projection)
            {
                outputFolder = Path.Combine(measurementFolder, "Projection");
            }
            return outputFolder;
        }

        private void CreateWellPlateProduct(SampleContainer container, Attachment attachment, AdditionalAttachment sampleHolder)
        {
            // Cleared first, so a failed creation leaves null rather than an earlier object; later
            // steps receive that null.
            this.WellPlateProduct = null;
            this.WellPlateProductFileName = null;
            try
            {
                this.WellPlateProduct = CV8kMetadataCreator.CreateWellPlateProduct(container, attachment, sampleHolder);
                this.WellPlateProductFileName = CV8kMetadataCreator.GetWellPlateProductFileName(container);
                string fileName = System.IO.Path.Combine(this.OutputPath, this.WellPlateProductFileName);
                this.WellPlateProduct.SaveFile(fileName, true, this.Parameter.IsValidateXML);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException
                {
                    Information = System.Reflection.MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
        }

        private void CreateMeasurementSetting(MeasurementProtocol protocol, ImagingResult result, EquipmentConfiguration equip)
        {
            this.MeasurementSetting = null;
            this.MeasurementSettingFileName = null;
            try
            {
                // Needs WellPlateProduct from the previous step. PlateID, not PlateIDAndSuffix,
                // names this file.
                this.MeasurementSetting = CV8kMetadataCreator.CreateMeasurementSetting(this.Parameter, protocol, result, equip, this.WellPlateProduct);
                this.MeasurementSettingFileName = CV8kMetadataCreator.GetMeasurementSettingFileName(this.PlateID);
                string fileName = System.IO.Path.Combine(this.OutputPath, this.MeasurementSettingFileName);
                this.MeasurementSetting.SaveFile(fileName, this.Parameter.IsValidateXML);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException
                {
                    Information = System.Reflection.MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
        }

        private void CreateWellPlate(Measurement measurement)
        {
            try
            {
                // Unlike the product and setting steps, WellPlate is not cleared first, so a
                // failure keeps the previous object.
                this.WellPlate = CV8kMetadataCreator.CreateWellPlate(this.PlateIDAndSuffix, measurement.CurerntDescription, this.WellPlateProduct);
                string fileName;
                string filePathName = GetWellPlateFileInfo(out fileName);
                this.WellPlateFileName = fileName;
                this.WellPlate.SaveFile(filePathName, this.Parameter.IsValidateXML);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException
                {
                    Information = System.Reflection.MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
        }

        /// <summary>
        /// Shared by the start-time existence check and CreateWellPlate so both use one path; the
        /// name depends only on PlateIDAndSuffix.
        /// </summary>
        private string GetWellPlateFileInfo(out string fileName)
        {
            fileName = CV8kMetadataCreator.GetWellPlateFileName(this.PlateIDAndSuffix);
            return System.IO.Path.Combine(this.OutputPath, fileName);
        }

        private void CreateMeasurementDetail(Measurement measurement, ImagingResult result)
        {
            try
            {
                string folderName = measurement.RecordingItems.FolderName;

                string softwareVersion = Util.VersionInfoCollecter.GetAssemblyFileVersion("R");
                MeasurementProtocol protocol = measurement.Protocol.MeasurementProtocol;

                this.MeasurementDetail = CV8kMetadataCreator.CreateMeasurementDetail(folderName, softwareVersion,
                    protocol, result, this.MeasurementSettingFileName, this.MeasurementSetting,
                    this.WellPlateFileName, this.WellPlate, this.WellPlateProductFileName, this.WellPlateProduct);
                string fileName;
                string filePathName = GeMeasurementDetailFileInfo(out fileName);
                this.MeasurementDetailFileName = fileName;
                this.MeasurementDetail.SaveFile(filePathName, this.Parameter.IsValidateXML);
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException
                { 
                    Information = System.Reflection.MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
        }

        /// <summary>
        /// The detail file name takes no argument, so this path depends only on OutputPath.
        /// </summary>
        private string GeMeasurementDetailFileInfo(out string fileName)
        {
            fileName = CV8kMetadataCreator.GetMeasurementDetailFileName();
            return System.IO.Path.Combine(this.OutputPath, fileName);
        }

        private void OpenMeasurementLogCreator(MeasurementProtocol protocol, ImageAcquisition ia)
        {
            // Cleared so a failed creation leaves null, which the record handlers check.
            MeasurementLogCreator = null;

            try
            {
                MeasurementLogCreator = CV8kMetadataCreator.GetMeasurementLogCreator(OutputPath, Parameter, protocol, MeasurementSetting);

                // Normal timelapse writes each record as its image is indexed. Any other type
                // caches records, writes the cache when a field's acquisition ends and clears it
                // when the deliverer rolls back its index. With any other type, records of a
                // rolled-back field are never written.
                if (protocol.ImagingProtocol.TimelapsSetting.TimelapseSelectType == ETimelapseSelectType.Normal)
                {
                    addMeasurementLogRecord = AddMeasurementLogRecordNormal;
                    ia.Deliverer.AddImageIndexForImageWriterRec += addMeasurementLogRecord;
                }
                else
                {
                    addMeasurementLogRecord = AddMeasurementLogRecordFastTime;
                    ia.Deliverer.AddImageIndexForImageWriterRec += addMeasurementLogRecord;
                    ia.Deliverer.RollbackImageIndexForImageWriterRec += ClearCacheMeasurementLogRecordFastTime;
                    ia.EndAcquireFieldImage += WriteCacheMeasurementLogRecordFastTime;
                }
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException
                {
                    Information = System.Reflection.MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
        }

        /// <summary>
        /// The finally block detaches handlers even if Close throws. Removing a delegate that was
        /// never attached does nothing, so the fast-time handlers are also removed safely in Normal
        /// mode.
        /// </summary>
        public void CloseMeasurementLogCreator(ImageAcquisition ia)
        {
            try
            {
                MeasurementLogCreator.Close();
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException
                {
                    Information = System.Reflection.MethodBase.GetCurrentMethod().Name,
                    InnerException = ex
                });
            }
            finally
            {
                ia.Deliverer.AddImageIndexForImageWriterRec -= addMeasurementLogRecord;
                ia.Deliverer.RollbackImageIndexForImageWriterRec -= ClearCacheMeasurementLogRecordFastTime;
                ia.EndAcquireFieldImage -= WriteCacheMeasurementLogRecordFastTime;
            }
        }

        /// <summary>
        /// Exceptions are logged as trace entries instead of rethrown, so a failing record does not
        /// propagate to the event raiser.
        /// </summary>
        private void AddMeasurementLogRecordNormal(ImageDescription description)
        {
            if (MeasurementLogCreator != null)  //何かの問題で作成されていなかったらnullである
            {   // エラー処理
                try
                {
                    MeasurementLogCreator.WriteRecord(description);
                }
                catch (Exception ex)
                {
                    Provider.Current.WriteLog(new TraceLog { Information = ex.ToString() });
                }
            }
        }

        /// <summary>
        /// Only caches; nothing reaches the log until WriteCacheMeasurementLogRecordFastTime runs
        /// at the end of the field.
        /// </summary>
        private void AddMeasurementLogRecordFastTime(ImageDescription description)
        {
            MeasurementLogCreator.AddRecordCache(description);
        }
        private void WriteCacheMeasurementLogRecordFastTime()
        {
            if (MeasurementLogCreator != null)  //何かの問題で作成されていなかったらnullである
            {   // エラー処理
                try
                {
                    MeasurementLogCreator.WriteRecordCache();
                }
                catch (Exception ex)
                {
                    Provider.Current.WriteLog(new TraceLog { Information = ex.ToString() });
                }
            }
        }

        /// <summary>
        /// Runs on the deliverer's rollback event and drops records cached since the last write.
        /// </summary>
        private void ClearCacheMeasurementLogRecordFastTime()
        {
            MeasurementLogCreator.ClearRecordCache();
        }
    }
}
