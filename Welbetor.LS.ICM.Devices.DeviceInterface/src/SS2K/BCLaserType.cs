namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// beam combinerやuゃレ褊
    /// </summary>
    public enum BCLaserType
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,
        /// <summary>
        /// 405
        /// </summary>
        L405Rev0 = 1,
        /// <summary>
        /// 488
        /// </summary>
        L488Rev0 = 2,
        /// <summary>
        /// 561
        /// </summary>
        L561Rev0 = 3,
        /// <summary>
        /// 640
        /// </summary>
        L640Rev0 = 4,
    }
}
