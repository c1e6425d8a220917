namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Z画像合成処理方法
	/// </summary>
	public static class ImageProcessing
	{
		/// <summary>
		/// 画素ごとの最大値
		/// </summary>
		public const string MAXIMUM = "Maximum";

		/// <summary>
		/// 画素ごとの最小値
		/// </summary>
		public const string MINIMUM = "Minimum";

		/// <summary>
		/// 画素ごとの平均値
		/// </summary>
		public const string AVERAGE = "Average";

		/// <summary>
		/// 合焦画像
		/// </summary>
		public const string MAXIMAGE = "MaxImage";

		/// <summary>
		/// 画像の各画素を1つずつ足し合わせる
		/// </summary>
		public const string SUM = "Sum";
	}
}
