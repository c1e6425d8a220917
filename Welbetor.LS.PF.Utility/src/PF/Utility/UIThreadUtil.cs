using System;
using System.Windows.Threading;

namespace Welbetor.LS.PF.Utility
{
    public static class UIThreadUtil
    {
        /// <summary>
        /// Processes the work already queued on the current thread's dispatcher (layout, render,
        /// input, bindings) before returning, so a view reflects a change just made.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Background is below Render and Input, so the frame ends only after those have run.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Runs the action after the UI events already queued on the current thread have been processed.
        /// </summary>
        public static void ProcessedAlreadyOccurredEvent(Action action)
        {
            DoEvents();
            action();
        }

        private static object ExitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
