using System;

namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    /// <summary>
    /// Progress state a worker sends with its ProgressChanged events: the job reached, the job count,
    /// the job's name, when it was reported and when the next time-lapse begins.
    /// (Written from its callers in AnalysisWorker, TimeLapseWorker and LiveRecordingWorker.)
    /// </summary>
    public class ProgressArg
    {
        public string JobName { get; set; }

        public DateTime TimeStamp { get; set; }

        public int JobIndex { get; set; }

        public int JobCount { get; set; }

        public DateTime NextTimeLap { get; set; }
    }
}
