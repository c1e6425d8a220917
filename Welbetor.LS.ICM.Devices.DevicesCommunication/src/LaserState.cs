/*
 * Holds a laser channel's intensity and thresholds and maps the percentage linearly onto a DAC
 * value between them.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
	using System.Collections.Generic;

	public class LaserState
    {
		public int ChannelNumber { get; set; }
		public float Intensity_percent { get; set; }
		public int ThreshHi { get; set; }
		public int ThreshLo { get; set; }
		public List<DacMonitor> TestSamplingData { get; set; }

		/// <summary>
		/// With ThreshLo 100, ThreshHi 1100 and 50%: 50 * 1000 / 100 + 100 = 600, computed in
		/// float, then widened to double.
		/// </summary>
		public double CalcDacVal()
		{
			return this.Intensity_percent * (this.ThreshHi - this.ThreshLo) / 100f + this.ThreshLo;
		}
		public class DacMonitor
		{
			public const double MinPower_mw = 0.017;
			public const double MaxPower_mw = 5;
			public double Dac_adu { get; set; }
			public double Power_mw { get; set; }
		}
	}
}
