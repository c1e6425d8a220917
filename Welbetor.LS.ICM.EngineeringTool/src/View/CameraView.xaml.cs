using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// Interaction logic for CameraView.xaml
    /// </summary>
    public partial class CameraView : UserControl
    {
        public CameraView()
        {
            // InitializeComponent builds the controls declared in the XAML, so nothing in the view
            // exists until it has run.
            InitializeComponent();
        }
    }
}
