using System;
using System.IO;
using Welbetor.LS.ICM.CQ1DataExporter;
using Xunit;

namespace Welbetor.Tests
{
    // The exporter's start (Program.Main): argument errors end it with 1 before anything is read,
    // a measurement folder it cannot read ends it with 2; both are reported on the console.
    // Writing the OME files needs WPF's TIFF encoder, so that part runs on Windows only.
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
    }
}
