using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ImageViewBaseControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewBaseControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageViewBaseControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Property

        /// <summary>
        /// VieModelのプロパティ取得
        /// </summary>
        public ImageViewBaseViewModel ViewModel
        {
            get
            {
                return this.DataContext as ImageViewBaseViewModel;
            }
            set
            {
                // Setting this replaces DataContext, which also changes what child bindings
                // inherit.
                this.DataContext = value;
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// 表示分に追加するメニュー:ScalebarMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the mouse and zoom handlers below, the menu handlers do not check for a bound
            // view model. They expect DataContext to be an ImageViewBaseViewModel.
            ViewModel.AddScaleBar();
        }

        /// <summary>
        /// 表示分に追加するメニュー:TimeStampMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeStampMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddTimeStamp();
        }

        /// <summary>
        /// 表示分に追加するメニュー:TextboxMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextboxMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddTextBlock();
        }

        /// <summary>
        /// 表示分に追加するメニュー:ZTextMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZTextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddZText();
        }

        /// <summary>
        /// 表示分に追加するメニュー:Clear
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearTool();
        }

        /// <summary>
        /// メニュー:ScreenShotMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenShotMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// メニュー:MovieMenuItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MovieMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// 撮影位置ビューからの位置情報変更通知ハンドラ
        /// </summary>
        /// <param name="well"></param>
        /// <param name="timepoint"></param>
        /// <param name="field"></param>
        /// <param name="z"></param>
        /// <param name="type"></param>
        private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            ViewModel.ChangeLocation(well, timepoint, field, z, type);
        }

        /// <summary>
        /// 撮影位置ビューからの解析範囲情報変更通知ハンドラ
        /// </summary>
        /// <param name="setting"></param>
        private void ImageLocationControl_Change_RangeSetting(AnalysisRangeSetting setting)
        {
            // The setting argument is not passed on, since ChangeRangeSetting takes no arguments.
            ViewModel.ChangeRangeSetting();
        }

        /// <summary>
        /// 画像ビュー上のマウス移動通知ハンドラ
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void imageView_ImageArea_MouseMove(int arg1, int arg2)
        {
            // Coordinates are passed on in the order the image view raises them, without checking
            // that a view model is bound.
            ViewModel.SetMouseInfo(arg1, arg2);
        }

        /// <summary>
        /// 画像ビューからマウスが離れたときのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ViewModel is ImageViewBaseViewModel)
            {
                // Clearing the intensity and showing dashes keeps the last pointer position from
                // staying on screen after the pointer leaves the image.
                ViewModel.IntensityInfo = null;
                ViewModel.LocationStr = @"---, ---";
            }
        }

        /// <summary>
        /// 画像ビューからのリージョン選択通知ハンドラ
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void imageView_Select_Region(object arg1, RegionViewModel arg2)
        {
            if (ViewModel is ImageViewBaseViewModel)
            {
                // Only the region is forwarded; the first argument is ignored.
                ViewModel.SelectedRegion(arg2);
            }
        }

        /// <summary>
        /// 縮小ボタン押下時のハンドラ
        /// </summary>
        private void imageProperty_MinusButtonClick()
        {
            if (ViewModel is ImageViewBaseViewModel)
            {
                // Each press moves ScaleKey by one step. No bound is checked here, in either
                // direction.
                ViewModel.ScaleKey--;
            }
        }

        /// <summary>
        /// 拡大ボタン押下時のハンドラ
        /// </summary>
        private void imageProperty_PlusButtonClick()
        {
            if (ViewModel is ImageViewBaseViewModel)
            {
                ViewModel.ScaleKey++;
            }
        }
        #endregion
    }
}
