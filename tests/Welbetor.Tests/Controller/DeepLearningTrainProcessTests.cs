/*
 * Tests DeepLearningTrainProcess against the train_stub.sh script run by /bin/sh. Each test builds
 * a parameter on its own temporary root, links the shell onto PATH under the interpreter's quoted
 * names, and starts the process on a separate thread. It then either stops the process or checks
 * that it refuses to start. Output, completion and error events arrive on other threads, so the
 * tests wait on ManualResetEvents or count with Interlocked before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Training runs the train program (stubs/PythonTools/train_stub.sh, started by /bin/sh in
    /// place of the Python interpreter) and is stopped through the stop file.
    /// </summary>
    public class DeepLearningTrainProcessTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own root, and Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ctl-train-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Stays null in a test that never touches PATH, so Dispose restores PATH only after
        /// PutInterpreterOnPath has changed it.
        /// </summary>
        private string oldPath;

        public DeepLearningTrainProcessTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "dataset"));
            // Run appends the CUDA folder to the Windows "Path" variable, which Linux does not have.
            if (Environment.GetEnvironmentVariable("Path") == null)
            {
                // Copied only when "Path" is missing, so a platform that already has it keeps its
                // own value.
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("PATH"));
            }
        }

        public void Dispose()
        {
            // The missing-model test never changes PATH, so nothing is restored there.
            if (oldPath != null)
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
            Directory.Delete(root, true);
        }

        /// <summary>
        /// A parameter on root/dataset whose engine runs the train stand-in on no GPU.
        /// </summary>
        internal static DeepLearningTrainParameter MakeParameter(string root, string preTrainModel)
        {
            // The log folder sits under root so that Dispose removes it along with the dataset and
            // the bin links.
            var engine = new DeepLearningEngineSetting
            {
                NvidiaSmiExe = Path.Combine(root, "no-nvidia-smi"),
                TrainPythonFile = new ValueData<string> { Value = PythonStubs.Script("train_stub.sh") },
                TargetGPUList = new List<GPUInfo> { new GPUInfo { ID = -1, MemorySize = 4 } },
                LogFolder = new ValueData<string> { Value = Path.Combine(root, "log") },
                TrainProcessSetting = TrainProcessSetting.GenDefault(),
                PreTrainFileInfoDic = new Dictionary<DeepLearningStructureType, PreTrainFileInfo>(),
            };
            // PythonExe "python" is found through the link that PutInterpreterOnPath puts first on
            // PATH.
            var param = new DeepLearningTrainParameter(new PythonSetting { PythonExe = "python" }, engine, Path.Combine(root, "dataset"));
            // Run checks that this file exists; the refusal test passes a path that is never
            // created.
            param.PreTrainModelPath = preTrainModel;
            return param;
        }

        [Fact]
        public void Run_StartsTheTrainProgramAndStopEndsItThroughTheStopFile()
        {
            var model = Path.Combine(root, "pretrain.model");
            File.WriteAllText(model, "weights");
            // The returned PATH is kept in oldPath for Dispose to restore.
            oldPath = PythonStubs.PutInterpreterOnPath(root, "/bin/sh");
            var process = new DeepLearningTrainProcess();
            process.Initialize(MakeParameter(root, model));
            var lines = new List<string>();
            bool? stopped = null;
            var completed = new ManualResetEvent(false);
            // Completed's argument tells whether the end was a user stop; it is saved before the
            // event is set so it can be read after WaitOne.
            process.Completed += isStopped => { stopped = isStopped; completed.Set(); };
            using (var firstLine = new ManualResetEvent(false))
            {
                // Lines arrive on the process's reader thread, hence the lock; firstLine shows the
                // program is up before Stop is called.
                process.StandardOutput += line => { lock (lines) lines.Add(line); firstLine.Set(); };

                Exception ex = null;
                var started = false;
                // OnToolThread is false if Run did not return within 10 s, and it rethrows any
                // exception from Run wrapped.
                Assert.True(PythonStubs.OnToolThread(() => started = process.Run(out ex)));
                Assert.True(started, ex?.ToString());
                Assert.True(firstLine.WaitOne(10000), "no output from the train program");
                Assert.True(process.IsRunning);
            }

            // With true the stop counts as a normal finish, which is why stopped is later false
            // and stop.txt must exist.
            Assert.True(process.Stop(true));
            Assert.False(process.IsRunning);
            Assert.True(File.Exists(Path.Combine(process.ResultFolder, "stop.txt")));
            // A stop asked as a normal finish reports completion, not a user stop.
            Assert.True(completed.WaitOne(10000), "the end of the train program was not reported");
            Assert.False(stopped);
            Assert.Equal("1 iter, 1 epoch / 200 iterations", lines[0]);
        }

        // The train program writes nothing on its error stream, so the stream's end is no error.
        [Fact]
        public void ARunWithNothingOnTheErrorStream_ReportsNoError()
        {
            var model = Path.Combine(root, "pretrain.model");
            File.WriteAllText(model, "weights");
            oldPath = PythonStubs.PutInterpreterOnPath(root, "/bin/sh");
            var process = new DeepLearningTrainProcess();
            process.Initialize(MakeParameter(root, model));
            int errors = 0;
            // Counted with Interlocked because the event may be raised on a stream reader thread.
            process.ErrorOccured += id => Interlocked.Increment(ref errors);

            Exception ex = null;
            var started = false;
            Assert.True(PythonStubs.OnToolThread(() => started = process.Run(out ex)));
            Assert.True(started, ex?.ToString());
            Assert.True(process.Stop(true));
            // Waiting without a timeout also waits for the redirected streams to end.
            process.Process.WaitForExit();

            Assert.Equal(0, errors);
        }

        [Fact]
        public void Run_RefusesToStartWithoutThePreTrainModel()
        {
            var process = new DeepLearningTrainProcess();
            // The model path is never written, so Run must fail before it creates a Process.
            process.Initialize(MakeParameter(root, Path.Combine(root, "missing.model")));

            Exception ex;
            Assert.False(process.Run(out ex));
            Assert.Equal("There is no pre-train-model", ex.Message);
            Assert.Null(process.Process);
        }
    }
}
