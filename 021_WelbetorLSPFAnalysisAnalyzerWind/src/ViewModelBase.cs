using GalaSoft.MvvmLight;
using System.Windows;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
}
