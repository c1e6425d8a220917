/*
 * Test window code-behind that drives the application through its view model and the provider
 * commands. Buttons log in or out, open a measurement folder picked in a dialog, and start or stop
 * analysis. The folder hyperlinks open the measurement or analysis folder in Explorer. Moving the
 * mouse over the image shows the pixel location and each channel's intensity, and Closed disposes
 * the view model.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// テストウィンドウ
    /// </summary>
    public partial class TestWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TestWindow()
        {
            // The view model is created before InitializeComponent so that bindings in the XAML
            // find it from the start.
            DataContext = new TestWindowViewModel();
            InitializeComponent();

            Closed += TestWindow_Closed;
        }

        /// <summary>
        /// テストウィンドウビューモデル
        /// </summary>
        public TestWindowViewModel ViewModel
        {
            get { return DataContext as TestWindowViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// ログインボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Login and logout call static provider commands directly rather than going through
            // the view model.
            Welbetor.LS.PFAnalysis.Provider.PFCommands.LoginWindowsUser();
        }

        /// <summary>
        /// ログアウトボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            Welbetor.LS.PFAnalysis.Provider.PFCommands.Logout();
        }

        /// <summary>
        /// Openボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            var directory = Welbetor.LS.PF.ControlLibrary.WindowUtil.OpenFolderDialog("Select Measurement Data", ViewModel.MeasurementFolder, false);
            
            // Nothing is opened when the dialog returns null.
            if (directory != null)
            {
                ViewModel.WindowItemProvider.ViewMeasurement.OpenMeasurement(directory, null, true);
            }
        }

        /// <summary>
        /// 測定フォルダリンク付きラベルのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeasurementFolderHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The view model comes from the hyperlink's own DataContext; when sender is not a
            // Hyperlink, or its DataContext is not a TestWindowViewModel, the click is left
            // unhandled.
            var viewModel = (sender as System.Windows.Documents.Hyperlink)?.DataContext as TestWindowViewModel;
            if (viewModel != null)
            {
                Welbetor.LS.PF.ControlLibrary.WindowUtil.OpenExplorer(viewModel.MeasurementFolder);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 解析フォルダリンク付きラベルのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnalysisFolderHyperlink_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = (sender as System.Windows.Documents.Hyperlink)?.DataContext as TestWindowViewModel;
            if (viewModel != null)
            {
                Welbetor.LS.PF.ControlLibrary.WindowUtil.OpenExplorer(viewModel.AnalysisFolder);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 解析実行ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnalysisButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StartAnalysis();
        }

        /// <summary>
        /// 解析停止ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnalysisStopButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StopAnalysis();
        }

        /// <summary>
        /// 画像上でのマウス移動イベント
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void imageView_ImageArea_MouseMove(int arg1, int arg2)
        {
            var image = ViewModel.ViewImage;
            // Coordinates count only inside the view image: for a 512 by 512 image, (511, 0) is
            // read, while (512, 0) or (-1, 5) shows the dashes.
            if (image != null && arg1 > -1 && arg1 < image.PixelWidth
                && arg2 > -1 && arg2 < image.PixelHeight)
            {
                ViewModel.LocationStr = string.Concat(arg1, ", ", arg2);

                var intensityBuilder = new StringBuilder();
                // Channels are listed in ascending key order, each is read at Data[x, y], and each
                // is rounded by the "0" format.
                foreach (var ch in ViewModel.ViewImageSourceDic.Keys.OrderBy(item => item))
                {
                    var pixel = ViewModel.ViewImageSourceDic[ch];
                    var intensity = pixel.Data[arg1, arg2];
                    intensityBuilder.Append("Ch" + ch + ":" + intensity.ToString("0") + ", ");
                }
                // Drops the trailing ", ", so intensities 120.4 and 35.6 on channels 1 and 2 give
                // "Ch1:120, Ch2:36".
                ViewModel.IntensityStr = intensityBuilder.ToString(0, intensityBuilder.Length - 2);
            }
            else
            {
                ViewModel.LocationStr = "---, ---";
                ViewModel.IntensityStr = "---";
            }
        }

        /// <summary>
        /// ウィンドウを閉じた後の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestWindow_Closed(object sender, EventArgs e)
        {
            // Unsubscribes itself before disposing the view model held in DataContext.
            this.Closed -= TestWindow_Closed;

            ViewModel.Dispose();
        }
    }
}
