namespace Welbetor.LS.CVPP.CVPPUtil
{
    /// <summary>
    /// The software log's levels, which PostProcessLog maps its log
    /// levels to and from.
    /// </summary>
    public class Logger
    {
        public enum Level
        {
            Log,
            TestLog,
            Warning,
            Exception,
        }
    }
}
