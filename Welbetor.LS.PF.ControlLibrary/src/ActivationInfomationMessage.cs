/*
 * Joins status, detail and message into one text with one part per line, skipping parts that are
 * null or empty.
 */
using System;
using System.Text;

namespace Welbetor.LS.PF.ControlLibrary
{
    class ActivationInfomationMessage
    {
        public string Status { get; set; }
        public string Detail { get; set; }
        public string Message { get; set; }
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            if (!string.IsNullOrEmpty(Status))
            {
                ret.AppendLine(Status);
            }
            if (!string.IsNullOrEmpty(Detail))
            {
                ret.AppendLine(Detail);
            }
            if (!string.IsNullOrEmpty(Message))
            {
                ret.AppendLine(Message);
            }

            // Trailing newline characters are trimmed, so the last part has no line break after
            // it. When every part is empty, the result is an empty string.
            return ret.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }
    }

}
