using System;
using System.IO;
using System.Text;
using System.Windows;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Reports an exception that reached a tool's unhandled-exception handler: it is appended to
    /// the tool's error log in the system log folder and shown to the user.
    /// </summary>
    public class ErrorReporterForTool
    {
        /// <summary>
        /// The shown message is cut to this many characters; the log keeps the whole text.
        /// </summary>
        public int MaxMessageLength { get; set; }

        public void ShowAndSaveMessageExeption(Exception ex, string kind, string programName)
        {
            string text = ex == null ? kind : ex.ToString();

            try
            {
                var log = new StringBuilder();
                log.AppendLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + kind);
                log.AppendLine(text);
                Directory.CreateDirectory(FolderUtil.GetSystemLog());
                File.AppendAllText(Path.Combine(FolderUtil.GetSystemLog(), programName + "_Error.log"), log.ToString());
            }
            catch
            {
            }

            string message = (ex == null) ? kind : ex.Message;
            if (this.MaxMessageLength > 0 && message.Length > this.MaxMessageLength)
            {
                message = message.Substring(0, this.MaxMessageLength);
            }
            MessageBox.Show(programName + Environment.NewLine + message, kind, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
