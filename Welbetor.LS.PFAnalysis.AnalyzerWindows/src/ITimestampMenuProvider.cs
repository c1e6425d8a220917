/*
 * Attaches a timestamp menu to a VTK render control inside a WindowsFormsHost, then updates or
 * clears its timestamps.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Kitware.VTK;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public interface ITimestampMenuProvider
    {         
        void AttachMenuOn(RenderWindowControl rc, WindowsFormsHost host);  
        void UpdateTimeStamp(TimeSpan timeSpan);
        void ClearAllTimeStamps();       
    }
}
