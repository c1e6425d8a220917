using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace Welbetor.LS.BTS.Measurement.Data
{
    #region Callbackの定義
    /// <summary>
    /// ChannelフォーマットのCallback関数の定義です。
    /// </summary>
    /// <param name="channel">生成するフォーマットに使用するChannelクラスのオブジェクト</param>
    /// <returns>生成したフォーマット文字列</returns>
    public delegate string ChannelFormatCallback(Channel channel);
   
    #endregion Callbackの定義

    #region イベントデリゲートの定義
    /// <summary>
    /// Channel値が変更した通知のイベントデリゲートです。
    /// </summary>
    /// <param name="sender">Channelの値が変更イベントを送信したChannelインスタンスを指定します。</param>
    /// <param name="e">ChannelChangedEventArgs</param>
    public delegate void ChannelChangedEventHandler(Object sender, ChannelChangedEventArgs e);

    /// <summary>
    /// Channel Listの表示できるノード数、一行に表示できるノード数が変更された通知のイベントデリゲートです。
    /// </summary>
    /// <param name="sender">Channelの値が変更を送信したChannelのインスタンスを指定します。</param>
    /// <param name="e">ChannelListChangeEventArgs</param>
    public delegate void ChannelListChangeEventHandler(Object sender, ChannelListChangeEventArgs e);

    /// <summary>
    /// Channel Listのアイテム数が変更された通知のイベントデリゲートです。
    /// </summary>
    /// <param name="sender">Channelの値が変更を送信したChannelのインスタンスを指定します。</param>
    /// <param name="e">ChannelNumberChangedEventArgs</param>
    public delegate void ChannelNumberChangedEventHandler(Object sender, ChannelNumberChangedEventArgs e);
    #endregion イベントデリゲートの定義
}
