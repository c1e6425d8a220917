using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// CameraToolWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CameraToolWindow : Window
    {
        public CameraToolWindow()
        {
            // InitializeComponent builds the elements declared in the XAML, so it must run before
            // anything touches them.
            InitializeComponent();
        }
    }
}
