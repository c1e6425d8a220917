using System.Runtime.InteropServices;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Keeps the system from sleeping while the program runs (a measurement may last for days).
    /// </summary>
    public static class SleepPreventer
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// The setting lasts until the process ends. Throws where kernel32 is missing (callers ignore it).
        /// </summary>
        public static void PreventSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }
    }
}
