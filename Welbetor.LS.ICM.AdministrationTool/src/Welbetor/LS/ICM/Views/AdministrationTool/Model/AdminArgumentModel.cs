/*
 * Holds the admin tool's command-line options. Each value is paired with a Specify flag that
 * records whether it was given, which lets the parser detect repeats. Assigning MachineType sets
 * its flag only when the value is non-null. Assigning Silent or Setting8dot3 sets its flag to true
 * even when the value assigned is false.
 */
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.AdministrationTool;

namespace Welbetor.LS.ICM.Views.AdministrationTool.Model
{
    public class AdminArgumentModel : ArgumentModel
    {
        private bool specifyMachineType;
        private string machineType;

        private bool specifySilent;
        private bool silent;

        private bool specifySetting8dot3;
        private bool setting8dot3;
        private CQ1AdminToolLauncher.Setting8dot3Option setting8dot3Value;
        public bool SpecifyMachineType
        {
            get { return specifyMachineType; }
            set { specifyMachineType = value; }
        }
        public string MachineType
        {
            get { return machineType; }
            set
            {
                machineType = value;
                // 値が存在していればtrueをセット
                SpecifyMachineType = (machineType != null);
            }
        }

        public bool SpecifySilent { get => specifySilent; set => specifySilent = value; }
        /// <summary>
        /// Any assignment, including false, marks the option as given.
        /// </summary>
        public bool Silent { get => silent; set 
            {
                silent = value;
                SpecifySilent = true;
            } 
        }

        public bool SpecifySetting8dot3 { get => specifySetting8dot3; set => specifySetting8dot3 = value; }
        public bool Setting8dot3 { get => setting8dot3; set 
            { 
                setting8dot3 = value;
                SpecifySetting8dot3 = true;
            } 
        }

        /// <summary>
        /// Has no flag of its own; SpecifySetting8dot3 stands for it.
        /// </summary>
        public CQ1AdminToolLauncher.Setting8dot3Option Setting8dot3Value {
            get => setting8dot3Value;
            set => setting8dot3Value = value;
        }
    }
}
