namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    /// <summary>
    /// The processing status and the current job number, held once for every recording worker
    /// (TimeLapseWorker, LiveRecordingWorker) rather than in a field of each.
    /// (Written from its callers.)
    /// </summary>
    public static class SharedPropertyForRecording
    {
        public static EProcessingStatus ProcessingStatus { get; set; }

        public static int CurrentJobNumber { get; set; }
    }
}
