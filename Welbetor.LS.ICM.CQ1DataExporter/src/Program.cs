using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.CQ1DataExporter
{
    /// <summary>
    /// Command-line start: reads the options, reports every option error at once, and exports the
    /// measurement of /INDIR into /OUTDIR.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            DataExporterArgumentModel model = DataExporterArgumentsManagerCreator.ReadArguments(args);
            if (model.ExceptionList.Count > 0)
            {
                foreach (var ex in model.ExceptionList)
                {
                    Console.WriteLine(ex.Message);
                }
                return 1;
            }

            try
            {
                Export(model);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Reads the measurement folder as the instrument program does (equipment, protocol,
        /// imaging result, image database) and writes the slices, MIP and SUM unless their /RM...
        /// option cleared them.
        /// </summary>
        private static void Export(DataExporterArgumentModel model)
        {
            string inDir = model.InputFolder;
            Directory.CreateDirectory(model.OutputFolder);

            var equipmentProvider = new EquipmentProvider()
            {
                Config = EquipmentProvider.LoadEquipmentConfigurationFromMeasurementData(inDir),
                // The lens calibration the instrument saves with each measurement, read as the
                // provider's full load reads its own (a default list where the file is missing).
                ObjectiveLensCalibrationList = ICMSchemaUtil.ReadAndCreateDefaultFile<ObjectiveLensCalibrationList>(Path.Combine(inDir, "Calibration", ObjectiveLensCalibrationList.File_Name), false)
            };
            CopyImages(model, equipmentProvider.Config.ProductInformation.Model);
            var setting = new SettingProvider()
            {
                System = SystemSetting.CurrentSetting,
                User = ICMSchemaUtil.ReadAndCreateDefaultFile<UserSetting>(Path.Combine(FolderUtil.GetUserSettingFolder(), "UserSetting.xml"), true)
            };

            MeasurementProtocol protocol = MeasurementProtocol.Load(Path.Combine(inDir, "MeasurementProtocol.xml"), (mesPro) => ProtocolUpdater.Execution(mesPro));
            ImagingResult imagingResult = ImagingResult.Load(Path.Combine(inDir, ImagingResult.File_Name));

            // The result makers read the equipment, the settings and the current protocol through
            // the app model, as in the instrument program: the measurement is its experiment's
            // current measurement, in the experiment folder that holds the measurement folder.
            var appModel = new AppModel() { EquipmentProvider = equipmentProvider, SettingProvider = setting };
            appModel.CreateDefaultExperiment(Path.GetDirectoryName(Path.GetFullPath(inDir).TrimEnd(Path.DirectorySeparatorChar)));
            // The tiles' descriptions, encoded as the instrument program encodes its images' (LoaderICM).
            var omeImageDescriptionMaker = new OMEImageDescriptionMaker(appModel.Experiment, appModel.MeasurementContextViewModel, setting.System, setting.System.OMEOptions.WritesOMEXMLToEachImageTag270);
            ImageDatabase.EncodeImageDescriptionOriginalDeligate = omeImageDescriptionMaker.GenImageDescriptionXMLForEachImage;
            ImageDatabase.EncodeImageDescriptionDeligate = omeImageDescriptionMaker.GenOMEDescriptionForEachImage;

            var measurement = appModel.Experiment.CurrentMeasurement;
            measurement.RecordingItems.ImageDatabase = new ImageDatabase(inDir, equipmentProvider.Config.ProductInformation.Model);
            measurement.Protocol.SetProtocol(protocol, equipmentProvider.Config, imagingResult);
            // The holder and container saved with the measurement (MeasurementResultsWriter) give
            // back the context of the measurement.
            MeasurementTarget target = protocol.MeasurementTarget;
            var attachment = new AttachmentProvider();
            attachment.SetAttachment(Attachment.Load(Path.Combine(inDir, target.AttachmentPath.Value)),
                                     target.AdditionalAttachmentPath == null ? null : AdditionalAttachment.Load(Path.Combine(inDir, target.AdditionalAttachmentPath.Value)));
            measurement.MeasurementContext = MeasurementContext.RestoreMeasurementContext(imagingResult, null, attachment,
                SampleContainer.Load(Path.Combine(inDir, target.ContainerPath.Value)), null, null, null, protocol.ImagingProtocol.TimelapsSetting.TimelapseSelectType);

            new MeasurementResultMaker().MakeOMEFromCustomExport(model.OutputFolder, measurement, equipmentProvider, setting, imagingResult,
                                                                 model.RemoveSlice, model.RemoveMip, model.RemoveSum);

            if (model.IsTile || model.IsStitch)
            {
                ExportTiles(model, protocol.ImagingProtocol, imagingResult);
            }
        }

        /// <summary>
        /// Puts the image files of the kinds to export (slices, MIP, SUM) into /OUTDIR, in the
        /// measurement's folder layout, with their ImageIndex.xml: the OME writer reads the planes
        /// from the index in the folder it writes to, names each file by the index's path relative
        /// to it, and deletes the index at the end. The instrument program deletes the
        /// measurement's own index once it has written its OME files, so each entry is made from
        /// the description the image file carries.
        /// </summary>
        private static void CopyImages(DataExporterArgumentModel model, string machineModel)
        {
            // An index left by a failed export is not appended to.
            new MeasurementResultMaker().DeleteImageIndex(model.OutputFolder);
            var database = new ImageDatabase(model.OutputFolder, machineModel);
            database.Open();
            try
            {
                foreach (var folder in new[] { ImageUtility.ImageFolderName, ImageUtility.ProjectionFolderName }.Select(f => Path.Combine(model.InputFolder, f)).Where(Directory.Exists))
                {
                    foreach (var file in Directory.GetFiles(folder, "*.tif", SearchOption.AllDirectories))
                    {
                        var description = YCVImageLoader.GetImageDescription(file);
                        if (description.Sum ? model.RemoveSum : description.Mip ? model.RemoveMip : model.RemoveSlice)
                        {
                            description.FileNameRelativePath = FileUtil.GetRelativePath(model.InputFolder, file);
                            FileUtil.CopyFileSourceToTestDir(model.InputFolder, model.OutputFolder, Path.GetDirectoryName(description.FileNameRelativePath), Path.GetFileName(file));
                            database.AddImageIndex(description);
                        }
                    }
                }
            }
            finally
            {
                database.Close();
            }
        }

        /// <summary>
        /// Joins the fields of each area into one image per well, area, time point, Z and channel
        /// (TileMaker; the loader crops each field through its Stitcher). /TILE lays the fields
        /// side by side; /STITCH first measures the shift of each field on the target channel
        /// with an overlap of OverlapPixel pixels (0 when not given or the fields carry no border)
        /// and places every channel by those shifts: measured on each slice, or, with the third
        /// /STITCH value, once per time point on the target channel's MIP or SUM. The images go to
        /// Tile or Stitch under /OUTDIR, named like the fields with the area number in place of
        /// the field number.
        /// </summary>
        private static void ExportTiles(DataExporterArgumentModel model, ImagingProtocol ip, ImagingResult imagingResult)
        {
            var tileMaker = new TileMaker();
            var compressOption = imagingResult.ImageDataInfo.ImageCompressParameter.GetTiffCompressOption();
            var dividing = imagingResult.ImageDataInfo.FolderDividingMethod;
            // TileMaker shifts each field within the 2*overlap border that the loader widens its
            // ROI by. Fields saved without a ROI (a camera whose sensor is its effective area) load
            // with no border, so there is no overlap to shift them within.
            bool hasBorder = YCVImageLoader.GetImageDescription(Directory.GetFiles(Path.Combine(model.InputFolder, ImageUtility.ImageFolderName), "*.tif", SearchOption.AllDirectories).First()).IsRoiEnabled;
            int para = model.IsStitch && hasBorder ? (model.OverlapPixel ?? 0) : 0;
            string destFolder = Path.Combine(model.OutputFolder, model.IsStitch ? "Stitch" : "Tile");
            Directory.CreateDirectory(destFolder);
            int lastTimePoint = imagingResult.ImageDataInfo.LastTimePoint;
            bool isSum = model.TargetImage == TargetImageOfXYTille.TargetImage2;

            foreach (var well in ip.Wells.Where(w => w.IsEnabled))
            {
                var areas = ip.Wells.UsesSameSettingParWell ? ip.Wells.SameSetting.Areas : well.Areas;
                // Field numbers run on through the areas of a well.
                int firstField = 1;
                for (int a = 0; a < areas.Count; a++)
                {
                    int row = 0, col = 0;
                    areas[a].CalcAreaRowColIndex(ref row, ref col);
                    var fields = Enumerable.Range(firstField, col * row).ToList();
                    firstField += areas[a].Fields.Count;
                    for (int t = 1; t <= lastTimePoint; t++)
                    {
                        // Z 0 is the projection of the time point (Projection folder).
                        Func<int, int, List<string>> sources = (c, z) => fields.Select(f => Path.Combine(model.InputFolder,
                            ImageUtility.CreateCVFolderName(well.Number, f, t, z, c, z == 0, dividing), ImageUtility.CreateCVFileName(well.Number, f, t, z, c, z == 0 && !isSum, z == 0 && isSum))).ToList();
                        List<int> momentX = null;
                        List<int> momentY = null;
                        for (int z = 1; z <= ip.ZSetting.Slices; z++)
                        {
                            if (momentX == null || model.TargetImage == null)
                            {
                                momentX = new List<int>();
                                momentY = new List<int>();
                                // TileMaker keeps each shift within the overlap, so with none there
                                // is nothing to measure (its strips would be 0 pixels wide).
                                if (model.IsStitch && para > 0)
                                {
                                    int targetCh = model.TargetCh ?? ip.EnabledChannels.First().Number;
                                    tileMaker.CalcMontageImage(sources(targetCh, model.TargetImage == null ? z : 0), null, col, row, a + 1, 0, para, momentX, momentY);
                                }
                                if (momentX.Count == 0)
                                {
                                    momentX.AddRange(fields.Select(f => 0));
                                    momentY.AddRange(fields.Select(f => 0));
                                }
                            }
                            foreach (var ch in ip.EnabledChannels)
                            {
                                var files = sources(ch.Number, z);
                                if (!files.TrueForAll(File.Exists))
                                {
                                    continue;
                                }
                                string dest = Path.Combine(destFolder, ImageUtility.CreateCVFileName(well.Number, a + 1, t, z, ch.Number, false, false));
                                tileMaker.MakeMontageImage(files, dest, Path.GetFileName(dest), col, row, a + 1, t, para, momentX, momentY, compressOption);
                            }
                        }
                    }
                }
            }
        }
    }
}
