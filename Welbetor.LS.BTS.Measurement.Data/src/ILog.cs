using System;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// ログの情報のインターフェースです。
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// ログの時間を取得します。
        /// </summary>
        DateTime Time { get; }

        /// <summary>
        /// ログの値を取得します。
        /// </summary>
        string Value { get; }
    }   
}
