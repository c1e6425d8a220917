namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// ChannelNumberChangedEventのハンドラ
	/// </summary>
	/// <param name="sender">送信元</param>
	/// <param name="e">イベント引数</param>
	public delegate void ChannelNumberChangedEventHandler(object sender, ChannelNumberChangedEventArgs e);
}
