using System;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    /// <summary>
    /// Thrown when a run is stopped part way; the message names the step that was stopped.
    /// </summary>
    public class AbortedException : Exception
    {
        public AbortedException(string message) : base(message)
        {
        }
    }
}
