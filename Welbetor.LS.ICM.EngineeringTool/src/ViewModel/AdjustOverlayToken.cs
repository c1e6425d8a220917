namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
	/// <summary>
	/// Pinningの調整画面の残し方のエヌム表現
	/// </summary>
	internal enum AdjustOverlayToken
	{
		/// <summary>
		/// 出す
		/// </summary>
		Show,

		/// <summary>
		/// 消す
		/// </summary>
		Close
	}
}
