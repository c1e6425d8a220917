using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Raises CO2 concentration to a target at a given gas flow. Call UpdateStatus to refresh
    /// Status.
    /// </summary>
    public interface ICO2ConcentrationBooster
    {
        /// <summary> 有効かどうか /// </summary>
        bool IsEnabled { get; }

        bool IsSteady { get; }
        bool IsBoostRunning { get; }

        /// <summary>
        /// Booster Start
        /// </summary>
        void StartBoost(float concentration_percent, int gasflow_mlPerMin );

        /// <summary>
        /// Boost stop
        /// </summary>
        void StopBoost();

        /// <summary>
        /// Boostコントローラーのステータス
        /// </summary>
        EStatusOfCo2Booster Status { get; }


        /// <summary>
        /// ステータス取得
        /// </summary>
        EStatusOfCo2Booster UpdateStatus();


        IStageIncubator IStageIncubator { get; set; }

        Co2ConcentrationBoostParameter Parameter { get; set; }
    }
}
