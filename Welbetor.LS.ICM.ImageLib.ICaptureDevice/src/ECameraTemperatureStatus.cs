namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// 冷却制御状態を表します。
    /// </summary>
    public enum ECameraTemperatureStatus
    {
        /// <summary>
        /// 冷却器OFF
        /// </summary>
        CoolerOff,
        /// <summary>
        /// 温度保持完了状態である
        /// </summary>
        Stabilised,
        /// <summary>
        /// カメラタイプの最低温度付近に、到達中
        /// </summary>
        Cooling,
        /// <summary>
        /// フローティング温度状態
        /// </summary>
        Drift,
        /// <summary>
        /// 冷却中
        /// </summary>
        NotStabilised,
        /// <summary>
        /// 冷却エラー
        /// </summary>
        Fault,
        /// <summary>
        /// 未定義
        /// </summary>
        Undefined,
    }

}
