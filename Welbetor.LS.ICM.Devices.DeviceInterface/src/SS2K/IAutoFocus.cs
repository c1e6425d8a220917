/*
 * Drives the autofocus unit. Its properties carry the laser power, LD volume, gain, averaging,
 * cover-glass and recording settings. ExecAF or ExecAFMode2 runs a search bounded by an upper
 * pulse limit, and the GetAFResult methods then read the result as a position in pulses and a
 * signal in ADU.
 */
using System;

 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IAutoFocus
    {
        /// <summary>
        /// シャッターópンによるàüÇぎÇど
        /// </summary>
        bool CanShutterOpenControl { get; }

        /// <summary>
        /// シャッターcløópによるàüÇぎÇど
        /// </summary>
        bool CanShutterCloseControl { get; }

        /// <summary>
        /// laser powerÇのí下
        /// </summary>
        bool IsAFLDLaserPowerON { get; set; }

        int LDVolume { get; set; }

        int AFGain { get; set; }

        int RecLength { get; set; }

        int RecThresh { get; set; }

        int AvgNum1 { get; set; }

        int AvgNum2 { get; set; }

        int CoverGlassRange { get; set; }

        int ObsOffset { get; set; }

        int RecInterval { get; set; }

        int PeakNumber { get; set; }

        int CoverGlassThickness { get; set; }

        int BufferLength { get; }

        int BufferStartPulse { get; }

        string Version { get; }

        bool Shutter { get; set; }

        void ExecAF(int upperLimitPulse);
        void ExecAFMode2(int upperLimitPulse);
        int GetAFResultPulse();
        /// <summary>
        /// This overload and the ADU one below take an AutoFocusPeak, so the first and second peaks
        /// can be read separately.
        /// </summary>
        int GetAFResultPulse(AutoFocusPeak peakNumber);
        int GetAFResultADU();
        int GetAFResultADU(AutoFocusPeak peakNumber);
        /// <summary>
        /// Reads one entry of the recorded buffer, which is described by the read-only BufferLength
        /// and BufferStartPulse properties.
        /// </summary>
        int GetBufferValue(int index);
    }
}
