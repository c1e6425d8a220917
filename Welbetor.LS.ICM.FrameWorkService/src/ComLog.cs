using System;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// 通信ログ
    /// </summary>
    /// <remarks>
    /// ETC、EXP等の通信内容を記録するためのクラス
    /// </remarks>
    public class ComLog
    {
        /// <summary>
        /// インスタンス化するだけで現在時刻で初期化される
        /// </summary>
        public ComLog()
        {
            // The time is captured when the object is built, not when it is written, so it records
            // the moment of the exchange even if encoding happens later.
            this.TimeStamp = DateTime.Now;
            // This records the thread that built the log object. Build it on the thread doing the
            // send or receive, or the Tid attribute points at the wrong thread.
            this.Tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// タイムスタンプを取得・設定します
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// 方向を取得・設定します
        /// </summary>
        public EDirection Direction { get; set; }
        
        /// <summary>
        /// 通信相手を取得・設定します
        /// </summary>
        public string Peer { get; set; }

        /// <summary>
        /// メッセージを取得・設定します
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// スレッドID
        /// </summary>
        public int Tid { get; set; }

        /// <summary>
        /// 通信の方向を表す列挙型
        /// </summary>
        public enum EDirection
        {
            /// <summary>
            /// 送信
            /// </summary>
            SD,

            /// <summary>
            /// 受信
            /// </summary>
            RD,
        }
    }
}
