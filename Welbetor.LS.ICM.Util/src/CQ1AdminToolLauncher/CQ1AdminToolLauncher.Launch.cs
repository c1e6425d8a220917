using System.Diagnostics;
using System.IO;

namespace Welbetor.LS.ICM.Util
{
    public static partial class CQ1AdminToolLauncher
    {
        /// <summary>
        /// The administration tool's exit code for success.
        /// </summary>
        public const int ERROR_SUCCESS = 0;

        public const string AdminToolFileName = "AdministrationTool.exe";

        /// <summary>
        /// Runs the administration tool beside this program in silent mode ("/S", and "/S83 value"
        /// when an 8.3 option is given) as administrator, and waits up to timeout_ms for it. Returns
        /// its exit code; on timeout isTimeout is set and -1 returned. A refused elevation throws
        /// Win32Exception (1223).
        /// </summary>
        public static int LaunchSilentMode(int timeout_ms, ref bool isTimeout, Setting8dot3Option? option8dot3)
        {
            string arguments = "/S";
            if (option8dot3.HasValue)
            {
                arguments += " /S83 " + ((int)option8dot3.Value).ToString();
            }
            var info = new ProcessStartInfo(Path.Combine(FolderUtil.GetAppStartupFolder(), AdminToolFileName), arguments)
            {
                UseShellExecute = true,
                Verb = "runas",
                // The tool looks for the instrument program's exe in its working folder.
                WorkingDirectory = FolderUtil.GetAppStartupFolder(),
            };
            using (var process = Process.Start(info))
            {
                isTimeout = !process.WaitForExit(timeout_ms);
                return isTimeout ? -1 : process.ExitCode;
            }
        }
    }
}
