/*
 * Turns clicks and vertical drags over zControl into calls to the view model's SelectZ. In Single
 * mode, a mouse-up selects the item under the pointer. In Multi mode, a mouse-down captures the
 * mouse and records startPoint, and each move hit-tests the dragged band to select (left button)
 * or deselect (right button) a run of slice indices. The drag flags, startPoint and mouse capture
 * are shared by the handlers. ReleaseMouseButton clears them together on mouse-up, or when the
 * pointer re-enters after the button was released.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for ZIndexSelecter.xaml
    /// </summary>
    public partial class ZIndexSelecter : UserControl
    {
        public static int Z_Margin_Size = 10;
        private bool hasMouseLeftButtonDown = false;
        private bool hasMouseRightButtonDown = false;
        private Point startPoint;

        public ZIndexSelecter()
        {
            InitializeComponent();
        }

        public ZIndexSelecterViewModel ViewModel
        {
            get { return this.DataContext as ZIndexSelecterViewModel; }
        }

        private void mainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Rectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ZIndexSelecterItemViewModel vm = (sender is FrameworkElement) ? (sender as FrameworkElement).DataContext as ZIndexSelecterItemViewModel : null;

            if (ViewModel != null && vm != null)
            {
                ViewModel.SelectZ(vm, true);
            }
        }
        private void ContainerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Ends a drag whose button is no longer pressed when the pointer re-enters, so stale
            // flags and capture do not linger.
            if ((hasMouseLeftButtonDown && Mouse.LeftButton == MouseButtonState.Released)
                || (hasMouseRightButtonDown && Mouse.RightButton == MouseButtonState.Released))
            {
                this.ReleaseMouseButton(this);
            }
        }

        private void ContainerControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Flags reset first so a press in Single mode never starts a drag.
            hasMouseLeftButtonDown = false;
            hasMouseRightButtonDown = false;

            if (ViewModel.Mode == ZIndexSelecterViewModel.EMode.Multi)
            {
                Mouse.Capture(this);
                startPoint = Mouse.GetPosition(zControl);

                hasMouseLeftButtonDown = (e.LeftButton == MouseButtonState.Pressed);
                // At most one drag flag is set; with both buttons down, the left button wins and
                // the drag selects.
                hasMouseRightButtonDown = (!hasMouseLeftButtonDown && e.RightButton == MouseButtonState.Pressed);

                ChangeMouseCursor();
            }
            // Marked handled in both modes so the press is not routed on to elements inside.
            e.Handled = true;
        }

        private void ContainerControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (hasMouseLeftButtonDown || hasMouseRightButtonDown)
            {
                this.ReleaseMouseButton(this);
            }

            if (ViewModel.Mode == ZIndexSelecterViewModel.EMode.Single)
            {
                SelectMousePointElement(Mouse.GetPosition(zControl));
            }
            e.Handled = true;
        }

        private void ContainerControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ChangeMouseCursor();
        }

        /// <summary>
        /// Changes no cursor: during a Multi-mode drag it reapplies the selection to the band from
        /// startPoint to the current pointer.
        /// </summary>
        private void ChangeMouseCursor()
        {
            if (ViewModel.Mode == ZIndexSelecterViewModel.EMode.Multi)
            {
                if (hasMouseLeftButtonDown || hasMouseRightButtonDown)
                {
                    Point endPoint = Mouse.GetPosition(zControl);
                    Rect rect = GetDragRectangle(startPoint, endPoint);

                    if (hasMouseLeftButtonDown)
                    {
                        ChangeSelectRectangleZ(rect, true);
                    }
                    else if (hasMouseRightButtonDown)
                    {
                        ChangeSelectRectangleZ(rect, false);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the smaller x and a width of 1, giving a one-unit-wide column spanning both y
        /// values; e.g. start (40,120) and end (35,60) give Rect(35,60,1,60).
        /// </summary>
        private Rect GetDragRectangle(Point startPoint, Point endPoint)
        {
            double x = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
            double y = 0;
            double width = 1;
            double height = 0;

            if (startPoint.Y < endPoint.Y)
            {
                y = startPoint.Y;
                height = endPoint.Y - startPoint.Y;
            }
            else
            {
                y = endPoint.Y;
                height = startPoint.Y - endPoint.Y;
            }

            return new Rect(x, y, width, height);
        }

        private void ChangeSelectRectangleZ(Rect rect, bool setValue)
        {
            if (ViewModel == null || ViewModel.ZList == null) { return; }

            int bottomZIndex = -1;
            int topZIndex = -1;

            // Scans from the band's upper edge downward in steps of one; the first point over an
            // item supplies bottomZIndex.
            for (int i = 0; i < rect.Height; i++)
            {
                FrameworkElement visual 
                    = zControl.InputHitTest(new Point(rect.X, rect.Y + i)) as FrameworkElement;
                if (visual != null)
                {
                    if (visual.DataContext is ZIndexSelecterItemViewModel)
                    {
                        ZIndexSelecterItemViewModel vm 
                            = visual.DataContext as ZIndexSelecterItemViewModel;
                        bottomZIndex = vm.Index;
                        break;
                    }
                }
            }  
            // Scans back up from the lower edge, which is included, so the last item in the band
            // supplies topZIndex.
            for (double i = rect.Height; i >= 0; i--)
            {
                FrameworkElement visual 
                    = zControl.InputHitTest(new Point(rect.X, rect.Y + i)) as FrameworkElement;
                if (visual != null)
                {
                    if (visual.DataContext is ZIndexSelecterItemViewModel)
                    {
                        ZIndexSelecterItemViewModel vm 
                            = visual.DataContext as ZIndexSelecterItemViewModel;
                        topZIndex = vm.Index;
                        break;
                    }
                }
            }

            // Every index from topZIndex up to bottomZIndex is set, inclusive, e.g. 3 through 7
            // for topZIndex 3 and bottomZIndex 7. A hit found by only one scan sets just that
            // index, and no hit leaves the selection unchanged.
            if (bottomZIndex >= 0 && topZIndex >= 0)
            {
                for (int i = topZIndex; i <= bottomZIndex; i++)
                {
                    ViewModel.SelectZ(i, setValue);
                }
            }
            else if (topZIndex >= 0)
            {
                ViewModel.SelectZ(topZIndex, setValue);
            }
            else if (bottomZIndex >= 0)
            {
                ViewModel.SelectZ(bottomZIndex, setValue);
            }
        }

        /// <summary>
        /// Hit-tests the exact point; empty space or a view model of another type selects nothing.
        /// </summary>
        private void SelectMousePointElement(Point point)
        {
            FrameworkElement visual = zControl.InputHitTest(point) as FrameworkElement;
            ZIndexSelecterItemViewModel vm =
                 (visual != null) ? visual.DataContext as ZIndexSelecterItemViewModel : null;

            if (ViewModel != null && vm != null)
            {
                ViewModel.SelectZ(vm, true);
            }
        }

        private void ReleaseMouseButton(UIElement element)
        {
            // Capture release and flag clearing go together so later moves stop changing the
            // selection.
            element.ReleaseMouseCapture();

            hasMouseLeftButtonDown = false;
            hasMouseRightButtonDown = false;
        }
    }
}
