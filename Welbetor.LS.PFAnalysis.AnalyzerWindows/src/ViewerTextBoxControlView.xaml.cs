/*
 * Code-behind for a draggable text box overlay. Dragging a Thumb moves the Grid inside mainContent
 * across its Canvas, clamped so the Grid stays within the first ancestor whose type equals the
 * view model's SearchParentType, less any scroll bars that ancestor reports; nothing moves in
 * Static mode or without a ViewerTextBoxViewModel. On load the control's own font family, style
 * and weight are copied into the view model, which later seeds its font dialog from them.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Provider;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ViewerTextBoxControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewerTextBoxControlView : UserControl
    {
        /// <summary>
        /// 操作モード
        /// </summary>
        public enum EMode
        {
            /// <summary>
            /// Move allows dragging; Static makes Thumb_DragDelta return at once, and
            /// ViewerTextBoxModeTemplateSelector also picks templates from these values.
            /// </summary>
            Move,
            Static
        }

        public ViewerTextBoxControlView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when the DataContext is not a ViewerTextBoxViewModel.
        /// </summary>
        public ViewerTextBoxViewModel ViewerTextBoxViewModel
        {
            get { return this.DataContext as ViewerTextBoxViewModel; }
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.ViewerTextBoxViewModel == null || this.ViewerTextBoxViewModel.ViewMode == EMode.Static)
            {
                return;
            }

            Thumb thumb = (Thumb)sender;
            string tag = (string)thumb.Tag;

            Grid main = Welbetor.LS.PF.ControlLibrary.ViewModelBase.FindVisualChild<Grid>(mainContent);
            double movedTop = Canvas.GetTop(main) + e.VerticalChange;
            double movedLeft = Canvas.GetLeft(main) + e.HorizontalChange;

            // The control must sit under an element of exactly SearchParentType that implements
            // IScrollbarSize: a missing ancestor gives null and a NullReferenceException below,
            // and one that does not implement it fails the cast.
            FrameworkElement viewerControl = SearchParentItem(this, this.ViewerTextBoxViewModel.SearchParentType);
            double limitedMaxLeft = viewerControl.ActualWidth;
            double limitedMaxTop = viewerControl.ActualHeight;

            int scrollBarVerticalWidth = 0;
            int scrollBarHorizontalWidth = 0;
            // Only positive scroll bar sizes are subtracted, and they are truncated to whole
            // units.
            if (((IScrollbarSize)viewerControl).HorizontalScrollbarHeight > 0)
            {
                scrollBarHorizontalWidth = (int)((IScrollbarSize)viewerControl).HorizontalScrollbarHeight;
            }
            if (((IScrollbarSize)viewerControl).VerticalScrollbarWidth > 0)
            {
                scrollBarVerticalWidth = (int)((IScrollbarSize)viewerControl).VerticalScrollbarWidth;
            }

            // Largest allowed offsets, e.g. an ancestor 800 wide, a Grid 120 wide and a vertical
            // bar 17 wide give a maximum left of 663.
            limitedMaxLeft = limitedMaxLeft - main.ActualWidth - scrollBarVerticalWidth;
            limitedMaxTop = limitedMaxTop - main.ActualHeight - scrollBarHorizontalWidth;

            // The maximum is applied before the zero floor, so when the Grid is larger than the
            // space and the limit goes negative, the position ends at 0.
            if (movedLeft > limitedMaxLeft)
                movedLeft = limitedMaxLeft;
            if (movedLeft < 0)
                movedLeft = 0;
            if (movedTop > limitedMaxTop)
                movedTop = limitedMaxTop;
            if (movedTop < 0)
                movedTop = 0;
            Canvas.SetTop(main, movedTop);
            Canvas.SetLeft(main, movedLeft);

            // Marks the drag as handled so it is not routed further.
            e.Handled = true;
        }

        /// <summary>
        /// 親要素を遡り、指定型の要素を取得する（見つからなければnull）
        /// </summary>
        private static FrameworkElement SearchParentItem(FrameworkElement startElement, Type targetType)
        {
            // Starts at the parent, never the element itself, and compares exact types, so a
            // subclass of targetType does not match; reaching the root returns null.
            DependencyObject parent = startElement;
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent == null)
                {
                    return null;
                }
            } while (parent.GetType().Equals(targetType) == false);

            return (FrameworkElement)parent;

        }
        /// <summary>
        /// 親要素を遡り、指定型の要素を取得する（見つからなければ既定値）
        /// </summary>
        private static T SearchParentItem<T>(FrameworkElement startElement)
        {
            // Same walk as the non-generic overload, but returns default(T), null for reference
            // types, when the root is reached.
            Type targetType = typeof(T);
            DependencyObject parent = startElement;
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent == null)
                {
                    return default(T);
                }
            } while (parent.GetType().Equals(targetType) == false);

            return (T)(object)(parent);

        }

        private void borderContent_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void borderContent_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Requires the DataContext to be a ViewerTextBoxViewModel at load, otherwise this
            // throws NullReferenceException; the values copied are the control's own font
            // properties, possibly inherited.
            ViewerTextBoxViewModel.FontFamily = this.FontFamily;
            ViewerTextBoxViewModel.FontStyle = this.FontStyle;
            ViewerTextBoxViewModel.FontWeight = this.FontWeight;
        }
    }
}
