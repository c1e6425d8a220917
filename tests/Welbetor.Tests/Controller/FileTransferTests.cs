using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Welbetor.LS.PFAnalysis.Controller;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Export and delete of measurement folders through FileExporter and FileDeleter, each run
    /// on their background worker and awaited through the exit callback.
    /// </summary>
    public class FileTransferTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ctl-files-" + Guid.NewGuid().ToString("N"));

        public FileTransferTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// The image sits in a subfolder, so an export must copy nested folders as well as
        /// top-level files.
        /// </summary>
        private string MakeMeasurementFolder(string name)
        {
            var folder = Path.Combine(root, name);
            Directory.CreateDirectory(Path.Combine(folder, "Image"));
            File.WriteAllText(Path.Combine(folder, "MeasurementData.mlf"), "meta");
            File.WriteAllText(Path.Combine(folder, "Image", "W1F001T0001Z001C1.tif"), "pixels");
            return folder;
        }

        /// <summary>
        /// Runs start with an exit callback, waits up to 10 seconds for it, and returns the
        /// completion flag and the list of (path, exception) errors.
        /// </summary>
        private static Tuple<bool, List<Tuple<string, Exception>>> Await(Action<Action<bool, List<Tuple<string, Exception>>>> start)
        {
            Tuple<bool, List<Tuple<string, Exception>>> result = null;
            using (var done = new ManualResetEvent(false))
            {
                // The callback runs on the worker thread. The event makes its result visible here.
                start((complete, errors) => { result = Tuple.Create(complete, errors); done.Set(); });
                Assert.True(done.WaitOne(10000), "exit callback not called");
            }
            return result;
        }

        [Fact]
        public void Export_CopiesTheWholeMeasurementFolderAndReportsEachStep()
        {
            var source = MakeMeasurementFolder("Meas1");
            var target = Path.Combine(root, "Export", "Meas1");
            var steps = new List<int>();

            using (var exporter = new FileExporter())
            {
                var result = Await(exit => exporter.Export(new List<Tuple<string, string>> { Tuple.Create(source, target) },
                    (folder, message, count, max, ex, done) => { lock (steps) steps.Add(count); }, exit));

                Assert.True(result.Item1);
                Assert.Empty(result.Item2);
            }
            Assert.Equal("meta", File.ReadAllText(Path.Combine(target, "MeasurementData.mlf")));
            Assert.Equal("pixels", File.ReadAllText(Path.Combine(target, "Image", "W1F001T0001Z001C1.tif")));
            // One folder gives two reports, with counts 0 and 1.
            Assert.Equal(new[] { 0, 1 }, steps);
        }

        [Fact]
        public void Export_RefusesADestinationInsideTheSourceAndGoesOnWithTheNext()
        {
            var source = MakeMeasurementFolder("Meas1");
            var other = MakeMeasurementFolder("Meas2");
            // A destination inside its own source folder is refused.
            var inside = Path.Combine(source, "Copy");
            var target = Path.Combine(root, "Export", "Meas2");

            using (var exporter = new FileExporter())
            {
                var result = Await(exit => exporter.Export(new List<Tuple<string, string>> { Tuple.Create(source, inside), Tuple.Create(other, target) },
                    (folder, message, count, max, ex, done) => { }, exit));

                // The run still counts as complete; the refused pair shows up only as an error
                // keyed by its source path.
                Assert.True(result.Item1);
                var error = Assert.Single(result.Item2);
                Assert.Equal(source, error.Item1);
            }
            // Nothing is created at the refused destination, and the next pair is still exported.
            Assert.False(Directory.Exists(inside));
            Assert.True(File.Exists(Path.Combine(target, "Image", "W1F001T0001Z001C1.tif")));
        }

        [Fact]
        public void Delete_RemovesTheFoldersAndCountsAMissingOneAsDeleted()
        {
            var folder = MakeMeasurementFolder("Meas1");
            var missing = Path.Combine(root, "NoSuchMeasurement");
            var messages = new List<string>();

            using (var deleter = new FileDeleter())
            {
                var result = Await(exit => deleter.Delete(new List<string> { folder, missing },
                    (item, message, count, max, ex, done) => { if (done) lock (messages) messages.Add(message); }, exit));

                Assert.True(result.Item1);
                // A folder that does not exist produces no error and the same "Deleted" message as
                // a removed one.
                Assert.Empty(result.Item2);
            }
            Assert.False(Directory.Exists(folder));
            Assert.Equal(new[] { "Deleted [" + folder + "]", "Deleted [" + missing + "]" }, messages);
        }
    }
}
