using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Welbetor.LS.ICM.Util
{
    public static class UIThreadUtil
    {
        /// <summary>
        /// Runs the action on an STA thread: the calling one if it is STA, else the application's
        /// UI thread (the handlers touch its windows), or a new STA thread when there is no application.
        /// </summary>
        public static void ExecInSTAThread(Action action)
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                action();
                return;
            }

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(action);
                return;
            }

            var thread = new Thread(() => action());
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        /// <summary>
        /// Processes the work already queued on the current thread's dispatcher (layout, render,
        /// input, bindings) before returning, so a view reflects a change just made.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
