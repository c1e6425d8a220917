using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    /// <summary>
    /// One time point of a time-lapse, run by an IRecordable worker: Preprocess, then the OnJobBegin
    /// actions, then ExecNext until it returns false, then the AfterActs.
    /// (Written from its callers in TimeLapseWorker and LiveRecordingWorker.)
    /// </summary>
    public class Job
    {
        public string JobName { get; set; }

        public DateTime Begin { get; set; }

        public DateTime End { get; set; }

        public DateTime NextBeginTime { get; set; }

        public int ActCount { get; set; }

        public Action Preprocess { get; set; } = () => { };

        public List<Action> OnJobBegin { get; set; } = new List<Action>();

        public Func<bool> ExecNext { get; set; } = () => false;

        public List<Action<Job>> AfterActs { get; set; } = new List<Action<Job>>();
    }

    /// <summary>
    /// NextTimeWaiting event: when the next time-lapse starts.
    /// </summary>
    public class NextTimeWaitingEventArgs : EventArgs
    {
        public DateTime NextTimeLapStarting { get; set; }
    }

    /// <summary>
    /// OverTimeProcessing event: how long the time-lapse that ran over took.
    /// </summary>
    public class OverTimeProcessingEventArgs : EventArgs
    {
        public TimeSpan ProcessingTime { get; set; }
    }

    /// <summary>
    /// JobFailed event: the exception that ended the job.
    /// </summary>
    public class JobFailEventArgs : EventArgs
    {
        public Exception InternalException { get; set; }
    }
}
