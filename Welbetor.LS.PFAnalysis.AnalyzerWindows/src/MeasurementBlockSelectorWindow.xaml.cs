/*
 * Dialog that lists measurement blocks for selection. The constructor fits its height to the
 * display, and loading disables the close box. The select button or a left double-click on a row
 * ends the dialog with DialogResult true. Checking a row's checkbox makes that row the view
 * model's SelectBlock.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ブロック一覧画面
    /// </summary>
    public partial class MeasurementBlockSelectorWindow
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementBlockSelectorWindow()
        {
            InitializeComponent();

            int? minX;
            int? minY;
            // The height from the XAML is only ever lowered: with Height 900 and a minimum display
            // height of 768 it becomes 768, while no Y value or a taller one leaves it unchanged.
            WindowUtil.GetMinDisplaySize(out minX, out minY);

            if(minY.HasValue && minY.Value<this.Height)
            {
                Height = minY.Value;
            }
        }

        /// <summary>
        /// ビューモデル
        /// </summary>
        public MeasurementBlockSelectorViewModel ViewModel
        {
            get { return DataContext as MeasurementBlockSelectorViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// 「ロード済み」イベント
        /// </summary>
        /// <param name="sender"></param> 
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            WPFWindowStyleUtil.SetCloseBoxEnable(this, false);
        }

        /// <summary>
        /// 「解析」ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param> 
        private void SelectButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been shown with ShowDialog, and WPF
            // throws otherwise.
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        ///　リストビューアイテムのダブルクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 解析可能な時のみかつマウスの左ボタンが押されている時のみ
            if (e.LeftButton == MouseButtonState.Pressed
                && ViewModel.IsEnableSelectButton)
            {
                // A double-click closes the dialog only when the left button is down and the view
                // model allows selection; Handled stops further routing of this click.
                e.Handled = true;
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        ///　チェックボックスのチェックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = (sender as FrameworkElement).DataContext as MeasurementBlockSelectorItemViewModel;
            
            // Only checking updates SelectBlock, and nothing here clears it when a box is
            // unchecked.
            if (viewModel != null)
            {
                ViewModel.SelectBlock = viewModel;
            }
        }
    }
}
