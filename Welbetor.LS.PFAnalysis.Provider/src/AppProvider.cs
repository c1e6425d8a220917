using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using System;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Class that holds the providers of this application
    /// </summary>
    public class AppProvider : IDisposable
    {
        /// <summary>
        /// Instance of itself
        /// </summary>
        private static AppProvider current = new AppProvider();

        /// <summary>
        /// Software name
        /// </summary>
        private string softwareName;

        /// <summary>
        /// Account provider
        /// </summary>
        private AccountProvider accountProvider;

        /// <summary>
        /// Setting provider
        /// </summary>
        private SettingProvider settingProvider;

        /// <summary>
        /// Software status provider
        /// </summary>
        private SoftwareStatusProvider statusProvider;

        /// <summary>
        /// System log
        /// </summary>
        private LogProvider logger;

        /// <summary>
        /// Analyzer
        /// </summary>
        private SingleAnalysisProvider analyzer;
        
        /// <summary>
        /// Batch job provider
        /// </summary>
        private BatchJobProvider batchJobProvider;

        /// <summary>
        /// AutoAnalysisProvider
        /// </summary>
        private AutoAnalysisProvider autoAnalysisProvider;

        /// <summary>
        /// Window item provider
        /// </summary>
        private WindowItemProvider windowItem;

        /// <summary>
        /// Python tool Provider
        /// </summary>
        private PythonToolProvider pythonToolProvider;

        /// <summary>
        /// Initializes a new instance of the AppProvider class.
        /// </summary>
        private AppProvider()
        {
            // Starts as the assembly title; the setter can replace it later.
            softwareName = VersionInfoCollecter.AssemblyTitle;
        }

        /// <summary>
        /// Gets current AppProvider
        /// </summary>
        public static AppProvider Current
        {
            get
            {
                // The instance always exists, but the providers it holds stay null until assigned,
                // so reading them before startup assigns them fails at the caller.
                return current;
            }
        }

        /// <summary>
        /// Gets or sets software name
        /// </summary>
        public string SoftwareName
        {
            get { return this.softwareName; }
            set { this.softwareName = value; }
        }

        /// <summary>
        /// Gets or sets account provider.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return this.accountProvider; }
            set { this.accountProvider = value; }
        }

        /// <summary>
        /// Gets or sets setting provider.
        /// </summary>
        public SettingProvider SettingProvider
        {
            get { return this.settingProvider; }
            set { this.settingProvider = value; }
        }

        /// <summary>
        /// Gets or sets software status provider.
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return this.statusProvider; }
            set { this.statusProvider = value; }
        }

        /// <summary>
        /// Gets or sets log
        /// </summary>
        public LogProvider Logger
        {
            get { return this.logger; }
            set { this.logger = value; }
        }

        /// <summary>
        /// Gets or sets analyzer
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return this.analyzer; }
            set { this.analyzer = value; }
        }

        /// <summary>
        /// Gets or sets analysis Provider
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return this.batchJobProvider; }
            set { this.batchJobProvider = value; }
        }

        /// <summary>
        /// Gets or sets AutoAnalysisProvider
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return this.autoAnalysisProvider; }
            set { this.autoAnalysisProvider = value; }
        }

        /// <summary>
        /// Gets or sets window item provider
        /// </summary>
        public WindowItemProvider WindowItem
        {
            get { return this.windowItem; }
            set { this.windowItem = value; }
        }

        /// <summary>
        /// Gets or sets python tool provider
        /// </summary>
        public PythonToolProvider PythonToolProvider
        {
            get { return this.pythonToolProvider; }
            set { this.pythonToolProvider = value; }
        }

        /// <summary>
        /// Release resources
        /// </summary>
        public void Dispose()
        {
            // Only the providers listed here are released. The status, setting, auto-analysis and
            // window item providers are left for their owners.
            if (this.accountProvider != null) { this.accountProvider.Dispose(); }

            if (this.Analyzer != null) { this.Analyzer.Dispose(); }

            if (this.batchJobProvider != null) { this.batchJobProvider.Dispose(); }

            if (this.pythonToolProvider != null) { this.pythonToolProvider.Dispose(); }

            // Closes the system log but keeps the logger reference, so calls to Logger after
            // Dispose still reach the closed logger.
            if (this.logger != null) { this.Logger.CloseSystemLog(); }

            // The image reader and buffer singletons are released unconditionally, so they are
            // unusable after this application holder has been disposed.
            ImageReader.Current.Dispose();

            ImageBuffer.Current.Dispose();
        }
    }
}
