/*
 * Lets the user drag a time stamp overlay around in Move mode. The overlay stays inside the
 * visible area of the nearest ancestor whose exact type is the view model's SearchParentType,
 * minus that ancestor's scrollbars. The new position is set directly on the presenter's
 * Canvas.Left and Canvas.Top, not through the view model. When the control loads, the view model
 * receives its font settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.UI;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for TimeStampControl.xaml
    /// </summary>
    public partial class TimeStampControlView : UserControl
    {
        /// <summary>
        /// Static makes Thumb_DragDelta ignore drags; only Move lets the stamp be dragged.
        /// </summary>
        public enum EMode
        {
            Move    // 位置微調整モード
            , Static    // スケールバー作成モード
        }

        public TimeStampControlView()
        {
            InitializeComponent();
        }

        /// <summary> データコンテキストのビューモデル </summary>
        public TimeStampControlViewModel TimeStampControlViewModel
        {
            get { return this.DataContext as TimeStampControlViewModel; }
        }

        /// <summary>
        /// Thumb操作時の動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (TimeStampControlViewModel == null || TimeStampControlViewModel.ViewMode == TimeStampControlView.EMode.Static)
            {
                return;
            }

            string controlName = ((Thumb)sender).Tag as string;

            // The stamp's grid is found by name inside the presenter's ContentTemplate on every
            // drag, and only its actual size is used for the bounds.
            ContentPresenter contentPresenter = ViewModelBase.FindVisualChild<ContentPresenter>(mainContent);
            Grid borderContent = contentPresenter.ContentTemplate.FindName("borderContent", contentPresenter) as Grid;

            // Canvas.Left,Canvas.Topの更新(Vmに渡す)
            double y1 = Canvas.GetTop(contentPresenter) + e.VerticalChange;
            double x1 = Canvas.GetLeft(contentPresenter) + e.HorizontalChange;

            // 画面サイズを取得
            FrameworkElement viewAtbItem = SearchParentItem(this, this.TimeStampControlViewModel.SearchParentType);

            double videoWidth = viewAtbItem.ActualWidth; // TabItemの領域幅
            double videoHeight = viewAtbItem.ActualHeight; // TabItemの領域高さ

            // Scrollbar sizes are subtracted only when positive, and they are truncated to whole
            // pixels.
            int vWidth = 0; //垂直のスクロールバー幅
            int hWidth = 0; //水平のスクロールバー幅

            if ((viewAtbItem as IScrollbarSize).HorizontalScrollbarHeight > 0) {
                hWidth = (int)(viewAtbItem as IScrollbarSize).HorizontalScrollbarHeight;
            }

            if ((viewAtbItem as IScrollbarSize).VerticalScrollbarWidth > 0) {
                vWidth = (int)(viewAtbItem as IScrollbarSize).VerticalScrollbarWidth;
            }

            // Subtracting the grid size keeps the whole stamp inside. For example, an area 800
            // wide with a 15-pixel scrollbar and a stamp 120 wide allows Canvas.Left up to 665.
            videoWidth -= borderContent.ActualWidth + vWidth;
            videoHeight -= borderContent.ActualHeight + hWidth;

            // X値
            if (x1 > videoWidth)
            {
                x1 = videoWidth;
            }
            // The lower bound is applied after the upper one, so a stamp larger than the area ends
            // at 0.
            if (x1 < 0)
            {
                x1 = 0;
            }

            // Y値
            if (y1 > videoHeight)
            {
                y1 = videoHeight;
            }
            if (y1 < 0)
            {
                y1 = 0;
            }

            Canvas.SetTop(contentPresenter, y1);
            Canvas.SetLeft(contentPresenter, x1);

            e.Handled = true;
        }

        /// <summary>
        /// 指定した親子関係の親の型を検索する。
        /// </summary>
        /// <param name="startElement">起点DependencyObject</param>
        /// <param name="targetType">検索したい親の型</param>
        /// <returns>見つからなかった場合はnull</returns>
        static FrameworkElement SearchParentItem(FrameworkElement startElement, Type targetType)
        {
            // Walks up the visual parents, starting with the element's own parent. The match is on
            // the exact runtime type, so derived types are never found.
            DependencyObject obj = startElement;

            while (true)
            {
                // 親要素取得
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);

                // 親がなければ終了
                if (obj == null)
                {
                    return null;
                }

                // 型が一致したら終わり
                if (obj.GetType().Equals(targetType))
                {
                    break;
                }
            }

            // 結果、返す。
            return (FrameworkElement)obj;
        }

        /// <summary>
        /// 指定した親子関係の親の型を検索する。
        /// </summary>
        /// <param name="startElement">起点DependencyObject</param>
        /// <returns>見つからなかった場合はnull</returns>
        static T SearchParentItem<T>(FrameworkElement startElement)
        {
            // Works like the non-generic overload and returns default(T) when the root is passed
            // without a match. A T that is a base type or an interface never matches, because the
            // comparison is on the exact runtime type.
            Type targetType = typeof(T);
            DependencyObject obj = startElement;

            while (true)
            {
                // 親要素取得
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);

                // 親がなければ終了
                if (obj == null)
                {
                    return default(T);
                }

                // 型が一致したら終わり
                if (obj.GetType().Equals(targetType))
                {
                    break;
                }
            }

            // 結果、返す。
            return (T)(object)obj;
        }

        private void borderContent_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// コントロール読み込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.TimeStampControlViewModel.FontFamily = this.FontFamily;
            this.TimeStampControlViewModel.FontStyle = this.FontStyle;
            this.TimeStampControlViewModel.FontWeight = this.FontWeight;
        }
    }
}
