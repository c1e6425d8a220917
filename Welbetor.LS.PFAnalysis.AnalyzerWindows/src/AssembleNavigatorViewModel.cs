/*
 * Hosts the dimension navigator. On Initialize it passes the window provider's current view
 * measurement and edit-protocol source to the navigator, which rebuilds its selections from them.
 */
using GalaSoft.MvvmLight.CommandWpf;

using PFAProvider = Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AssembleNavigatorViewModel : PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// Provider of Software status
        /// </summary>
        public PFAProvider.SoftwareStatusProvider StatusProvider => PFAProvider.AppProvider.Current.StatusProvider;

        /// <summary>
        /// Provider of Logger
        /// </summary>
        public PFAProvider.LogProvider Logger => PFAProvider.AppProvider.Current.Logger;

        /// <summary>
        /// Provider of windows.
        /// </summary>
        public PFAProvider.WindowItemProvider WindowItemProvider => PFAProvider.AppProvider.Current.WindowItem;

        public PFAProvider.SingleAnalysisProvider Analyzer => PFAProvider.AppProvider.Current.Analyzer;

        /// <summary>
        /// Created together with this view model, so its per-enum view models exist before
        /// Initialize is first called. Replacing it through DimensionModel raises a change
        /// notification but does not initialize the new instance.
        /// </summary>
        AnalysisDimensionNavigatorViewModel dimensionModel = new AnalysisDimensionNavigatorViewModel();
        public AnalysisDimensionNavigatorViewModel DimensionModel
        {
            get { return dimensionModel; }
            set
            {
                dimensionModel = value;
                this.RaisePropertyChanged("DimensionModel");
            }
        }

        public void Initialize()
        {
            // Returns without touching the navigator when no edit protocol is loaded, leaving its
            // previous selections in place.
            if (this.WindowItemProvider.EditProtocol.Source == null) { return; }

            //Set Window item
            var metadataProvider = this.WindowItemProvider.ViewMeasurement;
            var protocol = this.WindowItemProvider.EditProtocol.Source;

            this.dimensionModel.Initialize(metadataProvider, protocol);
        }
    }
}
