using System;
using System.IO;

namespace Welbetor.LS.CVPP.CVPPModel
{
    /// <summary>
    /// The folders of the software's environment.
    /// </summary>
    public class EnvironmentModel
    {
        /// <summary>
        /// The software's folder under the application data shared by all users.
        /// </summary>
        public static string AllUsersApplicationFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welbetor", "CVPP"); }
        }
    }
}
