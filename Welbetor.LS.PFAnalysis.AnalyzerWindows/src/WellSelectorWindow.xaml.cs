/*
 * Window code-behind that only loads its XAML through InitializeComponent.
 */
using Welbetor.LS.PF.ControlLibrary;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class WellSelectorWindow : Window
    {
        public WellSelectorWindow()
        {
            InitializeComponent();
        }
    }
}
