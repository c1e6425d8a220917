namespace Welbetor.LS.PFAnalysis.Model
{
    public enum No4001MessageProcessStatus
    {
        /// <summary>
        /// オプション機能起動エラー警告
        /// </summary>
        No4001MsgProcessing,
        /// <summary>
        /// Processing is 0, so a default-initialized value reads as processing, not idle.
        /// </summary>
        No4001MsgIdle,
        /// <summary>
        /// Set by AutoAnalysisProvider when automatic analysis halts.
        /// </summary>
        NotReceiving = 2,
    }
}
