/*
 * Internal contract for an item that exposes a name, a settable visibility flag and a settable
 * ISettingItemBase.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using Welbetor.LS.PFAnalysis.Model;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    internal interface IControlVisibility
    {
        string Name { get; }

        bool ControlVisibility { get; set; }

        ISettingItemBase inf { get; set; }

    }
}
