/*
 * A WPF user control that lets the user drag a low and a high contrast limit along a strip named
 * arrowBase, and that passes the pixel sizes of that strip and of the histogram canvas (uiHist) to
 * its view model. A mouse press picks the limit to drag by comparing where the click falls along
 * the strip with the midpoint of the two normalized limits. Moving the mouse then shifts that
 * limit by the drag distance as a fraction of the strip width, clamped to 0..1, and the two limits
 * swap roles whenever one crosses the other. Sizes are copied in when the DataContext changes and
 * on Loaded, and the size-change handlers fill in only values that are still zero before asking
 * the view model to recompute the histogram.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ChannelImagePresentationParamView.xaml の相互作用ロジック
    /// </summary>
    public partial class ChannelImagePresentationParamView : UserControl
    {
        #region メンバ変数

        /// <summary>
        /// Which limit the current drag moves: -1 for ContrastMin_norm, 1 for ContrastMax_norm, 0
        /// when no drag is active.
        /// </summary>
        private int nDrag;
        /// <summary>
        /// X position in pixels, relative to arrowBase, where the drag started.
        /// </summary>
        private double oxDrag;
        /// <summary>
        /// Normalized value of the dragged limit when the drag started; each move is measured from
        /// this value.
        /// </summary>
        private double oxValue;
        
        #endregion メンバ変数

        #region コンストラクタ

        /// <summary>
        /// チャンネル別画像の表示パラメタビュークラス
        /// </summary>
        public ChannelImagePresentationParamView()
        {
            InitializeComponent();
        }

        #endregion コンストラクタ

        #region イベント関数

        /// <summary>
        /// データコンテキストが変更されたときの呼び出し
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast yields null when the context is cleared or is of another type, and then
            // nothing is copied. Before layout the actual sizes can still be 0; the size-change
            // handlers fill those in later.
            ChannelImagePresentationParamViewModel viewModel = e.NewValue as ChannelImagePresentationParamViewModel;

            if (viewModel != null)
            {
                viewModel.UIHistogramCanvasHeight_pixel = uiHist.ActualHeight;
                viewModel.UIWidth_pixel = arrowBase.ActualWidth;
                viewModel.UIGradientWidth = arrowBase.ActualWidth;
                viewModel.UIGradientHeight = arrowBase.ActualHeight;
            }
        }

        /// <summary>
        /// ViewModel取得
        /// </summary>
        private ChannelImagePresentationParamViewModel VM
        {
            get { return DataContext as ChannelImagePresentationParamViewModel; }
        }

        /// <summary>
        /// コントラスト調整部（矢印肉弾）でのマウス押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnArrowBaseMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move and release events coming to arrowBase after the
            // pointer leaves it, so a drag can reach the ends of the range.
            Mouse.Capture(arrowBase);

            oxDrag = Mouse.GetPosition(arrowBase).X;
            // Example: with Min 0.2 and Max 0.6 the midpoint is 0.4, so a click at 120 px on a 400
            // px strip (0.3) grabs Min.
            double thres = (VM.ContrastMin_norm + VM.ContrastMax_norm) * 0.5;
            if (oxDrag / arrowBase.ActualWidth < thres)
            {
                nDrag = -1; // hit Min
                oxValue = VM.ContrastMin_norm;
            }
            else
            {
                nDrag = 1; // hit Max
                oxValue = VM.ContrastMax_norm;
            }
        }

        /// <summary>
        /// コントラスト調整部（矢印肉弾）でのマウス解放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnArrowBaseMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            nDrag = 0;
        }
        
        /// <summary>
        /// コントラスト調整部（矢印肉弾）でのマウス移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnArrowBaseMouseMove(object sender, MouseEventArgs e)
        {
            // Hovering without the left button does nothing. If the press did not start on
            // arrowBase, nDrag is 0, no case below matches, and nothing changes.
            if (e.MouseDevice.LeftButton != MouseButtonState.Pressed) return;

            var pt = Mouse.GetPosition(arrowBase);
            double dx = pt.X - oxDrag;
            // Example: oxValue 0.2, a 40 px move and a 400 px width give 0.2 + 40/400 = 0.3.
            double outThres = oxValue + dx / arrowBase.ActualWidth;
            if (outThres < 0) outThres = 0;
            else if (outThres > 1) outThres = 1;

            switch (nDrag)
            {
                case -1: // Min
                    if (outThres < VM.ContrastMax_norm)
                    {
                        VM.ContrastMin_norm = outThres;
                    }
                    else
                    {
                        // Min was dragged past Max. The old Max becomes Min, the dragged value
                        // becomes the new Max, and the drag carries on as a Max drag, so Min never
                        // exceeds Max. Example: Min 0.2 and Max 0.6, with Min dragged to 0.7,
                        // gives Min 0.6 and Max 0.7.
                        VM.ContrastMin_norm = VM.ContrastMax_norm;
                        VM.ContrastMax_norm = outThres;
                        nDrag = 1;
                    }
                    break;
                case 1:
                    if (outThres > VM.ContrastMin_norm)
                    {
                        VM.ContrastMax_norm = outThres;
                    }
                    else
                    {
                        // The mirror case of the Min branch: Max dragged below Min swaps roles,
                        // and the drag continues as a Min drag.
                        VM.ContrastMax_norm = VM.ContrastMin_norm;
                        VM.ContrastMin_norm = outThres;
                        nDrag = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// コントラスト調整部のサイズ変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnArrowBaseSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (VM != null)
            {
                // Each value is taken only while it is still 0, meaning the DataContext and Loaded
                // handlers have not set it yet. Later resizes do not change it.
                if (VM.UIWidth_pixel == 0)
                {
                    VM.UIWidth_pixel = Math.Round(e.NewSize.Width);
                    VM.UpdateHistogram();
                }
                if (VM.UIGradientWidth == 0)
                {
                    VM.UIGradientWidth = Math.Round(e.NewSize.Width);
                }
                if (VM.UIGradientHeight == 0)
                {
                    VM.UIGradientHeight = Math.Round(e.NewSize.Height);
                }
            }
        }

        /// <summary>
        /// ヒストグラム
        /// Canvasのサイズを変更時に呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (VM != null)
            {
                // The same zero check applies: only the first nonzero canvas height is taken, and
                // the plot points are then rebuilt for it.
                if (VM.UIHistogramCanvasHeight_pixel == 0)
                {
                    VM.UIHistogramCanvasHeight_pixel = Math.Round(e.NewSize.Height);
                    VM.UpdateHistogramPlotPoints();
                }
            }
        }

        private void arrowBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (VM != null)
            {
                // On Loaded the histogram height and strip width are overwritten even if already
                // set, and both the histogram and its plot points are recomputed. The gradient
                // height is set only if it is still 0, and the gradient width is left unchanged.
                VM.UIHistogramCanvasHeight_pixel = uiHist.ActualHeight;
                VM.UIWidth_pixel = arrowBase.ActualWidth;
                VM.UpdateHistogram();
                VM.UpdateHistogramPlotPoints();
                if (VM.UIGradientHeight == 0)
                {
                    VM.UIGradientHeight = arrowBase.ActualHeight;
                }
            }
        }
        #endregion

        #region 公開関数

        /// <summary>
        /// ポップアップメニューをチェックして閉じる
        /// </summary>
        /// <param name="e"></param>
        public void CheckColosingPopup(MouseButtonEventArgs e)
        {
            // Each ToggleButton has its own popup panel, so both are checked on every click passed
            // in.
            CheckColosingPopup(e, toggleButtonZStackmodeSelecter, contrastChangeBorder);
            CheckColosingPopup(e, colorButton, colorChangeBorder);
        }
        #endregion
        
        #region プライベート関数
        /// <summary>
        /// ポップアップメニューをチェックして閉じる
        /// </summary>
        /// <param name="e"></param>
        private void CheckColosingPopup(MouseButtonEventArgs e,
            ToggleButton button, FrameworkElement element)
        {
            // A null IsChecked (indeterminate) counts as unchecked.
            bool buttonIsChecked = button.IsChecked.HasValue ? button.IsChecked.Value : false;

            if (buttonIsChecked)
            {
                bool isHit = IsHitElement(e, element);

                // An open popup stays open only when the click lands inside its panel; a click
                // anywhere else unchecks the button.
                button.IsChecked = isHit;
            }
            else
            {
                button.IsChecked = false;
            }
        }


        private bool IsHitElement(MouseButtonEventArgs e, FrameworkElement element)
        {
            var pos = e.GetPosition(element);

            // The bounds are half-open, so a click exactly on the right or bottom edge counts as
            // outside.
            return 0 <= pos.X && pos.X < element.ActualWidth &&
                0 <= pos.Y && pos.Y < element.ActualHeight;
        }
        #endregion
    }
}
