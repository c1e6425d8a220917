/*
 * Supplies the about view with a version-info collector, set up in offline viewer mode under a
 * fixed product name, and with pass-through accessors to the application's shared providers. The
 * collector is built once, when the view model is constructed. The provider properties read
 * AppProvider.Current on every access, so each read returns whatever instance is current at that
 * moment rather than one captured earlier.
 */
using System;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AboutViewModel : PF.ControlLibrary.ViewModelBase, IDisposable
    {
        public AboutViewModel()
        {
            // The collector is created eagerly, so VIC is non-null from construction onward unless
            // a caller later assigns null.
            this.VIC = new VersionInfoCollecter
            {
                IsOffLineViewerMode = true,
                ProductName = "PFAnalysisSoftware",
            };
        }

        #region Accessor

        private VersionInfoCollecter vic;

        public VersionInfoCollecter VIC
        {
            get { return vic; }
            // The setter raises no property-change notification, so a view bound to VIC does not
            // pick up a replacement collector.
            set
            {
                vic = value;
            }
        }
        
        /// <summary>
        /// None of these accessors is cached; each one goes through AppProvider.Current every time
        /// it is read.
        /// </summary>
        public Welbetor.LS.PFAnalysis.Provider.AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public Welbetor.LS.PFAnalysis.Provider.SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }
        public Welbetor.LS.PFAnalysis.Provider.BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        #endregion




        #region Logic

        public void Initialize()
        {

        }


        public void Dispose()
        {
        }
        #endregion



    }
}
