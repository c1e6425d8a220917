using System.Collections.Generic;

namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Stage incubator. Calls are made per axis channel, and some overloads move or teach the X and
    /// Y axes together.
    /// </summary>
    public interface IStageIncubatorSS2K
    {
        // stage move command
        /// <summary>
        /// 痰痰
        /// </summary>
        /// <param name="ch">測測測測測測測測</param>
        /// <returns></returns>
        StagePosition GetPosition(StageCh ch);

        /// <summary>
        /// 移動する
        /// </summary>
        /// <param name="ch">測測測測測測測測</param>
        /// <param name="position">像</param>
        /// <returns></returns>
        void SetPosition(StageCh ch, StagePosition position);

        /// <summary>
        /// TwinCell手測著ラ測▲▲▲▲▲▲
        /// </summary>
        /// <param name="ch">測測測測測測測測</param>
        /// <param name="position">像左像右</param>
        /// <returns></returns>
        void SetPosition(StageCh ch, int positionNumber);

        /// <summary>
        /// 移動量获得
        /// </summary>
        /// <param name="ch">测測測測</param>
        /// <returns>測測測測</returns>
        List<int> GetMove(StageCh ch);

        /// <summary>
        /// 移動量設定
        /// </summary>
        /// <param name="ch">測測測測</param>
        /// <param name="absPulse">測測測</param>
        /// <returns></returns>
        void SetMove(StageCh ch, int absPulse);

        /// <summary>
        /// movement of both X and Y axis
        /// </summary>
        /// <param name="absPulseX"></param>
        /// <param name="absPulseY"></param>
        void SetMove(int absPulseX, int absPulseY);

        /// <summary>
        /// 移動量加数設定
        /// </summary>
        /// <param name="ch">測測測測</param>
        /// <param name="relativePulse">測測測測測測測</param>
        /// <returns></returns>
        void SetMovePlus(StageCh ch, int relativePulse);

        /// <summary>
        /// add movement of both X and Y axis
        /// </summary>
        /// <param name="relativePulseX"></param>
        /// <param name="relativePulseY"></param>
        void SetMovePlus(int relativePulseX, int relativePulseY);

        /// <summary>
        /// 速度
        /// </summary>
        ///<param name="ch">测測測測</param>
        /// <returns></returns>
        List<MotorSpeed> GetSpeed(StageCh ch);
        /// <summary>
        /// 速度
        /// </summary>
        /// <param name="ch">測測測測</param>
        /// <param name="speed">測速度</param>
        /// <returns></returns>
        void SetSpeed(StageCh ch, MotorSpeed speed);


        /// <summary>
        /// そそ
        /// </summary>
        /// <param name="ch">測測測測</param>
        /// <returns></returns>
        List<string> GetSensor(StageCh ch);

        /// <summary>
        /// 係挿定義獲得
        /// </summary>
        /// <param name="ch">チャンネル</param>
        /// <returns></returns>
        MotorCoff GetCoff(StageCh ch);

        /// <summary>
        /// 係挿定義獲得
        /// </summary>
        /// <param name="ch">チャンネル</param>
        /// <param name="coff">係挿定義</param>
        /// <returns></returns>
        void SetCoff(StageCh ch, MotorCoff coff);

        /// <summary>
        /// Change pos
        /// </summary>
        /// <param name="ch">測測測測測測測測</param>
        /// <param name="position">像圧力</param>
        List<int> GetTeachPos(StageCh ch, StagePosition position);
        /// <summary>
        /// Change posValue
        /// </summary>
        /// <param name="ch">測測測測測測測測</param>
        /// <param name="position">像圧力</param>
        void SetTeachPos(StageCh ch, StagePosition position);
        /// <summary>
        /// TwinCell手測著ラ測▲▲▲▲▲▲
        /// </summary>
        /// <param name="ch">測測測測測測測測</param>
        /// <param name="positionNumber">手測著ラ測▲▲▲▲▲▲1・2</param>
        void SetTeachPos(StageCh ch, int positionNumber);

        /// <summary>
        /// Returns the firmware version for the given axis channel.
        /// </summary>
        string GetVersion(StageCh ch);
    }
}
