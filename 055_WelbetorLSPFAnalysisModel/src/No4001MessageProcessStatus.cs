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
        /// The names AutoAnalysisProvider sets: OFF when it goes idle again (the idle value), and
        /// NotReceiving when automatic analysis halts.
        /// </summary>
        OFF = No4001MsgIdle,
        NotReceiving = 2,
    }
}
