namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラのイメージキャプチャモードです。
    /// </summary>
    public enum ECameraAcquireMode
    {
        /// <summary>
        /// アプリケーションによるトリガ信号待ちです。
        /// </summary>
        PcTrigger,

        /// <summary>
        /// カメラが自動的にイメージキャプチャを実行する状態です。
        /// </summary>
        FreeRunning,

        /// <summary>
        /// 外部トリガ信号によるイメージキャプチャ待ちです。
        /// </summary>
        External,
        FramePart,
        Live,
    }

}
