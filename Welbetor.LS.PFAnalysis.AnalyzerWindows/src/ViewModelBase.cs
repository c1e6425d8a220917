using GalaSoft.MvvmLight;
using System.Windows;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The views' base view model: the control library's one (GalaSoft's ViewModelBase with the STA-thread helpers).
    /// Declared here so that files importing both GalaSoft.MvvmLight and Welbetor.LS.PF.ControlLibrary name one class.
    /// </summary>
    public class ViewModelBase : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
    }
}
