using System;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.IRobotService
{
    // The continuation-task document that ErrorEvent carries: the error, the tasks the controller
    // may choose from, and the one it chose. Written from ContinuationTaskUtil in 044.

    [Serializable]
    public class ContinuationTask
    {
        public ErrorMessage ErrorMessage { get; set; }

        [XmlArrayItem("PossibleTask")]
        public PossibleTask[] Tasks { get; set; }

        public SelectedTask SelectedTask { get; set; }
    }

    [Serializable]
    public class ErrorMessage
    {
        public string Level { get; set; }
        public int Code { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Action { get; set; }
    }

    [Serializable]
    public class PossibleTask
    {
        public string TaskType { get; set; }
        public string TaskText { get; set; }
    }

    [Serializable]
    public class SelectedTask
    {
        public string TaskType { get; set; }
    }

    /// <summary>
    /// Task types, one per dialog button.
    /// </summary>
    public static class TaskTypes
    {
        public const string CLOSE = "CLOSE";
        public const string OK = "OK";
        public const string CANCEL = "CANCEL";
        public const string ABORT = "ABORT";
        public const string RETRY = "RETRY";
        public const string IGNORE = "IGNORE";
        public const string ACCEPT = "ACCEPT";
        public const string STOP = "STOP";
    }

    /// <summary>
    /// The text shown for each task type.
    /// </summary>
    public static class TaskTexts
    {
        public const string CLOSE = "Close";
        public const string OK = "OK";
        public const string CANCEL = "Cancel";
        public const string ABORT = "Abort";
        public const string RETRY = "Retry";
        public const string IGNORE = "Ignore";
        public const string ACCEPT = "Accept";
        public const string STOP = "Stop";
    }
}
