using System;

namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// try-catchしたException
    /// </summary>
    public class HandledException
    {
        /// <summary>
        /// インスタンス化するだけで現在時刻で初期化される
        /// </summary>
        public HandledException()
        {
            // The time is captured when the object is built. Create it inside the catch block so
            // the time matches when the exception was handled.
            TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// タイムスタンプを取得・設定します
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// InnerExceptionを取得・設定します
        /// </summary>
        public Exception InnerException { get; set; }
        
        /// <summary>
        /// 情報を取得・設定します
        /// </summary>
        public string Information { get; set; }
    }
}
