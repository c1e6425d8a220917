using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// BoxConverterWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BoxConverterWindow : Window
    {
        public BoxConverterWindow()
        {
            this.InitializeComponent();
            // The view model is set after InitializeComponent, and ViewModel reads it back with
            // "as", so setting DataContext to any other type makes ViewModel null.
            this.DataContext = new ManualAnnotationConverterViewModel("");
        }

        public ManualAnnotationConverterViewModel ViewModel { get { return this.DataContext as ManualAnnotationConverterViewModel; } }

        private void Button_Convert_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ConvertAnnotation();
        }
    }
}
