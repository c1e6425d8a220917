using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Training from the tool's paint and box windows: CommonWindowViewModel.OpenTrainWindowBase
    /// builds the parameter on the chosen dataset folder, TrainWindowViewModel's Start closes the
    /// dialog, and DeepLearningTrainProvider.StartTrain hands the parameter to the training
    /// controller, whose process runs the trainer (stubs/PythonTools/train_stub.sh, started by
    /// /bin/sh in place of the Python interpreter). Both view models hold WPF types and do not load
    /// under Mono, so the test starts at the provider with the parameter they leave; the provider's
    /// Stop writes to its WPF-bound log first, so the trainer here ends when Dispose removes its
    /// result folder.
    /// </summary>
    public class DeepLearningToolTrainingTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "dltool-train-" + Guid.NewGuid().ToString("N"));
        private string oldPath;

        public void Dispose()
        {
            if (oldPath != null)
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void StartTrain_RunsTheTrainerOnTheDatasetAndReportsItsProgress()
        {
            var model = Path.Combine(root, "pretrain.model");
            Directory.CreateDirectory(Path.Combine(root, "dataset"));
            File.WriteAllText(model, "weights");
            oldPath = PythonStubs.PutInterpreterOnPath(root, "/bin/sh");
            // Run appends the CUDA folder to the Windows "Path" variable, which Linux does not have.
            if (Environment.GetEnvironmentVariable("Path") == null)
            {
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("PATH"));
            }
            // What OpenTrainWindowBase and the train window leave: the dataset and the run's result
            // folder, the chosen pre-train model and the segmentation stop trigger.
            var param = DeepLearningTrainProcessTests.MakeParameter(root, model);
            param.ResultFolder = Path.Combine(param.Dataset, "result", "run1");
            param.StopTrigger = 20000;
            var captions = new byte[] { 1, 0, 0, 0, 1, 0, 0, 0, 65 };
            param.SetBinaryHeader(null, captions, null, null, null);

            var provider = new DeepLearningTrainProvider();
            var started = false;
            var errors = new List<string>();
            int[] progress = null;
            using (var progressed = new ManualResetEvent(false))
            {
                provider.Started += (p, folder) => started = true;
                provider.ErrorOccured += (p, message) => errors.Add(message);
                provider.ProgressInformationChanged += (p, current, total, epoch) =>
                {
                    progress = progress ?? new[] { current, total, epoch };
                    progressed.Set();
                };

                Assert.True(PythonStubs.OnToolThread(() => provider.StartTrain(param.FileSuffix, param)));
                Assert.Empty(errors);
                Assert.True(started);
                Assert.True(progressed.WaitOne(10000), "no progress from the trainer");
            }

            Assert.Equal(new[] { 1, 20000, 1 }, progress);
            Assert.Same(param, provider.DeepLearningTrainParameter);
            Assert.True(File.Exists(param.SavedCellPathfinderHeaderPath));
            var header = File.ReadAllBytes(param.SavedCellPathfinderHeaderPath);
            Assert.Equal(captions, header.Skip(4).Take(captions.Length).ToArray());
        }
    }
}
