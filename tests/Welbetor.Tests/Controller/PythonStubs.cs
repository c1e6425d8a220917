using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Welbetor.Tests
{
    /// <summary>
    /// The stand-ins in stubs/PythonTools for the Python programs the controllers start, and the
    /// interpreter to start them with.
    /// </summary>
    internal static class PythonStubs
    {
        public static string Script(string name, [CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "stubs", "PythonTools", name));
        }

        /// <summary>
        /// The controllers start the interpreter as "\"" + PythonExe + "\"". Windows drops those
        /// quotes and Mono does not, so the shell is offered under the quoted name "python" (a
        /// link) in a folder put in front of PATH; PythonExe is then "python". The deep-learning
        /// engine starts it through the shell, where Mono quotes the quoted name once more, so the
        /// shell is offered under that name too. Returns the PATH to restore.
        /// </summary>
        public static string PutInterpreterOnPath(string folder, string shell)
        {
            var bin = Path.Combine(folder, "bin");
            Directory.CreateDirectory(bin);
            foreach (var name in new[] { "\"python\"", "\"\"python\"\"" })
            {
                using (var ln = Process.Start("ln", "-s " + shell + " '" + Path.Combine(bin, name) + "'"))
                {
                    ln.WaitForExit();
                }
            }
            var oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + oldPath);
            return oldPath;
        }

        /// <summary>
        /// A port of this machine that nothing listens on, for a tool's send and reply ports.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs a start of a Python program on a thread of its own, apart from the test's. Returns
        /// false when the action did not end within the time given.
        /// </summary>
        public static bool OnToolThread(Action action, int timeoutMs = 10000)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            }) { IsBackground = true };
            thread.Start();
            var ended = thread.Join(timeoutMs);
            if (error != null)
            {
                throw new Exception("Failed on the tool thread", error);
            }
            return ended;
        }
    }
}
