using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.OperationWindowICM.Commands
{
    /// <summary>
    /// The main window's menu commands.
    /// </summary>
    public class MenuCommands : ObservableObject
    {
        private bool isMaintenanceMenuVisible;
        private bool isAnalysisEnabled;

        public bool HasDebugMenuShow { get; set; }

        /// <summary>The maintenance menu is shown in maintenance mode (/M, with the deploy password if one is set).</summary>
        public bool IsMaintenanceMenuVisible
        {
            get { return this.isMaintenanceMenuVisible; }
            set { this.Set(ref this.isMaintenanceMenuVisible, value); }
        }

        /// <summary>The analysis items are enabled by the deploy setting or, in maintenance mode, always.</summary>
        public bool IsAnalysisEnabled
        {
            get { return this.isAnalysisEnabled; }
            set { this.Set(ref this.isAnalysisEnabled, value); }
        }

        /// <summary>
        /// Where the deploy setting disables analysis, a protocol runs no automatic analysis,
        /// except in maintenance mode.
        /// </summary>
        public static void UpdateProtocolForAnalysisEnabled(MeasurementProtocol protocol, bool analysisEnabled, bool isMaintenanceMode)
        {
            if (!analysisEnabled && !isMaintenanceMode && protocol.AnalysisProtocol != null)
            {
                protocol.AnalysisProtocol.DoAnalyze = false;
            }
        }
    }
}
