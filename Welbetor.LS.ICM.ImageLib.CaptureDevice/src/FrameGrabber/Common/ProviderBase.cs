/*
 * Common base for grabber providers: holds a provider name, a device count and a FunctionExecutor,
 * and offers a trace-log helper.
 */
using Microsoft.Win32;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Common
{
    internal class ProviderBase<T>
    {
        /// <summary>
        /// Clears SuppressesTraceLog around the write so the message is logged even while tracing
        /// is suppressed, then restores the flag.
        /// </summary>
        public static void WriteTraceLog(string message)
        {
            bool suppresedflag = Provider.Current.SuppressesTraceLog;

            if (suppresedflag)
            {
                Provider.Current.SuppressesTraceLog = false;
            }

            Provider.Current.WriteLog(new TraceLog() { Information = message });

            if (suppresedflag)
            {
                Provider.Current.SuppressesTraceLog = suppresedflag;
            }
        }

        protected string name;

        /// <summary>
        /// Stays -1 until a derived class sets it.
        /// </summary>
        protected int deviceCount = -1;

        public int DeviceCount
        {
            get
            {
                return this.deviceCount;
            }
        }

        public FunctionExecutor<T> FunctionExecutor;

        public override string ToString()
        {
            return this.name + "Grabber";
        }
    }
}
