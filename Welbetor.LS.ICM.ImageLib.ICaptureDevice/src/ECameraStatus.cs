namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラの異常状態を表します
    /// </summary>
    public enum ECameraStatus
    {
        /// <summary>
        /// 初期状態です。
        /// </summary>
        INIT,
        /// <summary>
        /// イメージ取得OK状態です。
        /// </summary>
        OK,
        /// <summary>
        /// イメージ取得ERROR状態です。
        /// </summary>
        ERROR,
        /// <summary>
        /// ゲイン保護状態です。
        /// </summary>
        GAIN_PROTECTED,
        /// <summary>
        /// イメージ取得クローズ状態です。
        /// </summary>
        CLOSED,
        /// <summary>
        /// フレームスキップ状態です。
        /// </summary>
        FRAMESKIP,
        // States the model side names.
        Busy,
        FrameCleaning,
        IncorrectSetting,
    }

}
