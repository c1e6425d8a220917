using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// 装置のスタブ
    /// </summary>
    public class DeviceStub2 : DeviceStub, IStageIncubator
    {
        /// <summary>
        /// CO2出力の制御のオンオフを返します
        /// </summary>
        /// <returns>OnOff値</returns>
        public new int GetCo2ControlOn()
        {
            // These members hide rather than override the base ones. Because DeviceStub2 lists
            // IStageIncubator again, the interface is re-mapped to these bodies, so calls through
            // IStageIncubator reach them. Calls made through a DeviceStub reference still reach
            // the constant base stubs.
            return this.co2controlOn;
        }

        /// <summary>
        /// CO2出力の制御のオンオフを設定します
        /// </summary>
        /// <param name="control">OnOff値</param>
        public new void SetCo2ControlOn(int control)
        {
            co2controlOn = control;
        }

        /// <summary>
        /// CO2出力での目標CO2濃度を返します
        /// </summary>
        /// <returns>CO2</returns>
        public new float GetCo2Target()
        {
            // Reads the same field that GetCurrentCo2 returns, so the measured concentration
            // always equals the last target set. Before any set, both read 0.
            return co2;
        }

        /// <summary>
        /// CO2出力での目標CO2濃度を設定します
        /// </summary>
        /// <param name="co2">CO2</param>
        public new void SetCo2Target(float co2)
        {
            // 'this' is needed because the parameter shares the field's name.
            this.co2 = co2;
        }

        /// <summary>
        /// 目標MFC流量(CO制御システム含む)を取得します
        /// </summary>
        /// <returns>MFC制御目標値</returns>
        public new int GetMFCTarget()
        {
            return mfc;
        }

        /// <summary>
        /// 目標MFC流量(CO制御システム含む)を設定します
        /// </summary>
        /// <param name="value">MFC制御目標値</param>
        public new void SetMFCTarget(int value)
        {
            mfc = value;
        }

        /// <summary>
        /// 本装置のポンプ設定(制御用)を取得します
        /// </summary>
        /// <returns>ポンプ設定状態</returns>
        public new int GetPumpOn()
        {
            return pump;
        }

        /// <summary>
        /// 本装置のポンプ設定(制御用)を設定します
        /// </summary>
        /// <param name="pump">ポンプ設定状態</param>
        public new void SetPumpOn(int pump)
        {
            // 'this' is needed because the parameter shares the field's name.
            this.pump = pump;
        }

        /// <summary>
        /// 現在のCO2濃度を取得します
        /// </summary>
        /// <returns>現在のCO2濃度(0～20%)</returns>
        public new float GetCurrentCo2()
        {
            // Returns the target field, so setting a target makes the current reading match it at
            // once.
            return co2;
        }

        /// <summary>
        /// The fields start at zero until a setter is called.
        /// </summary>
        private int co2controlOn;
        private float co2;
        private int mfc;
        private int pump;
    }
}
