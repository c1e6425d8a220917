namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
	public enum SaveMode
	{
		/// <summary>
		/// tiffファイルで保存する
		/// </summary>
		tiff,

		/// <summary>
		/// pngファイルで保存する
		/// </summary>
		png,

		/// <summary>
		/// Window上のイメージを直接、pngファイルで保存する
		/// </summary>
		pngWindow
	}
}
