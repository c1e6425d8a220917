using System;
using System.Runtime.InteropServices;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Windows API calls used by ThreadAffinityMaskManager (kernel32.dll).
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// Returns the pseudo handle of the calling thread; it needs no closing.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentThread();

        /// <summary>
        /// Returns the previous affinity mask, or zero on failure.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern UIntPtr SetThreadAffinityMask(IntPtr hThread, UIntPtr dwThreadAffinityMask);
    }
}
