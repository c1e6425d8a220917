/*
 * A System.Timers.Timer that takes its interval in the constructor and also carries a settable
 * ModeUSBDetect flag.
 */
using System.Windows.Forms;
using System.Timers;
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    [System.ComponentModel.DesignerCategory("Code")]
    public class FirmWritingTimer : System.Timers.Timer
    {
        public FirmWritingTimer(double interval)
            : base(interval) { }

        public bool ModeUSBDetect { get; set; }
    }
}
