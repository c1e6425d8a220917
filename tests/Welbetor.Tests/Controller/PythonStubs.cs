using System;
using System.Diagnostics;
using System.IO;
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
        /// link) in a folder put in front of PATH; PythonExe is then "python". Returns the PATH
        /// to restore.
        /// </summary>
        public static string PutInterpreterOnPath(string folder, string shell)
        {
            var bin = Path.Combine(folder, "bin");
            Directory.CreateDirectory(bin);
            using (var ln = Process.Start("ln", "-s " + shell + " '" + Path.Combine(bin, "\"python\"") + "'"))
            {
                ln.WaitForExit();
            }
            var oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + oldPath);
            return oldPath;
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
