/*
 * Processing-or-idle flag whose default value (0) is No3001MsgProcessing, not idle.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum No3001MessageProcessStatus
    {
        /// <summary>
        /// ソフトウェア異常終了
        /// </summary>
        No3001MsgProcessing,
        No3001MsgIdle,
    }
}
