using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.StartUpView
{
    /// <summary>
    /// The argument model for CQ1.
    /// </summary>
    public class CQ1ArgumentModel : ArgumentModel
    {
        /// <summary>
        /// Each option keeps a value field and a Specify flag; the flag tells "given on the command
        /// line" apart from a default false, null or zero value.
        /// </summary>
        private bool specifyCOM;
        private string com;
        private bool specifyMaintenanceMode;
        private bool maintenanceMode;
        private bool specifyOfflineMode;
        private bool offlineMode;
        private bool specifyActivationOfflineMode;
        private bool activationOfflineMode;
        private bool specifyFast100TimeLaps;
        private bool fast100TimeLapsMode;
        private bool specifyCEBrightField;
        private bool ceBrightFieldMode;
        private bool specifyImagingRangeSearch;
        private bool imagingRangeSearchMode;
        private string processID;
        private string pipeAddress;
        private bool specifyWait;
        private int wait;


        /// <summary>
        /// Gets or sets the flag that have COM specified.
        /// </summary>
        public bool SpecifyCOM
        {
            get
            {
                return this.specifyCOM;
            }

            set
            {
                this.specifyCOM = value;
            }
        }

        /// <summary>
        /// Gets or sets COM string. (Example) "COM1".
        /// </summary>
        public string COM
        {
            get
            {
                return this.com;
            }

            set
            {
                this.com = value;
                // Setting COM to null clears SpecifyCOM, so a later COM option is accepted again
                // rather than reported as a repeat.
                this.SpecifyCOM = this.com != null;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have MaintenanceMode specified.
        /// </summary>
        public bool SpecifyMaintenanceMode
        {
            get
            {
                return this.specifyMaintenanceMode;
            }

            set
            {
                this.specifyMaintenanceMode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether become "MaintenanceMode".
        /// </summary>
        public bool MaintenanceMode
        {
            get
            {
                return this.maintenanceMode;
            }

            set
            {
                this.maintenanceMode = value;
                // Assigning false still counts as specified, so the flag records that the option
                // was set, not which value it got.
                this.SpecifyMaintenanceMode = true;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have OfflineMode specified. 
        /// </summary>
        public bool SpecifyOfflineMode
        {
            get
            {
                return this.specifyOfflineMode;
            }

            set
            {
                this.specifyOfflineMode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether become "OfflineMode".
        /// </summary>
        public bool OfflineMode
        {
            get
            {
                return this.offlineMode;
            }

            set
            {
                this.offlineMode = value;
                this.SpecifyOfflineMode = true;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have ActivationOfflineMode specified.
        /// </summary>
        public bool SpecifyActivationOfflineMode
        {
            get
            {
                return this.specifyActivationOfflineMode;
            }

            set
            {
                this.specifyActivationOfflineMode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether become "ActivationOfflineMode".
        /// </summary>
        public bool ActivationOfflineMode
        {
            get
            {
                return this.activationOfflineMode;
            }

            set
            {
                this.activationOfflineMode = value;
                this.SpecifyActivationOfflineMode = true;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have Fast100TimeLaps specified.
        /// </summary>
        public bool SpecifyFast100TimeLaps
        {
            get
            {
                return this.specifyFast100TimeLaps;
            }

            set
            {
                this.specifyFast100TimeLaps = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether become "Fast100TimeLaps".
        /// </summary>
        public bool Fast100TimeLapsMode
        {
            get
            {
                return this.fast100TimeLapsMode;
            }

            set
            {
                this.fast100TimeLapsMode = value;
                this.SpecifyFast100TimeLaps = true;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have CEBrightField specified.
        /// </summary>
        public bool SpecifyCEBrightField
        {
            get
            {
                return this.specifyCEBrightField;
            }

            set
            {
                this.specifyCEBrightField = value;
            }
        }

         /// <summary>
        /// Gets or sets a value indicating whether become "CEBrightField".
        /// </summary>
        public bool CEBrightFieldMode
        {
            get
            {
                return this.ceBrightFieldMode;
            }

            set
            {
                this.ceBrightFieldMode = value;
                this.SpecifyCEBrightField = true;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have ImagingRangeSearch specified.
        /// </summary>
        public bool SpecifyImagingRangeSearch
        {
            get
            {
                return this.specifyImagingRangeSearch;
            }

            set
            {
                this.specifyImagingRangeSearch = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether become "ImagingRangeSearch".
        /// </summary>
        public bool ImagingRangeSearchMode
        {
            get
            {
                return this.imagingRangeSearchMode;
            }

            set
            {
                this.imagingRangeSearchMode = value;
                // This writes the field directly and not the SpecifySetter, unlike the sibling
                // modes; the effect is the same because that setter only stores the value.
                this.specifyImagingRangeSearch = true;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have ExteralControl specified.
        /// </summary>
        public bool SpecifyExteralControl
        {
            // Only ProcessID and PipeAddress decide this flag: it needs an ID that parses as an
            // int ("1234", not "abc" or an empty string) and a non-empty pipe address, in either
            // order of assignment.
            get
            {
                return int.TryParse(this.processID, out _) && !string.IsNullOrEmpty(this.pipeAddress);
            }
        }

        /// <summary>
        /// Gets or sets process ID for external control system.
        /// </summary>
        public string ProcessID
        {
            get
            {
                return this.processID;
            }

            set
            {
                this.processID = value;
            }
        }

        /// <summary>
        /// Gets or sets pipe address for external control system.
        /// Regularly, Process name prefix.
        /// </summary>
        public string PipeAddress
        {
            get
            {
                return this.pipeAddress;
            }

            set
            {
                this.pipeAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag that have wait specified.
        /// Start-up delay.
        /// </summary>
        public bool SpecifyWait
        {
            get
            {
                return this.specifyWait;
            }

            set
            {
                this.specifyWait = value;
            }
        }

        /// <summary>
        /// Gets or sets value of wait.[millisec]
        /// </summary>
        public int Wait
        {
            get
            {
                return this.wait;
            }

            set
            {
                this.wait = value;
                // Zero or a negative delay leaves SpecifyWait false, so "WAIT 0" behaves as if no
                // wait was given and a later WAIT option is not treated as a repeat.
                this.SpecifyWait = this.wait > 0;
            }
        }
    }
}
