/*
 * Backs the window that writes analysis reports as CSV. Each property reads a provider from
 * AppProvider.Current on every access instead of keeping a copy. Initialize and Dispose have empty
 * bodies, so creating or releasing this view model changes no state.
 */
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    ///     ReportCSVViewModel Class
    ///     Data analysis Report CSV Output Window.
    /// </summary>
    public class ReportCSVViewModel : PF.ControlLibrary.ViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Because nothing is cached, replacing a provider on AppProvider.Current is seen on the
        /// next read.
        /// </summary>
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;
        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;
        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;
        public LogProvider Logger => AppProvider.Current.Logger;
        public SingleAnalysisProvider Analyzer => AppProvider.Current.Analyzer;
        public BatchJobProvider BatchJobProvider => AppProvider.Current.BatchJobProvider;
        public AutoAnalysisProvider AutoAnalysisProvider => AppProvider.Current.AutoAnalysisProvider;
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        /// <summary>
        ///     Initializes the viewmodel.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        ///     Release viewmodel.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
