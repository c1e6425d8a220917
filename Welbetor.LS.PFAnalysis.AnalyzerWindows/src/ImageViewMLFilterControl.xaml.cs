using System;
using System.Windows;
using System.Windows.Controls;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    ///<summary>
    /// ImageViewMLFilterControlのコードビハインド
    ///</summary>
    public partial class ImageViewMLFilterControl : UserControl
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        public ImageViewMLFilterSVMSegViewModel ViewModel
        {
            get { return DataContext as ImageViewMLFilterSVMSegViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// 画像切り出し
        /// </summary>
        public event Action<YImage, double, double> ImageCliped = (img, min, max) =>{};

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageViewMLFilterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 右クリックのスケールバー追加メニューでのクリックイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void ScalebarMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddScaleBar();
        }
		/// <summary>
		/// 右クリックのスケールバー削除メニューでのクリックイベント
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">RoutedEventArgs</param>
		private void ClearMenuItem_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.DeleteScaleBar();
		}

		/// <summary>
		/// ImageViewでのマウスのポジション
		/// </summary>
		/// <param name="x">コントロールでのX位置</param>
		/// <param name="y">コントロールでのY位置</param>
		private void imageView_ImageArea_MouseMove(int x, int y)
		{
			ViewModel.UpdateMouseLocationInfo(x, y);
		}
		/// <summary>
		/// マウス左ボタンクリック:画像切り出し
		/// </summary>
		/// <param name="obj">切り出した画像</param>
		private void imageView_ImageArea_ClipImage(YImage obj)
		{
			// The contrast range is read at click time, so the clipped image is paired with the
			// display range in effect at that moment.
			double min = ViewModel.ContrastMin;
			double max = ViewModel.ContrastMax;
			// ImageCliped starts with an empty handler, so it can be raised with no subscriber and
			// needs no null check.
			ImageCliped(obj, min, max);
		}
		/// <summary>
		/// ImageLocationPanelのRewind,FF,JumpボタンイベントーImage位置状態変更
		/// </summary>
		/// <param name="well">Well</param>
		/// <param name="timepoint">Time point</param>
		/// <param name="field">Field</param>
		/// <param name="z">Z</param>
		/// <param name="type">Move type</param>
		private void ImageLocationControl_Change_Location(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
		{
			ViewModel.ChangeLocation(well, timepoint, field, z, type);
		}

        /// <summary>
        /// ImageViewPropertyControlのマイナスボタンクリックイベント
        /// </summary>
        private void imageProperty_MinusButtonClick()
        {
            // The plus and minus buttons can fire while no view model is bound; ScaleKey is then
            // left alone.
            if (this.ViewModel != null)
            {
                this.ViewModel.ScaleKey--;
            }
        }
        /// <summary>
        /// ImageViewPropertyControlのプラスボタンクリックイベント
        /// </summary>
        private void imageProperty_PlusButtonClick()
        {
            if (this.ViewModel != null)
            {
                this.ViewModel.ScaleKey++;
            }
        }
	}
}
