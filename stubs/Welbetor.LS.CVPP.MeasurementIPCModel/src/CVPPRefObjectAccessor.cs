// Stand-in: accessor of the separate CV post-processing program (not in the repo). That program is
// never reached here, so it reports not installed / not available and every call fails with
// "not connected" and no data.
namespace Welbetor.LS.CVPP.MeasurementIPCModel
{
    public class CVPPRefObjectAccessor
    {
        public const string NotConnectedMessage = "CV post-processor is not connected";

        private static readonly CVPPRefObjectAccessor instance = new CVPPRefObjectAccessor();

        public static CVPPRefObjectAccessor Instance { get { return instance; } }

        public bool IsInstalled { get { return false; } }

        public bool IsAvailable { get { return false; } }

        public bool IsSuspend { get { return false; } }

        public int SuspendCounter { get { return 0; } }

        public int WorkJobCount { get { return 0; } }

        public bool RunPostProcessor(int timeout)
        {
            return false;
        }

        public ResultObj UpdateRefObject()
        {
            return NotConnected();
        }

        public bool ExistsAnalysisDevices()
        {
            return false;
        }

        public ResultObj GetAnalysisProtocols()
        {
            return NotConnected();
        }

        public ResultObj ValidateParameter(CVPPParameter parameter)
        {
            return NotConnected();
        }

        public ResultObj AddPostProcess(string sourceFolder, string parameterFile)
        {
            return NotConnected();
        }

        public ResultObj GetJobInformation()
        {
            return NotConnected();
        }

        public void ShowPostProcessorWindow()
        {
        }

        public void SuspendPostProcess()
        {
        }

        public void ResumePostProcess()
        {
        }

        private static ResultObj NotConnected()
        {
            return new ResultObj { Result = false, Message = NotConnectedMessage };
        }
    }
}
