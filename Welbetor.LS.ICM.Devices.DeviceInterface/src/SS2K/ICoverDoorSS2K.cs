using System.Collections.Generic;

 
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Cover door motor control. Each member takes a door channel and mirrors the single-axis
    /// IMotorDriver calls for that door.
    /// </summary>
    public interface ICoverDoorSS2K
    {
        /// <summary>
        /// 痰痰
        /// </summary>
        /// <param name="ch">あ</param>
        /// <returns></returns>
        CoverDoorPosition GetPosition(CoverDoorCh ch);
        /// <summary>
        /// 痰痰
        /// </summary>
        /// <param name="ch">あ</param>
        /// <param name="position">痰</param>
        /// <returns></returns>
        void SetPosition(CoverDoorCh ch, CoverDoorPosition position);

        /// <summary>
        /// 移動量設定
        /// </summary>
        /// <param name="ch">あ</param>
        /// <param name="absPulse">設定量</param>
        /// <returns></returns>
        void SetMove(CoverDoorCh ch, int absPulse);

        /// <summary>
        /// 移動量加数設定
        /// </summary>
        /// <param name="ch">あ</param>
        /// <param name="relativePulse">加数設定</param>
        /// <returns></returns>
        void SetMovePlus(CoverDoorCh ch, int relativePulse);

        /// <summary>
        /// 移動量獲得
        /// </summary>
        /// <param name="ch">あ</param>
        /// <returns></returns>
        int GetMove(CoverDoorCh ch);

        /// <summary>
        /// 速度
        /// </summary>
        /// <param name="ch">あ</param>
        /// <param name="speed">速度</param>
        /// <returns></returns>
        void SetSpeed(CoverDoorCh ch, MotorSpeed speed);

        /// <summary>
        /// 速度
        /// </summary>
        /// <param name="ch">あ</param>
        /// <returns></returns>
        MotorSpeed GetSpeed(CoverDoorCh ch);

        /// <summary>
        /// 痰あ
        /// </summary>
        /// <param name="ch">あ</param>
        /// <param name="position">痰</param>
        /// <returns></returns>
        void SetTeachPos(CoverDoorCh ch, CoverDoorPosition position);
        /// <summary>
        /// 痰獲得
        /// </summary>
        /// <param name="ch">あ</param>
        /// <param name="position">痰</param>
        /// <returns></returns>
        int GetTeachPos(CoverDoorCh ch, CoverDoorPosition position);
        /// <summary>
        /// あ獲得
        /// </summary>
        /// <param name="ch">あ</param>
        /// <returns></returns>
        List<string> GetSensor(CoverDoorCh ch);

        /// <summary>
        /// 係挿定義獲得
        /// </summary>
        /// <param name="ch">チャンネル</param>
        /// <param name="coff">係挿定義</param>
        /// <returns></returns>
        void SetCoff(CoverDoorCh ch, MotorCoff coff);

        /// <summary>
        /// 係挿定義獲得
        /// </summary>
        /// <param name="ch">チャンネル</param>
        /// <returns></returns>
        MotorCoff GetCoff(CoverDoorCh ch);
        /// <summary>
        /// Returns the firmware version for the driver of the given door channel.
        /// </summary>
        string GetVersion(CoverDoorCh ch); 
    }
}
