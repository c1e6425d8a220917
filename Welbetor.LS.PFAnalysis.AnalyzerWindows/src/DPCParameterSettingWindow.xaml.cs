/*
 * Code-behind for a modal dialog that edits DPC parameters. Buttons and the Escape key close it
 * with a DialogResult, while Z search, defaults, normalisation, mouse position and location
 * changes go to the DPCParameterViewModel held in DataContext. Three image views (top, bottom and
 * DPC) keep their scroll positions in step: when any one of them scrolls, its viewport X and Y are
 * pushed to the other two through ChangeViewLocation. The ViewModel must be assigned before the
 * window is used, because every forwarding handler uses it without a null check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DPCParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DPCParameterSettingWindow : Window
    {
        public DPCParameterSettingWindow()
        {
            InitializeComponent();
        }

        //--------------Property------------------
        public DPCParameterViewModel ViewModel
        {
            get
            {
                // Gives null when DataContext is unset or holds another type, so the handlers
                // below would then fail on their first call.
                return this.DataContext as DPCParameterViewModel;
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
                // Because this runs on the preview (tunnelling) key-up, it can react before a
                // focused child control does. WPF only allows DialogResult to be set on a window
                // opened with ShowDialog and throws otherwise.
                this.Close();
                e.Handled = true;//イベント（キー操作）の伝播を止める
            }
        }
        /// <summary>
        /// Only this path yields true; Cancel and Escape both give false, so a caller of ShowDialog
        /// can tell OK apart from the other two.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //ウィンドウのDialogResultをtrueにセットして閉じる
            this.DialogResult = true;
            this.Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //ウィンドウのDialogResultをfalseにセットして閉じる
            this.DialogResult = false;
            this.Close();
        }
        private void SearchZButton_Click(object sender, RoutedEventArgs e)
        {
            //Z軸の検索
            this.ViewModel.SearchZIndex();
        }
        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Resetting to defaults is left entirely to the view model; the window does nothing
            // further.
            this.ViewModel.SetDefault();
        }

        private void Button_CalculateNormalizeValue_Click(object sender, RoutedEventArgs e)
        {
            //ビューモデルの正規化の設定の値を計算
            this.ViewModel.CalculateNormalizeValue();
        }

        /// <summary>
        /// Receives the pixel position from the image view's ImageArea_MouseMove event and hands
        /// both coordinates to the view model unchanged.
        /// </summary>
        private void imageView_ImageArea_MouseMove(int arg1, int arg2)
        {
            //マウスの位置のX,Y軸の情報を入力
            this.ViewModel.UpdateMouseLocationInfo(arg1, arg2);
        }

        /// <summary>
        /// Scrolling the top view moves both the bottom view and the DPC view to the same offset.
        /// </summary>
        private void imageViewTop_ScrollChanged(System.Windows.Rect? scrollViewerArea, System.Windows.Rect? imageArea)
        {
            //bottomのImageViewControlの画像表示範囲（スクロールバーの位置由来）をトラッキング
            UpdatePreviewAreaFromSource(this.imageViewBottom, scrollViewerArea, imageArea);
        }
        private void imageViewBottom_ScrollChanged(System.Windows.Rect? scrollViewerArea, System.Windows.Rect? imageArea)
        {
            //topのImageViewControlの画像表示範囲（スクロールバーの位置由来）をトラッキング
            UpdatePreviewAreaFromSource(this.imageViewTop, scrollViewerArea, imageArea);
        }

        /// <summary>
        /// 画像の表示範囲（スクロールバーの位置由来）を他のImageViewControlに反映する
        /// </summary>
        /// <param name="target">表示範囲を同期するImageViewControl</param>
        /// <param name="scrollViewerArea">ビューポートエリア</param>
        /// <param name="imageArea">画像エリア</param>
        private void UpdatePreviewAreaFromSource(Welbetor.LS.PF.ControlLibrary.ImageViewControl target, System.Windows.Rect? scrollViewerArea, System.Windows.Rect? imageArea)
        {
            // A null viewport rectangle leaves both views where they are. Only the viewport's X
            // and Y are passed on.
            if (scrollViewerArea != null)
            {
                target.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
                // The DPC view follows whichever of top or bottom scrolled, which keeps all three
                // aligned. For example, if top scrolls to (120, 40), then (120, 40) is sent to
                // both bottom and DPC.
                this.imageViewDPC.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
            }
        }
        /// <summary>
        /// This has its own body because UpdatePreviewAreaFromSource always moves imageViewDPC as
        /// well, and here that view is the source.
        /// </summary>
        private void imageViewDPC_ScrollChanged(System.Windows.Rect? scrollViewerArea, System.Windows.Rect? imageArea)
        {
            //topとBottomのImageViewControlの画像表示範囲（スクロールバーの位置由来）をトラッキング
            if (scrollViewerArea != null)
            {
                this.imageViewTop.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
                this.imageViewBottom.ChangeViewLocation(scrollViewerArea.Value.X, scrollViewerArea.Value.Y);
            }
        }
        #region 画像選択、時系列の移動、時系列で表示する移動、時系列の操作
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
