 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
   /// <summary>
   /// れいれい
   /// </summary>
    public enum CoverDoorCh
    {
        /// <summary>
        /// 攫
        /// </summary>
        Incubator = 1,
        /// <summary>
        /// 瓢瓢
        /// </summary>
        TipRack = 2,
        /// <summary>
        /// 試料ヲあ
        /// </summary>
        SampleRack = 3,
    }
    
}
