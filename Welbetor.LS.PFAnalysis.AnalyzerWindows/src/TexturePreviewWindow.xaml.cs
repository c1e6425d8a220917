/*
 * Code-behind for a modal texture preview dialog. It forwards filter choice, list reset, region
 * selection, mouse position, scale bar and location changes to the TexturePreviewWindowViewModel
 * held in DataContext. The first preview is requested only after the window has rendered its
 * content. The source image view and the texture image view mirror each other's scroll position,
 * each pushing its viewport X and Y to the other. OK closes the dialog with true, while Cancel and
 * Escape close it with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// TexturePreviewWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TexturePreviewWindow : Window
    {
        public TexturePreviewWindow()
        {
            InitializeComponent();

        }

        //--------------Property------------------
        public TexturePreviewWindowViewModel ViewModel
        {
            get
            {
                // Gives null when DataContext is unset or holds another type. Every handler below
                // uses it directly, so it must be set before the window is shown.
                return this.DataContext as TexturePreviewWindowViewModel;
            }

            set
            {
                this.DataContext = value;
            }
        }
        //---------------イベントハンドラ-------------
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //キーアップの処理
            if (e.Key == Key.Escape)
            {
                //ショートカットキーでウインドウを閉じる
                this.DialogResult = false;
                this.Close();
                // Escape behaves exactly like Cancel, so a caller of ShowDialog sees false in both
                // cases.
                e.Handled = true;//イベント（キー操作）の伝播を止める
            }

        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //ウィンドウのDialogResultをtrueにセットして閉じる
            this.DialogResult = true;
            // This is the only path that returns true from ShowDialog.
            this.Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //ウィンドウのDialogResultをfalseにセットして閉じる
            this.DialogResult = false;
            this.Close();
        }
        private void ResetListButton_Click(object sender, RoutedEventArgs e)
        {
            //一覧をリセットする
            this.ViewModel.ResetList();
        }
        /// <summary>
        /// タクスチャフィルタ
        /// </summary>
        /// <param name="sender">ラジオボタン</param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The checked radio button's DataContext is expected to be a TextureTypeViewModel; any
            // other type passes null to ChangeSelectedFilter.
            var textureType = (sender as FrameworkElement).DataContext as TexturePreviewWindowViewModel.TextureTypeViewModel;
            this.ViewModel.ChangeSelectedFilter(textureType);

        }

        /// <summary>
        /// ContentRendered is raised after the window first draws its content, so preview work
        /// starts only once the window is visible.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Window描画後にプレビューを表示する
            this.ViewModel.Preview(true, true);
        }
        private void imageView_ImageArea_MouseMove(int x, int y)
        {
            //マウスの位置のX,Y軸の情報を入力
            this.ViewModel.UpdateMouseLocationInfo(x, y);
        }
        private void imageView_Select_Region(object arg1, RegionViewModel arg2)
        {
            // Only the region argument is passed on to the view model.
            this.ViewModel.ChangeSelectRegion(arg2);
        }
        private void imageView_ScrollChanged(System.Windows.Rect? scrollViewerArea, System.Windows.Rect? imageArea)
        {
            //テクスチャ画像側のImageViewControlの画像表示範囲（スクロールバーの位置由来）をトラッキング
            if (scrollViewerArea != null)
            {
                // A null viewport leaves the texture view in place. Otherwise X and Y are copied
                // as they are, so an offset of (300, 150) scrolls the texture view to (300, 150).
                this.textureImageView.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
            }
        }
        private void textureImageView_ScrollChanged(System.Windows.Rect? scrollViewerArea, System.Windows.Rect? imageArea)
        {
            //元画像側のImageViewControlの画像表示範囲（スクロールバーの位置由来）をトラッキング
            if (scrollViewerArea != null)
            {
                // This is the reverse direction, so scrolling either view keeps both aligned.
                this.imageView.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
            }
        }
        #region 画像選択、時系列の移動、時系列で表示する移動、時系列の操作
        private void scaleBarCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the box adds a scale bar, and unchecking it below removes it again, both
            // through the view model.
            this.ViewModel.AddScaleBar();
        }

        private void scaleBarCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {

            this.ViewModel.DeleteScaleBar();
        }
        /// <summary>
        /// メニューから表示ボタンが押されたときの処理
        /// </summary>
        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // 強制的にスケールバーを表示する
            this.ViewModel.IsShowScaleBar = true;
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="well">ウェル</param>
        /// <param name="timepoint">時間点</param>
        /// <param name="field">フィールド</param>
        /// <param name="z">Z座標</param>
        /// <param name="type">操作</param>
        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            //ビューモデルの場所を変更する
            this.ViewModel.ChangeLocation(well, timepoint, field, z, type);

        }
        #endregion
    }
}
