namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// チャンネル文字列に変換します
	/// </summary>
	/// <param name="channel">変換元チャンネル</param>
	/// <returns>変換結果</returns>
	public delegate string ChannelFormatCallback(Channel channel);
}
