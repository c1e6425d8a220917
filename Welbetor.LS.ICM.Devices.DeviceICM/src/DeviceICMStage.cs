/*
 * Controls the stage through DeviceXXX parameter calls with PrimaryChar "ST_", passing a channel
 * on every device call. Move setters can be followed by a fixed blocking sleep chosen at
 * construction. GetSensor(ch, arg1) parses one entry of a colon-separated reply, and
 * GetMaintenancePos_pulse computes a position locally without talking to the device.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMStage : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.IStage
    {
        /// <summary>
        /// Null when the constructor's wait is zero or negative, so the ?.Invoke calls after moves
        /// then skip the sleep.
        /// </summary>
        private Action waitAct;

        private bool isCachedStageSpeed = false;
        public bool IsCachedStageSpeed { get { return isCachedStageSpeed; } set { isCachedStageSpeed = value; } }

        private int waitTime = 50;
        public DeviceICMStage(RemoteDeviceSerial remoteDevice, int wait_ms = 50) : base(remoteDevice)
        {
            base.PrimaryChar = "ST_";
            waitTime = wait_ms;
            // With the default 50, every move setter blocks for 50 ms after sending; with wait_ms
            // 0 they return as soon as SetParameter does.
            if (0 < waitTime) { waitAct = () => { System.Threading.Thread.Sleep(waitTime); }; }
        }

        public int GetPlateType() { return GetParameter("PLATETYPE", 1); }

        protected static readonly char[] COLON = new char[] { ':' };

        public IStage_Pos GetPos(int ch) { return (IStage_Pos)GetParameter("POS", ch); }
        public void SetPos(int ch, IStage_Pos param) { SetParameter("POS", ch, (int)param); }
        public List<int> GetMove(int ch) { return GetParameterIntList("MOVE", ch); }
        public void SetMove(int ch, int param)        { SetParameter("MOVE", ch, param);    waitAct?.Invoke(); }
        public void SetMovePlus(int ch, int param)    { SetParameter("MOVE+", ch, param);   waitAct?.Invoke(); }
        public void SetMove(int ch, int param1, int param2)     { SetParameter("MOVE", ch, param1, param2);    waitAct?.Invoke(); }
        public void SetMovePlus(int ch, int param1, int param2) { SetParameter("MOVE+", ch, param1, param2);   waitAct?.Invoke(); }

        public int GetSpeed(int ch) { return GetParameter("SPEED", ch); }
        /// <summary>
        /// The single value is sent twice as two arguments, e.g. SetSpeed(1, 300) passes 300 and
        /// 300 for SPEED.
        /// </summary>
        public void SetSpeed(int ch, int param) { SetParameter("SPEED", ch, param, param); }
        public int GetSpeedMin(int ch) { return GetParameter("SPEEDMIN", ch); }
        public void SetSpeedMin(int ch, int param) { SetParameter("SPEEDMIN", ch, param); }
        public int GetSpeedMax(int ch) { return GetParameter("SPEEDMAX", ch); }
        public void SetSpeedMax(int ch, int param) { SetParameter("SPEEDMAX", ch, param); }
        public int GetAcceleration(int ch) { return GetParameter("ACCELERATION", ch); }
        public void SetAcceleration(int ch, int param) { SetParameter("ACCELERATION", ch, param); }
        public int GetDeceleration(int ch) { return GetParameter("DECELERATION", ch); }
        public void SetDeceleration(int ch, int param) { SetParameter("DECELERATION", ch, param); }

        public int GetSensor(int ch) { return GetParameter("SENSOR", ch); }
        public int GetSensor(int ch, int arg1)
        {
            // The reply is fetched first; arg1 then picks entry 0 or 1, which is split on ':' and
            // its second piece parsed, e.g. an entry NAME:12 yields 12. Any other arg1 yields -1;
            // an entry without a colon throws IndexOutOfRangeException and a non-numeric piece
            // throws FormatException.
            var arg = GetParameterStringList("SENSOR", ch);

            string[] currVal;
            if      (arg1 == 0) { currVal = arg[0].Split(COLON); }
            else if (arg1 == 1) { currVal = arg[1].Split(COLON); }
            else                { currVal = new string[] { "", "-1" }; }

            // 取得した値（文字列）をint型に変換。
            var result = int.Parse(currVal[1]);

            return result;
        }
        public int GetCoff(int ch) { return GetParameter("COFF", ch); }
        public void SetCoff(int ch, int param) { SetParameter("COFF", ch, param); }

        public List<int> GetTeachingPos(int ch, int param) { return GetParameterIntList("TEACHPOS", ch, param); }
        public void SetTeachingPos(int ch, int param) { SetParameter("TEACHPOS", ch, param); }

        #region ステージメンテナンスPOS用パルス位置取得

        /// <summary>
        /// The fixed offset (0, -200000) is added to the given centre, e.g. centre (1000, 500000)
        /// gives [1000, 300000].
        /// </summary>
        public List<int> GetMaintenancePos_pulse(int stageCenterX_pulse, int stageCenterY_pulse)
        {
            int X = 0;
            int Y = -200000;

            return new List<int> { (X + stageCenterX_pulse), (Y + stageCenterY_pulse) };
        }

        #endregion ステージメンテナンスPOS用パルス位置取得
        public void ResetCached()
        {
        }
    }
}
