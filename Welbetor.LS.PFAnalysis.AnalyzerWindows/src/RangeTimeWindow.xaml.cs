/*
 * Modal dialog around a RangeTimeViewModel. Each change to the range selection revalidates the
 * view model. OK commits the edits with UpdateSource and returns true, while Cancel or Escape
 * returns false without calling UpdateSource.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// RangeTimeWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class RangeTimeWindow : Window {
    public RangeTimeWindow() {
      InitializeComponent();
    }
    public RangeTimeViewModel ViewModel {
      get { return DataContext as RangeTimeViewModel; }
      set { DataContext = value; }
    }

    private void RangeSettingControl_ChangeSelectedList(int selectedCount, int unselectedCount) {
      // The two counts are not used here; Validation is simply rerun on every change.
      ViewModel.Validation();
    }

    private void OKButton_Click(object sender, RoutedEventArgs e) {
      // UpdateSource is called only on this path, before the dialog result is set.
      ViewModel.UpdateSource();
      DialogResult = true;
      this.Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
      this.Close();
    }

    private void Window_PreviewKeyUp(object sender, KeyEventArgs e) {
      //Escキーで閉じる処理
      if (e.Key == Key.Escape) {
        // Setting DialogResult is only valid when the window was opened with ShowDialog.
        this.DialogResult = false;
        this.Close();
        e.Handled = true;
      }
    }
  }
}
