/*
 * Attached property that makes a Slider write its bound Value to the source only when a thumb drag
 * ends, and ignores presses that miss the thumb. Turning it on subscribes a tunnelling mouse-down
 * filter, makes the slider unfocusable and adds a DragCompleted handler; turning it off reverses
 * all three. The deferral only takes effect if the Value binding's own trigger does not already
 * push changes; the drag-end handler then calls UpdateSource explicitly.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public static class SliderExtension
    {
        /// <summary>
        /// ValueChangedStyle DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ValueChangedOnDragCompletedProperty =
            DependencyProperty.RegisterAttached("ValueChangedOnDragCompleted", typeof(bool), typeof(SliderExtension),
                new PropertyMetadata(false, OnValueChangedOnDragCompletedChanged));

        /// <summary>
        /// ValueChangedOnDragCompleted GetMethod
        /// </summary>
        public static bool GetValueChangedOnDragCompleted(DependencyObject obj)
        {
            return (bool)obj.GetValue(ValueChangedOnDragCompletedProperty);
        }

        /// Set ValueChangedOnDragCompleted property
        public static void SetValueChangedOnDragCompleted(DependencyObject obj, bool value)
        {
            obj.SetValue(ValueChangedOnDragCompletedProperty, value);
        }

        /// <summary>
        /// PropertyChangedCallback for ValueChangedOnDragCompleted
        /// </summary>
        private static void OnValueChangedOnDragCompletedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a Slider are ignored without error.
            Slider slider = d as Slider;
            if (null != slider)
            {
                if ((bool)e.NewValue)
                {
                    slider.PreviewMouseDown += Slider_PreviewMouseDown;
                    // Keeps the slider from taking keyboard focus while the property is on;
                    // restored to true when it is turned off.
                    slider.Focusable = false;
                    slider.AddHandler(Thumb.DragCompletedEvent, new RoutedEventHandler(OnDragCompleted));
                }
                else
                {
                    slider.PreviewMouseDown -= Slider_PreviewMouseDown;
                    slider.Focusable = true;
                    // A freshly created delegate still removes the earlier one, because delegates
                    // to the same static method compare equal.
                    slider.RemoveHandler(Thumb.DragCompletedEvent, new RoutedEventHandler(OnDragCompleted));
                }
            }
        }

        private static void Slider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only forwards to the second handler, so unsubscribing this method is enough to stop
            // the filtering.
            Slider_PreviewMouseDown2(sender, e);
        }

        /// <summary>
        /// PreviewMouseDownPreventParachutingE
        /// </summary>
        private static void Slider_PreviewMouseDown2(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;

            if (null != slider)
            {
                // Searches the slider's template each time, so the thumb is found even if the
                // template was applied after the property was set.
                Thumb thumb = FindVisualChild<Thumb>(slider);//Thumb Object with PreviewMouseDownPreventParachuting
                // Presses on the track or repeat buttons are marked handled in the tunnelling
                // phase, so the slider never sees them and the value cannot jump; if no thumb is
                // found, every press passes through.
                if (null != thumb && !thumb.IsMouseOver)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// FindVisualChild
        /// </summary>
        /// <typeparam name="T"> type</typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Depth-first, pre-order search: each child is tested before its own descendants, and
            // the first match wins. Returns null when the subtree has no T, including when the
            // template has not been applied yet.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    return (T)child;
                }

                T childOfChild = FindVisualChild<T>(child);
                if (null != childOfChild)
                {
                    return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// PreviewMouseDownPreventParachuting DragCompleted
        /// </summary>

        private static void OnDragCompleted(object sender, RoutedEventArgs e)
        {
            Slider slider = sender as Slider;
            if (null != slider)
            {
                // Null when Value has no binding, in which case drag completion does nothing.
                BindingExpression binding =
                    slider.GetBindingExpression(RangeBase.ValueProperty);

                if (null != binding)
                {
                    // Pushes the slider's current value to the source once per completed drag.
                    binding.UpdateSource();
                }
            }
        }
    }
}
