/*
 * Exception for work that was stopped on purpose rather than failed; the three constructors pass
 * their arguments to Exception, so callers can catch this type apart from real errors.
 */
using System;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// 処理中断に際してスローされる例外。
    /// つまり、エラーとして扱われるべきではないが、何かしらの事由によって
    /// 実行中の処理が中断された場合にスローされる例外である。
    /// </summary>
    public class AbortedException : Exception
    {
        #region コンストラクタ

        public AbortedException() : base()
        { }
        public AbortedException(string message) : base(message)
        { }
        public AbortedException(string message, Exception innerException) : base(message, innerException)
        { }

        #endregion
    }
}
