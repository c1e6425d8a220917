/*
 * Reports the grid size available for fields to the attached FieldMapViewModel and turns mouse
 * input into field selection and zoom. That size and a fixed margin reach UpdateWellSize whenever
 * the data context or grid size changes, or the view model calls back. In Multi mode a press
 * captures the mouse on fieldView. Each move then selects (left button) or deselects (right
 * button) every field overlapping the rectangle from the press point to the pointer. In Single
 * mode the release selects the field under the pointer. The wheel changes Scale and scrolls so the
 * spot under the pointer stays put.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// FieldMap.xaml の相互作用ロジック
    /// </summary>
    public partial class FieldMap : UserControl
    {
        /// <summary>
        /// Passed as both the horizontal and vertical margin; as a public static, a change reaches
        /// every FieldMap on its next update.
        /// </summary>
        public static int Field_Margin_Size = 10;

        /// <summary>
        /// True only during a left-button Multi drag, which selects; the right-button flag marks a
        /// deselecting drag, and at most one of the two is set.
        /// </summary>
        bool hasMouseLeftButtonDown;
        bool hasMouseRightButtonDown;
        /// <summary>
        /// Press position relative to fieldControl, the fixed corner of every drag rectangle.
        /// </summary>
        Point startPoint;

        public FieldMap()
        {
            this.InitializeComponent();
        }

        public FieldMapViewModel ViewModel
        {
            get { return DataContext as FieldMapViewModel; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model is detached so it no longer calls into this control, and its well
            // sizes are reset.
            if (e.OldValue != null)
            {
                if (e.OldValue is FieldMapViewModel)
                {
                    FieldMapViewModel old = e.OldValue as FieldMapViewModel;
                    old.ResetWellSize();
                    old.SetGUIInfoAction = null;
                }
            }
            if (e.NewValue != null)
            {
                // The new view model gets UpdateWellSize as its callback so it can ask for a
                // relayout, and sizes are computed at once because the grid may already be laid
                // out.
                if (e.NewValue is FieldMapViewModel)
                {
                    (e.NewValue as FieldMapViewModel).SetGUIInfoAction = UpdateWellSize;
                    UpdateWellSize();
                }
            }
        }

        private void mainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateWellSize();
        }

        private void UpdateWellSize()
        {
            if (ViewModel != null)
            {
                ViewModel.UpdateWellSize(Field_Margin_Size, Field_Margin_Size, mainGrid.ActualWidth, mainGrid.ActualHeight);
            }
        }

        #region MouseEvents
        /// <summary>
        /// mouse enter, releases mouse capture if mouse button is not pressed
        /// </summary>
        private void ContainerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // If the pointer comes back after the remembered button was released elsewhere,
            // capture and both flags are cleared so moves stop changing selection.
            if (hasMouseLeftButtonDown && Mouse.LeftButton == MouseButtonState.Released ||
                hasMouseRightButtonDown && Mouse.RightButton == MouseButtonState.Released)
            {
                ReleaseMouseButton(fieldView);
            }
        }

        /// <summary>
        /// mouse down, enables rectangle selection if mode is multi
        /// </summary>
        private void ContainerControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            hasMouseLeftButtonDown = false;
            hasMouseRightButtonDown = false;

            // start rectangle selection if master mode is multi
            if (ViewModel != null && ViewModel.Mode == FieldMapViewModel.EMode.Multi)
            {
                // enables mouse move event handling
                fieldView.CaptureMouse();

                // sets rectangle start point
                startPoint = Mouse.GetPosition(fieldControl);

                hasMouseLeftButtonDown = e.LeftButton == MouseButtonState.Pressed;
                // Left wins: the right flag is set only when the left button is up, so a
                // two-button press selects.
                hasMouseRightButtonDown = !hasMouseLeftButtonDown && e.RightButton == MouseButtonState.Pressed;
            }
            e.Handled = true;
        }
        /// <summary>
        /// mouse up, end rectangle selection
        /// </summary>
        private void ContainerControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // ends rectangle selection if mouse button is down
            if (hasMouseLeftButtonDown || hasMouseRightButtonDown)
            {
                ReleaseMouseButton(fieldView);
            }

            // single select
            if(ViewModel!= null && ViewModel.Mode == FieldMapViewModel.EMode.Single)
            {
                // Single selection happens on release, using the field whose element is under the
                // pointer.
                SelectMousePointElement(Mouse.GetPosition(fieldControl));
            }
            e.Handled = true;
        }
        /// <summary>
        /// mouse move, draws rectangle on mouse move
        /// </summary>
        private void ContainerControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(ViewModel!=null && ViewModel.Mode == FieldMapViewModel.EMode.Multi)
            {
                if (hasMouseLeftButtonDown || hasMouseRightButtonDown)
                {
                    Point endPoint = Mouse.GetPosition(fieldControl);

                    // sets rectangle
                    Rect rect = GetDragRectangle(startPoint, endPoint);
                    if (hasMouseLeftButtonDown)
                    {
                        // The whole rectangle is re-applied on each move, so fields left outside
                        // when it shrinks keep their new state.
                        ChangeSelectRectangleFields(rect, true);
                    }else if (hasMouseRightButtonDown)
                    {
                        ChangeSelectRectangleFields(rect, false);
                    }
                }
            }
        }
        #endregion MouseEvent

        /// <summary>
        /// E.g. start (50, 40) and end (20, 70) give x 20, y 40, width 30, height 30, whichever way
        /// the drag went.
        /// </summary>
        private Rect GetDragRectangle(Point startPoint, Point endPoint)
        {
            double x, y, width, height;
            if (startPoint.X < endPoint.X)
            {
                x = startPoint.X;
                width = endPoint.X - startPoint.X;
            }
            else
            {
                x = endPoint.X;
                width = startPoint.X - endPoint.X;
            }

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

        private void ChangeSelectRectangleFields(Rect rect, bool setValue)
        {
            if (rect.Right < 0 || rect.Bottom < 0 || ViewModel == null || ViewModel.FieldList == null)
            {
                return;
            }

            foreach (var m in ViewModel.FieldList)
            {
                // The loop stops at the first field whose location is not initialized, leaving
                // later fields unchanged for this move.
                if (!m.InitializedFieldLocation)
                {
                    return;
                }

                // Inclusive overlap test: a field touching the rectangle's edge counts.
                if (m.RectX_pix <= rect.Right &&
                    rect.Left <= m.RectXEnd_pix &&
                    m.RectY_pix <= rect.Bottom &&
                    rect.Top <= m.RectYEnd_pix)
                {
                    ViewModel.SelectField(m, setValue);
                }
            }
        }

        private void SelectMousePointElement(Point point)
        {
            // マウス位置の要素からフィールドを取得して選択する
            FrameworkElement element = fieldControl.InputHitTest(point) as FrameworkElement;
            // Only hits on elements whose data context is a FieldMapItemViewModel select anything.
            FieldMapItemViewModel fieldViewModel = element != null ? element.DataContext as FieldMapItemViewModel : null;
            if (ViewModel != null && fieldViewModel != null)
            {
                ViewModel.SelectField(fieldViewModel, true);
            }
        }

        private void ReleaseMouseButton(UIElement element)
        {
            element.ReleaseMouseCapture();
            hasMouseLeftButtonDown = false;
            hasMouseRightButtonDown = false;
        }

        private void ContainerControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without a view model the event stays unhandled, so the wheel scrolls normally.
            if (ViewModel == null)
            {
                return;
            }

            // フィールドマップの座標位置を取得
            Point currentPointOnFieldMap = e.MouseDevice.GetPosition((IInputElement)fieldView);
            Point currentPointOnScrollViewer = e.MouseDevice.GetPosition((IInputElement)scrollViewer);

            // マウスホイールを回転させて得られた変更値を追加し拡大縮小率を更新する
            double old = ViewModel.Scale;
            // A wheel notch reports a delta of 120, so each notch moves the scale by ScaleStep;
            // e.g. Scale 2, ScaleStep 0.5 and one notch forward give 2.5, which is then clamped to
            // the range 1 through ScaleMax.
            double newScale = ViewModel.Scale + ViewModel.ScaleStep * e.Delta / 120;

            if (newScale > ViewModel.ScaleMax)
            {
                ViewModel.Scale = ViewModel.ScaleMax;
            }
            else if (newScale < 1)
            {
                ViewModel.Scale = 1;
            }
            else
            {
                ViewModel.Scale = newScale;
            }

            // When the scale is already at a limit and the wheel pushes past it, nothing changes
            // and the view does not scroll.
            if (old != ViewModel.Scale)
            {
                //フィールドマップのサイズを取得
                double modifiedWidth = mainGrid.ActualWidth * ViewModel.Scale;
                double modifiedHeight = mainGrid.ActualHeight * ViewModel.Scale;

                //マウス位置を中心に拡大縮小する
                double horizontal_Offset_zoom = currentPointOnFieldMap.X * ViewModel.Scale;
                double vertical_Offset_zoom = currentPointOnFieldMap.Y * ViewModel.Scale;
                // Scaled map position minus the pointer's viewport position keeps that spot under
                // the pointer. E.g. map x 100 at scale 3 with the pointer at viewport x 80 gives
                // offset 220. The offset is then clamped between 0 and the scaled width less the
                // viewport width less 1.
                double off1 = horizontal_Offset_zoom - currentPointOnScrollViewer.X;
                double off2 = modifiedWidth - 1 - scrollViewer.ViewportWidth;

                if (off1 < 0)
                {
                    off1 = 0;
                }
                else if (off1 > off2)
                {
                    off1 = off2;
                }

                // The vertical offset is derived and clamped the same way.
                double off3 = vertical_Offset_zoom - currentPointOnScrollViewer.Y;
                double off4 = modifiedHeight - 1 - scrollViewer.ViewportHeight;
                if (off3 < 0)
                {
                    off3 = 0;
                }
                else if (off3 > off4)
                {
                    off3 = off4;
                }

                scrollViewer.ScrollToHorizontalOffset(off1);
                scrollViewer.ScrollToVerticalOffset(off3);
            }

            e.Handled = true;
        }
    }
}
