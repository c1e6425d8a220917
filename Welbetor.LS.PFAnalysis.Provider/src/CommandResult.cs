/*
 * Carries the outcome of a command as a success flag, an optional message and an optional
 * exception. Result starts as true, and ToString joins only the parts that are set.
 */
using System;
using System.Linq;
using System.Text;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class CommandResult
    {
        public CommandResult()
        {
            this.Result = true;
        }

        public bool Result { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// With Result true, Message "done" and no exception, the text is "True, Message=done"; an
        /// exception is appended through its own ToString.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(this.Result);
            if (this.Message != null)
            {
                buf.Append(", Message=" + this.Message);
            }
            if (this.Exception != null)
            {
                buf.Append(", Exception=" + this.Exception);
            }
            return buf.ToString();
        }
    }
}
