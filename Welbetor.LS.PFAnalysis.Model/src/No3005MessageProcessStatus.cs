/*
 * Processing-or-idle flag whose default value (0) is No3005MsgProcessing, not idle.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum No3005MessageProcessStatus
    {
        /// <summary>
        /// 《既定設定値復旧付きソフトウェア異常終了》
        /// </summary>
        No3005MsgProcessing,
        No3005MsgIdle,
    }
}
