using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Welbetor.LS.ICM.Util.IPC
{
    /// <summary>
    /// Lets a child process (a service host) end when the process that launched it ends.
    /// </summary>
    public class ParentProcessWaiter
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_BASIC_INFORMATION
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref PROCESS_BASIC_INFORMATION processInformation, int processInformationLength, out int returnLength);

        /// <summary>
        /// The process that started this one, or null when it has already ended.
        /// </summary>
        public static Process GetParentProcess()
        {
            var info = new PROCESS_BASIC_INFORMATION();
            using (var current = Process.GetCurrentProcess())
            {
                if (NtQueryInformationProcess(current.Handle, 0, ref info, Marshal.SizeOf(info), out _) != 0)
                {
                    return null;
                }
            }
            try
            {
                return Process.GetProcessById(info.InheritedFromUniqueProcessId.ToInt32());
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public Task WaitForParentExitAsync()
        {
            return this.WaitForProcess(GetParentProcess());
        }

        /// <summary>
        /// Completes when the process exits; at once for null.
        /// </summary>
        public Task WaitForProcess(Process process)
        {
            if (process == null)
            {
                return Task.CompletedTask;
            }
            return Task.Run(() => process.WaitForExit());
        }
    }
}
