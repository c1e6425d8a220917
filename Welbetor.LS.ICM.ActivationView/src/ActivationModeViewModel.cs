/*
 * Holds the activation screen's chosen mode and its data flags as bindable properties, and decides
 * whether the continue action may run. Setting ActivationMode also notifies the derived
 * IsActivationTextWritable, while CanContinueExecute reads the mode to choose which flag gates
 * continuing.
 */
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.ActivationView
{
    public class ActivationModeViewModel : ViewModelBase
    {
        private bool hasFirstLicensedData;
        /// <summary>
        /// Raises its change on every assignment, even when the value is unchanged.
        /// </summary>
        public bool HasFirstLicensedData
        {
            get { return hasFirstLicensedData; }
            set
            {
                this.hasFirstLicensedData = value;
                RaisePropertyChanged("HasFirstLicensedData");
            }
        }

        private bool hasLicensedData;
        /// <summary>
        /// Gates continuing in both Unlock and EnterApplication modes.
        /// </summary>
        public bool HasLicensedData
        {
            get { return hasLicensedData; }
            set
            {
                this.hasLicensedData = value;
                RaisePropertyChanged("HasLicensedData");
            }
        }

        public bool IsActivationTextWritable
        {
            // Only Unlock mode allows typing a code; ActivationMode's setter raises this
            // property's change too.
            get { return (this.ActivationMode == EActivationSettingMode.Unlock); }
        }

        private bool hasRemovalData;
        /// <summary>
        /// Gates continuing only in RemoveLicense mode.
        /// </summary>
        public bool HasRemovalData
        {
            get { return hasRemovalData; }
            // Raises no change notification, so bindings on HasRemovalData do not refresh when it
            // is set.
            set
            {
                this.hasRemovalData = value;
            }
        }

        private EActivationSettingMode activationMode;
        public EActivationSettingMode ActivationMode
        {
            get { return activationMode; }
            set
            {
                activationMode = value;
                RaisePropertyChanged("ActivationMode");
                // IsActivationTextWritable has no backing field and is computed from the mode, so
                // its change is raised here.
                RaisePropertyChanged("IsActivationTextWritable");
            }
        }

        /// <summary>
        /// Example: in RemoveLicense mode with HasRemovalData true and HasLicensedData false, this
        /// returns true. After switching to Unlock it returns false.
        /// </summary>
        public bool CanContinueExecute()
        {
            bool isEnabledExecute = false;
            // Modes not listed here always return false.
            switch (this.ActivationMode)
            {
                case EActivationSettingMode.Unlock:
                case EActivationSettingMode.EnterApplication:
                    isEnabledExecute = this.HasLicensedData;
                    break;
                case EActivationSettingMode.RemoveLicense:
                    isEnabledExecute = this.HasRemovalData;
                    break;
            }
            return isEnabledExecute;
        }
    }
}
