namespace Welbetor.LS.ICM.Model.Models.TempControlMethods
{
	/// <summary>
	/// 一次関数で目標温度を制御温度に変換する
	/// </summary>
	public class ControlTempFunc
	{
		/// <summary>
		/// 温度変化の割合
		/// </summary>
		public float Multi { get; set; }
		public float Add { get; set; }
		public float RangeLow { get; set; }
		public float RangeHigh { get; set; }
		/// <summary>
		/// 目標温度がこの一次関数の温度の範囲内であるか
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool InRange(float target)
		{
			// Low bound inclusive, high bound exclusive, so adjacent ranges sharing a boundary
			// never both match.
			return target >= RangeLow && target < RangeHigh;
		}

		public float GetControlTemp(float target)
		{
			return Multi * target + Add;
		}
	}
}
