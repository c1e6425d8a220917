using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.CQ1;
using Welbetor.LS.PFData.MetaData.CV7_8k;
using Xunit;
using Schema = Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.Tests
{
    // The conversion itself and the metadata database (MeasurementMetaDataWriter.Create,
    // MeasurementMetaData) can't run under Mono: the writer creates the Channel table, and
    // Channel holds a WPF Color (PresentationCore), so every conversion stops there. These tests
    // cover what the program does before that: choosing the convertor for a folder and refusing
    // an incomplete measurement folder.
    public class MetaDataConvertTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "md-" + Guid.NewGuid().ToString("N"));

        public MetaDataConvertTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private void WriteDetail()
        {
            var detail = new MeasurementDetail { OperatorName = "user", Title = "t", Application = "a", MeasurementSettingFileName = "setting.mes", ColumnCount = 2, RowCount = 1, FieldCount = 1, TimePointCount = 1, ZCount = 1 };
            detail.MeasurementSamplePlate.Add(new MeasurementSamplePlate { Name = "Plate1", WellPlateFileName = "plate.wpl", WellPlateProductFileName = "plate.wpp" });
            detail.SaveFile(Path.Combine(dir, MeasurementDetail.FILE_NAME), false);
        }

        [Fact]
        public void GetConvertor_MeasurementFolder_GetsCV7_8kUntilItHoldsAResult()
        {
            Assert.Null(MetaDataManager.GetConvertor(dir));

            WriteDetail();
            var convertor = MetaDataManager.GetConvertor(dir);
            Assert.IsType<CV7_8kMetaDataConvertor>(convertor);
            // A copy is handed out, never the listed instance.
            Assert.DoesNotContain(convertor, MetaDataManager.ConvertorList);

            // A folder that already holds a measurement result is not a CV7000/CV8000 folder.
            File.WriteAllText(Path.Combine(dir, "MeasurementResult.xml"), "<MeasurementResult/>");
            Assert.Null(MetaDataManager.GetConvertor(dir));
        }

        [Fact]
        public void GetConvertor_FolderWithImagingResult_GetsCQ1_WhichReportsAnUnreadableResult()
        {
            File.WriteAllText(Path.Combine(dir, "ImagingResult.xml"), "<ImagingResult/>");

            var convertor = MetaDataManager.GetConvertor(dir);
            Assert.IsType<CQ1MetaDataConvertor>(convertor);

            var result = convertor.Convert(dir, convertor.CreateParameter("user", "127.0.0.1", null));
            Assert.False(result.Result);
            Assert.NotNull(result.Exception);
            Assert.Empty(Directory.GetFiles(dir, "*" + MetaDataManager.MetaDataExtension, SearchOption.AllDirectories));
        }

        [Fact]
        public void Convert_FolderWithoutMeasurementData_FailsAndWritesNoMetadata()
        {
            WriteDetail();
            var convertor = MetaDataManager.GetConvertor(dir);
            var parameter = convertor.CreateParameter("user", "127.0.0.1", null);
            Assert.Equal("user", parameter.ConvertUser);

            var result = convertor.Convert(dir, parameter);

            Assert.False(result.Result);
            Assert.IsType<FileNotFoundException>(result.Exception);
            Assert.Empty(Directory.GetFiles(dir, "*" + MetaDataManager.MetaDataExtension, SearchOption.AllDirectories));
        }

        [Fact]
        public void Convert_MissingFolder_IsReportedNotThrown()
        {
            var convertor = new CV7_8kMetaDataConvertor();

            var result = convertor.Convert(Path.Combine(dir, "none"), null);

            Assert.False(result.Result);
            Assert.IsType<DirectoryNotFoundException>(result.Exception);
        }

        /// <summary>
        /// With analysis on the fly off (the deploy default) the instrument program saves its
        /// measurement protocol without the analysis section. Opening such a CQ1 folder, the
        /// convertor's first step, takes the output image info and has no analysis Z target to
        /// check, so the folder opens.
        /// </summary>
        [Fact]
        public void OpenCQ1Folder_ProtocolSavedWithoutAnalysis_Opens()
        {
            var protocol = new Schema.MeasurementProtocol
            {
                ImagingProtocol = new Schema.ImagingProtocol { ChannelList = new Schema.ChannelList(), PinholeDiskSetting = new Schema.PinholeDiskSetting() },
                MeasurementTarget = new Schema.MeasurementTarget { AttachmentPath = new Schema.PathData { Value = "Attachment.xml" }, ContainerPath = new Schema.PathData { Value = "Container.xml" } },
            };
            protocol.Save(Path.Combine(dir, "MeasurementProtocol.xml"), false);
            // The imaging result the instrument program's result writer saves at a measurement's end.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(MetaDataConvertTests).Assembly.Location), "MetaData", "ImagingResult.xml"), Path.Combine(dir, "ImagingResult.xml"));
            Schema.EquipmentConfiguration.GenDefaultICM().Save(Path.Combine(dir, "EquipmentConfiguration.xml"));
            Schema.Attachment.GenDefault_MicroplateR1().Save(Path.Combine(dir, "Attachment.xml"));
            Schema.Microplate.GenDefault_SensoPlate_662896().Save(Path.Combine(dir, "Container.xml"));
            new MeasurementResultsWriter().SaveOutputImageInfo(Path.Combine(dir, "OutputImageInfo.xml"), protocol.ImagingProtocol);

            var files = Activator.CreateInstance(typeof(CQ1MetaDataConvertor).Assembly.GetType("Welbetor.LS.PFData.MetaData.CQ1.CQ1DataFiles"), true);
            files.GetType().GetMethod("Open").Invoke(files, new object[] { dir });

            Assert.Null(((Schema.MeasurementProtocol)files.GetType().GetProperty("MeasurementProtocol").GetValue(files)).AnalysisProtocol);
        }

        /// <summary>
        /// The measurement log the instrument program writes, cut off inside its last entry (the
        /// program stopped while writing it): the CQ1 reader keeps the entries before the cut.
        /// </summary>
        [Fact]
        public void CQ1MeasurementLog_CutOffInItsLastEntry_GivesTheEntriesBeforeIt()
        {
            var fw = FrameWorkServiceTests.Fw;
            var folder = Path.Combine(dir, "Log");
            fw.OpenMeasurementLog(folder);
            try
            {
                fw.WriteLog(new Welbetor.LS.ICM.FrameWorkService.OperationLog { Information = "first" });
                fw.WriteLog(new Welbetor.LS.ICM.FrameWorkService.OperationLog { Information = "second" });
            }
            finally
            {
                fw.CloseMeasurementLog();
            }
            var file = Directory.GetFiles(folder).Single();
            var text = File.ReadAllText(file).TrimEnd();
            File.WriteAllText(file, text.Substring(0, text.Length - 5));

            var extract = typeof(CQ1MetaDataConvertor).Assembly.GetType("Welbetor.LS.PFData.MetaData.CQ1.CQ1MeasurementLogUtil").GetMethod("ExtractMeasurementLog");
            var logs = ((IEnumerable<MeasurementLog>)extract.Invoke(null, new object[] { file })).ToList();

            Assert.Equal("first", logs.Single().Message);
        }
    }
}
