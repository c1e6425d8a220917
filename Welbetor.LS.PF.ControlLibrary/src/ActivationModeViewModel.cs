/*
 * Holds one activation mode with flags for whether licensed or removal data is present, and
 * decides from these whether Continue may proceed.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    public class ActivationModeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool hasFirstLicensedData = false;
        public bool HasFirstLicensedData { get { return hasFirstLicensedData; } set { hasFirstLicensedData = value; RaisePropertyChanged("HasFirstLicensedData"); } }
        private bool hasLicensedData = false;
        public bool HasLicensedData { get { return hasLicensedData; } set { hasLicensedData = value; RaisePropertyChanged("HasLicensedData"); } }
        public bool IsActivationTextWritable { get { return ActivationMode == EActivationSettingMode.Unlock; } }
        private bool hasRemovalData;
        /// <summary>
        /// Raises no PropertyChanged. ActivationTemplateSelector reads it when it chooses the
        /// template for this item.
        /// </summary>
        public bool HasRemovalData { get { return hasRemovalData; } set { hasRemovalData = value; } }
        
        private EActivationSettingMode activationMode;
        public EActivationSettingMode ActivationMode { 
            get { 
                return activationMode; 
            } 
            set {
                activationMode = value;
                RaisePropertyChanged("ActivationMode");
                // IsActivationTextWritable is derived from the mode, so its change is announced
                // here too.
                RaisePropertyChanged("IsActivationTextWritable");
            } 
        }
        /// <summary>
        /// Unlock and EnterApplication need licensed data, and RemoveLicense needs removal data.
        /// Any other mode yields false.
        /// </summary>
        public bool CanContinueExecute()
        {
            bool result = false;
            switch (ActivationMode)
            {
                case EActivationSettingMode.Unlock:
                case EActivationSettingMode.EnterApplication:
                    result = HasLicensedData;
                    break;
                case EActivationSettingMode.RemoveLicense:
                    result = HasRemovalData;
                    break;
            }
            return result;
        }
    }
}
