using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IAF: the members its callers use, implemented by DeviceAF (014), DeviceAF (015), DeviceICMAF (022).
    /// </summary>
    public interface IAF
    {
        int AFGain { get; set; }
        /// <summary>
        /// The limit is given in pulses, the same unit that GetAFResult_pulse reports.
        /// </summary>
        void AF_ExecMode2(int limit_pulse);
        int AVRGNUM1 { get; set; }
        int AVRGNUM2 { get; set; }
        int CGRANGE { get; set; }
        int CGTHICK { get; set; }
        bool CanShutterCloseControl { get; }
        bool CanShutterOpenControl { get; }
        /// <summary>
        /// There are two overloads: one without an argument and one that picks a peak by number.
        /// GetPeak also takes a peak number.
        /// </summary>
        int GetAFResult_pulse();
        int GetAFResult_pulse(int peakNumber);
        List<int> GetPeak(int peakNumber);
        bool IsAFLDLaserPowerON { get; set; }
        int OBSOFFSET { get; set; }
        int PEAKNUM { get; set; }
        int RECINTERVAL { get; set; }
        int RECLEN { get; set; }
        int RECTHRESH { get; set; }
        int SHUTTER { get; set; }
    }
}
