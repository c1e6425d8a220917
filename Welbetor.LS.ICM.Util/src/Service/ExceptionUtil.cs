using System;
using System.Text;

namespace Welbetor.LS.ICM.Util.Service
{
    /// <summary>
    /// Builds the message text returned to a service caller from an exception and its inner ones.
    /// </summary>
    public static class ExceptionUtil
    {
        /// <summary>
        /// One line per exception, outermost first.
        /// </summary>
        public static StringBuilder MakeExceptionAndInnerExceptionMessage(Exception ex)
        {
            var sb = new StringBuilder();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine(e.Message);
            }
            return sb;
        }
    }
}
