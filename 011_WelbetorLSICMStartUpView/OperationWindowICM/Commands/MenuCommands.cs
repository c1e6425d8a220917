using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.OperationWindowICM.Commands
{
    /// <summary>
    /// The main window's menu commands.
    /// </summary>
    public class MenuCommands
    {
        public bool HasDebugMenuShow { get; set; }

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
