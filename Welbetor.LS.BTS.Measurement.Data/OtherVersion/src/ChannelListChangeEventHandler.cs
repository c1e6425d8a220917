namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// ChannelListChangeEventのハンドラ
	/// </summary>
	/// <param name="sender">送信元</param>
	/// <param name="e">イベント引数</param>
	public delegate void ChannelListChangeEventHandler(object sender, ChannelListChangeEventArgs e);
}
