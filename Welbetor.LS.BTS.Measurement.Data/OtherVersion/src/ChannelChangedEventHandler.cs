namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// ChannelChangedEventのハンドラ
	/// </summary>
	/// <param name="sender">送信元</param>
	/// <param name="e">イベント引数</param>
	public delegate void ChannelChangedEventHandler(object sender, ChannelChangedEventArgs e);
}
