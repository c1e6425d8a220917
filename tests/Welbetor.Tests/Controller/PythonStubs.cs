using System;
using System.Collections.Concurrent;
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

        private static readonly BlockingCollection<Action> toolWork = new BlockingCollection<Action>();

        private static readonly Thread toolThread = StartToolThread();

        private static Thread StartToolThread()
        {
            var thread = new Thread(() => { foreach (var action in toolWork.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Runs a start of a Python program on one thread that lives as long as the tests. Returns
        /// false when the action did not end within the time given.
        /// </summary>
        public static bool OnToolThread(Action action, int timeoutMs = 10000)
        {
            var done = new ManualResetEvent(false);
            Exception error = null;
            toolWork.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            var ended = done.WaitOne(timeoutMs);
            if (error != null)
            {
                throw new Exception("Failed on the tool thread", error);
            }
            return ended;
        }
    }
}
