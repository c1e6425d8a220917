using System.Windows;
using System.Windows.Threading;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	/// <summary>
	/// Both methods block the calling thread until dispatcher work queued above Background priority
	/// has run.
	/// </summary>
	public static class ThreadHelper
    {
        public static void ExecuteAllDispatcherRequests1()
        {
            // Invoke of an empty action at Background priority returns only after higher-priority
            // queued items have been processed on the application dispatcher.
            Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Sometimes you need to wait for some requests posted to the dispatcher to be executed, and then continue
        /// after those have been executed. This is especially useful in situations where the update of the
        /// UI is delayed. In most cases you use it when troubleshooting or when working with unit tests.
        /// </summary>
        public static void ExecuteAllDispatcherRequests()
        {
            var frame = new DispatcherFrame();
            // ExitFrame is queued at Background priority, so it runs only after pending
            // higher-priority work; it then ends the nested frame.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            // PushFrame runs a nested message loop on the current thread's dispatcher until
            // ExitFrame clears Continue.
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

    }
}
