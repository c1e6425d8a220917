using System;
using System.Diagnostics;
using System.IO;

namespace Welbetor.LS.ICM.Util.IPC
{
    /// <summary>
    /// Ends processes left over from an earlier run.
    /// </summary>
    public static class ProcessUtil
    {
        /// <summary>
        /// Kills every process of this name whose program lies in the given folder; processes of
        /// the same name elsewhere, or whose module cannot be read, are left alone.
        /// </summary>
        public static void KillAnyProcess(string processName, string folder)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                using (process)
                {
                    try
                    {
                        string dir = Path.GetDirectoryName(process.MainModule.FileName);
                        if (string.Equals(Path.GetFullPath(dir), Path.GetFullPath(folder), StringComparison.OrdinalIgnoreCase))
                        {
                            process.Kill();
                            process.WaitForExit();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
