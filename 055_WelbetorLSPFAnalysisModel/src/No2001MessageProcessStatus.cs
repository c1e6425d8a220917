namespace Welbetor.LS.PFAnalysis.Model
{
    public enum No2001MessageProcessStatus
    {
        /// <summary>
        /// アプリケーション情報
        /// </summary>
        No2001MsgProcessing,
        /// <summary>
        /// Processing is 0, so a default-initialized value reads as processing, not idle.
        /// </summary>
        No2001MsgIdle,
        /// <summary>
        /// The state UdpController sets when a message arrives and rejects a repeat in
        /// ("Message Processing"): the processing value under its other name.
        /// </summary>
        Undefined = No2001MsgProcessing,
    }
}
