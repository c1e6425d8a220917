using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels
{
    /// <summary>
    /// The one view model that the tip-rack controls share.
    /// </summary>
    public class TipRackControlViewModel : ViewModelBase
    {
        private static TipRackControlViewModel currentInstance;

        /// <summary>
        /// Gets the shared instance (made on first call).
        /// </summary>
        public static TipRackControlViewModel GetCurrentInstance()
        {
            return currentInstance ?? (currentInstance = new TipRackControlViewModel());
        }

        private List<SS2kTipInfo> tipMap = new List<SS2kTipInfo>();

        /// <summary>
        /// The tips of the rack as the last tip detection reported them.
        /// </summary>
        public List<SS2kTipInfo> TipMap
        {
            get { return tipMap; }
            private set
            {
                tipMap = value;
                RaisePropertyChanged(nameof(TipMap));
            }
        }

        /// <summary>
        /// Shows the tips of a detection result.
        /// </summary>
        public void UpdateControl(List<SS2kTipInfo> map)
        {
            TipMap = map;
        }
    }
}
