/*
 * Holds on/off flags for a volume view: MIP, ray cast, labelled, channel visibility, cropping,
 * clipping, sync and reset.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public interface IVolumeViewConfig
    {
        bool IsMIPActive { get; set; }
        bool IsRayCastActive { get; set; }
        bool IsChannelVisible { get; set; }
        bool IsLabelledActive { get; set; }
        bool IsCroppingActive { get; set; }
        bool IsClippingActive { get; set; }
        bool IsSyncActive { get; set; }
        bool IsResetActive { get; set; }
    }   
}
