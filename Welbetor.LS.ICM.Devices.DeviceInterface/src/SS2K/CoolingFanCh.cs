 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// あわわ
    /// </summary>
    public enum CoolingFanCh
    {
        /// <summary>
        /// あ
        /// </summary>
        CoverFan1 = 1,
        /// <summary>
        /// あ2
        /// </summary>
        CoverFan2 = 2,
        /// <summary>
        /// 試料ヲあ
        /// </summary>
        CoverFan3 = 3,
        /// <summary>
        /// 試料ヲあ4
        /// </summary>
        CoverFan4 = 4,
        /// <summary>
        /// 試料ヲあ
        /// </summary>
        SampleRackFan1 = 5,
        /// <summary>
        /// 試料ヲあ2
        /// </summary>
        SampleRackFan2 = 6,
        // The fan the SS2000 environment controller (044) names by channel number 7.
        CoolingFan7 = 7,
    }
   
}
