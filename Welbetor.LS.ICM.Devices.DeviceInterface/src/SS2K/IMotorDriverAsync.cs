 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Async move calls. None of them return a value, so any results must be obtained some other
    /// way.
    /// </summary>
    public interface IMotorDriverAsync
    {
        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="absPulse">像圧力</param>
        /// <returns></returns>
        void SetMoveAsync(int absPulse);

        /// <summary>
        /// 移動量加数設定
        /// </summary>
        /// <param name="relativePulse">加数設定</param>
        /// <returns></returns>
        void SetMovePlusAsync(int relativePulse);

        /// <summary>
        /// 移動量獲得
        /// </summary>
        /// <returns></returns>
        void GetMoveAsync();

        /// <summary>
        /// 物理位置獲得
        /// </summary>
        /// <returns></returns>
        void GetPositionAsync();
    }
     
}
