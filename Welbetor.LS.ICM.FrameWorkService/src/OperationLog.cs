/*
 * Operation log entry holding a LogKind, free text, and a timestamp set to local time at
 * construction.
 */
using System;

namespace Welbetor.LS.ICM.FrameWorkService
{
    public class OperationLog
    {
        public OperationLog()
        {
            this.TimeStamp = DateTime.Now;
        }

        public DateTime TimeStamp { get; set; }
        private LogKind kind;
        public LogKind Kind { get { return kind; } set { kind = value; } }

        public string Information { get; set; }
    }
}
