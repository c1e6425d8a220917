using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private string targetDirectory;
        private readonly bool isDebug;

        public MainWindow(string targetDirectory, bool isDebug)
        {
            this.InitializeComponent();
            this.targetDirectory = targetDirectory;
            this.isDebug = isDebug;
            this.ConnectToolWindows();
        }

        /// <summary>
        /// Hooks the buttons to the paint and bounding-box windows (MainWindow.ToolWindows.cs).
        /// </summary>
        partial void ConnectToolWindows();
    }
}
