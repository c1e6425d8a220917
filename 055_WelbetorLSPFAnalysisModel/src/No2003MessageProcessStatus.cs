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
        /// The state UdpController sets when a message arrives and rejects a repeat in
        /// ("Message Processing"): the processing value under its other name.
        /// </summary>
        Undefined = No2003MsgProcessing,
        /// <summary>
        /// The names AutoAnalysisProvider sets: OFF when it goes idle again (the idle value), and
        /// NotDetection when automatic analysis halts.
        /// </summary>
        OFF = No2003MsgIdle,
        NotDetection = 2,
    }
}
