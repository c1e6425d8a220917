/*
 * Lets the user collect SVM segmentation samples by clicking on four image views. When the
 * DataContext is set, each image view model is linked to the view control at the same index and
 * each control's left click is subscribed. A click cuts a sample image at the clicked point
 * through that view's model, then registers it on the window model together with the view's
 * contrast range. After the window is first rendered, the previews of the shown controls are
 * initialized. Closing removes the click subscriptions and the base window's events.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.MLFilterModel;
using Welbetor.LS.PFAnalysis.MLCommonModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	/// <summary>
	/// AssembleMLFilterSVMSegWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class AssembleMLFilterSVMSegWindow : AssembleMLCommonRegionWindow
	{
		/// <summary>
		/// ViewModel
		/// </summary>
		public AssembleMLFilterSVMSegViewModel ViewModel { get { return DataContext as AssembleMLFilterSVMSegViewModel; } }

		/// <summary>
		/// Constructor
		/// </summary>
		public AssembleMLFilterSVMSegWindow()
		{
			InitializeComponent();
			MakeImageControlInstace();

			// Window_Closed later removes the click handlers and then this subscription itself.
			Closed += Window_Closed;
		}

		/// <summary> DataContext変更イベント </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">DependencyPropertyChangedEventArgs</param>
		private void Window_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			SetDataContextToImageControls();

			// Both ImageVMs and ImageViewrControlList must hold at least four entries, paired by
			// index; a view model of another type makes the cast null and the assignment throws.
			for (int i = 0; i < 4; i++)
			{
				(ViewModel.ImageVMs[i] as ImageViewMLFilterSVMSegViewModel).ImageViewControlWithRegion = ImageViewrControlList[i].imageView;
			}
			for (int i = 0; i < 4; i++)
			{
				// The control index passed with each click selects the matching entry of ImageVMs
				// in ImageViewMLFilterControl_ImageClip.
				ImageViewrControlList[i].MouseLeftClick += ImageViewMLFilterControl_ImageClip;
			}
		}

		private void Window_ContentRendered(object sender, System.EventArgs e)
		{
			var ctls = GetShowedImageBaseControl();
			// Lets pending UI work run before the preview initialization is scheduled.
			UIThreadUtil.DoEvents();
			WindowUtil.StopMomentThread(() =>
			{
				foreach (ImageViewMLCommonRegionControl ctl in ctls)
				{
					(ctl.DataContext as ImageViewMLFilterSVMSegViewModel).InitializedPreview(this);
				}
			}, 100);
		}

		/// <summary>
		/// コントローラー切り出し画像
		/// </summary>
		/// <param name="controlIndex">画像index</param>
		/// <param name="x">座標x</param>
		/// <param name="y">座標y</param>
		private void ImageViewMLFilterControl_ImageClip(int controlIndex, int x, int y)
		{
			ImageViewMLFilterSVMSegViewModel imageVM = ViewModel.ImageVMs[controlIndex] as ImageViewMLFilterSVMSegViewModel;

			// 指定位置のCellサンプルを作成
			YImage makeImg;
			// If no sample is cut at the point, makeImg is null and nothing is registered.
			imageVM.ClipImage(x, y, out makeImg);

			// サンプルを追加する
			if (makeImg != null)
			{
				ViewModel.RegistrateSample(makeImg, imageVM.ContrastMin, imageVM.ContrastMax);
			}
		}

		/// <summary>
		/// TabControl 切り替えイベント
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">SelectionChangedEventArgs</param>
		private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			TabControl tab = sender as TabControl;

			// Places the image controls into the grids that belong to the newly selected tab.
			SetImageControlToGrid(tab, Grid11, Grid21, Grid22, Grid31, Grid32, Grid33, Grid34);
		}

		/// <summary>
		/// KeyDown
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// F5 steps the object name setting down and F6 steps it up; other keys are ignored.
			if (e.Key == Key.F5)
			{
				ViewModel.EditMLCommonClassViewModel.DownObjectNameSetting();
				return;
			}
			if (e.Key == Key.F6)
			{
				ViewModel.EditMLCommonClassViewModel.UpObjectNameSetting();
				return;
			}
		}

		private void Window_Closed(object sender, System.EventArgs e)
		{
			foreach (ImageViewMLCommonRegionControl imageViewControl in ImageViewrControlList)
			{
				imageViewControl.MouseLeftClick -= ImageViewMLFilterControl_ImageClip;
			}

			DeleteEventOnAssembleMLCommonRegionWindow();

			// This handler is removed last, after the click handlers and the base window events.
			Closed -= Window_Closed;
		}
	}
}
