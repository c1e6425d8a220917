/*
 * Starts a DeepLearningEngine worker from a bash script found on PATH and checks, through the
 * engine's non-public fields, that the TCP listener opened for the worker's reply is bound to a
 * loopback address. The constructor prepares PATH and the Windows-style Path variable; Dispose
 * restores PATH and removes the temporary folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// A worker is started from a stand-in tool (stubs/PythonTools/curvefit_stub.sh under bash,
    /// which takes the same "--port send,listen" argument and answers "Ready,1" over 127.0.0.1).
    /// </summary>
    public class DeepLearningEngineTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "dl-engine-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The value PutInterpreterOnPath returns, written back to PATH in Dispose.
        /// </summary>
        private readonly string oldPath;

        public DeepLearningEngineTests()
        {
            Directory.CreateDirectory(root);
            // Run appends the CUDA folder to the Windows "Path" variable, which Linux does not have.
            if (Environment.GetEnvironmentVariable("Path") == null)
            {
                Environment.SetEnvironmentVariable("Path", Environment.GetEnvironmentVariable("PATH"));
            }
            oldPath = PythonStubs.PutInterpreterOnPath(root, "/bin/bash");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", oldPath);
            Directory.Delete(root, true);
        }

        [Fact]
        public void RunProcess_TakesTheWorkersReadyReplyOnAPortOfThisMachineOnly()
        {
            // A single pair of free ports, so the engine's running list holds one worker, which is
            // read at index 0 below.
            var ports = new List<Tuple<int, int>> { Tuple.Create(PythonStubs.FreePort(), PythonStubs.FreePort()) };
            using (var engine = new DeepLearningEngine("python", PythonStubs.Script("curvefit_stub.sh"), new Dictionary<int, int>(), ports, 1, null, p => { }))
            {
                List<Exception> errors = null;
                bool started = false;
                // OnToolThread returns false when RunProcess does not come back, so a start that
                // hangs fails the test instead of blocking it.
                Assert.True(PythonStubs.OnToolThread(() => started = engine.RunProcess(out errors, 1)), "RunProcess did not return");
                Assert.True(started, string.Join("; ", errors));

                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                // The listener is reached by field name, so renaming runningProcessList or
                // recieveServer breaks this lookup.
                var worker = ((IList)typeof(DeepLearningEngine).GetField("runningProcessList", flags).GetValue(engine))[0];
                var listener = (TcpListener)worker.GetType().GetField("recieveServer", flags).GetValue(worker);
                var address = ((IPEndPoint)listener.LocalEndpoint).Address;

                Assert.True(IPAddress.IsLoopback(address), "reply port listens on " + address);
            }
        }
    }
}
