/*
 * Text and flags for one alarm code, filled by AlarmInfoDictionary; external-control notification
 * defaults to on.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class AlarmInfo
    {
        public int Code { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Action { get; set; }
        public string Figure { get; set; }
        public bool IsNotifyExternalControl { get; set; } = true;
    }
}
