using System.Collections.Generic;

 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Shared single-axis motor contract. Moves are given in pulses, as absolute values or relative
    /// to the current position.
    /// </summary>
    public interface IMotorDriver
    {        
        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="position">像</param>
        /// <returns></returns>
        void SetPosition(int position);
        /// <summary>
        /// 痰あ
        /// </summary>
        /// <param name="position">像</param>
        /// <returns></returns>
        void SetTeachPos(int position);
        /// <summary>
        /// 移動量設定
        /// </summary>
        /// <param name="absPulse">設定量</param>
        /// <returns></returns>
        void SetMove(int absPulse);

        /// <summary>
        /// 移動量加数設定
        /// </summary>
        /// <param name="relativePulse">加数設定</param>
        /// <returns></returns>
        void SetMovePlus(int relativePulse);
        /// <summary>
        /// 移動量獲得
        /// </summary>
        /// <returns></returns>
        int GetMove();
        /// <summary>
        /// 速度
        /// </summary>
        /// <param name="speed">速度</param>
        /// <returns></returns>
        void SetSpeed(MotorSpeed speed);
        /// <summary>
        /// 速度
        /// </summary>
        /// <returns></returns>
        MotorSpeed GetSpeed();
        /// <summary>
        /// そそ
        /// </summary>
        /// <returns></returns>
        List<string> GetSensor();
        /// <summary>
        /// 係挿定義獲得
        /// </summary>
        /// <param name="coff">係挿定義</param>
        /// <returns></returns>
        void SetCoff(MotorCoff coff);
        /// <summary>
        /// 係挿定義獲得
        /// </summary>
        /// <returns></returns>
        MotorCoff GetCoff();
        /// <summary>
        /// バージョン獲得
        /// </summary>
        /// <returns></returns>
        string GetVersion();
    }
}
