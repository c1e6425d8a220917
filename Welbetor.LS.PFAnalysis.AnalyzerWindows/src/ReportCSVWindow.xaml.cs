/*
 * Confirmation dialog with no logic of its own. OK sets DialogResult to true, while Cancel or the
 * Escape key sets it to false, and every path then closes the window.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// ReportCSVWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class ReportCSVWindow : Window {
    public ReportCSVWindow() {
      InitializeComponent();
    }

    private void Window_PreviewKeyUp(object sender, KeyEventArgs e) {
      //Escキーで閉じる処理
      if (e.Key == Key.Escape) {
        this.DialogResult = false;
        this.Close();
        // Marking the key as handled stops the Escape key-up from reaching controls inside the
        // window.
        e.Handled = true;
      }
    }

    private void OKButton_Click(object sender, RoutedEventArgs e) {
      DialogResult = true;
      this.Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
      this.Close();
    }
  }
}
