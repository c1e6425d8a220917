using System;
using System.IO;
using System.Xml.Linq;
using Welbetor.LS.ICM.CQ1DataExporter;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    // The exporter's start (Program.Main): argument errors end it with 1 before anything is read,
    // a measurement folder it cannot read ends it with 2; both are reported on the console.
    // The image descriptions and the OME files go through WPF's TIFF codec, so the export runs on
    // Windows only.
    public class DataExporterProgramTests
    {
        private static int Run(out string console, params string[] args)
        {
            var saved = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return (int)typeof(DataExporterArgumentModel).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(saved);
                console = writer.ToString();
            }
        }

        // The exporter started as its own process (mono <exe>): where WPF stops it, Mono marks the
        // image types it reached as unloadable for the rest of the process.
        private static int RunProcess(out string console, params string[] args)
        {
            var exe = typeof(DataExporterArgumentModel).Assembly.Location;
            var info = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                console = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void Main_ReportsArgumentErrors_AndAFolderWithoutAMeasurement()
        {
            var dir = Path.Combine(Path.GetTempPath(), "exp-" + Guid.NewGuid().ToString("N"));
            var inDir = Path.Combine(dir, "M1");
            Directory.CreateDirectory(inDir);
            try
            {
                Assert.Equal(1, Run(out var console, "/OUTDIR", Path.Combine(dir, "out"), "/RMMIP", "/RMMIP"));
                Assert.Contains("Parameter error:InDir is not set", console);
                Assert.Contains("Overlap Arg:/RMMIP", console);
                Assert.False(Directory.Exists(Path.Combine(dir, "out")));

                Assert.Equal(2, Run(out console, "/INDIR", inDir, "/OUTDIR", Path.Combine(dir, "out")));
                Assert.Contains(Path.Combine(inDir, "EquipmentConfiguration.xml"), console);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Main_FirstPutsTheImagesAndTheirIndexIntoOutDir_WhereWpfStopsIt()
        {
            var dir = Path.Combine(Path.GetTempPath(), "exp-" + Guid.NewGuid().ToString("N"));
            var inDir = Path.Combine(dir, "M1");
            var outDir = Path.Combine(dir, "out");
            Directory.CreateDirectory(outDir);
            try
            {
                // The measurement's equipment as the instrument program saves it, and a slice, its
                // MIP and its SUM where its image writer puts them (ImageUtility's folders; the
                // TIFF content is WPF's, so the files only stand in for it).
                Directory.CreateDirectory(inDir);
                EquipmentConfiguration.GenDefaultCQV().Save(Path.Combine(inDir, "EquipmentConfiguration.xml"));
                foreach (var file in new[]
                {
                    Path.Combine(ImageUtility.ImageFolderName, "W0001F0001T0001Z001C1.tif"),
                    Path.Combine(ImageUtility.ProjectionFolderName, "W0001F0001T0001Z000C1.tif"),
                    Path.Combine(ImageUtility.ProjectionFolderName, "W0001F0001T0001ZSUMC1.tif"),
                })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(inDir, file)));
                    File.WriteAllBytes(Path.Combine(inDir, file), new byte[] { 0x49, 0x49, 0x2A, 0x00 });
                }
                // An index a failed export left behind.
                File.WriteAllText(Path.Combine(outDir, ImageDatabase.FILE_NAME), "<ImageIndex><MeasurementRecord>old.tif</MeasurementRecord></ImageIndex>");

                // The copy step opens a new index in /OUTDIR, then reads the description each image
                // file carries (the kind: slice, MIP or SUM) through WPF's TIFF decoder, where Mono
                // stops it at the first file: the index is closed empty and nothing is copied. On
                // Windows each kind not removed (/RMSUM) is copied under its folder and indexed,
                // then the protocol is read and the OME writer reads that index.
                Assert.Equal(2, RunProcess(out var console, "/INDIR", inDir, "/OUTDIR", outDir, "/RMSUM"));
                Assert.Contains("PresentationCore", console);
                Assert.Empty(XElement.Load(Path.Combine(outDir, ImageDatabase.FILE_NAME)).Elements());
                Assert.False(Directory.Exists(Path.Combine(outDir, ImageUtility.ImageFolderName)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
        /// <summary>
        /// The export hands the OME writer what the instrument program hands it when it writes the
        /// same files: the lens calibration saved with the measurement, an experiment whose current
        /// measurement is the one exported (the OME channels read its protocol), and the image
        /// writer's description encoders (the tiles). Under Mono a protocol with channels does not
        /// load (their colours are WPF's) and the images' descriptions are WPF's, so the measurement
        /// here is the instrument's start files without images or channels, and the export ends
        /// with 2 where the protocol provider takes its first channel.
        /// </summary>
        [Fact]
        public void Export_GivesTheOmeWriterTheMeasurementsLensCalibrationAndExperiment()
        {
            var dir = Path.Combine(Path.GetTempPath(), "exp-" + Guid.NewGuid().ToString("N"));
            var inDir = Path.Combine(dir, "M1");
            var company = FolderUtil.Company;
            FolderUtil.Company = Path.Combine(dir, "settings");
            try
            {
                Directory.CreateDirectory(Path.Combine(inDir, "Calibration"));
                new MeasurementProtocol
                {
                    ImagingProtocol = new ImagingProtocol { ChannelList = new ChannelList(), PinholeDiskSetting = new PinholeDiskSetting() },
                    MeasurementTarget = new MeasurementTarget { AttachmentPath = new PathData { Value = "Attachment.xml" }, ContainerPath = new PathData { Value = "Container.xml" } },
                }.Save(Path.Combine(inDir, "MeasurementProtocol.xml"), false);
                // The imaging result the instrument program's result writer saved.
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(DataExporterProgramTests).Assembly.Location), "MetaData", "ImagingResult.xml"), Path.Combine(inDir, "ImagingResult.xml"));
                EquipmentConfiguration.GenDefaultICM().Save(Path.Combine(inDir, "EquipmentConfiguration.xml"));
                var calibration = ObjectiveLensCalibrationList.GenDefault();
                calibration.UpdateMagnificationRatio("000001", "PLAPON2X", 1.02m);
                calibration.Save(Path.Combine(inDir, "Calibration", ObjectiveLensCalibrationList.File_Name));

                Assert.Equal(2, Run(out var console, "/INDIR", inDir, "/OUTDIR", Path.Combine(dir, "out")));

                var app = AppModel.CurrentInstance;
                Assert.Equal(1.02m, app.EquipmentProvider.ObjectiveLensCalibrationList.GetMagnificationRatio("000001", "PLAPON2X").Coefficient);
                Assert.Equal(inDir, app.Experiment.CurrentMeasurement.RecordingItems.ImageDatabase.SourceFolder);
                Assert.NotNull(ImageDatabase.EncodeImageDescriptionOriginalDeligate);
                Assert.NotNull(ImageDatabase.EncodeImageDescriptionDeligate);
            }
            finally
            {
                FolderUtil.Company = company;
                Directory.Delete(dir, true);
            }
        }
    }
}
