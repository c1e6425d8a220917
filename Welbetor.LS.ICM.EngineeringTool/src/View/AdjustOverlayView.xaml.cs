using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// AdjustOverlayView.xaml の相互作用ロジック
    /// </summary>
    public partial class AdjustOverlayView : Window
    {
        public AdjustOverlayView()
        {
            // InitializeComponent builds the elements declared in the XAML, so it must run before
            // anything touches them.
            InitializeComponent();
        }
    }
}
