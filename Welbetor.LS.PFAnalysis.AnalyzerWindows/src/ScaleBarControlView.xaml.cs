/*
 * Lets the user edit a rotatable scale bar overlay in Move mode. A thumb's Tag sends each drag
 * delta to one of three actions: resize from the left end, resize and rotate from the right end,
 * or move the whole bar. Widths snap to whole multiples of the view model's Space_pixel_Calibed
 * and stay inside the visible area of the ancestor found through SearchParentType. Resizing writes
 * the new width to the template's borderContent grid. The canvas position, angle and caption
 * margins go to ScaleBarControlViewModel, and every geometry method reads the angle field as the
 * shared rotation. A template selector shows the movable or the fixed template depending on
 * ViewMode.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.UI;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for ScaleBarControlView.xaml
    /// </summary>
    public partial class ScaleBarControlView : UserControl
    {
        /// <summary>
        /// Static makes Thumb_DragDelta ignore drags and makes the template selector pick the fixed
        /// template.
        /// </summary>
        public enum EMode
        {
            Move        // 位置微調整モード
            , Static    // スケールバー作成モード
        }


        /// <summary>
        /// Bar rotation in degrees, limited to -90..90. Only SetRightControl changes it, and it is
        /// copied to the view model's Angle.
        /// </summary>
        double angle = 0;
        int numericStringPixel = 10;
        int unitStringPixel = 24;

   
        public ScaleBarControlView()
        {
            InitializeComponent();
        }

        /// <summary> データコンテキストのビューモデル </summary>
        public ScaleBarControlViewModel ScaleBarControlViewModel
        {
            get { return this.DataContext as ScaleBarControlViewModel; }
        }

        /// <summary>
        /// The handler checks the thumb's Tag for L, then R, then M, so a tag containing both L and
        /// M resizes the left end. The bar grid is a named element of the presenter's
        /// ContentTemplate, so it is looked up again on every drag.
        /// </summary>
        void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (ScaleBarControlViewModel == null || ScaleBarControlViewModel.ViewMode == ScaleBarControlView.EMode.Static)
            {
                // スケールバーが表示されていない場合は何もしない。
                return;
            }

            string controlName = ((Thumb)sender).Tag as string;
            ContentPresenter contentPresenter = ViewModelBase.FindVisualChild<ContentPresenter>(mainContent);
            Grid borderContent = contentPresenter.ContentTemplate.FindName("borderContent", contentPresenter) as Grid;

            if (controlName.Contains("L"))
            {
                // ThumbのtagにLを指定した場合は左側
                SetLeftControl(contentPresenter, borderContent, e);
            }
            else if (controlName.Contains("R"))
            {
                // ThumbのtagにRを指定した場合は右側
                SetRightControl(contentPresenter, borderContent, e);
            }
            else if (controlName.Contains("M"))
            {
                // ThumbのtagにMを指定した場合は中心（移動）
                SetMoveControl(contentPresenter, borderContent, e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The drag is negated, so moving left lengthens the bar. The origin is then shifted so the
        /// right end stays put, and the caption is placed for the new length.
        /// </summary>
        private void SetLeftControl(ContentPresenter contentPresenter, Grid borderContent, DragDeltaEventArgs e)
        {
            // 変更前の長さ
            double beforeLength = borderContent.Width;

            // 長さの設定
            SetBarWidth(contentPresenter, borderContent, beforeLength, angle, -e.HorizontalChange, true);

            // 左端の座標の更新
            UpdateCanvasPointLeft(contentPresenter, borderContent, beforeLength);

            // 股コメントの更新
            UpdateCanvasPointDigit(contentPresenter, borderContent);

        }

        /// <summary>
        /// Adds atan(dy / length) degrees to the angle, where length is the width after the drag.
        /// For example, length 100 and dy 100 add 45 degrees. A length of zero leaves the angle
        /// unchanged.
        /// </summary>
        private void SetRightControl(ContentPresenter contentPresenter, Grid borderContent, DragDeltaEventArgs e)
        {
            // 変更前の長さ
            var beforeLength = borderContent.ActualWidth + e.HorizontalChange;
            // 角度の計算
            double newAngle = beforeLength != 0 ? angle + Math.Atan(e.VerticalChange / beforeLength) * (180 / Math.PI) : angle;
            // 角度は-90～90に制限
            newAngle = (newAngle > 90) ? 90 : (newAngle < -90) ? -90 : newAngle;
            // The old angle is kept because UpdateCanvasPointRight compares corner positions under
            // the old and the new rotation.
            double beforeAngle = angle;
            // The field must be set before UpdateCanvasPointRight and UpdateCanvasPointDigit run,
            // because both read it.
            this.angle = newAngle;
            this.ScaleBarControlViewModel.Angle = angle;

            var beforeLength2 = borderContent.Width;

            // 長さの設定
            SetBarWidth(contentPresenter, borderContent, beforeLength2, angle, e.HorizontalChange, false);

            // 左上の座標の更新
            // Canvas.Left,Canvas.Topの更新(Vmに渡す)
            UpdateCanvasPointRight(contentPresenter, borderContent, beforeAngle, beforeLength2);

            // 股コメントの更新
            UpdateCanvasPointDigit(contentPresenter, borderContent);
        }

        /// <summary>
        /// Moves the origin by the distance the rotated right end travels between the old and the
        /// new length, so the bar grows or shrinks toward the left. At angle 0, going from width
        /// 100 to 120 gives x1 = 20, and Canvas.Left drops by 20.
        /// </summary>
        private void UpdateCanvasPointLeft(ContentPresenter contentPresenter, Grid borderContent, double beforeLength)
        {
            // Canvas.Left,Canvas.Topの更新(Vmに渡す)
            RotateTransform rotateTransform = new RotateTransform(angle);

            // 変更前の左端からの座標を右端と同じになるように補正
            Point posBeforLeft = rotateTransform.Transform(new Point(beforeLength, 0));

            // 変更後の長さでの座標
            Point posNow = rotateTransform.Transform(new Point(borderContent.Width, 0));
            double x1;
            double y1;

            // For angles from -90 up to, but not including, 0 only the horizontal shift is
            // applied.
            if (-90 <= angle && angle < 0)
            {
                // レジストレで左下が支点
                x1 = posNow.X - posBeforLeft.X;
                y1 = 0;
            }
            else
            {
                x1 = posNow.X - posBeforLeft.X;
                y1 = posNow.Y - posBeforLeft.Y;
            }

            // X値
            double left = Canvas.GetLeft(contentPresenter) - x1;
            // Each coordinate is written back only while it stays positive; otherwise that axis
            // keeps its previous value.
            if (0 < left)
            {
                this.ScaleBarControlViewModel.CanvasLeft = left;
            }

            // Y値
            double top = Canvas.GetTop(contentPresenter) - y1;
            if (0 < top)
            {
                this.ScaleBarControlViewModel.CanvasTop = top;
            }
        }

        /// <summary>
        /// Keeps the bar anchored as it turns during a right-end drag. It compares where the corner
        /// (0, Height) lands under the old and the new angle and moves the origin by the
        /// difference.
        /// </summary>
        private void UpdateCanvasPointRight(ContentPresenter contentPresenter, Grid borderContent, double beforeAngle, double beforeLength)
        {
            RotateTransform rotateTransformBefore = new RotateTransform(beforeAngle);
            RotateTransform rotateTransformNow = new RotateTransform(angle);

            // 変更前の左下からの座標を基本に補正
            Point left1 = rotateTransformBefore.Transform(new Point(0, borderContent.Height));
            Point left2 = rotateTransformNow.Transform(new Point(0, borderContent.Height));

            double x1, y1;

            // For negative angles both axes are corrected, and the vertical correction combines
            // the right end's motion with the corner's motion. For zero and positive angles only
            // the corner's vertical shift is used.
            if (-90 <= angle && angle < 0)
            {
                // レジストレで右下が支点
                Point posBeforLeft = rotateTransformBefore.Transform(new Point(beforeLength, 0)); // 支点からの座標に変更
                Point posLeft = rotateTransformNow.Transform(new Point(borderContent.Width, 0)); // 支点からの座標に変更

                x1 = left2.X - left1.X;
                y1 = -((posLeft.Y - posBeforLeft.Y) - (left2.Y - left1.Y));
            }
            else
            {
                x1 = 0;
                y1 = left2.Y - left1.Y;
            }

            // X値
            double left = Canvas.GetLeft(contentPresenter) - x1;
            if (0 < left)
            {
                this.ScaleBarControlViewModel.CanvasLeft = left;
            }

            // Y値
            double top = Canvas.GetTop(contentPresenter) - y1;
            if (0 < top)
            {
                this.ScaleBarControlViewModel.CanvasTop = top;
            }
        }

        /// <summary>
        /// Places the numeric caption near the middle of the rotated bar. Its width is estimated as
        /// (digits of the integer length + 2) × font size; for example, 250 µm at font size 12
        /// gives 60.
        /// </summary>
        private void UpdateCanvasPointDigit(ContentPresenter contentPresenter, Grid borderContent)
        {
            // 股計算
            var strLenght = ((int)this.ScaleBarControlViewModel.ScaleLength_um).ToString().Length;
            int fontSize = this.ScaleBarControlViewModel.FontSize;

            // スケールバーの左端から股表示Labelの左端までの距離
            int strLenth = (strLenght + 2) * fontSize;
            int angleSign = Math.Sign(angle);
            Math.Cos(angle);
            // α comes from |sin(2·angle)|, so it is 0 at 0 degrees and 1 at ±45 degrees. It is
            // fixed at 1 beyond ±45 degrees and scales the angle-dependent offsets Ax and Ay.
            double α = (Math.Abs(angle) > 45) ? 1 : Math.Abs(Math.Sin(angle * 2 * Math.PI / 180));
            double Ax = angleSign * α * strLenth / 2;
            double Ay = -angleSign * α * borderContent.Height / 2;
            Ay += 6 - angleSign * 4;

            RotateTransform rotateTransform = new RotateTransform(angle);

            Point point = rotateTransform.Transform(new Point(borderContent.Width, 0));//スケールバーの中心から左端までの焦点
            Point point2 = rotateTransform.Transform(new Point((double)(strLenth / 2) + Ax, (double)fontSize));

            // Half the rotated bar vector, taken as absolute values on each axis.
            Point point3 = new Point(Math.Abs(point.X / 2), Math.Abs(point.Y / 2));

            // 左右
            double α2 = 1 - α + 2;

            // α2 = 3 − α, which runs from 3 at 0 degrees down to 2 at 45 degrees or more. At angle
            // 0 (sign 0, Ax 0, Ay 6), with width 200 and caption width 60, the left margin is 100
            // − 20 + 6 = 86.
            if (angleSign < 0)
            {
                this.ScaleBarControlViewModel.MarginCaptionLeft = (point3.X) - (strLenth / α2 + Ax) + Ay;
            }
            else
            {
                this.ScaleBarControlViewModel.MarginCaptionLeft = (point3.X) - (strLenth / α2 + Ax/2) + Ay;
            }


            // 上下
            double β = Math.Abs(Math.Sin(angle * Math.PI / 180));
            // A flat bar puts the caption 20 pixels below the midpoint. Weighted by |sin(angle)|,
            // the caption moves up toward font size / 1.8 above the midpoint as the bar nears
            // vertical.
            this.ScaleBarControlViewModel.MarginCaptionTop = point3.Y + (1 - β) * 20 + β * -fontSize / 1.8;
        }

        /// <summary>
        /// The drag delta is rotated by the current angle before it is added to the canvas
        /// position.
        /// </summary>
        private void SetMoveControl(ContentPresenter contentPresenter, Grid borderContent, DragDeltaEventArgs e)
        {
            RotateTransform rotateTransform = new RotateTransform(angle);
            Point change = rotateTransform.Transform(new Point(e.HorizontalChange, e.VerticalChange));

            double x1 = Canvas.GetLeft(contentPresenter) + change.X;
            double y1 = Canvas.GetTop(contentPresenter) + change.Y;

            // 画面サイズを取得
            double videoWidth;
            double videoHeight;
            GetTabSize(out videoWidth, out videoHeight);

            ContentPresenter numberContentPresenter = ViewModelBase.FindVisualChild<Canvas>(mainContent).FindName("numberContent") as ContentPresenter;

            double commentWidth = numberContentPresenter.ActualWidth;
            double commentHeight = numberContentPresenter.ActualHeight;

            // The limit subtracts the wider and the taller of the caption presenter and the bar
            // presenter, so both stay visible at the far edges. For example, an area 800 wide with
            // a bar 160 wide allows x up to 640.
            videoWidth -= (commentWidth > contentPresenter.ActualWidth ? commentWidth : contentPresenter.ActualWidth);
            videoHeight -= (commentHeight > contentPresenter.ActualHeight ? commentHeight : contentPresenter.ActualHeight);

            // X値
            if (x1 > videoWidth)
            {
                x1 = videoWidth;
            }
            else if (x1 < 0)
            {
                x1 = 0;
            }

            // Y値
            if (y1 > videoHeight)
            {
                y1 = videoHeight;
            }
            else if (y1 < 0)
            {
                y1 = 0;
            }
            this.ScaleBarControlViewModel.CanvasLeft = x1;
            this.ScaleBarControlViewModel.CanvasTop = y1;
        }


        /// <summary>
        /// Computes the new grid width in whole steps of Space_pixel_Calibed. The minimum is
        /// MinWidth rounded up to a step; for example, MinWidth 45 with step 20 gives 60.
        /// </summary>
        private void SetBarWidth(ContentPresenter contentPresenter, Grid borderContent, double beforeLength, double angle, double horizontalChange, bool isLeft)
        {
            double margin_pixel = this.ScaleBarControlViewModel.Space_pixel_Calibed;

            // 表示する最小長さを算出。
            // 画像上の計算の問題で、若干位置が微妙に変わる場合がある。変更は極力小さくするようにする。
            double minWidth = Math.Ceiling(borderContent.MinWidth / margin_pixel) * margin_pixel;

            bool checkDirection = horizontalChange > 0;

            // 横の長さを設定
            double width;
            // When shrinking, one step is added before the floor below, so the bar loses a step
            // only after a full step of drag. With width 100 and step 20, a drag of −5 gives 115 →
            // 100 and −25 gives 95 → 80. Growing by +15 stays at 100, and +20 reaches 120.
            if (checkDirection == true)
            {
                width = (int)(borderContent.ActualWidth + horizontalChange);
            }
            else
            {
                width = (int)(borderContent.ActualWidth + horizontalChange + margin_pixel);
            }
            width = (int)(width / margin_pixel) * margin_pixel;

            double tabWidth;
            double tabHeight;
            double movePointX;
            double movePointY;

            GetTabSize(out tabWidth, out tabHeight);

            // 左上のマウス座標
            double canvasPointLeft = Canvas.GetLeft(contentPresenter);
            double canvasPointTop = Canvas.GetTop(contentPresenter);


            RotateTransform rotateTransform = new RotateTransform(angle);
            Point currentPos = rotateTransform.Transform(new Point(width, 0));
            Point rotateLength = rotateTransform.Transform(new Point(beforeLength, 0));
            // Predicts the canvas position of the moving end. For the left handle, the origin
            // shifts by the difference between the old and the new rotated length. For the right
            // handle, the end is the origin plus the new rotated length.
            movePointX = isLeft
                ? (canvasPointLeft - currentPos.X + rotateLength.X)
                : (canvasPointLeft + currentPos.X);

            //角度が+の場合
            if (angle > 0)
            {
                movePointY = isLeft
                    ? (canvasPointTop - currentPos.Y + rotateLength.Y)
                    : (canvasPointTop + currentPos.Y);
            }
            //角度がーの場合
            else
            {
                movePointY = isLeft
                    ? (canvasPointTop - currentPos.Y)
                    : (canvasPointTop + currentPos.Y - rotateLength.Y);
            }

            // Any width under either minimum snaps straight to the rounded minimum, with no bounds
            // check.
            if (width >= borderContent.MinWidth && width >= minWidth)
            {
                double? newWidth = GetWidth(borderContent, angle, isLeft, margin_pixel, minWidth, checkDirection, width, tabWidth, tabHeight, movePointX, movePointY, canvasPointLeft, canvasPointTop, currentPos);

                // A null result leaves the width as it was.
                if (newWidth != null)
                {
                    borderContent.Width = (double)newWidth;
                }

            }
            else
            {
                borderContent.Width = minWidth;
            }

        }

        /// <summary>
        /// Returns the width to apply, or null to keep the current one. The candidate is accepted
        /// when the width changes in the dragged direction and the moving end lies strictly inside
        /// the area, between 10 pixels below the top and the tab size. Otherwise only the right
        /// handle can still shrink the bar to where its line meets the boundary it crossed.
        /// </summary>
        private double? GetWidth(Grid borderContent, double angle, bool isLeft, double margin_pixel, double minWidth, bool checkDirection, double width, double tabWidth, double tabHeight, double movePointX, double movePointY, double canvasPointLeft, double canvasPointTop, Point rotateLength)
        {
            double? newWidth = null;

            int topMargin = 10;

            // `<` binds before `==`, so this tests that the width grows exactly when the drag is a
            // growing one.
            if (borderContent.Width < width == checkDirection && movePointX > 0 && movePointX < tabWidth && movePointY > topMargin && movePointY < tabHeight)
            {
                newWidth = width;
            }
            else
            {
                // 右側を変更する場合座標点はCanvasの左上が原点となるので、レジストレーション開始位置の左上が原点となるように調整
                if (!isLeft)
                {
                    double point0_x = canvasPointLeft;
                    // For zero and negative angles, the start point is shifted by the Y of the
                    // rotated length that was passed in.
                    double point0_y = (angle > 0) ? canvasPointTop : (canvasPointTop - rotateLength.Y);

                    double innerWidth = borderContent.Width;

                    // A top overshoot is checked before bottom and right, and its result is pulled
                    // back half a step. An end outside only the left edge keeps innerWidth at the
                    // current Width, which fails the shrink-only test below.
                    if (movePointY < topMargin )
                    {
                        innerWidth = GetInnerWidth(point0_x, point0_y, movePointX, movePointY, 0, topMargin, tabWidth, topMargin,-0.5);
                    }
                    else if (movePointY > tabHeight)
                    {
                        innerWidth = GetInnerWidth(point0_x, point0_y, movePointX, movePointY, 0, tabHeight, tabWidth, tabHeight, 0);
                    }
                    else if (movePointX > tabWidth)
                    {
                        innerWidth = GetInnerWidth(point0_x, point0_y, movePointX, movePointY, tabWidth, 0, tabWidth, tabHeight, 0);
                    }

                    // 最小長さ、かつ最大長さ以内だった場合のみ更新する。※最小長さ=Graduationの倍数
                    if (innerWidth >= borderContent.MinWidth && width >= margin_pixel && innerWidth < (tabWidth + tabHeight) && innerWidth < borderContent.Width)
                    {
                        // 一致するAnglePixelにしてあげる。
                        newWidth = (int)(innerWidth / margin_pixel) * margin_pixel;
                    }
                }

            }

            // Any accepted width is raised to the rounded minimum.
            if (newWidth != null && minWidth > newWidth)
            {
                newWidth = minWidth;
            }

            return newWidth;
        }

        /// <summary>
        /// The usable area is the ancestor's actual size minus its scrollbars. For
        /// AdvancedViewerControl, the controlBar and propertyBar heights are also subtracted.
        /// </summary>
        private void GetTabSize(out double tabWidth, out double tabHeight)
        {
            FrameworkElement viewAtbItem = ViewModelBase.SearchParentItem(this, this.ScaleBarControlViewModel.SearchParentType);

            double hSize = (viewAtbItem as IScrollbarSize).HorizontalScrollbarHeight;
            double vSize = (viewAtbItem as IScrollbarSize).VerticalScrollbarWidth;
            tabWidth = (viewAtbItem.ActualWidth - vSize); // TabItemの領域幅
            tabHeight = (viewAtbItem.ActualHeight - hSize); // TabItemの領域高さ

            if (viewAtbItem is AdvancedViewerControl)
            {
                // AdvancedViewerControlの場合はエリア調整バーとCh、時間表示エリアも計算しておく。
                tabHeight = tabHeight - ((viewAtbItem as AdvancedViewerControl).controlBar.ActualHeight + (viewAtbItem as AdvancedViewerControl).propertyBar.ActualHeight);
            }
        }

        /// <summary>
        /// Measures the distance from (x1,y1), along the line toward (x2,y2), to where it meets the
        /// line (x3,y3)-(x4,y4). The distance is floored to a step and shifted by offsetMarginRatio
        /// steps, and parallel lines give t = 0 and distance 0. Example: from (0,50) toward (200,0)
        /// against y = 10 gives t = 0.8 and point (160,10). The distance is about 164.9, which
        /// floors to 160 with step 20, or 150 with ratio −0.5.
        /// </summary>
        double GetInnerWidth(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4 , double offsetMarginRatio = 0)
        {
            double denom = (x2 - x1) * (y4 - y3) - (y2 - y1) * (x4 - x3);
            double t;
            if (denom != 0)
                t = ((x3 - x1) * (y4 - y3) - (y3 - y1) * (x4 - x3)) / denom;
            else
                t = 0;

            double ret_x1 = x1 + t * (x2 - x1);
            double ret_y1 = y1 + t * (y2 - y1);

            double distance = Math.Sqrt((ret_x1 - x1) * (ret_x1 - x1) + (ret_y1 - y1) * (ret_y1 - y1));


            double margin_pixel = this.ScaleBarControlViewModel.Space_pixel_Calibed;

            double ret_value = (int)(distance / margin_pixel) * margin_pixel;
            ret_value = ret_value + (margin_pixel * offsetMarginRatio);

            return ret_value;

        }

        /// <summary>
        /// コントロール読み込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScaleBarControlViewModel.FontFamily = this.FontFamily;
            this.ScaleBarControlViewModel.FontStyle = this.FontStyle;
            this.ScaleBarControlViewModel.FontWeight = this.FontWeight;
        }
    }

    /// <summary>
    /// 表示状態（移動可/移動不可）DataTemplate切替用クラス。
    /// </summary>
    public class ScaleBarModeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Static gives scaleBarTemplate and Move gives moveModeTemplate. A null item, an item
        /// whose cast throws, or any other mode falls back to moveModeTemplate, and templates are
        /// found as resources from the container.
        /// </summary>
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    ScaleBarControlViewModel viewModel = (ScaleBarControlViewModel)item;
                    if (viewModel.ViewMode == ScaleBarControlView.EMode.Move) {
                        return (container as FrameworkElement).TryFindResource("moveModeTemplate") as DataTemplate;
                    } else if (viewModel.ViewMode == ScaleBarControlView.EMode.Static) {
                        return (container as FrameworkElement).TryFindResource("scaleBarTemplate") as DataTemplate;
                    }                    
                }
                catch { }
            }
            return (container as FrameworkElement).TryFindResource("moveModeTemplate") as DataTemplate;
        }
    }
}
