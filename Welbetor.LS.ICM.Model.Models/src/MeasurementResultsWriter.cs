/*
 * Writes the files that record a measurement and its analysis into the experiment folder at fixed
 * points: SaveFilesOfMeasurementStart and SaveFilesOfMeasurementEnd bracket imaging, and
 * SaveFilesOfAnalysisStart and SaveFilesOfAnalysisEnd bracket analysis. Start calls save the
 * protocol with its target file names filled in, then the attachment, container and equipment
 * files it names. End calls add calibration data, the final result files and the database end
 * time. Metadata managers in the measurement's CV8kMetaDataManagerList are created at measurement
 * start in Rec mode, then saved and cleared at end, or closed and cleared if the end step throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.Analysis;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Utility.CV8kMetadataCreator;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 測定結果保存用クラス
    /// </summary>
    public class MeasurementResultsWriter
    {
        /// <summary>
        /// Shared by all save steps; SaveImagingResult gets false at measurement start and true at
        /// measurement end, and SaveAnalysisResult gets false at analysis start and true at
        /// analysis end.
        /// </summary>
        private MeasurementResultMaker resultMaker = new MeasurementResultMaker();

        /// <summary>
        /// 測定開始時の必要なファイル群をセーブする
        /// </summary>
        /// <param name="experiment"></param>
        /// <param name="measurement"></param>
        public void SaveFilesOfMeasurementStart(MeasurementContextViewModel contextVM, Experiment experiment, Measurement measurement,
            EquipmentProvider equipmentProvider, SettingProvider setting, IEnvironmentController environmentController, ImageAcquisition imageAcquisition, TargetSearchProvider targetSearchProvider)
        {
            // Every measurement file below is written under this subfolder of the experiment
            // folder, named by the measurement's recording items.
            string measurementFolder = Path.Combine(experiment.ExperimentFolderPath, measurement.RecordingItems.FolderName);
            string protocolPath = Path.Combine(measurementFolder, "MeasurementProtocol.xml");

            // SetMeasurementTarget edits the clone returned here, and that clone is the one saved
            // and whose target paths name the files copied below.
            MeasurementProtocol protocol = measurement.Protocol.MeasurementProtocol.Clone() as MeasurementProtocol;
            AttachmentProvider attachmentProvider = measurement.MeasurementContext.LoadedAttachment;
            SampleContainer container = measurement.MeasurementContext.SelectedSampleContainer;

            try
            {
                // Must run before the saves below, because the attachment, additional attachment
                // and container file names are read back from protocol.MeasurementTarget.
                SetMeasurementTarget(protocol, attachmentProvider, container);

                //プロトコルをセーブ
                protocol.Save(protocolPath);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            //Attachmentのコピー
            attachmentProvider.Attachment.Save(Path.Combine(measurementFolder, protocol.MeasurementTarget.AttachmentPath.Value));
            // Saved only when present; otherwise SetMeasurementTarget has set
            // AdditionalAttachmentPath to null, so the protocol names no such file.
            if (attachmentProvider.AdditionalAttachment != null)
            {
                attachmentProvider.AdditionalAttachment.Save(Path.Combine(measurementFolder, protocol.MeasurementTarget.AdditionalAttachmentPath.Value));
            }

            //SampleContainerのコピー
            container.Save(Path.Combine(measurementFolder, protocol.MeasurementTarget.ContainerPath.Value));

            //CameraIniFileのコピー
            #region パラメータファイル群（EquipmentConfiguration.xml、カメラパラメータファイル、カメラリンクパラメータ群）の保存
            SaveEquipmentConfigurationFiles(measurementFolder, equipmentProvider.Config, protocol);
            #endregion


            // ImageViewSetting.xml and OutputImageInfo.xml are written again by
            // SaveFilesOfMeasurementEnd, and that second write loads the file made here and
            // updates it instead of building a new one.
            SaveImageViewSetting(Path.Combine(measurementFolder, "ImageViewSetting.xml"), protocol.ImagingProtocol);

            SaveOutputImageInfo(Path.Combine(measurementFolder, "OutputImageInfo.xml"), protocol.ImagingProtocol);

            // The target search protocol is written only when the target search provider is not
            // idle.
            if (!targetSearchProvider.IsIdle)
            {
                //TargetSearchProtocolProvider のプロパティの値をプロトコルファイルに保存
                targetSearchProvider.ProtocolProvider.Save(measurementFolder);
            }

            // false marks the start-of-measurement result; no dark or shading paths exist yet, so
            // both are null. The returned result is passed on to the metadata managers.
            ImagingResult imagingResult = resultMaker.SaveImagingResult(measurementFolder, measurement.PlateID, false, measurement, equipmentProvider, setting, null, null, imageAcquisition);

            //校正情報を追加（メモリ上に存在する、システム画面で保存した校正情報をコピー）
            string calibrationSourcePath = Path.Combine(FolderUtil.GetCalibrationFolder(), "ObjectiveLensCalibrationList.xml");
            // The calibration list is copied only if it exists in the calibration folder; the
            // Calibration subfolder is created when needed and an existing copy is overwritten.
            string calibrationDestDir = Path.Combine(measurementFolder, "Calibration");
            string calibrationDestPath = Path.Combine(calibrationDestDir, "ObjectiveLensCalibrationList.xml");
            if (File.Exists(calibrationSourcePath))
            {
                if (!Directory.Exists(calibrationDestDir))
                {
                    Directory.CreateDirectory(calibrationDestDir);
                }
                File.Copy(calibrationSourcePath, calibrationDestPath, true);
            }

            environmentController.SaveSetting(measurementFolder);

            // Runs last so the managers receive the imaging result saved above; the recording mode
            // decides whether any managers are created.
            InitializeCV8kMetadataOfMeasurementStart(contextVM.RecordingMode.Status, experiment, measurement, equipmentProvider, setting, imageAcquisition, measurementFolder, imagingResult);
        }

        /// <summary>
        /// Copies the camera files used by enabled channels into the measurement folder and saves
        /// EquipmentConfiguration.xml with those files named by bare file name.
        /// </summary>
        private void SaveEquipmentConfigurationFiles(string measurementFolder, EquipmentConfiguration config, MeasurementProtocol protocol)
        {
            // Paths are rewritten on customizedEquipmentConfig, the object saved as
            // EquipmentConfiguration.xml at the end; config itself is only read in this method.
            EquipmentConfiguration customizedEquipmentConfig = EquipmentConfiguration.GetInstance(config.GetElement());

            // 撮像で使用する cameraParameter
            foreach (IGrouping<string, Channel> keys in protocol.ImagingProtocol.EnabledChannels.GroupBy(ch => ch.CameraSetting.SimpleCameraParameterKey))
            {
                // Grabberの種類
                IEnumerable<CameraPortInformation> cameraPorts = config.CameraPortInfos.Where(cameraPort => cameraPort.SimpleCameraParameterKey == keys.Key);
                // Channels were grouped by camera parameter key, so each port is handled once even
                // if several channels share it; e.g. three enabled channels with keys K1, K1, K2
                // give two passes. SingleOrDefault gives null when no port has the key and throws
                // if more than one does.
                CameraPortInformation cameraPortInfo = cameraPorts.SingleOrDefault();

                // A key with no matching port is skipped, so nothing is copied or relinked for it.
                if(cameraPortInfo != null)
                {
                    // CAMファイル
                    if(File.Exists(cameraPortInfo.CameraParameter.Camera.CamIniFile))
                    {
                        //カメラで使用するCAMファイルを.xml名でコピーする
                        string dest_fileName = Path.GetFileName(cameraPortInfo.CameraParameter.Camera.CamIniFile);
                        string dest_file_FullName = Path.Combine(measurementFolder, dest_fileName);
                        // The CAM file keeps its own name in the measurement folder, and an
                        // existing file of that name is overwritten.
                        File.Copy(cameraPortInfo.CameraParameter.Camera.CamIniFile, dest_file_FullName, true);

                        // EquipmentConfiguration.xml にコピー先のファイル名を記載する
                        CameraPortInformation customized = customizedEquipmentConfig.CameraPortInfos.Where(cameraPort => cameraPort.SimpleCameraParameterKey == keys.Key).SingleOrDefault();
                        // The saved configuration now names the copy by the same bare file name it
                        // was written under.
                        customized.CameraParameter.Camera.CamIniFileRelativePath = dest_fileName;
                    }
                }

                // Camera Link ini files are handled only for ports whose grabber has a Camera Link
                // section with a non-empty relative path list; the files actually copied come from
                // IniFileList.
                if (cameraPortInfo != null && cameraPortInfo.CameraParameter.Grabber.CameraLink != null && cameraPortInfo.CameraParameter.Grabber.CameraLink.IniFileRelativePathList.Count > 0)
                {
                    // 実際は1つしかサポートしてないが一応Listに

                    // ini (Camera Link専用)
                    List<string> cameraLinkIniFilePathList = cameraPortInfo.CameraParameter.Grabber.CameraLink.IniFileList;
                    // This Clear acts on the customized copy's port, so the live config's
                    // relative path list in memory stays as it is.
                    CameraPortInformation customized = customizedEquipmentConfig.CameraPortInfos.Where(cameraPort => cameraPort.SimpleCameraParameterKey == keys.Key).SingleOrDefault();
                    customized.CameraParameter.Grabber.CameraLink.IniFileRelativePathList.Clear();

                    foreach (string cameraLinkIniFilePath in cameraLinkIniFilePathList)
                    {
                        if (File.Exists(cameraLinkIniFilePath))
                        {
                            //カメラで使用するINIファイルを.xml名でコピ-する
                            string dest_fileName = Path.GetFileName(cameraLinkIniFilePath);
                            string dest_file_FullName = Path.Combine(measurementFolder, dest_fileName);
                            // Each ini file is copied under its own name, overwriting any existing
                            // file in the measurement folder.
                            File.Copy(cameraLinkIniFilePath, dest_file_FullName, true);

                            // EquipmentConfiguration.xml にコピー先のファイル名を記載する
                            // Each ini file that exists adds its bare file name to the saved copy.
                            // A missing ini file is skipped silently and is not listed.
                            customized.CameraParameter.Grabber.CameraLink.IniFileRelativePathList.Add(dest_fileName);
                        }
                    }
                }
            }

            // EquipmentConfiguration.xml をコピー
            customizedEquipmentConfig.Save(Path.Combine(measurementFolder, "EquipmentConfiguration.xml"));
        }

        /// <summary>
        /// Copies flat-field calibration data into a Calibration folder and returns, through
        /// darkPathResult and shadingPathResult, what
        /// CopyFlatFieldCorrectionImagesToCurrentRecordingItemsFolder reports; called only when
        /// flat-field correction is on.
        /// </summary>
        private void SaveCalibrationFile(Experiment experiment, Measurement measurement, ImageAcquisition imageAcquisition, out Dictionary<int, string> darkPathResult, out Dictionary<int, string> shadingPathResult)
        {
            //レポートファイルはこのメソッドよりも先に保存されているので、先にディレクトリを作成しておく
            string calibrationFolder = Path.Combine(measurement.RecordingItemsFolderName, "Calibration");
            // A failure creating the folder or copying the camera calibration list is only logged,
            // and the method carries on.
            try
            {
                if (!Directory.Exists(calibrationFolder))
                {
                    Directory.CreateDirectory(calibrationFolder);
                }
                //Camera Calibration List
                FileInfo cameraCalibrationFile = experiment.CurrentMeasurement.FlatFieldCorrector.CreateCameraCalibrationFileInfo();
                // A missing calibration file is not an error; nothing is copied.
                if (cameraCalibrationFile.Exists)
                {
                    cameraCalibrationFile.CopyTo(Path.Combine(calibrationFolder, cameraCalibrationFile.Name), true);
                }
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { Information = $"Failed to save CameraCalibrationList. {ex}" });
            }

            //Flat Field CCF Data
            DirectoryInfo flatFieldCcfDataDirectory = experiment.CurrentMeasurement.FlatFieldCorrector.DefaultWorkDirectory;

            //外部撮像カメラで撮像した CCF データを、レポート用ファイルにコピーする
            imageAcquisition.CopyFlatFieldCorrectionImagesToCurrentRecordingItemsFolder(flatFieldCcfDataDirectory,
                out darkPathResult, out shadingPathResult);

            // Unlike the two logged copies, an exception from the CCF image copy above is not
            // caught here and reaches SaveFilesOfMeasurementEnd, which releases the metadata
            // managers and rethrows. The geometry file copy below is again only logged on failure.
            try
            {
                //Geometry File
                FileInfo geometryFile = experiment.CurrentMeasurement.FlatFieldCorrector.CreateGeometryParameterFileInfo();
                if (geometryFile.Exists)
                {
                    geometryFile.CopyTo(Path.Combine(calibrationFolder, geometryFile.Name), true);
                }
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new TraceLog { Information = $"Failed to save GeometryFile. {ex}" });
            }
        }

        /// <summary>
        /// 測定終了時の必要なファイル群をセーブする
        /// </summary>
        /// <param name="experiment"></param>
        /// <param name="measurement"></param>
        public void SaveFilesOfMeasurementEnd(Experiment experiment, Measurement measurement,
            EquipmentProvider equipmentProvider, SettingProvider setting, ImageAcquisition imageAcquisition)
        {
            try
            {
                string measurementFolder = Path.Combine(experiment.ExperimentFolderPath, measurement.RecordingItems.FolderName);

                // Both stay null when flat-field correction is off, so SaveImagingResult then gets
                // no dark or shading paths.
                Dictionary<int, string> darkPathResult = null;
                Dictionary<int, string> shadingPathResult = null;
                if (setting.StitchParameter.FlatFieldCorrectionMode != EFlatFieldCorrection.NoCorrection)
                {
                    SaveCalibrationFile(experiment, measurement, imageAcquisition, out darkPathResult, out shadingPathResult);
                }

                // true marks the end-of-measurement result, now with any calibration image paths
                // found above.
                ImagingResult imagingResult = resultMaker.SaveImagingResult(measurementFolder, measurement.PlateID, true, measurement, equipmentProvider, setting,
                    darkPathResult, shadingPathResult, imageAcquisition);
                experiment.CopyMapFolder();
                measurement.SaveDescription();

                //OutputImageInfo.xmlを保存する
                MeasurementProtocol protocol = measurement.Protocol.MeasurementProtocol;
                SaveImageViewSetting(Path.Combine(measurementFolder, "ImageViewSetting.xml"), protocol.ImagingProtocol);
                SaveOutputImageInfo(Path.Combine(measurementFolder, "OutputImageInfo.xml"), protocol.ImagingProtocol);

                // Saving metadata comes last and clears the manager list when it succeeds.
                SaveCV8kMetadataOfMeasurementEnd(measurement, imageAcquisition, imagingResult);
            }
            catch
            {
                // Any failure in the end step closes each manager's measurement log and empties
                // the list before rethrowing, so no manager from this measurement stays open.
                ReleaseCV8kMetadataManager(measurement, imageAcquisition);
                throw;
            }
        }

        /// <summary>
        /// (分析のみの場合は先に呼ぶ必要があるため)分析開始時の必要なファイル群をセーブする
        /// </summary>
        /// <param name="experimentFolderPath"></param>
        /// <param name="measurement"></param>
        /// <param name="setting"></param>
        public void SaveFilesOfAnalysisStart(string experimentFolderPath, Measurement measurement, SettingProvider setting, EMeasurementStatus status)
        {
            // Nothing is written unless there is an analysis protocol with DoAnalyze set;
            // SaveFilesOfAnalysisEnd uses the same test, so start and end files come in pairs.
            if (measurement.Protocol.MeasurementProtocol.AnalysisProtocol == null || !measurement.Protocol.MeasurementProtocol.AnalysisProtocol.DoAnalyze)
            {
                return;
            }

            // Analysis files go to the analysis subfolder of the measurement folder, so a second
            // copy of the protocol, attachments and container is kept next to the analysis
            // results.
            string analysisParentFolder = Path.Combine(experimentFolderPath,
                measurement.RecordingItems.FolderName, measurement.RecordingItems.AnalysisRelativePath);
            MeasurementProtocol protocol = measurement.Protocol.MeasurementProtocol.Clone() as MeasurementProtocol;
            AttachmentProvider attachmentProvider = measurement.MeasurementContext.LoadedAttachment;
            SampleContainer container = measurement.MeasurementContext.SelectedSampleContainer;

            try
            {
                SetMeasurementTarget(protocol, attachmentProvider, container);

                //プロトコルをセーブ
                string protocolPath = Path.Combine(analysisParentFolder, "MeasurementProtocol.xml");
                protocol.Save(protocolPath);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            //Attachmentのコピー
            attachmentProvider.Attachment.Save(Path.Combine(analysisParentFolder, protocol.MeasurementTarget.AttachmentPath.Value));
            if (attachmentProvider.AdditionalAttachment != null)
            {
                attachmentProvider.AdditionalAttachment.Save(Path.Combine(analysisParentFolder, protocol.MeasurementTarget.AdditionalAttachmentPath.Value));
            }

            //SampleContainerのコピー
            container.Save(Path.Combine(analysisParentFolder, protocol.MeasurementTarget.ContainerPath.Value));

            //計測の場合は未分析、分析のみの場合は実施中
            bool isAnalyzing = status != EMeasurementStatus.AnalyzingOnly;
            // isAnalyzing is true for every status except AnalyzingOnly; false here marks the
            // start-of-analysis result.
            resultMaker.SaveAnalysisResult(analysisParentFolder, false, measurement, setting, isAnalyzing);
            // AnalysisViewSetting.xml uses the same load-and-update or create step as the image
            // view setting.
            SaveAnalysisViewSetting(Path.Combine(analysisParentFolder, "AnalysisViewSetting.xml"), protocol.AnalysisProtocol);
        }

        /// <summary>
        /// 分析結果をシリアライズし保存する
        /// </summary>
        public void SaveFilesOfAnalysisEnd(string experimentFolderPath, Measurement measurement, SettingProvider setting, EMeasurementStatus status)
        {
            if (measurement.Protocol.MeasurementProtocol.AnalysisProtocol == null || !measurement.Protocol.MeasurementProtocol.AnalysisProtocol.DoAnalyze)
            {
                return;
            }

            string analysisParentFolder = Path.Combine(experimentFolderPath, measurement.RecordingItems.FolderName, measurement.RecordingItems.AnalysisRelativePath);

            //計測の場合は未分析、分析のみの場合は実施中
            bool isAnalyzing = status != EMeasurementStatus.AnalyzingOnly;
            // true marks the end-of-analysis result.
            resultMaker.SaveAnalysisResult(analysisParentFolder, true, measurement, setting, isAnalyzing);

            // The end time is stored by a get, modify and set round trip on the feature database
            // info, after the result is saved.
            DBInfo info = measurement.RecordingItems.FeatureDataBase.GetFeatureDBInfo();
            info.EndAnalysisTime = DateTimeOffset.Now;
            measurement.RecordingItems.FeatureDataBase.SetFeatureDBInfo(info);
        }

        /// <summary>
        /// Resolves the same ImageViewSetting.xml path the start and end saves use, but from the
        /// measurement's own ExperimentFolderPath.
        /// </summary>
        public void SaveImageViewSetting(Measurement measurement)
        {
            string measurementFolder = Path.Combine(measurement.ExperimentFolderPath, measurement.RecordingItems.FolderName);
            MeasurementProtocol protocol = measurement.Protocol.MeasurementProtocol;
            SaveImageViewSetting(Path.Combine(measurementFolder, "ImageViewSetting.xml"), protocol.ImagingProtocol);
        }

        /// <summary>
        /// If the file exists it is loaded and the protocol's values are written into it; otherwise
        /// a new setting is built from the protocol. Either way the file is then rewritten.
        /// </summary>
        public void SaveImageViewSetting(string path, ImagingProtocol protocol)
        {
            ImageViewSetting imageViewSetting = null;
            if (File.Exists(path))
            {
                imageViewSetting = ImageViewSetting.Load(path);
                protocol.ToImageViewSetting(ref imageViewSetting);
            }
            else
            {
                imageViewSetting = protocol.GetImageViewSetting();
            }
            imageViewSetting.Save(path);
        }

        public void SaveAnalysisViewSetting(string path, AnalysisProtocol protocol)
        {
            AnalysisViewSetting analysisViewSetting = null;
            if (File.Exists(path))
            {
                analysisViewSetting = AnalysisViewSetting.Load(path);
                protocol.ToViewSetting(ref analysisViewSetting);
            }
            else
            {
                analysisViewSetting = protocol.GetAnalysisViewSetting();
            }
            analysisViewSetting.Save(path);
        }

        /// <summary>
        /// For an existing file only ImageFileInfo is replaced from the protocol and the rest of
        /// the loaded content is saved back as read; a new file is built whole by
        /// GetOutputImageInfo.
        /// </summary>
        public void SaveOutputImageInfo(string path, ImagingProtocol protocol)
        {
            OutputImageInfo outputImageInfo = null;
            if (File.Exists(path))
            {
                outputImageInfo = OutputImageInfo.Load(path);
                outputImageInfo.ImageFileInfo = protocol.GetImageFileInfoForOutput();
            }
            else
            {
                outputImageInfo = protocol.GetOutputImageInfo();
            }
            outputImageInfo.Save(path);
        }

        /// <summary>
        /// Fills the protocol's target entries with file name, name, version and hash for the
        /// attachment, the optional additional attachment and the container. A file name is that of
        /// the file it was read from, else FileInformation.Name plus ".xml"; e.g. a container read
        /// from Plate96.xml keeps Plate96.xml, and one never read whose name is Plate96 also
        /// becomes Plate96.xml.
        /// </summary>
        private void SetMeasurementTarget(MeasurementProtocol protocol, AttachmentProvider attachmentProvider, SampleContainer container)
        {
            string attachmentFileName = (attachmentProvider.Attachment.ReadPath != null) ? Path.GetFileName(attachmentProvider.Attachment.ReadPath) : attachmentProvider.Attachment.FileInformation.Name + ".xml";
            protocol.MeasurementTarget.AttachmentPath = new PathData
            {
                Name = attachmentProvider.Attachment.ProductInformation.Name,
                Target = ETargetFolder.ExperimentFolder,
                Value = attachmentFileName,
                DataVersion = attachmentProvider.Attachment.StructVersion,
                DataHash = attachmentProvider.Attachment.XMLDataHash.ToString()
            };

            if (attachmentProvider.AdditionalAttachment != null)
            {
                string additionalAttachmentFileName = (attachmentProvider.AdditionalAttachment.ReadPath != null) ? Path.GetFileName(attachmentProvider.AdditionalAttachment.ReadPath) : attachmentProvider.AdditionalAttachment.FileInformation.Name + ".xml";
                protocol.MeasurementTarget.AdditionalAttachmentPath = new PathData
                {
                    Name = attachmentProvider.AdditionalAttachment.ProductInformation.Name,
                    Target = ETargetFolder.ExperimentFolder,
                    Value = additionalAttachmentFileName,
                    DataVersion = attachmentProvider.AdditionalAttachment.StructVersion,
                    DataHash = attachmentProvider.AdditionalAttachment.XMLDataHash.ToString()
                };
            }
            else
            {
                // Cleared so that a protocol which had an additional attachment names no file that
                // this save will not write.
                protocol.MeasurementTarget.AdditionalAttachmentPath = null;
            }

            string containerFileName = (container.ReadPath != null) ? Path.GetFileName(container.ReadPath) : container.FileInformation.Name + ".xml";
            // Unlike the attachments, the container entry's Name comes from FileInformation rather
            // than ProductInformation.
            protocol.MeasurementTarget.ContainerPath = new PathData
            {
                Name = container.FileInformation.Name,
                Target = ETargetFolder.ExperimentFolder,
                Value = containerFileName,
                DataVersion = container.StructVersion,
                DataHash = container.XMLDataHash.ToString()
            };
        }

        private void InitializeCV8kMetadataOfMeasurementStart(ERecordingMode mode, Experiment experiment,
            Measurement measurement, EquipmentProvider equipmentProvider, SettingProvider setting,
            ImageAcquisition imageAcquisition, string measurementFolder, ImagingResult imagingResult)
        {
            //測定ログがopenされていたら、ここで強制的にcloseする
            ReleaseCV8kMetadataManager(measurement, imageAcquisition);

            // New metadata managers are created only in Rec mode. In any other mode the list stays
            // empty after the release above.
            if (mode == ERecordingMode.Rec)
            {
                // One parameter set per item built from the protocol, system and user settings and
                // the start imaging result; each gets its own manager, initialized before it is
                // added to the measurement's list.
                List<CV8kMetadataCreateParameter> metadataCreateParams = CV8kMetadataCreateParameter.CreateCV8kMetadataCreateParameter(measurement.Protocol.MeasurementProtocol,
                    setting.System, setting.User, imagingResult);

                foreach (CV8kMetadataCreateParameter item in metadataCreateParams)
                {
                    CV8kMetadataManager metadataManager = new CV8kMetadataManager();
                    metadataManager.InitializeCV8kMetadataOfMeasurementStart(item, measurementFolder, experiment, measurement, equipmentProvider.Config, imagingResult, setting, imageAcquisition);
                    measurement.CV8kMetaDataManagerList.Add(metadataManager);
                }
            }
        }

        /// <summary>
        /// Each manager saves its end metadata, then the list is emptied; if a save throws, the
        /// list is left as is and the catch in SaveFilesOfMeasurementEnd releases the managers.
        /// </summary>
        private static void SaveCV8kMetadataOfMeasurementEnd(Measurement measurement, ImageAcquisition imageAcquisition, ImagingResult imagingResult)
        {
            foreach (CV8kMetadataManager cV8kMetadataManager in measurement.CV8kMetaDataManagerList)
            {
                cV8kMetadataManager.SaveCV8kMetadataOfMeasurementEnd(measurement, imagingResult, imageAcquisition);
            }

            measurement.CV8kMetaDataManagerList.Clear();
        }

        /// <summary>
        /// Closes every manager's measurement log and empties the list; with an empty list it only
        /// clears. Used before creating new managers and after a failed end save.
        /// </summary>
        private static void ReleaseCV8kMetadataManager(Measurement measurement, ImageAcquisition imageAcquisition)
        {
            foreach (CV8kMetadataManager cV8kMetadataManager in measurement.CV8kMetaDataManagerList)
            {
                cV8kMetadataManager.CloseMeasurementLogCreator(imageAcquisition);
            }
            measurement.CV8kMetaDataManagerList.Clear();
        }
    }
}
