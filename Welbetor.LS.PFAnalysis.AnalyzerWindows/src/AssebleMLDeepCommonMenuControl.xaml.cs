/*
 * Code-behind for a user control whose constructor only loads its XAML layout; it adds no state,
 * behavior or event handling of its own.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for AssebleMLDeepCommonMenuControl.xaml
    /// </summary>
    public partial class AssebleMLDeepCommonMenuControl: UserControl
    {
        public AssebleMLDeepCommonMenuControl()
        {
            InitializeComponent();
                
        }

    }
}
