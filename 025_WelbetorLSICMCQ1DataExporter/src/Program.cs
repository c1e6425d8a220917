using System;
using System.IO;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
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
                Config = EquipmentProvider.LoadEquipmentConfigurationFromMeasurementData(inDir)
            };
            var setting = new SettingProvider()
            {
                System = SystemSetting.CurrentSetting,
                User = ICMSchemaUtil.ReadAndCreateDefaultFile<UserSetting>(Path.Combine(FolderUtil.GetUserSettingFolder(), "UserSetting.xml"), true)
            };

            MeasurementProtocol protocol = MeasurementProtocol.Load(inDir, (mesPro) => ProtocolUpdater.Execution(mesPro));
            ImagingResult imagingResult = ImagingResult.Load(Path.Combine(inDir, ImagingResult.File_Name));

            var measurement = new Measurement();
            measurement.RecordingItems.ImageDatabase = new ImageDatabase(inDir, equipmentProvider.Config.ProductInformation.Model);
            measurement.Protocol.SetProtocol(protocol, equipmentProvider.Config, imagingResult);

            new MeasurementResultMaker().MakeOMEFromCustomExport(model.OutputFolder, measurement, equipmentProvider, setting, imagingResult,
                                                                 model.RemoveSlice, model.RemoveMip, model.RemoveSum);
        }
    }
}
