/*
 * Passes mouse-wheel input from an element up to its ancestors. While IsBubble is true, the
 * behavior intercepts the tunneling PreviewMouseWheel on the attached element, marks it handled,
 * and raises a new MouseWheel event from that element so it bubbles up the tree. OnAttached and
 * OnDetaching add and remove the handler, so it runs only while the behavior is attached. IsBubble
 * is a two-way dependency property whose change callback also raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace Welbetor.LS.PF.ControlLibrary
{
    public sealed class BubbleScrollEventBehavior : Behavior<UIElement> , INotifyPropertyChanged
    {
        #region Property 

        public bool IsBubble
        {
            get { return (bool)GetValue(IsBubbleProperty); }
            set { SetValue(IsBubbleProperty, value); }
        }
        public static readonly DependencyProperty IsBubbleProperty = DependencyProperty.Register(
            "IsBubble",
            typeof(bool),
            typeof(BubbleScrollEventBehavior),
            new FrameworkPropertyMetadata(
                    true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsBubbleChanged));
        #endregion Property 

        #region Event

        #region PropertyChanged
        /// <summary>
        /// The event starts with an empty handler, so the direct invocations in OnIsBubbleChanged
        /// and OnPropertyChanged always have a delegate to call even with no subscribers. The
        /// attribute keeps the event's backing field out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = new
        PropertyChangedEventHandler((sender, arg) =>
        {
        });
        #endregion PropertyChanged 

        private static void OnIsBubbleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BubbleScrollEventBehavior).OnIsBubbleChanged(args);
        }
        private void OnIsBubbleChanged(DependencyPropertyChangedEventArgs args)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("IsBubble"));
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }
        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(IsBubble)
            {
                // Always true inside this branch. Marking the preview handled means the element's
                // own paired MouseWheel arrives already handled, so ordinary handlers skip it.
                e.Handled = IsBubble;
                // The copy keeps the device, timestamp and delta, so ancestors receive the same
                // amount and direction of scrolling.
                MouseWheelEventArgs routeArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                routeArg.RoutedEvent = UIElement.MouseWheelEvent;
                this.AssociatedObject.RaiseEvent(routeArg);
            }
        }
        #endregion Event 

        #region Function 

        public void OnPropertyChanged(string name)
        {
            // From a background thread with a running Application, the notification is queued to
            // the UI dispatcher asynchronously; otherwise it is raised synchronously on the
            // calling thread.
            if (Application.Current != null && Thread.CurrentThread.IsBackground)
            {
                Action action = () =>
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                };
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion Function 
    }
}
