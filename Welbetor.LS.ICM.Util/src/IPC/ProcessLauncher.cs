using System;
using System.Diagnostics;

namespace Welbetor.LS.ICM.Util.IPC
{
    /// <summary>
    /// Starts a child process and keeps it in Process. A failed launch returns false and hands the
    /// exception to ErrorAct.
    /// </summary>
    public class ProcessLauncher
    {
        public Process Process { get; private set; }

        public Action<Exception> ErrorAct { get; set; }

        public bool TryLaunch(string fileName, string arguments, ProcessPriorityClass runtimePriority)
        {
            return this.TryLaunch(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }, runtimePriority);
        }

        public bool TryLaunchWithNoWindow(string fileName, string arguments)
        {
            return this.TryLaunch(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, CreateNoWindow = true }, null);
        }

        private bool TryLaunch(ProcessStartInfo info, ProcessPriorityClass? runtimePriority)
        {
            try
            {
                this.Process = Process.Start(info);
                if (runtimePriority != null)
                {
                    // Priority is set only after the child has started. If that fails (for
                    // example, the child has already exited), the result is false but Process
                    // stays set.
                    this.Process.PriorityClass = runtimePriority.Value;
                }
                return true;
            }
            catch (Exception ex)
            {
                this.ErrorAct?.Invoke(ex);
                return false;
            }
        }

        public void DisposeProcess()
        {
            // Can be called more than once, or before any launch. Process is null afterwards
            // either way.
            this.Process?.Dispose();
            this.Process = null;
        }
    }
}
