using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.OperationWindowICM.Commands
{
    /// <summary>
    /// Shows the maintenance menu in maintenance mode.
    /// </summary>
    public class SwitchMaintenanceMenuVisibilityCommand
    {
        /// <summary>
        /// The maintenance menu is visible in maintenance mode; analysis is enabled by the deploy
        /// setting or, in maintenance mode, always.
        /// </summary>
        public static void SetAnalysisDeploySetting(ref bool isMaintenanceVisible, ref bool isAnalysisEnabled)
        {
            var appModel = AppModel.CurrentInstance;
            isMaintenanceVisible = appModel.MeasurementContextViewModel.IsMaintenanceMode;
            isAnalysisEnabled = appModel.SettingProvider.System.DeploySetting.AnalysisEnabled || isMaintenanceVisible;
        }
    }
}
