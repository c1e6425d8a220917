/*
 * Starts PythonToolController against curvefit_stub.sh run by bash and checks that it reports a
 * successful start, is running, and listens on loopback. The constructor links bash onto PATH
 * under the interpreter's quoted names, and Dispose restores PATH and deletes the folder. Start
 * hooks Started before Initialize so that the result is captured, and runs Initialize on its own
 * thread so that a hang fails the test instead of blocking it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The curve-fitting tool is started (stubs/PythonTools/curvefit_stub.sh under bash) and
    /// counts as started once it reports "Ready,1" on the controller's port.
    /// </summary>
    public class PythonToolControllerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ctl-py-" + Guid.NewGuid().ToString("N"));
        private readonly string oldPath;

        public PythonToolControllerTests()
        {
            Directory.CreateDirectory(root);
            oldPath = PythonStubs.PutInterpreterOnPath(root, "/bin/bash");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", oldPath);
            Directory.Delete(root, true);
        }

        private static Tuple<bool, string> Start(PythonToolController controller, string toolFile)
        {
            // Each port comes from FreePort, which means nothing was listening on it at the moment
            // it was picked.
            var curveFit = new CurveFitSetting
            {
                CurveFitPythonFile = new ValueData<string> { Value = toolFile },
                PortList = new List<NetworkNode> { new NetworkNode { IP = "127.0.0.1", Port = PythonStubs.FreePort(), LocalIP = "127.0.0.1", LocalPort = PythonStubs.FreePort() } },
            };
            Tuple<bool, string> started = null;
            controller.Started += (ok, message) => started = Tuple.Create(ok, message);
            Assert.True(PythonStubs.OnToolThread(() => controller.Initialize(null, new PythonSetting { PythonExe = "python" }, curveFit)), "Initialize did not return");
            // Null if Started was not raised while Initialize ran.
            return started;
        }

        [Fact]
        public void Initialize_StartsTheToolAndWaitsForItsReadyMessage()
        {
            using (var controller = new PythonToolController())
            {
                var started = Start(controller, PythonStubs.Script("curvefit_stub.sh"));

                Assert.True(started.Item1, started.Item2);
                Assert.True(controller.IsRunning);
                Assert.True(IPAddress.IsLoopback(((IPEndPoint)controller.Server.LocalEndpoint).Address));
            }
        }
    }
}
