namespace Welbetor.LS.PFAnalysis.Model
{
    public enum No2003MessageProcessStatus
    {
        /// <summary>
        /// 二値化判定NG数警告
        /// </summary>
        No2003MsgProcessing,
        /// <summary>
        /// Processing is 0, so a default-initialized value reads as processing, not idle.
        /// </summary>
        No2003MsgIdle,
        /// <summary>
        /// Set by AutoAnalysisProvider when automatic analysis halts.
        /// </summary>
        NotDetection = 2,
    }
}
