using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Version information of the running program, read from the attributes of its entry
    /// assembly.
    /// </summary>
    public class VersionInfoCollecter
    {
        /// <summary>
        /// Set by the about views: the information is shown for the offline viewer.
        /// </summary>
        public bool IsOffLineViewerMode { get; set; }

        /// <summary>
        /// Set by the about views: the product name shown.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// The entry assembly; when there is none (code hosted by another process), this assembly.
        /// </summary>
        public static Assembly MainAssembly
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(VersionInfoCollecter).Assembly; }
        }

        public static string AssemblyTitle
        {
            get
            {
                var attribute = MainAssembly.GetCustomAttribute<AssemblyTitleAttribute>();
                return attribute != null ? attribute.Title : MainAssembly.GetName().Name;
            }
        }

        public static string AssemblyVersion
        {
            get { return MainAssembly.GetName().Version.ToString(); }
        }

        public static string AssemblyFileVersion
        {
            get { return FileVersionInfo.GetVersionInfo(MainAssembly.Location).FileVersion; }
        }

        public static string AssemblyCompany
        {
            get
            {
                var attribute = MainAssembly.GetCustomAttribute<AssemblyCompanyAttribute>();
                return attribute != null ? attribute.Company : "";
            }
        }

        public static string AssemblyProduct
        {
            get
            {
                var attribute = MainAssembly.GetCustomAttribute<AssemblyProductAttribute>();
                return attribute != null ? attribute.Product : "";
            }
        }

        /// <summary>
        /// The folder the main assembly lies in.
        /// </summary>
        public static string AssemblyFolder
        {
            get { return Path.GetDirectoryName(MainAssembly.Location); }
        }

        /// <summary>
        /// Splits a version string such as "1.2.3.4" into its numbers.
        /// </summary>
        public static int[] VerStrToSpritNum(string version)
        {
            return version.Split('.').Select(int.Parse).ToArray();
        }
    }
}
