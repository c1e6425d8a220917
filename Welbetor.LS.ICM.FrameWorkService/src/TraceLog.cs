/*
 * Trace entry recording the source file, class, method, subsystem and free text, stamped with
 * local time when constructed.
 */
using System;

namespace Welbetor.LS.ICM.FrameWorkService
{
    public class TraceLog
    {
        public TraceLog()
        {
            this.TimeStamp = DateTime.Now;
        }

        public DateTime TimeStamp { get; set; }
        public string SourceFileName { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }

        public string Information { get; set; }
        public string Subsystem { get; set; }
    }
}
