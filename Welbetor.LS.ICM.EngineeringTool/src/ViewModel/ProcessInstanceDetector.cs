/*
 * Reports whether a process with any of the configured names is running, querying each name in
 * turn and stopping at the first match.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class ProcessInstanceDetector
    {
        List<string> processNames;
        public List<string> ProcessNames
        {
            get
            {
                // Lazily creates an empty list, so a null assignment reads back as empty.
                if (this.processNames == null)
                    this.processNames = new List<string>();
                return this.processNames;
            }
            set { this.processNames = value; }
        }

        public string SubMessage = string.Empty;
        public bool Exists()
        {
            foreach (string processName in ProcessNames)
            {
                Process[] processList = Process.GetProcessesByName(processName);
                if (processList.Length > 0)
                    return true;
            }
            return false;
        }
    }
}
