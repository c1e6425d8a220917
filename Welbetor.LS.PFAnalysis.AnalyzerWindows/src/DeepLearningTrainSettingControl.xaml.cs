/*
 * Code-behind for a user control that just builds its XAML layout in the constructor, with no
 * other members or logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for DeepLearningTrainSettingControl.xaml
    /// </summary>
    public partial class DeepLearningTrainSettingControl : UserControl
    {
        public DeepLearningTrainSettingControl()
        {
            InitializeComponent();
        }
    }
}
