// Stand-in: result of a call to the separate CV post-processing program (not in the repo).
namespace Welbetor.LS.CVPP.MeasurementIPCModel
{
    public class ResultObj
    {
        public bool Result { get; set; }

        public string Message { get; set; }

        public object Data { get; set; }
    }
}
