namespace Welbetor.LS.ICM.Model.Models
{
	/// <summary>
	/// 測定されたレーザパワーの結果を表すクラス
	/// </summary>
	public class ResultOfMeasuringLaserPower
	{
		/// <summary>デバイスに設定されたDACの値</summary>
		public int DACSettingValue { get; set; }
		/// <summary>デバイスに設定された輝度(0～100【％】)</summary>
		public float SettingIntensity_percent { get; set; }
		/// <summary>パワー測定値</summary>
		public float Mean_mw { get; set; }
		/// <summary>標準偏差</summary>
		public double StandardDeviation_mw { get; set; }
	}
}
