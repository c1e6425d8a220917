/*
 * Outcome codes. The explicit None = 5 and Unknown = 8 equal their implicit positions, so values
 * run 0 to 9, and the default is Started.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum ResultType
    {
        Started,
        Completed,
        Stopped,
        Aborted,
        UnexpectedAbort,
        None = 5,
        Failed,
        Success,
        Unknown = 8,
        UnknownError,
    }
}
