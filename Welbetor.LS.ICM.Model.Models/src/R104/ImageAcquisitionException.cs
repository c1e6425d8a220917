using System;

namespace Welbetor.LS.ICM.Model.Models.R104
{
    /// <summary>
    /// 画像取得エラー時用例外クラス
    /// </summary>
    public class ImageAcquisitionException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ImageAcquisitionException() : base() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="retry">リトライ可否フラグ</param>
        /// <param name="retryCount">リトライ回数</param>
        public ImageAcquisitionException(string message, bool retry=false, int retryCount=0) : base(message) 
        {
            // Retry is false unless the caller passes true. The parameterless and inner-exception
            // constructors never set it, so those failures read as not retryable.
            Retry = retry;
            // Stored as given, with no range check; 0 when omitted.
            RetryCount = retryCount;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <param name="inner">ラップしている例外</param>
        public ImageAcquisitionException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// リトライ可否フラグ
        /// true：リトライ可,false：リトライ不可
        /// </summary>
        public bool Retry { get; set; }

        /// <summary>
        /// リトライ回数
        /// </summary>
        public int RetryCount { get; set; }

    }
}
