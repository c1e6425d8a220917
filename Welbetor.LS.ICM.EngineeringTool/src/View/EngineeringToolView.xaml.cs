using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.View
{
    /// <summary>
    /// EngineeringToolView.xaml の相互作用ロジック
    /// </summary>
    public partial class EngineeringToolView : Window
    {
        public EngineeringToolView()
        {
            InitializeComponent();
            // The selector looks the panels' templates up in this window's resources.
            ((EngineeringToolTemplateSelector)FindResource("TemplateSelector")).ThisControl = this;
        }
    }
}
