/*
 * Processing-or-idle flag whose default value (0) is No2001MsgProcessing, not idle.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum No2001MessageProcessStatus
    {
        /// <summary>
        /// アプリケーション情報
        /// </summary>
        No2001MsgProcessing,
        No2001MsgIdle,
    }
}
