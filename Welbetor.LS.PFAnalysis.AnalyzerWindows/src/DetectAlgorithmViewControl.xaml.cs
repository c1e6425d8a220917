/*
 * Loads the detection algorithm view's XAML layout and holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for DetectAlgorithmViewControl.xaml
    /// </summary>
    public partial class DetectAlgorithmViewControl : UserControl
    {
        public DetectAlgorithmViewControl()
        {
            InitializeComponent();
        }
    }
}
