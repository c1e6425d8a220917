/*
 * Appends a folder to this process's Path variable unless it already appears right after a
 * semicolon.
 */
using System;
using System.Linq;

namespace Welbetor.LS.PF.Utility
{
    public class EnviromentUtil
    {
        public static void AppendEnvironmentPath(string appPath)
        {
            var path = Environment.GetEnvironmentVariable("Path");
            if (!path.Contains(";" + appPath))
            {
                // For example, "C:\A" with appPath "C:\B" becomes "C:\A;C:\B;".
                if (path.Count() > 0 && path.Last() != ';')
                    path += ";";
                path = path + appPath + ";";
                // The two-argument overload changes only this process's environment.
                Environment.SetEnvironmentVariable("Path", path);
            }
        }
    }
}
