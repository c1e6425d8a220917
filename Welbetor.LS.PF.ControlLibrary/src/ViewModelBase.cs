// definition of MVVM ViewModel base class.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// ViewModelBase
    /// </summary>
    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        // STA Thread
        public static Window GetTargetWindow(object vm)
        {
            // Without a WPF Application, no window can be found.
            if (Application.Current == null) return null;
            Window targetWindow = Application.Current.MainWindow;
            // Must run on the dispatcher thread because it reads DataContext. Matches by reference
            // and takes the first match. It falls back to MainWindow, which may also be null.
            foreach (Window window in Application.Current.Windows)
            {
                if (window.DataContext == vm)
                {
                    targetWindow = window;
                    break;
                }
            }
            return targetWindow;
        }

        /// <summary>
        /// The window whose DataContext is this view model (else the main window).
        /// </summary>
        public Window GetTargetWindow()
        {
            return GetTargetWindow(this);
        }
        /// <summary>
        /// On the dispatcher thread the delegate runs synchronously whatever sync says. Off it,
        /// sync blocks until done, otherwise the call is queued. Without an Application the
        /// call is dropped. The args must match the delegate's parameters.
        /// </summary>
        public static void ExecInSTAThread(
                                Delegate act,
                                object[] args = null,
                                bool sync = false
                                )
        {
            if (Application.Current == null) return;
            Thread currentThread = System.Threading.Thread.CurrentThread;
            if (currentThread.IsBackground
                || currentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                // other thread
                if (sync)
                {
                    Application.Current.Dispatcher.Invoke(act, args);
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(act, args);
                }
            }
            else
            {
                // ok main thread
                act.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// FindVisualChild 
        /// </summary>
        /// <typeparam name="T">target item type</typeparam>
        /// <param name="depObj">dependecy item type</param>
        /// <returns></returns>
        public static T FindVisualChild<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj != null)
            {
                // Depth-first pre-order search of children only. depObj itself is never returned,
                // and null yields null.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }

        /// <summary>
        /// SearchParentItem 
        /// </summary>
        /// <param name="startElement">search start element</param>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public static FrameworkElement SearchParentItem(FrameworkElement startElement, Type targetType)
        {
            // The start element itself is skipped. Only the exact type matches, not subclasses.
            // targetType must derive from FrameworkElement or the final cast throws.
            DependencyObject p0 = (DependencyObject)startElement;
            do
            {
                p0 = VisualTreeHelper.GetParent(p0);
                if (p0 == null) return null;
            } while (!p0.GetType().Equals(targetType));
            return (FrameworkElement)p0;
        }

        public void ForceControlToCallCanExecute()
        {
            // Only background threads, such as thread-pool threads, are marshalled here. The
            // refresh is queued, so CanExecute is re-queried after this returns.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action act = new Action(() =>
                {
                    CommandManager.InvalidateRequerySuggested();
                });
                Application.Current.Dispatcher.BeginInvoke(act, null);
            }
            else
            {
                CommandManager.InvalidateRequerySuggested();
            }

        }

        #region solve crossthread problem

        /// <summary>RaisePropertyChanged </summary>
        public override void RaisePropertyChanged(string name)
        {
            // From a background thread the event is posted asynchronously and fires after this
            // method returns. Other threads raise it directly.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                // wpf has some object threads.
                // so switch 'application thread'.
                Action a = new Action(() => { base.RaisePropertyChanged(name); });
                Application.Current.Dispatcher.BeginInvoke(a, null);
            }
            else
            {
                // other case .
                base.RaisePropertyChanged(name);
            }
        }
        #endregion
    }
}
