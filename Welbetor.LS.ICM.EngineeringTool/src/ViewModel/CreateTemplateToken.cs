namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
	/// <summary>
	/// 再作成の可否のenum表現
	/// </summary>
	internal enum CreateTemplateToken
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
