/*
 * Code-behind for a window that shows a DeepParameterHeaderViewModel through its DataContext and
 * closes when its close button is clicked.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
  using System.Windows;

  /// <summary>
  /// DeepParameterHeaderViewWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class DeepParameterHeaderViewWindow : Window {
    public DeepParameterHeaderViewWindow() {
      InitializeComponent();
    }

    /// <summary>
    /// Typed view over DataContext: it returns null when the context is unset or holds another
    /// type.
    /// </summary>
    public DeepParameterHeaderViewModel ViewModel {
      get { return DataContext as DeepParameterHeaderViewModel; }
      set { DataContext = value; }
    }
    private void CloseButton_Click(object sender, RoutedEventArgs e) {
      this.Close();
    }
  }
}
